/*
 * Keeps one player's account record in the Firebase Realtime Database in sync with local objects.
 * The record holds a profile (User_Info), coin and login counters (User_Statistics) and per-puzzle
 * game statistics (Game_Statistics), all under "U/<UserID>". Login reads the profile node. If it
 * exists, login counters and day and month checks are updated. If not, Login looks under
 * "real/Users/<UserID>", copies that data into the new layout with renamed keys and calls Login
 * again, or else creates a fresh record. Coin rewards and purchases run as transactions on the
 * statistics node, whose ValueChanged listener overwrites the local fields and raises an event
 * when the coin count changes. Init must run before Login, and child references can only be built
 * after Login has set DBRef.
 */
using Firebase.Database;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Root of one player's record; owns the three child objects, and each of them builds its own
/// database reference from this object's DBRef.
/// </summary>
[System.Serializable]
public class DB_User
{
    #region member variable
    /// <summary>
    /// Set to true inside the Check_DayFirst transaction, and by the statistics listener when its
    /// first snapshot arrives.
    /// </summary>
    [System.NonSerialized]
    public bool IsLogin = false;
    /// <summary>
    /// Set only by Login_NewUser; Check_DayFirst reads it to grant starting coins and write the
    /// creation timestamp.
    /// </summary>
    [System.NonSerialized]
    public bool IsCreate = false;
    /// <summary>
    /// Assigned in Init and used for logging, the root reference, the notice version and statistics
    /// writes, so nearly every method needs Init to have run first.
    /// </summary>
    [System.NonSerialized]
    public Manager_GameDB Manager = null;
    /// <summary>
    /// Set in Check_DayFirst when the login type is one of the two Facebook link types.
    /// </summary>
    [System.NonSerialized]
    public bool IsFacebookLinkComplete = false;

    public string UserID = string.Empty;
    /// <summary>
    /// Assigned in Login as "U/" + UserID; the children's Init methods read it, so
    /// Set_DatabaseReference is only valid after Login has set it.
    /// </summary>
    public DatabaseReference DBRef = null;
    /// <summary>
    /// CheckDayFirst turns true once the Check_DayFirst transaction finishes; all three flags are
    /// reset to false at the start of each Check_DayFirst call.
    /// </summary>
    public bool CheckDayFirst = false;
    public bool IsDayFirst = false;
    public bool IsMonthFirst = false;

    public DB_UserInfo User_Info = new DB_UserInfo();
    public DB_New_User_Statistics User_Statistics = new DB_New_User_Statistics();
    public DB_User_Game_Statistics Game_Statistics = new DB_User_Game_Statistics();

    public Type_Login LoginType = Type_Login.None;
    #endregion //member variable

    #region public method
    /// <summary>
    /// Calls Release on the statistics objects before dropping them; for User_Statistics this
    /// unsubscribes its ValueChanged listener, which would otherwise keep updating a discarded
    /// object.
    /// </summary>
    public void Release()
    {
        User_Info = null;
        User_Statistics.Release();
        Game_Statistics.Release();
        User_Statistics = null;
        Game_Statistics = null;
    }

    /// <summary>
    /// Replaces the child objects with fresh ones whose DBRef fields stay null until
    /// Set_DatabaseReference runs.
    /// </summary>
    public void Init(Manager_GameDB manager, string userID)
    {
        Manager = manager;
        UserID = userID;
        User_Info = new DB_UserInfo();
        User_Statistics = new DB_New_User_Statistics();
        Game_Statistics = new DB_User_Game_Statistics();
    }

    /// <summary>
    /// Setting a node's value to null in a Firebase transaction removes the node and everything
    /// under it.
    /// </summary>
    public void Delete_Puzzle(DB_User_Puzzle_Info_Statistics dbPuzzle)
    {
        dbPuzzle.DBRef.RunTransaction(mutableData =>
        {
            mutableData.Value = null;
            return TransactionResult.Success(mutableData);
        });
    }

    void DebugLog(object obj)
    {
        Manager.DebugLog(obj);
    }

    /// <summary>
    /// The local check only requires a positive balance, while the price is 100; the transaction
    /// decides. For example, HC 50 passes here, becomes -50 inside the transaction and aborts,
    /// leaving the server unchanged.
    /// </summary>
    public void UseCoin_CreatePuzzle()
    {
        if (User_Statistics.HC > 0)
        {
            User_Statistics.DBRef.RunTransaction(mutableUserStatistics =>
            {
                // Firebase may rerun this handler when the server data changed meanwhile, so the
                // subtraction and counter increment are computed on the current server copy each
                // time.
                GameDB.DBUtil.AddValue(mutableUserStatistics, DBKEY.Have_Coin, -100);
                GameDB.DBUtil.CountUp(mutableUserStatistics, DBKEY.Create_Photo_Puzzle);
                int haveCoin = GameDB.DBUtil.GetIntValue(mutableUserStatistics, DBKEY.Have_Coin);
                int createPuzzle = GameDB.DBUtil.GetIntValue(mutableUserStatistics, DBKEY.Create_Photo_Puzzle);

                DebugLog("Open Puzzle : " + createPuzzle);
                // Created photo puzzles live in category 99 and are numbered from 990000: counter
                // 1 maps to 990000 and counter 3 to 990002, so the counter must already be
                // incremented here.
                int nPuzzle = 990000 + createPuzzle - 1;
                DebugLog("nPuzzle : " + nPuzzle);
                if (haveCoin >= 0)
                {
                    // Opening the puzzle is a separate transaction started from inside the coin
                    // handler, so it is not atomic with the coin deduction; writing true is
                    // idempotent if the handler reruns.
                    Game_Statistics.GetCategory(99).GetPuzzle(nPuzzle).DBRef.Child(DBKEY.Open).RunTransaction(mutablePuzzle =>
                    {
                        bool isOpen = System.Convert.ToBoolean(mutablePuzzle.Value);
                        DebugLog("db is open : " + isOpen);
                        if (isOpen)
                        {
                            DebugLog("already open");
                        }
                        else
                        {
                            DebugLog("Open Success");
                        }
                        // Open is set to true either way; the branch above only decides what gets
                        // logged.
                        mutablePuzzle.Value = true;
                        return TransactionResult.Success(mutablePuzzle);
                    });
                    return TransactionResult.Success(mutableUserStatistics);
                }

                return TransactionResult.Abort();
            });
        }
        else
        {
            DebugLog("Not have coin");
        }
    }

