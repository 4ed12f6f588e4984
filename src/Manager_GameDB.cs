/*
 * Singleton that talks to the Firebase Realtime Database. Once Document has loaded, it reads the
 * server info, starts the notice and the quest check, and sets IsReady. Game events such as
 * starts, clears, reward videos and logins become transactions that count up fields on the user,
 * puzzle and slice nodes. Each event also counts up a per-day statistics node named after the
 * server date. Coin use is passed on to DB_User.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Firebase.Database;
using Firebase.Extensions;

// The game server: server info, notice, the user, and every coin, unlock and statistic.
public class Manager_GameDB : MonoBehaviour
{
    public static Manager_GameDB Instance
    {
        get
        {
            return m_this;
        }
    }
    private static Manager_GameDB m_this = null;

    public DB_User User = new DB_User();
    public DB_Notice Notice = new DB_Notice();
    public List<int> List_PopularPuzzles = new List<int>();
    public bool IsReady = false;   // server info read

    public DatabaseReference RootRef
    {
        get
        {
            return FirebaseDatabase.DefaultInstance.RootReference;
        }
    }

    /// <summary>
    /// The first instance wins. Later instances return without replacing it, but they are not
    /// destroyed.
    /// </summary>
    void Awake()
    {
        if (Instance != null)
            return;
        m_this = this;
    }

    IEnumerator Start()
    {
        yield return new WaitUntil(() => Document.Instance.IsInit);

        RootRef.Child(DBKEY.Server_Info).GetValueAsync().ContinueWithOnMainThread(task =>
        {
            // On a fault or a missing node, IsReady stays false and neither the notice nor the
            // quest check starts.
            if (task.IsFaulted || !task.Result.Exists)
            {
                DebugLog("Server info fail");
                return;
            }
            DB_ServerInfo.Instance.Set_Data(task.Result);
            Notice.Init(this);
            // Needs a Manager_GameDB_Quest on the same object; without one, GetComponent returns
            // null and this line throws.
            GetComponent<Manager_GameDB_Quest>().Check_QuestData();
            IsReady = true;
        });
    }

    public void DebugLog(object obj)
    {
        Debug.Log(obj);
    }

    public void Open_Puzzle(DB_User_Puzzle_Info_Statistics data)
    {
        User.UseCoin_OpenPuzzle(data);
    }

    public void Create_Photo_Puzzle()
    {
        User.UseCoin_CreatePuzzle();
    }

    public void Set_StartGame(DB_GamePlayLog log)
    {
        User.User_Statistics.DBRef.RunTransaction(mutableData =>
        {
            GameDB.DBUtil.CountUp(mutableData, DBKEY.Play);
            return TransactionResult.Success(mutableData);
        });
        Write_Statistics(DBKEY.Play);
    }

    public void Set_EndGame(DB_GamePlayLog log)
    {
        DB_User_Puzzle_Info_Statistics dbPuzzle = User.Game_Statistics.GetCategory(log.Category).GetPuzzle(log.PuzzleIndex);
        // Read before the transactions below run, from S as it stands locally.
        dbPuzzle.IsFirstClear = dbPuzzle.S == 0;

        double playTime = log.PlayTime;
        dbPuzzle.Get_Slice(log.SliceCount).DBRef.RunTransaction(mutableData =>
        {
            // A best of 0 means no record yet. For example, with a best of 95.2, a play of 88.0
            // replaces it, while a play of 120 leaves it. Firebase may run this function again
            // with fresh data if the node changed meanwhile.
            double best = GameDB.DBUtil.GetDoubleValue(mutableData, DBKEY.BestRecord);
            if (best == 0 || playTime < best)
                mutableData.Child(DBKEY.BestRecord).Value = playTime;
            GameDB.DBUtil.CountUp(mutableData, DBKEY.Clear);
            return TransactionResult.Success(mutableData);
        });
        dbPuzzle.DBRef.RunTransaction(mutableData =>
        {
            GameDB.DBUtil.CountUp(mutableData, DBKEY.Success_Count);
            return TransactionResult.Success(mutableData);
        });
        User.User_Statistics.DBRef.RunTransaction(mutableData =>
        {
            GameDB.DBUtil.CountUp(mutableData, DBKEY.Clear);
            return TransactionResult.Success(mutableData);
        });
        User.Get_ClearCoin(dbPuzzle, log.SliceCount);
        Write_Statistics(DBKEY.Clear);
    }

    public void View_Reward_Video()
    {
        Write_Statistics(DBKEY.Reward_Video);
    }

    public void Write_User_Statistics_NewUser_Anomy()
    {
        Write_NewUser(DBKEY.NewUser_Anomy);
    }

    public void Write_User_Statistics_New_FacebookUser()
    {
        Write_NewUser(DBKEY.NewUser_Facebook);
    }

    // A new user's first login counts in its LC.
    void Write_NewUser(string key)
    {
        User.User_Statistics.DBRef.RunTransaction(mutableData =>
        {
            GameDB.DBUtil.CountUp(mutableData, DBKEY.Login_Count);
            return TransactionResult.Success(mutableData);
        });
        Write_Statistics(key);
    }

    public void Write_User_Statistics_GuestLinkUser_Facebook()
    {
        Write_Statistics(DBKEY.GuestLink_Facebook);
    }

    public void Write_Daily_User_Statistics_Login(Type_Login typeLogin, Game_Platform platform, bool isDayFirst, bool isMonthFirst, bool isCreate)
    {
        // Login_Count and the login type and platform names, as enum strings, are always counted.
        // The day, month and new-user keys are added only when their flags are true.
        List<string> keys = new List<string>() { DBKEY.Login_Count, typeLogin.ToString(), platform.ToString() };
        if (isDayFirst)
            keys.Add(DBKEY.Daily_LoginCount);
        if (isMonthFirst)
            keys.Add(DBKEY.Month_LoginCount);
        if (isCreate)
            keys.Add(DBKEY.NewUser);
        Write_Statistics(keys.ToArray());
    }

    // Counters of the day: ST/D/<yyyyMMdd>/<key>
    void Write_Statistics(params string[] keys)
    {
        string day = DB_ServerInfo.Instance.Access_ServerTime.ToString("yyyyMMdd");
        // All keys are counted in one transaction on the node for the server date in yyyyMMdd
        // form, so a given day's counts land together.
        RootRef.Child(DBKEY.Statistics + "/" + DBKEY.Daily + "/" + day).RunTransaction(mutableData =>
        {
            for (int i = 0; i < keys.Length; i++)
                GameDB.DBUtil.CountUp(mutableData, keys[i]);
            return TransactionResult.Success(mutableData);
        });
    }
}

/// <summary>
/// Carries a single int value for an event.
/// </summary>
public class DB_Valuechange_EventArgs : EventArgs
{
    public int intValue;

    public DB_Valuechange_EventArgs(int value)
    {
        intValue = value;
    }
}
