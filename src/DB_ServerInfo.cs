/*
 * Holds the server info node: the list of puzzle counts per category, the game and quest versions,
 * SP and PI. Set_Data replaces every field from an SI snapshot, and any missing key reads as 0.
 * Both clock properties read the device clock.
 */
using System;
using System.Collections.Generic;
using Firebase.Database;

// The server's own data (SI): puzzle counts per category, versions, special event (SP), promotion index (PI); and the clock.
public class DB_ServerInfo
{
    public static DB_ServerInfo Instance
    {
        get
        {
            return m_this;
        }
    }
    /// <summary>
    /// Created when the type is initialized, so Instance is never null.
    /// </summary>
    private static DB_ServerInfo m_this = new DB_ServerInfo();

    public List<int> PuzzleList = new List<int>();
    public int GameVersion = 0;
    public int QuestVersion = 0;
    public int SP = 0;
    public int PI = 0;

    public DateTime Access_ClientTime
    {
        get
        {
            return DateTime.Now;
        }
    }

    public DateTime Access_ServerTime
    {
        get
        {
            // Goes through UTC milliseconds back to local time, so it matches Access_ClientTime to
            // the millisecond.
            return GameDB.DBUtil.Get_DateTime(ServerTimeStamp);
        }
    }

    public long ServerTimeStamp
    {
        get
        {
            // Computed from the device's UTC clock.
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }

    public int Get_GameVersion()
    {
        return GameVersion;
    }

    public void Set_Data(DataSnapshot snap)
    {
        // Cleared first so that a second read does not append to the first; counts follow the
        // snapshot's child order.
        PuzzleList.Clear();
        foreach (DataSnapshot snapCount in snap.Child(DBKEY.PuzzleList).Children)
        {
            PuzzleList.Add((int)GameDB.DBUtil.ParseLong(snapCount.Value));
        }
        GameVersion = GameDB.DBUtil.GetIntValue(snap, DBKEY.GameVersion);
        QuestVersion = GameDB.DBUtil.GetIntValue(snap, DBKEY.QuestVersion);
        SP = GameDB.DBUtil.GetIntValue(snap, DBKEY.Special);
        PI = GameDB.DBUtil.GetIntValue(snap, DBKEY.Promotion);
    }
}
