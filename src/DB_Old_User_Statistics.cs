// User statistics as the old DB (real/Users/<uid>/User_Statistics) kept them; copied into the new DB at login.
[System.Serializable]
public class DB_Old_User_Statistics
{
    public int Have_Coin = 0;
    public bool GetLinkReward = false;
    public int Login_Count = 0;
    public int Daily_LoginCount = 0;
    public int Continuous_LoginCount = 0;
    public int ReadNotice = 0;
    public int Create_Photo_Puzzle = 0;
    public int Play = 0;
    public int Clear = 0;
    public long Last_Login_Day_TimeStamp = 0;
    public long Last_Login_Month_TimeStamp = 0;
    public long Create_DateTime_TimeStamp = 0;
    public int First_ClearPuzzle = 0;
    public bool WriteDeviceLog = false;
}
