/*
 * Daily reward popup that ticks off the earlier days of a five-day cycle and animates a check mark
 * onto today's slot. Init clones Image_Check onto each earlier day, then moves, fades in and
 * bounces the original onto the current day. Only when that bounce finishes does
 * Complete_CheckAnimation wire Button_Close. Its handler scales the popup down and releases it
 * through Manager_Popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Control_Popup_DailyReward : Control_Popup
{
    public List<GameObject> List_DayObjects = new List<GameObject>();
    public Image	Image_Check;
    public Button   Button_Close;
    public ParticleSystem Particle_Dust;

    public override void Init()
    {		
        gameObject.SetActive(true);
        transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
        iTween.ScaleTo(gameObject, iTween.Hash(
            "scale", Vector3.one,
            "time", 0.5f,
            "easetype", iTween.EaseType.easeOutBack));

        int	count = (Manager_GameDB.Instance.User.User_Statistics.CL + 4) % 5;					//day 按钮被按下的天数等于累积天[(DB_User.Instance.User_Statistics.CL + 4) % 5  作用为从0开始保存因此要预减1天]再对]5取余（因为每5天被允许获得保存）

        Manager_Sound.Instance.Play_Effect((int)Type_Sound_Main.Popup);
        // Example: CL 3 gives (3+4)%5 = 2, so days 0 and 1 get static clones and today's check
        // lands on List_DayObjects[2]; CL 5 gives 4, and CL 6 wraps to 0. The clones are made
        // before the alpha is set to 0, so they keep the original's visible color.
        for (int i = 0; i < count; i++)
        {
            GameObject obj = GameObject.Instantiate(Image_Check.gameObject);
            obj.transform.SetParent(List_DayObjects[i].transform);
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = new Vector3(30, 5, 0);
        }

        Image_Check.transform.localPosition = List_DayObjects[count].transform.localPosition + new Vector3(30, 5, 0);
        Image_Check.color = new Color(1, 1, 1, 0);

        iTween.FadeTo(Image_Check.gameObject, iTween.Hash(
            "alpha", 1,
            "time", 0.2f,
            "delay", 1.0f,
            "includechildren", false));

        Particle_Dust.Play();
        Manager_Sound.Instance.Play_Effect((int)Type_Sound_Main.Reward_Daily_B, 0.2f);
        Manager_Sound.Instance.Play_Effect((int)Type_Sound_Main.Reward_Daily_C, 1.5f);
        
        // The close button stays unwired until this tween's oncomplete reaches the popup's
        // gameObject, so the popup cannot be dismissed during the 1.0 s delay plus 0.7 s bounce.
        iTween.ScaleTo(Image_Check.gameObject, iTween.Hash(
            "scale", Vector3.one,
            "delay", 1.0f,
            "time", 0.7f,
            "easetype", iTween.EaseType.easeOutBounce,
            "oncompletetarget", gameObject,
            "oncomplete", "Complete_CheckAnimation"));
    }

    public void Complete_CloseAnimation_DailyReward()
    {
        Manager_Popup.Release_Popup(this);
    }

    public void Complete_CheckAnimation()
    {
        Button_Close.onClick.AddListener(OnClick_Close);
    }

    public void OnClick_Close()
    {
        Manager_Sound.Instance.Play_Effect((int)Type_Sound_Main.Popup_Close);

        iTween.ScaleTo(gameObject, iTween.Hash(
                                        "scale"         , new Vector3(0.2f,0.2f,0.2f),
                                        "time"          , 0.5f, 
                                        "easetype"      , iTween.EaseType.easeInBack,
                                        "oncomplete"    , "Complete_CloseAnimation_DailyReward" ));
    }
        
}
