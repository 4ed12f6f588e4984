using System;

// The game being played: sent to the server at start and at clear, kept in Document.UserInfo.
[Serializable]
public class DB_GamePlayLog
{
    public int Category;
    public int PuzzleIndex;
    public int SliceCount;
    public float PlayTime;

    public DB_GamePlayLog()
    {
    }

    public DB_GamePlayLog(int category, int puzzleIndex, int sliceCount)
    {
        Category = category;
        PuzzleIndex = puzzleIndex;
        SliceCount = sliceCount;
    }
}
