using UnityEngine;
using System;
using System.Collections.Generic;

// The game's local data: options, user info and the current game with its pieces, as JSON files.
public class Document : MonoBehaviour
{
    const string File_UserInfo = "userinfo.json";
    const string File_Option = "option.json";
    const string File_Header = "playgame_header.json";
    const string File_Puzzles = "playgame_puzzles.json";
    const float SaveTime_Puzzles = 5.0f;     // seconds of play between saves of the pieces
    const int Interstitial_GameCount = 3;    // an interstitial every few games

    public Data_UserInfo UserInfo = new Data_UserInfo();
    public Data_Option Option = new Data_Option();
    public Data_Play_Game Current_PlayGame = new Data_Play_Game();

    public bool IsInit;
    public bool IsFirstInstall;
    public bool HavePrevGame;
    public bool IsLoadGame;
    public float fSaveTime;
    public int MenuCount;

    public List<int> List_Have_Thumb = new List<int>();
    public List<int> List_Have_Image = new List<int>();
    public List<int> List_Downloading_Thumb = new List<int>();
    public List<int> List_Downloading_Image = new List<int>();

    #region Singleton Class: Document
    private static Document m_this = null;
    public static Document Instance
    {
        get
        {
            return m_this;
        }
    }
    #endregion

    void Awake()
    {
        if (Instance != null)
            return;
        m_this = this;

        IsFirstInstall = !Manager_File.Exist(File_UserInfo);
        if (!IsFirstInstall)
            UserInfo = JsonUtility.FromJson<Data_UserInfo>(Manager_File.Load_String(File_UserInfo));
        if (Manager_File.Exist(File_Option))
            Option = JsonUtility.FromJson<Data_Option>(Manager_File.Load_String(File_Option));
        LoadHeader();

        IsInit = true;
    }

    void Update()
    {
        // Manager_Stage adds play time to fSaveTime: keep the pieces of an unfinished game on disk.
        if (fSaveTime >= SaveTime_Puzzles)
            SaveAllPuzzle();
    }

    // After login, first time in the main menu: one more play of the app.
    public void Init()
    {
        UserInfo.AppPlayCount++;
        Save_UserData();
    }

    public void Save_UserData()
    {
        Manager_File.Save_String(File_UserInfo, JsonUtility.ToJson(UserInfo));
    }

    // isForce: save now; else only when an option was marked changed (Option.IsUpdate).
    public void Save_Option(bool isForce)
    {
        if (!isForce && !Option.IsUpdate)
            return;
        Option.IsUpdate = false;
        Manager_File.Save_String(File_Option, JsonUtility.ToJson(Option));
    }

    #region Play game
    public void SaveHeader()
    {
        Manager_File.Save_String(File_Header, JsonUtility.ToJson(Current_PlayGame));
    }

    // The last game played: HavePrevGame when it is not cleared. Current_PlayGame is never null after it.
    public void LoadHeader()
    {
        fSaveTime = 0.0f;
        if (Manager_File.Exist(File_Header))
            Current_PlayGame = JsonUtility.FromJson<Data_Play_Game>(Manager_File.Load_String(File_Header));
        else
            Current_PlayGame = new Data_Play_Game();
        HavePrevGame = Current_PlayGame.Index != -1 && !Current_PlayGame.IsClear;
    }

    // Continue the previous game: its pieces, and it becomes the current game.
    public void LoadGame()
    {
        Data_Save_Puzzles save = JsonUtility.FromJson<Data_Save_Puzzles>(Manager_File.Load_String(File_Puzzles));
        Current_PlayGame.List_Puzzles = save.List_Puzzles;
        UserInfo.CurrentGame = new DB_GamePlayLog(Current_PlayGame.Category, Current_PlayGame.Index, Current_PlayGame.SliceCount);
        IsLoadGame = true;
    }

    // A new game's pieces are scattered: it becomes the saved game.
    public void SaveNewStage()
    {
        Data_StageInfo stageInfo = Manager_Stage.Instance.StageInfo;
        Current_PlayGame = new Data_Play_Game();
        Current_PlayGame.Index = stageInfo.Data_Puzzle.Index;
        Current_PlayGame.Category = stageInfo.Data_Puzzle.Category;
        Current_PlayGame.SliceCount = stageInfo.SliceCount;
        fSaveTime = 0.0f;
        SaveHeader();

        UserInfo.NewGameCount++;
        Save_UserData();
    }