    /// <summary>
    /// The 200-coin transaction is only started here, and View_Reward_Video is called without
    /// waiting for it to commit.
    /// </summary>
    public void Get_Reward_Video_Coin()
    {
        Manager_Analytics.Event_String("VideoView_Rewarded");
        User_Statistics.DBRef.RunTransaction(mutableData =>
        {
            GameDB.DBUtil.AddValue(mutableData, DBKEY.Have_Coin, 200);
            return TransactionResult.Success(mutableData);
        });
        Manager.View_Reward_Video();
    }

    /// <summary>
    /// Writes only when the server's notice version is newer than the stored one, so reading an old
    /// notice again changes nothing.
    /// </summary>
    public void Read_Notice()
    {
        if (Manager.Notice.NoticeVersion > User_Statistics.RN)
        {
            User_Statistics.Read_Notice();
        }
    }

    /// <summary>
    /// The 500 coins and the GetLinkReward flag are written in one transaction, so they commit
    /// together or not at all.
    /// </summary>
    public void Get_Reward_Facebook_Link_Coin()
    {
        Manager_Analytics.Event_String("FacebookLink_Rewarded");
        User_Statistics.DBRef.RunTransaction(mutableData =>
        {
            GameDB.DBUtil.AddValue(mutableData, DBKEY.Have_Coin, 500);
            mutableData.Child(DBKEY.GetLinkReward).Value = true;
            return TransactionResult.Success(mutableData);
        });
    }

    /// <summary>
    /// Coins are a first-clear bonus plus a slice-based amount from Util.Get_ClearCoin. For
    /// example, a first clear of a category-99 puzzle gives 20 plus the slice amount, and any other
    /// category gives 100 plus it. IsFirstClear is read from the local puzzle object, not from the
    /// transaction data.
    /// </summary>
    public void Get_ClearCoin(DB_User_Puzzle_Info_Statistics dbPuzzle, int nSlice)
    {
        User_Statistics.DBRef.RunTransaction(mutableData =>
        {
            int resultCoin = 0;

            if (dbPuzzle.IsFirstClear)
            {
                if (dbPuzzle.Category == 99)
                {
                    resultCoin = 20;
                }
                else
                {
                    resultCoin = 100;
                }
                GameDB.DBUtil.CountUp(mutableData, DBKEY.First_ClearPuzzle);
            }

            resultCoin += Util.Get_ClearCoin(nSlice);

            GameDB.DBUtil.AddValue(mutableData, DBKEY.Have_Coin, resultCoin);
            return TransactionResult.Success(mutableData);
        });
    }

    public void Get_Reward_Week_Continuous_Login()
    {
        User_Statistics.DBRef.RunTransaction(mutableData =>
        {
            // The reward repeats every five consecutive days: CL 1 gives 100, CL 5 gives 400, and
            // CL 6 gives (6-1)%5+1 = 1, so 100 again. CL comes from the local field that
            // Check_DayFirst refreshes, not from the transaction data.
            int nRemain = (User_Statistics.CL - 1) % 5 + 1;
            int nResult = 0;
            // With CL 0, C# gives (-1)%5 = -1, so nRemain is 0; this guard keeps the reward at 0
            // in that case.
            if (User_Statistics.CL > 0)
            {
                switch (nRemain)
                {
                    case 1:
                        nResult = 100;
                        break;
                    case 2:
                        nResult = 150;
                        break;
                    case 3:
                        nResult = 200;
                        break;
                    case 4:
                        nResult = 250;
                        break;
                    case 5:
                        nResult = 400;
                        break;
                }
            }
            GameDB.DBUtil.AddValue(mutableData, DBKEY.Have_Coin, nResult);
            return TransactionResult.Success(mutableData);
        });
    }

