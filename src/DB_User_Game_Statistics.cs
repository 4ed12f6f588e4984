/*
 * Keeps the user's category, puzzle and slice records. Init first makes an entry for each puzzle
 * that the server info counts, using ids of category × 10000 + n, plus an empty category 99. It
 * then reads the stored Category tree and fills slice records into the puzzles it matches. That
 * read is asynchronous, so slice data may arrive after Init has returned. GetCategory creates
 * categories on demand, while Get_Puzzle only looks them up.
 */
using System;
using System.Collections.Generic;
using Firebase.Database;
using Firebase.Extensions;

// The user's puzzles (GS): a category per server count (PL: index 0..99, 0 = none), plus 99 for photo puzzles (990000 + n, n < CP).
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

    /// <summary>
    /// Percentage of puzzles outside category 99 that have O set. For example, 3 of 12 gives 25.
    /// With no puzzles counted it returns 0 instead of dividing by zero.
    /// </summary>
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
        // Only indices 0 to 98 are read, because 99 is made separately below, and categories with
        // a zero count are skipped. For example, a count of 3 at index 2 makes puzzles 20000,
        // 20001 and 20002.
        for (int i = 0; i < listCount.Count && i < 99; i++)
        {
            if (listCount[i] == 0)
                continue;
            DB_User_Category_Statistics category = GetCategory(i);
            for (int n = 0; n < listCount[i]; n++)
            {
                category.GetPuzzle(i * 10000 + n);
            }
        }
        GetCategory(99);

        // What the user has: best times per slice, and the photo puzzles still kept (990000 + n, n < CP).
        DBRef.Child(DBKEY.Category).GetValueAsync().ContinueWithOnMainThread(task =>
        {
            // On failure it only logs, leaving the entries made above without slice data.
            if (!task.IsCompletedSuccessfully)
            {
                Parents.Manager.DebugLog("Game statistics fail : " + task.Exception);
                return;
            }
            foreach (DataSnapshot snapCategory in task.Result.Children)
            {
                foreach (DataSnapshot snapPuzzle in snapCategory.Children)
                {
                    int nPuzzle = int.Parse(snapPuzzle.Key);
                    DB_User_Puzzle_Info_Statistics puzzle = Get_Puzzle(nPuzzle);
                    // An unknown id is added only when it belongs to category 99, such as 990003,
                    // and the stored node has an Info child. Any other unknown id is skipped.
                    if (puzzle == null && nPuzzle / 10000 == 99 && snapPuzzle.Child(DBKEY.Info).Exists)
                        puzzle = GetCategory(99).GetPuzzle(nPuzzle);
                    if (puzzle == null)
                        continue;
                    foreach (DataSnapshot snapSlice in snapPuzzle.Child(DBKEY.Slice).Children)
                        puzzle.Get_Slice(int.Parse(snapSlice.Key)).ParseSnapshot(snapSlice);
                }
            }
        });
    }

    /// <summary>
    /// Releases each puzzle's slices before the puzzle itself, then empties both lists.
    /// </summary>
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
    }

    /// <summary>
    /// Searches linearly and creates and adds the category if it is missing, so the result is never
    /// null.
    /// </summary>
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

    /// <summary>
    /// Looks only in Puzzles and returns null when the id is absent.
    /// </summary>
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