    // Each piece's place on the board, with the header (play time).
    public void SaveAllPuzzle()
    {
        fSaveTime = 0.0f;
        Manager_Stage stage = Manager_Stage.Instance;
        // The board holds another game until SaveNewStage (the first second of a new game).
        if (stage.StageInfo == null || stage.StageInfo.Data_Puzzle.Index != Current_PlayGame.Index
            || stage.List_UnitTiles.Count != Current_PlayGame.SliceCount * Current_PlayGame.SliceCount)
            return;

        Data_Save_Puzzles save = new Data_Save_Puzzles();
        for (int i = 0; i < stage.List_UnitTiles.Count; i++)
        {
            Vector3 position = stage.List_UnitTiles[i].transform.localPosition;
            save.List_Puzzles.Add(new Data_Puzzle_Piece(position.x, position.y, stage.List_UnitTiles[i].IsPlaced));
        }
        Current_PlayGame.List_Puzzles = save.List_Puzzles;
        SaveHeader();
        Manager_File.Save_String(File_Puzzles, JsonUtility.ToJson(save));
    }

    // Called every minute of play.
    public void Update_Stage_Time(float fTime)
    {
        UserInfo.Time_AllStage += fTime;
        Save_UserData();
    }
    #endregion

    public void Delete_MyPhoto(DB_User_Puzzle_Info_Statistics data)
    {
        Manager_File.Delete("256_" + data.Name + ".jpg");
        Manager_File.Delete(Global.MaxTextureSize + "_" + data.Name + ".jpg");
        List_Have_Thumb.Remove(data.Index);
        List_Have_Image.Remove(data.Index);

        if (Current_PlayGame.Index == data.Index)
        {
            Manager_File.Delete(File_Header);
            Manager_File.Delete(File_Puzzles);
            LoadHeader();
        }
    }

    // Thumbnails bundled in Resources/256: the first puzzles of each category (DB_User_Puzzle_Info_Statistics.IsInclude).
    public bool IsPrevThumbImage(int nIndex)
    {
        return IsPrevThumbImage(nIndex / 10000, nIndex % 10000);
    }

    public bool IsPrevThumbImage(int nCategory, int nPuzzle)
    {
        return nCategory < 99 && nPuzzle < 4;
    }

    #region Admob
    public void Update_AdmobInterstital()
    {
        UserInfo.Admob_Interstitial_Count++;
        UserInfo.Admob_Game_Count = 0;
        Save_UserData();
    }

    public void Update_AdmobReward()
    {
        UserInfo.Admob_Reward_Count++;
        UserInfo.Admob_Game_Count = 0;
        Save_UserData();
    }

    // Asked when a game starts: true every few games since the last ad watched.
    public bool Check_Admob_InterstitialAdPlay()
    {
        UserInfo.Admob_Game_Count++;
        Save_UserData();
        return UserInfo.Admob_Game_Count >= Interstitial_GameCount;
    }
    #endregion
}

[Serializable]
public class Data_UserInfo
{
    public Type_Login TypeLogin = Type_Login.None;
    public DB_GamePlayLog CurrentGame = new DB_GamePlayLog();
    public List<int> List_Update_Puzzle = new List<int>();   // puzzles seen per category (New badge)
    public bool RateGame;
    public bool DontShowRateGame;
    public ConsentStatus ConsentStatus = ConsentStatus.None;
    public int BugFix = -1;
    public int LastCustomPhotoIndex;
    public int Quest_Version;

    public int AppPlayCount;
    public int GameCount;
    public int NewGameCount;
    public int View_MyPhoto_Ads_Count_A;
    public int Admob_Interstitial_Count;
    public int Admob_Reward_Count;
    public int Admob_Game_Count;    // games since the last ad watched

    public float Time_AllStage;     // seconds played
    [SerializeField]
    private long Ticks_AllMenu;     // JsonUtility keeps no TimeSpan
    public TimeSpan Time_AllMenu
    {
        get { return new TimeSpan(Ticks_AllMenu); }
        set { Ticks_AllMenu = value.Ticks; }
    }
}

[Serializable]
public class Data_Option
{
    public float Volume_BGM = 1.0f;
    public float Volume_Effect = 1.0f;
    public bool IsFloatingEffect = true;
    public string LaugnageCode = "en";
    public string EnglishName = "English";
    public int SkinIndex;
    public int BackgroundIndex;

    [NonSerialized]
    public bool IsUpdate;           // changed since the last save
}

[Serializable]
public class Data_Play_Game
{
    public int Index = -1;
    public int Category;
    public int SliceCount;
    public float PlayTime;
    public int HintCount;
    public int UseHintCount;
    public bool IsClear;

    [NonSerialized]
    public List<Data_Puzzle_Piece> List_Puzzles = new List<Data_Puzzle_Piece>();   // saved apart (LoadGame)
}

[Serializable]
public class Data_Puzzle_Piece
{
    public float PositionX;
    public float PositionY;
    public bool IsPlaced;

    public Data_Puzzle_Piece()
    {
    }

    public Data_Puzzle_Piece(float x, float y, bool isPlaced)
    {
        PositionX = x;
        PositionY = y;
        IsPlaced = isPlaced;
    }
}

[Serializable]
public class Data_Save_Puzzles
{
    public List<Data_Puzzle_Piece> List_Puzzles = new List<Data_Puzzle_Piece>();
}