    /// <summary>
    /// Costs 300 coins. The local checks skip the transaction when the balance is short or the
    /// puzzle is already open locally. The transaction re-checks the balance on server data and
    /// aborts if the result would be negative.
    /// </summary>
    public void UseCoin_OpenPuzzle(DB_User_Puzzle_Info_Statistics dbPuzzle)
    {
        if (User_Statistics.HC >= 300)
        {
            if (dbPuzzle.O)
            {
                DebugLog("Already Open");
                return;
            }

            User_Statistics.DBRef.RunTransaction(mutableUserStatistics =>
            {
                GameDB.DBUtil.AddValue(mutableUserStatistics, DBKEY.Have_Coin, -300);
                GameDB.DBUtil.CountUp(mutableUserStatistics, DBKEY.Open_Puzzle);
                int haveCoin = GameDB.DBUtil.GetIntValue(mutableUserStatistics, DBKEY.Have_Coin);
                int openPuzzle = GameDB.DBUtil.GetIntValue(mutableUserStatistics, DBKEY.Open_Puzzle);

                DebugLog(DBKEY.Have_Coin + " : " + haveCoin);
                if (haveCoin >= 0)
                {
                    // As in UseCoin_CreatePuzzle, opening runs as its own transaction, started
                    // from inside the coin handler.
                    dbPuzzle.DBRef.Child(DBKEY.Open).RunTransaction(mutablePuzzle =>
                    {
                        bool isOpen = System.Convert.ToBoolean(mutablePuzzle.Value);
                        if (isOpen)
                        {
                            DebugLog("Already open");
                        }
                        else
                        {
                            DebugLog("Open Success");
                        }
                        mutablePuzzle.Value = true;
                        return TransactionResult.Success(mutablePuzzle);
                    });
                    return TransactionResult.Success(mutableUserStatistics);
                }

                // Logs the local HC, which can differ from the server value that caused the abort.
                DebugLog("Need more coin : " + User_Statistics.HC);
                return TransactionResult.Abort();
            });
        }
        else
        {
            DebugLog("Not have coin");
        }
    }

    /// <summary>
    /// Each child's Init builds its reference from this object's DBRef, and User_Statistics.Init
    /// also attaches the value listener, so this must follow the DBRef assignment in Login.
    /// </summary>
    public void Set_DatabaseReference()
    {
        DebugLog("Set_DatabaseReference() start");
        User_Info.Init(this);
        User_Statistics.Init(this);
        Game_Statistics.Init(this);
        DebugLog("Set_DatabaseReference() end");
    }

