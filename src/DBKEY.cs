// Key names of the game server's DB (short keys keep the tree small).
public static class DBKEY
{
    // root
    public const string Server_Info = "SI";
    /// <summary>
    /// These are const, so each value is copied into callers at compile time. Changing one changes
    /// the path read and written on the server, and data stored under the old key is no longer
    /// found.
    /// </summary>
    public const string Notice = "N";
    public const string Statistics = "ST";

    // server info
    public const string PuzzleList = "PL";
    public const string GameVersion = "GV";
    public const string QuestVersion = "QV";
    public const string Special = "SP";
    /// <summary>
    /// DB_ServerInfo reads Special and Promotion into its fields SP and PI.
    /// </summary>
    public const string Promotion = "PI";

    // notice
    public const string Message = "M";
    public const string Version = "V";

    // user: U/<uid>/...
    public const string User_Info = "UI";
    public const string User_Statistics = "US";
    public const string Game_Statistics = "GS";

    // user info
    public const string ID = "ID";
    /// <summary>
    /// Name and Notice are both "N". They stay apart only because one is read under user info and
    /// the other at the root.
    /// </summary>
    public const string Name = "N";
    public const string EMail = "E";
    public const string Provider = "PV";
    public const string UnRegist = "UR";
    public const string Create_TimeStamp = "CT";
    public const string Create_DateTime = "CD";
    public const string Link_TimeStamp = "LK";
    /// <summary>
    /// These two hold whole words instead of short codes.
    /// </summary>
    public const string Anonymouse_User = "Anomy";
    public const string Facebook_User = "Facebook";

    // user statistics
    public const string DBSaveVersion = "VER";
    public const string Have_Coin = "HC";
    public const string GetLinkReward = "GLR";
    public const string Login_Count = "LC";
    public const string Daily_LoginCount = "DC";
    public const string Continuos_LoginCount = "CL";
    public const string Read_Notice = "RN";
    public const string Create_Photo_Puzzle = "CP";
    public const string First_ClearPuzzle = "FC";
    public const string Open_Puzzle = "OP";
    public const string Play = "P";
    public const string Clear = "C";
    public const string Last_Login_Day_TimeStamp = "LT";
    public const string Last_Login_Month_TimeStamp = "MT";
    /// <summary>
    /// This is the same "CT" as Create_TimeStamp; one is used under user info, the other under user
    /// statistics.
    /// </summary>
    public const string Create_DateTime_TimeStamp = "CT";
    public const string Update_TimeStamp = "UT";

    // game statistics: GS/CA/<00>/<000000>/I and GS/CA/<00>/<000000>/SL/<00>
    public const string Category = "CA";
    /// <summary>
    /// Info and Slice sit under a puzzle's path, as shown above.
    /// </summary>
    public const string Info = "I";
    public const string Slice = "SL";
    public const string Open = "O";
    public const string Success_Count = "S";
    public const string BestRecord = "R";
    public const string BestTimeUpdate = "BU";
    public const string BestMaxSliceTime = "BM";
    public const string TotalPlayTime = "TP";
    public const string ClearStar = "CS";

    // old DB: real/Users/<uid>/...
    public const string Old_User_Info = "User_Info";
    public const string Old_User_Statistics = "User_Statistics";
    public const string Old_Game_Statistics = "Game_Statistics";

    // statistics: ST/D/<yyyyMMdd>/...
    public const string Daily = "D";
    public const string Month_LoginCount = "MC";
    public const string NewUser = "NU";
    public const string NewUser_Anomy = "NA";
    public const string NewUser_Facebook = "NF";
    public const string GuestLink_Facebook = "GL";
    public const string Reward_Video = "RV";
}
