using System;
using System.Collections.Generic;
using Firebase.Database;

// The user's puzzles (GS): a category per server count, plus category 99 for photo puzzles (990000 + n, n < CP).
[Serializable]
public class DB_User_Game_Statistics
{
    [NonSerialized]
    public DB_User Parents = null;
    [NonSerialized]
    public DatabaseReference DBRef = null;
    [NonSerialized]
    public List<DB_User_Category_Statistics> Categories = new List<DB_User_Category_Statistics>();
    [NonSerialized]
    public List<DB_User_Puzzle_Info_Statistics> Puzzles = new List<DB_User_Puzzle_Info_Statistics>();
    [NonSerialized]
    int nPhotoCount = 0;

    public float OpenPercent
    {
        get
        {
            int nCount = 0;
            int nOpen = 0;
            for (int i = 0; i < Puzzles.Count; i++)
            {
                if (Puzzles[i].Category == 99)
                    continue;
                nCount++;
                if (Puzzles[i].O)
                    nOpen++;
            }
            return nCount == 0 ? 0 : nOpen * 100f / nCount;
        }
    }

    public void Init(DB_User parents)
    {
        Parents = parents;
        DBRef = Parents.DBRef.Child(DBKEY.Game_Statistics);

        List<int> listCount = DB_ServerInfo.Instance.PuzzleList;
        for (int i = 0; i < listCount.Count; i++)
        {
            DB_User_Category_Statistics category = GetCategory(i);
            for (int n = 0; n < listCount[i]; n++)
            {
                category.GetPuzzle(i * 10000 + n);
            }
        }
        GetCategory(99);

        Parents.User_Statistics.ValueChanged += OnValueChange_UserStatistics;
    }

    // HC and CP arrive here: photo puzzles made since (and still in the DB) join category 99.
    void OnValueChange_UserStatistics(object sender, DB_Valuechange_EventArgs e)
    {
        int nFrom = nPhotoCount;
        int nTo = Parents.User_Statistics.CP;
        if (nTo <= nFrom)
            return;
        nPhotoCount = nTo;

        DBRef.Child(DBKEY.Category + "/99").GetValueAsync().ContinueWith(task =>
        {
            for (int n = nFrom; n < nTo; n++)
            {
                if (task.Result.Child(string.Format("{0:000000}/{1}", 990000 + n, DBKEY.Info)).Exists)
                    GetCategory(99).GetPuzzle(990000 + n);
            }
        });
    }

    public void Release()
    {
        for (int i = 0; i < Puzzles.Count; i++)
        {
            for (int k = 0; k < Puzzles[i].Slices.Count; k++)
                Puzzles[i].Slices[k].Release();
            Puzzles[i].Release();
        }
        Puzzles.Clear();
        Categories.Clear();
        if (Parents != null)
            Parents.User_Statistics.ValueChanged -= OnValueChange_UserStatistics;
    }

    public DB_User_Category_Statistics GetCategory(int nCategory)
    {
        for (int i = 0; i < Categories.Count; i++)
        {
            if (Categories[i].Index == nCategory)
                return Categories[i];
        }

        DB_User_Category_Statistics category = new DB_User_Category_Statistics();
        category.Init(this, nCategory);
        Categories.Add(category);
        return category;
    }

    public DB_User_Puzzle_Info_Statistics Get_Puzzle(int nPuzzle)
    {
        for (int i = 0; i < Puzzles.Count; i++)
        {
            if (Puzzles[i].Index == nPuzzle)
                return Puzzles[i];
        }
        return null;
    }
}