    /// <summary>
    /// Saves the login type to local storage first. It then reads the profile node to choose
    /// between existing-user login, migration from the old location, or new-user creation.
    /// </summary>
    public void Login(Data_LoginInfo loginInfo)
    {
        DebugLog("Login!");
        LoginType = loginInfo.TypeLogin;
        Document.Instance.UserInfo.TypeLogin = LoginType;
        Document.Instance.Save_UserData();

        DBRef = Manager.RootRef.Child("U/" + UserID);

        DBRef.Child(DBKEY.User_Info).GetValueAsync().ContinueWith(taskUserAsync =>
        {
            // Every path through this method ends in one of three things: Login_ExistUser,
            // Login_NewUser, or another call to Login with the same loginInfo.
            if (taskUserAsync.IsCompletedSuccessfully)
            {
                //성공한 유저
                if (taskUserAsync.Result.Exists)
                {
                    DebugLog("새 DB에 있는 유저");
                    var dataUserInfo = taskUserAsync.Result;

                    // References must exist before Login_ExistUser, which writes through
                    // User_Info.DBRef and User_Statistics.DBRef.
                    Set_DatabaseReference();
                    Login_ExistUser(dataUserInfo, loginInfo.FBUserInfo);
                }
                else
                {
                    DatabaseReference oldRootRef = null;
                    // Old records live under a different root path and use long key names, so they
                    // are copied over rather than read in place.
                    oldRootRef = FirebaseDatabase.DefaultInstance.RootReference.Child("real/Users/" + UserID);
                    DebugLog("예전 DB 탐색");

                    oldRootRef.GetValueAsync().ContinueWith(taskOldUserAsync =>
                    {
                        if (taskOldUserAsync.IsCompletedSuccessfully)
                        {
                            //옛날 돈 정보를 옮겨와야한다.
                            if (taskOldUserAsync.Result.Exists)
                            {
                                DebugLog("예전 DB에서 찾음");
                                var snapOldUser = taskOldUserAsync.Result;

                                DB_Old_User_Statistics oldUserStatistics = new DB_Old_User_Statistics();
                                // Parses the old statistics block; Set_OldData then maps its long
                                // field names onto the short ones and sets VER to 130.
                                JsonUtility.FromJsonOverwrite(snapOldUser.Child(DBKEY.Old_User_Statistics).GetRawJsonValue(), oldUserStatistics);

                                User_Statistics.Set_OldData(oldUserStatistics);
                                // References are assigned by hand here because
                                // Set_DatabaseReference has not run in this branch, so no listener
                                // is attached yet.
                                User_Statistics.DBRef = DBRef.Child(DBKEY.User_Statistics);

                                // JsonUtility fills only the User_Info fields whose names match
                                // keys in the old JSON; other fields keep their current values.
                                JsonUtility.FromJsonOverwrite(snapOldUser.Child(DBKEY.Old_User_Info).GetRawJsonValue(), User_Info);
                                User_Info.DBRef = DBRef.Child(DBKEY.User_Info);

                                string gameStatisticsCopy = snapOldUser.Child(DBKEY.Old_Game_Statistics).GetRawJsonValue();

                                if (!string.IsNullOrEmpty(gameStatisticsCopy))
                                {
                                    // Renames keys by plain text replacement over the whole JSON
                                    // string, in this order. BestTimeUpdate is replaced before
                                    // BestTime, so the shorter pattern cannot split the longer
                                    // name first.
                                    gameStatisticsCopy = gameStatisticsCopy.Replace("TotalPlayTime", DBKEY.TotalPlayTime)
                                                .Replace("BestTimeUpdate", DBKEY.BestTimeUpdate)
                                                .Replace("BestTime", DBKEY.BestRecord)
                                                .Replace("ClearStar", DBKEY.ClearStar)
                                                .Replace("BestMaxSliceTime", DBKEY.BestMaxSliceTime)
                                                .Replace("Info", DBKEY.Info)
                                                .Replace("Slice", DBKEY.Slice)
                                                .Replace("Clear", DBKEY.Clear)
                                                .Replace("Play", DBKEY.Play)
                                                .Replace("Open", DBKEY.Open)
                                                .Replace("Category", DBKEY.Category);

                                    Game_Statistics.DBRef = DBRef.Child(DBKEY.Game_Statistics);

                                    DebugLog(gameStatisticsCopy);
                                    // Copies happen in sequence: game statistics, then user
                                    // statistics, then profile. Each step starts only after the
                                    // previous one succeeds, and every outcome ends in another
                                    // Login call.
                                    Game_Statistics.DBRef.SetRawJsonValueAsync(gameStatisticsCopy).ContinueWith(
                                        taskGameAsync =>
                                        {
                                            if (taskGameAsync.IsCompletedSuccessfully)
                                            {
                                                DebugLog("Game정보 복사 성공");

                                                // JsonUtility.ToJson writes public serializable
                                                // fields only, so the private LN is not part of this
                                                // write.
                                                User_Statistics.DBRef.SetRawJsonValueAsync(JsonUtility.ToJson(User_Statistics)).ContinueWith(taskDataAsync=>
                                                {
                                                    if (taskDataAsync.IsCompletedSuccessfully)
                                                    {
                                                        DebugLog("User Stat 정보 복사 성공");
                                                        var oldUserStaticSnap = snapOldUser.Child(DBKEY.Old_User_Info);
                                                        DB_UserInfo oldUserInfo = new DB_UserInfo();
                                                        // The old profile uses long child names, so each
                                                        // value is read by name and converted into the short
                                                        // fields before writing.
                                                        oldUserInfo.E = oldUserStaticSnap.Child("Email").Value.ToString();
                                                        oldUserInfo.CT = GameDB.DBUtil.ParseLong(oldUserStaticSnap.Child("Create_TimeStamp").Value);
                                                        oldUserInfo.ID = oldUserStaticSnap.Child("ID").Value.ToString();
                                                        oldUserInfo.N = oldUserStaticSnap.Child("Name").Value.ToString();
                                                        oldUserInfo.PV = oldUserStaticSnap.Child("Provider").Value.ToString();
                                                        oldUserInfo.UR = GameDB.DBUtil.ParseBool(oldUserStaticSnap.Child("UnRegist").Value);

                                                        // IsCompleted is also true for faulted tasks, so
                                                        // this step continues to Login whether or not the
                                                        // write succeeded.
                                                        User_Info.DBRef.SetValueAsync(oldUserInfo.ToDictionary()).ContinueWith(taskUserInfoAsync =>
                                                        {
                                                            if (taskUserInfoAsync.IsCompleted)
                                                            {
                                                                // 성공적
                                                                Manager_Analytics.Event_String("CopyNewDB");
                                                                DebugLog("User Info 정보 복사 성공 - 데이터는 보존한다.");
                                                                // The profile now exists at the new path, so this
                                                                // call takes the existing-user branch.
                                                                Login(loginInfo);

                                                            }
                                                            else
                                                            {
                                                                Login(loginInfo);
                                                            }
                                                        });
                                                    }
                                                    else
                                                    {
                                                        Login(loginInfo);
                                                    }
                                                });
                                            }
                                            else
                                            {
                                                Login(loginInfo);
                                            }
                                        });
                                }
                                else
                                {
                                    DebugLog("Game정보 없음");
                                    // Without old game statistics, only user statistics and the
                                    // raw old profile are written.
                                    User_Statistics.DBRef.SetValueAsync(User_Statistics.ToDictionary()).ContinueWith(
                                        taskDataAsync =>
                                        {
                                            if (taskDataAsync.IsCompletedSuccessfully)
                                            {
                                                User_Info.DBRef.SetRawJsonValueAsync(snapOldUser.Child(DBKEY.Old_User_Info).GetRawJsonValue()).ContinueWith(
                                                    taskUserInfoAsync =>
                                                    {
                                                        if (taskUserInfoAsync.IsCompletedSuccessfully)
                                                        {
                                                            // The old record is deleted only on this path, after
                                                            // both writes succeed.
                                                            oldRootRef.SetValueAsync(null); //old_user삭제
                                                            Login(loginInfo);
                                                        }
                                                        else
                                                        {
                                                            Login(loginInfo);
                                                        }
                                                    });
                                            }
                                            else
                                            {
                                                Login(loginInfo);
                                            }
                                        });
                                }
                            }
                            else
                            {
                                DebugLog("예전 DB에 없음 : 새유저");
                                // No record exists in either location, so a new one is created.
                                Login_NewUser(loginInfo.FBUserInfo);
                            }
                        }
                        else
                        {
                            DebugLog("컴플릿 못함 1");
                            // A failed read of the old location retries by calling Login again
                            // with the same info.
                            Login(loginInfo);
                        }
                    });
                }
            }
            else
            {
                DebugLog("컴플릿 못함 2");
                Login(loginInfo);
            }
        });
    }

