/*
 * Exercises Document's local save and load in-process. Each test resets the engine with a new data
 * folder and saves through one Document. Restart then clears the engine but keeps that folder, so
 * a newly made Document must read the files back. Stage_With_Pieces supplies the board tiles that
 * SaveAllPuzzle writes. The third test shows those pieces are written only when the stage's puzzle
 * index matches Current_PlayGame.Index.
 */
using UnityEngine;
using Xunit;

// The game's local data: what one Document saves, a fresh one reads back.
public class Tests_Document
{
    static Document Fresh_Document()
    {
        Document document = Game_Engine.Make<Document>("Document");
        // The Document must report IsInit straight after creation, before any frame is run.
        Assert.True(document.IsInit);
        return document;
    }

    static void Restart()
    {
        // The folder is read before the engine reset and set again after it, so the next Document
        // opens the files the previous one saved.
        string data = System.Environment.GetEnvironmentVariable("JIGSAW_DATA");
        UnityEngine.Engine.Reset();
        System.Environment.SetEnvironmentVariable("JIGSAW_DATA", data);
    }

    // A board of 2 x 2 pieces, as Manager_Stage holds them in a game of puzzle 30002.
    static Manager_Stage Stage_With_Pieces()
    {
        Manager_Stage stage = Game_Engine.Make_Stage();
        Engine.Run(() =>
        {
            stage.StageInfo = new Data_StageInfo();
            stage.StageInfo.SliceCount = 2;
            stage.StageInfo.Data_Puzzle = new DB_User_Puzzle_Info_Statistics();
            stage.StageInfo.Data_Puzzle.Index = 30002;
            // Four tiles at x = 0, 100, 200, 300 and y = 0, -10, -20, -30. Only tile 2 is marked
            // placed.
            for (int i = 0; i < 4; i++)
            {
                Unit_Tile tile = new GameObject("Tile " + i).AddComponent<Unit_Tile>();
                tile.transform.localPosition = new Vector3(i * 100, -i * 10, 0);
                tile.IsPlaced = i == 2;
                stage.List_UnitTiles.Add(tile);
            }
        });
        return stage;
    }

    [Fact]
    public void Saved_Options_User_Info_And_Unfinished_Game_Read_Back()
    {
        Game_Engine.Reset();
        Document document = Fresh_Document();
        Assert.True(document.IsFirstInstall);
        Assert.Equal(-1, document.UserInfo.BugFix);
        Assert.False(document.HavePrevGame);

        document.Option.Volume_BGM = 0.25f;
        document.Option.LaugnageCode = "ko";
        document.Option.SkinIndex = 1;
        document.Save_Option(true);
        document.UserInfo.TypeLogin = Type_Login.Facebook;
        document.UserInfo.List_Update_Puzzle.Add(14);
        document.UserInfo.Time_AllMenu += System.TimeSpan.FromMinutes(3);
        document.Save_UserData();

        // The stage's puzzle index 30002 matches Current_PlayGame.Index set next, which lets
        // SaveAllPuzzle write the tiles.
        Stage_With_Pieces();
        document.Current_PlayGame = new Data_Play_Game();
        document.Current_PlayGame.Index = 30002;
        document.Current_PlayGame.Category = 3;
        document.Current_PlayGame.SliceCount = 2;
        document.Current_PlayGame.PlayTime = 42.5f;
        document.SaveAllPuzzle();

        Restart();
        document = Fresh_Document();
        Assert.False(document.IsFirstInstall);
        Assert.Equal(0.25f, document.Option.Volume_BGM);
        Assert.Equal("ko", document.Option.LaugnageCode);
        Assert.Equal(1, document.Option.SkinIndex);
        Assert.Equal(Type_Login.Facebook, document.UserInfo.TypeLogin);
        Assert.Equal(new[] { 14 }, document.UserInfo.List_Update_Puzzle);
        Assert.Equal(System.TimeSpan.FromMinutes(3), document.UserInfo.Time_AllMenu);

        // HavePrevGame and PlayTime are checked before LoadGame. The puzzle index and the piece
        // list are checked only after it.
        Assert.True(document.HavePrevGame);
        Assert.Equal(42.5f, document.Current_PlayGame.PlayTime);
        document.LoadGame();
        Assert.True(document.IsLoadGame);
        Assert.Equal(30002, document.UserInfo.CurrentGame.PuzzleIndex);
        Assert.Equal(4, document.Current_PlayGame.List_Puzzles.Count);
        // Tile 3 comes back at its saved 300, -30, and of tiles 1 and 2 only tile 2 is placed,
        // matching the stage built above.
        Assert.Equal(300, document.Current_PlayGame.List_Puzzles[3].PositionX);
        Assert.Equal(-30, document.Current_PlayGame.List_Puzzles[3].PositionY);
        Assert.True(document.Current_PlayGame.List_Puzzles[2].IsPlaced);
        Assert.False(document.Current_PlayGame.List_Puzzles[1].IsPlaced);
    }

    [Fact]
    public void A_Cleared_Game_Is_No_Previous_Game()
    {
        Game_Engine.Reset();
        Document document = Fresh_Document();
        document.Current_PlayGame.Index = 20001;
        document.Current_PlayGame.IsClear = true;
        // Only the header is saved here. Because it is marked IsClear, the next Document offers no
        // previous game.
        document.SaveHeader();

        Restart();
        Assert.False(Fresh_Document().HavePrevGame);
    }

    [Fact]
    public void Pieces_Of_Another_Game_On_The_Board_Are_Not_Saved_Over_The_Previous_Game()
    {
        Game_Engine.Reset();
        Document document = Fresh_Document();
        Stage_With_Pieces();
        document.Current_PlayGame.Index = 10005;
        document.Current_PlayGame.SliceCount = 2;
        document.SaveAllPuzzle();
        // The board holds puzzle 30002 while the current game is 10005, so no piece file may
        // appear.
        Assert.False(Manager_File.Exist("playgame_puzzles.json"));
    }
}
