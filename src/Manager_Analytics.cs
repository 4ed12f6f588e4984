/*
 * Sends game events and user properties to Firebase Analytics through static wrappers. The values
 * are read at call time from Manager_GameDB's current user, Document, Manager_Game and
 * Manager_MainMenu. Awake only records the instance, and no static method here uses it, so the
 * wrappers rely on those managers being ready rather than on this component.
 */
using UnityEngine;
using GameDB;
using System;
using Firebase.Analytics;

public class Manager_Analytics : MonoBehaviour 
{
    public static Manager_Analytics Instance
    {
        get
        { 
            return m_this; 
        }
    }
    
    
	// Use this for initialization
	void Awake () 
    {
        m_this = this;
	}

    /// <summary>
    /// Logs a login with User_Info.PV under the sign-up-method name, then sets the Firebase user id
    /// to the user's UserID.
    /// </summary>
    public static void Event_Login()
    {
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLogin, new Parameter(FirebaseAnalytics.UserPropertySignUpMethod, Manager_GameDB.Instance.User.User_Info.PV));

        FirebaseAnalytics.SetUserId(Manager_GameDB.Instance.User.UserID);
    }

    public static void Event_SignUp()
    {
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventSignUp
           , new Parameter(
             FirebaseAnalytics.ParameterSignUpMethod, Manager_GameDB.Instance.User.User_Info.PV));
    }

    public static void Event_String(string eventName)
    {
        FirebaseAnalytics.LogEvent(eventName);
    }

    public static void Event_CreatePhoto()
    {
        FirebaseAnalytics.LogEvent(
      "Puzzle_Create",
      new Parameter("Count", Manager_GameDB.Instance.User.User_Statistics.CP)
      );
    }

    /// <summary>
    /// Reports an image share with the current game's Index as item id and the platform name.
    /// </summary>
    public static void Event_ShareImage()
    {
        FirebaseAnalytics.LogEvent(
            FirebaseAnalytics.EventShare,
            new Parameter(FirebaseAnalytics.ParameterContentType, "Image"),
            new Parameter(FirebaseAnalytics.ParameterItemId, Document.Instance.Current_PlayGame.Index),
            new Parameter("GamePlatform", Manager_Game.Instance.Platform.ToString()));
    }

    /// <summary>
    /// PlayTime is truncated by the int cast, e.g. 93.8 becomes 93; Event_ClearPuzzle does the
    /// same.
    /// </summary>
    public static void Event_LoadPuzzle(Data_Play_Game data)
    {
        FirebaseAnalytics.LogEvent(
            "Game_Load",
            new Parameter("Category", data.Category),
            new Parameter("Puzzle", data.Index),
            new Parameter("Slice", data.SliceCount),
            new Parameter("Time", (int)data.PlayTime)
            );
    }

    #region Use Event

    /// <summary>
    /// Sets four user properties: StartDays from the days since User_Statistics.CT, DailyLogin from
    /// User_Statistics.DC, ContinuosDays from CL as text, and LoginProvider from PV.
    /// </summary>
    public static void UserProperty_SetDay()
    {
        DateTime CreateDay = DBUtil.Get_DateTime(Manager_GameDB.Instance.User.User_Statistics.CT);
        DateTime Now = DB_ServerInfo.Instance.Access_ClientTime;

        TimeSpan timeDiff = Now - CreateDay;
        double day = timeDiff.TotalDays;

        string strUserPropertyValue = string.Empty;
        string strUserPropertyValueDailyLogin = string.Empty;

        // Each bucket is named after its lower bound: 10.5 days falls in 7 to under 15 and becomes
        // S7, while 400 days becomes S360.
        if (day < 3)
        {
            strUserPropertyValue = "S1";
        }
        else if (day < 7)
        {
            strUserPropertyValue = "S3";
        }
        else if (day < 15)
        {
            strUserPropertyValue = "S7";
        }
        else if (day < 30)
        {
            strUserPropertyValue = "S15";
        }
        else if (day < 60)
        {
            strUserPropertyValue = "S30";
        }
        else if (day < 120)
        {
            strUserPropertyValue = "S60";
        }
        else if (day < 180)
        {
            strUserPropertyValue = "S120";
        }
        else if (day < 360)
        {
            strUserPropertyValue = "S180";
        }
        else if (day >= 360)
        {
            strUserPropertyValue = "S360";
        }
        
        // Same bounds applied to DC with a P prefix, e.g. DC 45 gives P30.
        if (Manager_GameDB.Instance.User.User_Statistics.DC < 3)
        {
            strUserPropertyValueDailyLogin = "P1";
        }
        else if (Manager_GameDB.Instance.User.User_Statistics.DC < 7)
        {
            strUserPropertyValueDailyLogin = "P3";
        }
        else if (Manager_GameDB.Instance.User.User_Statistics.DC < 15)
        {
            strUserPropertyValueDailyLogin = "P7";
        }
        else if (Manager_GameDB.Instance.User.User_Statistics.DC < 30)
        {
            strUserPropertyValueDailyLogin = "P15";
        }
        else if (Manager_GameDB.Instance.User.User_Statistics.DC < 60)
        {
            strUserPropertyValueDailyLogin = "P30";
        }
        else if (Manager_GameDB.Instance.User.User_Statistics.DC < 120)
        {
            strUserPropertyValueDailyLogin = "P60";
        }
        else if (Manager_GameDB.Instance.User.User_Statistics.DC < 180)
        {
            strUserPropertyValueDailyLogin = "P120";
        }
        else if (Manager_GameDB.Instance.User.User_Statistics.DC < 360)
        {
            strUserPropertyValueDailyLogin = "P180";
        }
        else if (Manager_GameDB.Instance.User.User_Statistics.DC >= 360)
        {
            strUserPropertyValueDailyLogin = "P360";
        }

        FirebaseAnalytics.SetUserProperty(
         "DailyLogin",
         strUserPropertyValueDailyLogin);

        FirebaseAnalytics.SetUserProperty(
                 "ContinuosDays", Manager_GameDB.Instance.User.User_Statistics.CL.ToString());        //연속일수

        FirebaseAnalytics.SetUserProperty(
                 "StartDays",
                 strUserPropertyValue);        //시작일수

        FirebaseAnalytics.SetUserProperty(
                 "LoginProvider", //어떻게 들어왔는가 => 페북 인지 구글인지
                 Manager_GameDB.Instance.User.User_Info.PV);

    }

    /// <summary>
    /// Always logs Puzzle_Open. Categories below 99 also log a per-category event and an
    /// all-category event, carrying the open percentages of the parent and grandparent statistics.
    /// </summary>
    public static void Event_PuzzleOpen(DB_User_Puzzle_Info_Statistics data)
    {
        FirebaseAnalytics.LogEvent(
            "Puzzle_Open",
            new Parameter("Category", data.Category),
            new Parameter("Puzzle", data.Index));

        if (data.Category < 99)
        {
            // Category 5 gives Open_Category_05, and Index % 10000 keeps the last four digits,
            // e.g. 50012 becomes 12.
            FirebaseAnalytics.LogEvent(
                string.Format("Open_Category_{0:00}", data.Category),
                new Parameter("Index", data.Index % 10000),
                new Parameter("Percent", data.Parents.OpenPercent));

            FirebaseAnalytics.LogEvent(
                "Open_Category_ALL",
                new Parameter("Percent", data.Parents.Parents.OpenPercent));
        }
    }

    /// <summary>
    /// Logs the same parameters twice, once as Firebase's select-content event and once as
    /// Game_Start.
    /// </summary>
    public static void Event_StartPuzzle(Data_Play_Game data)
    {
        FirebaseAnalytics.LogEvent(
            FirebaseAnalytics.EventSelectContent,
            new Parameter("Category", data.Category),
            new Parameter("Puzzle", data.Index),
            new Parameter("Slice", data.SliceCount),
            new Parameter("From", Manager_MainMenu.Instance.PlayFrom)
            );

        FirebaseAnalytics.LogEvent(
            "Game_Start",
            new Parameter("Category", data.Category),
            new Parameter("Puzzle", data.Index),
            new Parameter("Slice", data.SliceCount),
            new Parameter("From", Manager_MainMenu.Instance.PlayFrom)
            );
    }

    public static void Event_ClearPuzzle(Data_Play_Game data)
    {
        FirebaseAnalytics.LogEvent(
            "Game_Clear",
                new Parameter("Category", data.Category),
                new Parameter("Index", data.Index),
                new Parameter("Slice", data.SliceCount),
                new Parameter("Time", (int)data.PlayTime)
            );
    }
    #endregion

    public static void Event_ShowCategory(int nCategory)
    {
        FirebaseAnalytics.LogEvent(
        FirebaseAnalytics.EventViewItemList, new Parameter(FirebaseAnalytics.ParameterItemCategory, nCategory));
    }

    /// <summary>
    /// A missing screen class is passed as null; any other object is passed as its ToString value.
    /// </summary>
    public static void Set_CurrentScreen(string screenName, object screenClass = null)
    {
        if (screenClass == null)
        {
            FirebaseAnalytics.SetCurrentScreen(screenName, null);
        }
        else
        {
            FirebaseAnalytics.SetCurrentScreen(screenName, screenClass.ToString());
        }
    }

    /// <summary>
    /// Backing field set by Awake; the last component to wake replaces any earlier one.
    /// </summary>
    private static Manager_Analytics m_this = null;
}