    /// <summary>
    /// New User
    /// </summary>
    /// <param name="fbUserInfo"></param>
    private void Login_NewUser(Facebook_UserInfo fbUserInfo)
    {
        // Builds a fresh record from the defaults, writes it in one call, then runs the day check
        // with IsCreate set so starting coins are granted.
        DebugLog("Login_NewUser");
        // Anonymous users keep the Firebase user id; for Facebook it is overwritten with the
        // Facebook id below.
        User_Info.ID = UserID;

        if (LoginType == Type_Login.Facebook)
        {
            User_Info.E = fbUserInfo.email;
            User_Info.N = fbUserInfo.name;
            User_Info.ID = fbUserInfo.id;
            User_Info.PV = DBKEY.Facebook_User;
        }

        IsCreate = true;
        // Contains only profile and statistics; game statistics are not part of the initial write.
        Dictionary<string, object> dicData = ToDictionary();

        Dictionary<string, object> dicUserInfo = dicData[DBKEY.User_Info] as Dictionary<string, object>;
        dicUserInfo[DBKEY.Create_DateTime] = DB_ServerInfo.Instance.Access_ServerTime.ToString();
        // ServerValue.Timestamp is a placeholder that Firebase replaces with its own time when the
        // write is applied.
        dicUserInfo[DBKEY.Create_TimeStamp] = ServerValue.Timestamp;

        // SetValueAsync replaces the whole "U/<UserID>" node with this dictionary.
        DBRef.SetValueAsync(dicData).ContinueWith(taskNewUser =>
        {
            if (taskNewUser.IsCompletedSuccessfully)
            {
                // References and the statistics listener are set up only after the record exists.
                Set_DatabaseReference();
                if (LoginType == Type_Login.Anomymous)
                {
                    User_Info.PV = DBKEY.Anonymouse_User;
                    Manager.Write_User_Statistics_NewUser_Anomy();
                }
                else if (LoginType == Type_Login.Facebook)
                {
                    User_Info.PV = DBKEY.Facebook_User;
                    Manager.Write_User_Statistics_New_FacebookUser();
                }

                // With IsCreate true, this grants the starting coins and writes the creation
                // timestamp.
                Check_DayFirst();
            }
            else
            {
                DebugLog("taskNewUser fail");
            }
        });
    }

    /// <summary>
    /// Login Exist User
    /// </summary>
    /// <param name="userSnapShot"></param>
    /// <param name="fbUserInfo"></param>
    private void Login_ExistUser(DataSnapshot userSnapShot, Facebook_UserInfo fbUserInfo)
    {
        Dictionary<string, object> dicUpdate = new Dictionary<string, object>();

        // Loads the stored profile into the local object; NonSerialized fields such as DBRef are
        // untouched by JsonUtility.
        JsonUtility.FromJsonOverwrite(userSnapShot.GetRawJsonValue(), User_Info);

        // Link logins update the profile on the server first and only then continue to the
        // statistics step.
        if (LoginType == Type_Login.Facebook_Link_First || LoginType == Type_Login.Facebook_Link_Already)
        {
            Login_AnomyLinkFacebook(userSnapShot, fbUserInfo);
        }
        else
        {
            if (LoginType == Type_Login.Facebook)
            {
                // For a plain Facebook login, the Facebook details are set on the local object
                // only; this method does not write them back.
                User_Info.E = fbUserInfo.email;
                User_Info.N = fbUserInfo.name;
                User_Info.ID = fbUserInfo.id;
                User_Info.PV = DBKEY.Facebook_User;
            }

            Login_UserStatistics(userSnapShot);
        }
    }
    /// <summary>
    /// Writes the Facebook details over the stored profile, stamps the link time with a server
    /// timestamp, and records the link in statistics before continuing the normal login. On failure
    /// it only logs the exception, so Login_UserStatistics and Check_DayFirst are not reached.
    /// </summary>
    void Login_AnomyLinkFacebook(DataSnapshot userSnapShot, Facebook_UserInfo fbUserInfo)
    {
        DebugLog("Login Facebook");

        User_Info.E = fbUserInfo.email;
        User_Info.N = fbUserInfo.name;
        User_Info.ID = fbUserInfo.id;
        User_Info.PV = DBKEY.Facebook_User;

        var dicUpdate = User_Info.ToDictionary();
        dicUpdate[DBKEY.Link_TimeStamp] = ServerValue.Timestamp;

        // UpdateChildrenAsync changes only the listed keys and leaves other children of the
        // profile node as they are.
        User_Info.DBRef.UpdateChildrenAsync(dicUpdate).ContinueWith(taskUpdateUserInfo =>
        {
            if (taskUpdateUserInfo.IsCompletedSuccessfully)
            {
                DebugLog("Login_AnomyLinkFacebook taskUpdate complete");
                Manager.Write_User_Statistics_GuestLinkUser_Facebook();
                Login_UserStatistics(userSnapShot);
            }
            else
            {
                DebugLog("taskUpdate.Exception.Message : " + taskUpdateUserInfo.Exception.Message);
            }
        });
    }

