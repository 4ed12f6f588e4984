/*
 * One category of the user's puzzle statistics. None of its fields are serialized, so Init must
 * set the parent and index again after load. GetPuzzle returns a puzzle by index, or creates one
 * and adds it both here and to the parent's flat Puzzles list. OpenPercent counts the open ones.
 */
using System;
using System.Collections.Generic;

// One category of the user's puzzles (index 0.., 99 = photo puzzles).
[Serializable]
public class DB_User_Category_Statistics
{
    [NonSerialized]
    public DB_User_Game_Statistics Parents = null;
    [NonSerialized]
    public int Index = -1;
    [NonSerialized]
    public List<DB_User_Puzzle_Info_Statistics> Puzzles = new List<DB_User_Puzzle_Info_Statistics>();

    public float OpenPercent
    {
        get
        {
            if (Puzzles.Count == 0)
                return 0;
            // For example, 3 open out of 12 gives 25.
            return Puzzles.FindAll(o => o.O).Count * 100f / Puzzles.Count;
        }
    }

    public void Init(DB_User_Game_Statistics parents, int nIndex)
    {
        Parents = parents;
        Index = nIndex;
    }

    public DB_User_Puzzle_Info_Statistics GetPuzzle(int nPuzzle)
    {
        // Linear search by puzzle index; the first match wins.
        for (int i = 0; i < Puzzles.Count; i++)
        {
            if (Puzzles[i].Index == nPuzzle)
                return Puzzles[i];
        }

        DB_User_Puzzle_Info_Statistics puzzle = new DB_User_Puzzle_Info_Statistics();
        puzzle.Init(this, nPuzzle);
        if (puzzle.IsInclude)   // the free ones are open from the start
            puzzle.O = true;
        Puzzles.Add(puzzle);
        // Keeps the parent's flat list in step with this one. It throws NullReferenceException if
        // Init has not set Parents.
        Parents.Puzzles.Add(puzzle);
        return puzzle;
    }
}
