/*
 * Fills the popular-puzzle list up to four entries and binds each puzzle image control to the
 * statistics of the puzzle at the same position in that list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;

public class Control_Favorite_Puzzles : MonoBehaviour {
	public List<Control_Puzzle_Category>	List_Puzzle_Images = new List<Control_Puzzle_Category>();
	
	public void Init() {
		int nTotalCount = @Manager_GameDB.Instance.List_PopularPuzzles.Count;

		int nPuzzleIndex = 0;
		// Each missing slot gets the lowest index not yet in the list. For example, [0, 2] gains 1
		// and then 3, because the while loop skips every index already present.
		for( int i = nTotalCount ; i < 4 ; i++) {	
			while( Manager_GameDB.Instance.List_PopularPuzzles.IndexOf(nPuzzleIndex) != -1) {
				nPuzzleIndex++;
			}
			Manager_GameDB.Instance.List_PopularPuzzles.Add(nPuzzleIndex);
		}
		
		for( int i = 0 ; i < List_Puzzle_Images.Count ; i++ ) {
			DB_User_Puzzle_Info_Statistics		pData = @Manager_GameDB.Instance.User.Game_Statistics.Get_Puzzle(@Manager_GameDB.Instance.List_PopularPuzzles[i]);

			List_Puzzle_Images[i].Init_Image(@Manager_MainMenu.Instance, pData, Type_Control_Category.FavoritePuzzle);
		}
	}

} // End of class Control_Favorite_Puzzles