    void Log_Dic(object dicObj, int depth = 0)
    {
        Dictionary<string, object> dic = dicObj as Dictionary<string, object>;
        foreach (var key in dic.Keys)
        {
            if (dic[key].GetType() == typeof(Dictionary<string, object>))
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < depth; i++)
                {
                    sb.Append("\t");
                }
                sb.Append(key);
                DebugLog(sb);
                Log_Dic(dic[key], depth + 1);
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < depth; i++)
                {
                    sb.Append("\t");
                }
                sb.AppendFormat("[{0}] : {1}", key, dic[key]);
                DebugLog(sb.ToString());
            }
        }
    }

    /// <summary>
    /// Runs one transaction on the statistics node that counts the first login of the day, updates
    /// the streak, grants creation rewards and marks the first login of the month. Afterwards it
    /// writes the daily statistics.
    /// </summary>
    public void Check_DayFirst()
    {
        DebugLog("Check_Dayfirst() : " + LoginType);

        IsDayFirst = false;
        IsMonthFirst = false;
        CheckDayFirst = false;

        if(Document.Instance.IsFirstInstall)
        {
            Document.Instance.IsFirstInstall = false;
        }

        User_Statistics.DBRef.RunTransaction(mutableData =>
        {
            // LT and MT are taken from the transaction data each time the handler runs, so the
            // local fields follow the server copy.
            User_Statistics.LT = GameDB.DBUtil.GetLongValue(mutableData, DBKEY.Last_Login_Day_TimeStamp);
            User_Statistics.MT = GameDB.DBUtil.GetLongValue(mutableData, DBKEY.Last_Login_Month_TimeStamp);

            var lastTime = GameDB.DBUtil.Get_DateTime(User_Statistics.LT);
            // LT 0 means no previous login is recorded. Otherwise a new day is detected by
            // comparing calendar dates from client time.
            if (lastTime.Date != DB_ServerInfo.Instance.Access_ClientTime.Date || User_Statistics.LT == 0)
            {
                IsDayFirst = true;
                GameDB.DBUtil.CountUp(mutableData, DBKEY.Daily_LoginCount);

                // Counts as a streak when the last login was exactly yesterday. For example, last
                // on the 10th and now the 11th adds one; last on the 8th resets to 1.
                if (lastTime.Date.AddDays(1) == DB_ServerInfo.Instance.Access_ClientTime.Date)//연속 로그인중
                {
                    GameDB.DBUtil.CountUp(mutableData, DBKEY.Continuos_LoginCount);
                }
                else
                {
                    mutableData.Child(DBKEY.Continuos_LoginCount).Value = 1;
                }
                // Copied locally so Get_Reward_Week_Continuous_Login can pick the streak reward.
                User_Statistics.CL = GameDB.DBUtil.GetIntValue(mutableData, DBKEY.Continuos_LoginCount);

                mutableData.Child(DBKEY.Last_Login_Day_TimeStamp).Value = DB_ServerInfo.Instance.ServerTimeStamp;
            }

            if (IsCreate)
            {
                // Starting coins are 200 for anonymous and 700 for Facebook accounts;
                // GetLinkReward starts true for Facebook accounts.
                if (LoginType == Type_Login.Anomymous)
                {
                    GameDB.DBUtil.UpdateValue(mutableData, DBKEY.Have_Coin, 200);
                    GameDB.DBUtil.UpdateValue(mutableData, DBKEY.DBSaveVersion, 130);
                    mutableData.Child(DBKEY.GetLinkReward).Value = false;
                }
                else if (LoginType == Type_Login.Facebook)
                {
                    GameDB.DBUtil.UpdateValue(mutableData, DBKEY.Have_Coin, 700);
                    GameDB.DBUtil.UpdateValue(mutableData, DBKEY.DBSaveVersion, 130);
                    mutableData.Child(DBKEY.GetLinkReward).Value = true;
                }
                mutableData.Child(DBKEY.Create_DateTime_TimeStamp).Value = DB_ServerInfo.Instance.ServerTimeStamp;
            }

            // The year is compared as well as the month, so a login in the same month of a
            // different year still counts as month-first; MT 0 also counts.
            if (GameDB.DBUtil.Get_DateTime(User_Statistics.MT).Month != DB_ServerInfo.Instance.Access_ClientTime.Month || GameDB.DBUtil.Get_DateTime(User_Statistics.MT).Year != DB_ServerInfo.Instance.Access_ClientTime.Year || User_Statistics.MT == 0)
            {
                IsMonthFirst = true;
                mutableData.Child(DBKEY.Last_Login_Month_TimeStamp).Value = DB_ServerInfo.Instance.ServerTimeStamp;
            }

            if (LoginType == Type_Login.Facebook_Link_Already || LoginType == Type_Login.Facebook_Link_First)
            {
                IsFacebookLinkComplete = true;
            }

            // Set inside the handler, so it becomes true as soon as the handler runs, before the
            // commit result is known.
            IsLogin = true;
            return TransactionResult.Success(mutableData);
        }).ContinueWith(task =>
        {
            // IsCompleted is true for finished tasks including faulted ones, so this branch runs
            // after any finished transaction.
            if (task.IsCompleted)
            {
                CheckDayFirst = true;
                Manager_Analytics.UserProperty_SetDay();
                DebugLog("Check_DayFirst : Success / " + IsDayFirst + ", " + IsMonthFirst + ", " + IsCreate);
                // The platform is passed as the fixed value Game_Platform.PlayGoogle.
                Manager.Write_Daily_User_Statistics_Login(LoginType, Game_Platform.PlayGoogle, IsDayFirst, IsMonthFirst, IsCreate);
            }
            else
            {
                DebugLog("Check_DayFirst : fail");
            }
        });
    }

    /// <summary>
    /// Login statistics
    /// </summary>
    /// <param name="userSnapShot"></param>
    private void Login_UserStatistics(DataSnapshot userSnapShot)
    {
        // Increments Login_Count and stamps the server update time in one transaction, then starts
        // Check_DayFirst once it finishes.
        DebugLog("Login_UserStatistics");

        User_Statistics.DBRef.RunTransaction(mutableData =>
        {
            GameDB.DBUtil.CountUp(mutableData, DBKEY.Login_Count);
            mutableData.Child(DBKEY.Update_TimeStamp).Value = ServerValue.Timestamp;
            return TransactionResult.Success(mutableData);
        }).ContinueWith(task =>
        {
            if (task.IsCompleted)
            {
                Check_DayFirst();
            }
        });
    }
    #endregion //public method

    #region server
    /// <summary>
    /// Used by Login_NewUser for the initial write; game statistics are not included.
    /// </summary>
    public Dictionary<string, object> ToDictionary()
    {
        Dictionary<string, object> dicData = new Dictionary<string, object>();

        dicData[DBKEY.User_Info] = User_Info.ToDictionary();
        dicData[DBKEY.User_Statistics] = User_Statistics.ToDictionary();

        return dicData;
    }
    #endregion //server
}

