/*
 * Plays the stage-clear result sequence. SetClear resets the panel so that the stars are hidden,
 * the texts are zeroed and the buttons are disabled, then starts the coroutines. Process_ClearTime
 * counts the play time up over two seconds and reveals the earned stars one at a time. It then
 * counts up the clear bonus and, on a first clear, the first-clear reward. Finally it enables the
 * buttons and sets the stage state to Clear_End. Process_Text is the shared count-up helper, and
 * it plays a tap sound as the number climbs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Control_Stage_Clear : MonoBehaviour {

    public Text Text_PlayTime;
    public Text Text_ClearBonus;
    public Text Text_FirstClear;
    public Button Button_Share;
    public Button Button_Exit;

    public List<Image> List_Icon_Star = new List<Image>();

    /////////////////////////////////////////////////////////////////////////////////////////
    Manager_Stage Stage { get { return Manager_Stage.Instance; } }
    /////////////////////////////////////////////////////////////////////////////////////////

    public void Reset()
    {
        // Expects at least three star icons; all start hidden and are switched on one by one
        // later.
        for (int i = 0; i < 3; ++i)
            List_Icon_Star[i].gameObject.SetActive(false);

        Text_ClearBonus.text = "0";
        Text_FirstClear.text = "0";
        Text_PlayTime.text = "00:00:00";



        Text_ClearBonus.gameObject.SetActive(false);
        Text_FirstClear.gameObject.SetActive(false);
        // The buttons stay disabled until the whole count-up sequence has finished.
        Button_Share.interactable = false;
        Button_Exit.interactable = false;
    }

    public void  SetClear()
    {
        Reset();
        StartCoroutine(Process_ClearTime());
        StartCoroutine(Process_ClearStar());
    }

    IEnumerator Process_ClearStar()
    {
        yield return new WaitForSeconds(4.0f);
        
    }

    IEnumerator Process_ClearTime()
    {
        yield return new WaitForSeconds(1.0f);

        System.TimeSpan span = new System.TimeSpan(0, 0, 0);
        // Play time is truncated to whole seconds, and only the Hours component is shown, so 90000
        // s (1 day 1 hour) displays as 01:00:00.
        System.TimeSpan targetSpan = new System.TimeSpan(0, 0, (int)(Document.Instance.Current_PlayGame.PlayTime));
        int nGap = 0;
        float fTime = 0.0f;
        float fTotal = (int)targetSpan.TotalSeconds;
        while (fTime < 2.0f)
        {
            yield return 0;
            fTime += Time.deltaTime;
            // fTime * 0.5 moves the interpolation fraction from 0 toward 1 across the two-second
            // loop; at fTime 1.0 it is 0.5.
            nGap = (int)Util.linear(0.0f, fTotal, fTime * 0.5f);

            span = new System.TimeSpan(0, 0, nGap);
            Text_PlayTime.text = string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
        }

        // Writes the exact target afterwards, since the last loop frame can stop short of or pass
        // the end value.
        Text_PlayTime.text = string.Format("{0:00}:{1:00}:{2:00}", targetSpan.Hours, targetSpan.Minutes, targetSpan.Seconds);

        // The star count indexes the icon list, so it must not exceed the list's length; each star
        // takes about 0.82 s including its pop sound.
        int nStar = Util.Get_ClearStar(Stage.StageInfo.SliceCount);
        for (int i = 0; i < nStar; ++i)
        {
            List_Icon_Star[i].gameObject.SetActive(true);
            
            yield return new WaitForSeconds(0.32f);
            Manager_Sound.Instance.Play_Effect((int)SoundEffect.menu_star_pop);
            yield return new WaitForSeconds(0.5f);

        }

        Manager_Sound.Instance.Play_Effect((int)SoundEffect.menu_reward_in);

        Text_ClearBonus.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        // Yielding the nested coroutine waits until the count-up ends before the next sound plays.
        yield return Process_Text(Text_ClearBonus, 0,Util.Get_ClearCoin(Stage.StageInfo.SliceCount), 0.7f, 0.03f);
        Manager_Sound.Instance.Play_Effect((int)SoundEffect.menu_reward_last);

        DB_User_Puzzle_Info_Statistics dbPuzzle = Manager_GameDB.Instance.User.Game_Statistics.Get_Puzzle(Document.Instance.UserInfo.CurrentGame.PuzzleIndex);
        if (dbPuzzle.IsFirstClear)
        {
            yield return new WaitForSeconds(0.5f);
            Manager_Sound.Instance.Play_Effect((int)SoundEffect.menu_reward_in);
            Text_FirstClear.gameObject.SetActive(true);
            // The first-clear reward is 100, or 20 for puzzles in the Event category (99).
            int nFirstClearReward = 100;
            if(dbPuzzle.Category == (int)PuzzleCategory.Event)
            {
                nFirstClearReward = 20;
            }
            yield return new WaitForSeconds(0.5f);
            yield return Process_Text(Text_FirstClear, 0, nFirstClearReward, 1.0f, 0.03f);
            Manager_Sound.Instance.Play_Effect((int)SoundEffect.menu_reward_last);
        }

        yield return new WaitForSeconds(0.2f);
        Button_Share.interactable = true;
        Button_Exit.interactable = true;
        Manager_Sound.Instance.Play_Effect((int)SoundEffect.main_game_clear);


        Manager_Stage.Instance.State = State_Stage.Clear_End;

    }

    /// <summary>
    /// fTime reaches 1 after fProcessTime seconds. The text and tap sound update at most once per
    /// frame, and only once fGapTime has accumulated, with the remainder carried over; so 0.7 s at
    /// 0.03 s gives roughly 23 updates at high frame rates. The final value is written after the
    /// loop.
    /// </summary>
    IEnumerator Process_Text(Text text, int nStart, int nEnd,float fProcessTime, float fGapTime)
    {
        float fTime = 0.0f;
        int nProcess = nStart;
        float fGapTotal = 0.0f;

        while (fTime < 1.0f)
        {
            yield return 0;
            fGapTotal += Time.deltaTime;
            fTime += Time.deltaTime * (1.0f / fProcessTime);
            if(fGapTotal >= fGapTime)
            {
                fGapTotal -= fGapTime;
                Manager_Sound.Instance.Play_Effect((int)SoundEffect.Common_Tap);
                text.text = string.Format("{0}", (int)Util.linear(nStart, nEnd, fTime));
            }
           

        }


        nProcess = nEnd;
        text.text = string.Format("{0}", nEnd);

    }
}

public enum PuzzleCategory
{
    Event = 99,
}