/// <summary>
/// Profile fields use short names matching the stored JSON, which FromJsonOverwrite relies on;
/// ToDictionary writes them under DBKEY names.
/// </summary>
[System.Serializable]
public class DB_UserInfo
{
    #region member variable
    [System.NonSerialized]
    public DB_User Parents = null;
    [System.NonSerialized]
    public DatabaseReference DBRef = null;
    [System.NonSerialized]
    public bool IsInit = false;

    /// <summary>
    /// Defaults describe an anonymous guest; Facebook logins overwrite PV, ID, N and E.
    /// </summary>
    public string PV = DBKEY.Anonymouse_User;
    public string ID = string.Empty;
    public string N = "Guest";
    public string E = string.Empty;
    public bool UR = false;
    /// <summary>
    /// 0 means unknown; ToDictionary omits the key in that case, so an update cannot overwrite a
    /// stored creation time with 0.
    /// </summary>
    public long CT = 0;
    #endregion //member variable

    #region public method
    /// <summary>
    /// Needs the parent's DBRef already set, otherwise the child reference cannot be built.
    /// </summary>
    public void Init(DB_User parents)
    {
        Parents = parents;
        DBRef = Parents.DBRef.Child(DBKEY.User_Info);
    }
    #endregion //public method

    #region server
    public Dictionary<string, object> ToDictionary()
    {
        Dictionary<string, object> dicData = new Dictionary<string, object>();

        dicData[DBKEY.ID] = ID;
        dicData[DBKEY.Name] = N;
        dicData[DBKEY.EMail] = E;
        dicData[DBKEY.Provider] = PV;
        dicData[DBKEY.UnRegist] = UR;

        if (CT != 0)
        {
            dicData[DBKEY.Create_TimeStamp] = CT;
        }

        return dicData;
    }
    #endregion //server
}

/// <summary>
/// Local mirror of the statistics node. Set_OldData shows what the short fields hold: coins (HC),
/// link reward flag (GLR), login and daily counts (LC, DC), streak (CL), read notice version (RN),
/// created puzzles (CP), first clears (FC), plays and clears (P, C), timestamps (LT, MT, CT) and
/// the device-log flag (DL).
/// </summary>
[System.Serializable]
public class DB_New_User_Statistics
{
    //upload
    #region member variable
    [System.NonSerialized]
    public DatabaseReference DBRef = null;
    [System.NonSerialized]
    public DB_User Parents = null;

    public int VER = 0;
    public int HC = 0;
    public bool GLR = false;
    public int LC = 0;
    public int DC = 0;
    public int CL = 0;
    public int RN = 0;
    public int CP = 0;
    public int FC = 0;

    /// <summary>
    /// Private, so neither reflection with the Public flag nor JsonUtility picks it up;
    /// ToDictionary adds it explicitly.
    /// </summary>
    private string LN = null;

    private int SK = 0;
    private int BG = 0;
    private bool FO = false; //플로팅
    public int P = 0;
    public int C = 0;
    public long LT = 0;
    public long MT = 0;
    public long CT = 0;
    public bool DL = false;

    [System.NonSerialized]
    public DB_Old_User_Statistics OldData = null;

    /// <summary>
    /// Starts at -1 so the first snapshot with any non-negative coin count raises the coin event.
    /// </summary>
    [System.NonSerialized]
    int prevHave_Coin = -1;
    #endregion //member variable

    #region event
    public event System.EventHandler<DB_Valuechange_EventArgs> ValueChanged;
    /// <summary>
    /// Raises ValueChanged; it is only called from DBRefChanged, and only when HC differs from the
    /// last seen value.
    /// </summary>
    protected virtual void OnValueChange_HaveCoin(DB_Valuechange_EventArgs e)
    {
        if (ValueChanged != null)
            ValueChanged(this, e);
    }
    #endregion //event

    #region public method
    /// <summary>
    /// RN is not set locally here; it updates when the listener receives the written value.
    /// </summary>
    public void Read_Notice()
    {
        DBRef.Child(DBKEY.Read_Notice).SetValueAsync(Parents.Manager.Notice.NoticeVersion);
    }
    /// <summary>
    /// Stores the floating-effect, skin and background choices in the local Document options and
    /// saves them; nothing is written to the database.
    /// </summary>
    public void Set_Option(float fVolume, float fEffect, bool isFloatingOption, string englishName, int nSkin, int nBackground)
    {
        Document.Instance.Option.IsFloatingEffect = isFloatingOption;
        Document.Instance.Option.SkinIndex = nSkin;
        Document.Instance.Option.BackgroundIndex = nBackground;

        Document.Instance.Save_Option(true);
    }
    #endregion //public method

    #region init & release
    /// <summary>
    /// Subscribes to the node's value changes; Release must be called to unsubscribe from the same
    /// reference.
    /// </summary>
    public void Init(DB_User parents)
    {
        Parents = parents;
        DBRef = Parents.DBRef.Child(DBKEY.User_Statistics);

        DBRef.ValueChanged += DBRefChanged;
    }

    /// <summary>
    /// Each snapshot overwrites the public fields whose names match its keys; keys missing from the
    /// snapshot leave fields unchanged. For example, with prevHave_Coin 200 and a new HC of 300,
    /// the event fires with 300 and 300 is remembered.
    /// </summary>
    private void DBRefChanged(object sender, ValueChangedEventArgs e)
    {
        JsonUtility.FromJsonOverwrite(e.Snapshot.GetRawJsonValue(), this);

        if (Parents.IsLogin == false)
        {
            Parents.IsLogin = true;
        }

        if (prevHave_Coin != HC)
        {
            OnValueChange_HaveCoin(new DB_Valuechange_EventArgs(HC));
            prevHave_Coin = HC;
        }
    }

    public void Release()
    {
        DBRef.ValueChanged -= DBRefChanged;
    }

    /// <summary>
    /// Lists only public int and string fields, so the long timestamps and bool flags are left out.
    /// </summary>
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();

        System.Reflection.FieldInfo[] fields = GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
        foreach (var f in fields)
        {
            if (f.FieldType == typeof(int) || f.FieldType == typeof(string))
            {
                sb.AppendFormat("[{0}] : {1}\n", f.Name, f.GetValue(this));
            }
        }

        return sb.ToString();
    }
    #endregion init & release

    #region server
    /// <summary>
    /// Picks public instance fields of type int, string, long or bool, using field names as keys.
    /// DBRef, Parents and OldData have other types and are excluded.
    /// </summary>
    public Dictionary<string, object> ToDictionary()
    {
        Dictionary<string, object> dicData = new Dictionary<string, object>();

        FieldInfo[] fields = GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
        // When LN is empty, it is filled from the English name option before being written.
        if (string.IsNullOrEmpty(LN))
        {
            LN = Document.Instance.Option.EnglishName;
        }

        foreach (var f in fields)
        {
            if (f.FieldType == typeof(int) || f.FieldType == typeof(string) || f.FieldType == typeof(long) || f.FieldType == typeof(bool))
            {
                dicData.Add(f.Name, f.GetValue(this));
            }
        }
        dicData.Add("LN", LN);

        return dicData;
    }

    /// <summary>
    /// Copies the old long-named statistics into the short fields; VER 130 matches the
    /// DBSaveVersion written for new users in Check_DayFirst.
    /// </summary>
    public void Set_OldData(DB_Old_User_Statistics d)
    {
        HC = d.Have_Coin;
        GLR = d.GetLinkReward;
        LC = d.Login_Count;
        DC = d.Daily_LoginCount;
        CL = d.Continuous_LoginCount;
        RN = d.ReadNotice;
        CP = d.Create_Photo_Puzzle;

        P = d.Play;
        C = d.Clear;
        LT = d.Last_Login_Day_TimeStamp;
        MT = d.Last_Login_Month_TimeStamp;
        CT = d.Create_DateTime_TimeStamp;

        FC = d.First_ClearPuzzle;
        DL = d.WriteDeviceLog;

        VER = 130;
    }
    #endregion //server
}

/// <summary>
/// The two link types send login through Login_AnomyLinkFacebook and set IsFacebookLinkComplete in
/// Check_DayFirst.
/// </summary>
public enum Type_Login
{
    None,
    Anomymous,
    Facebook,
    Facebook_Link_First,
    Facebook_Link_Already,
}
