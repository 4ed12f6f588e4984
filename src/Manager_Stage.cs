/*
 * Runs one puzzle stage: it loads the puzzle picture, builds a grid of tile objects from packed
 * sprite rectangles, scatters them to both sides or restores saved positions, then turns touches
 * into picking up, dropping, snapping and joining tiles until no tile is left unplaced. State
 * gates everything: LateUpdate does gameplay work only in State_Stage.Play, and loading, ads,
 * pause and clear move it between states. The start path runs StartGame, then Process_Start, then
 * Make_SliceSprite, then either LoadGame_CheckTilePosition for a saved game or Set_FirstPosition
 * for a new one. Joined tiles share one List<Unit_Tile> object that each member and
 * List_LinkedTiles both reference, and Add_LinkedTile merges these lists. ReleaseStage tears the
 * stage down and hands control back to the main menu.
 */
using System;
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GoogleMobileAds.Api;

using VoxelBusters.NativePlugins;

/// <summary>
/// Stage lifecycle values. LateUpdate returns early in every state but Play, and Escape acts only
/// in Play, Pause and Clear_End.
/// </summary>
public enum State_Stage
{
	None,
	/// <summary>
	/// Set while an interstitial is showing; Set_FirstPosition waits for the state to change away
	/// from this value before scattering tiles.
	/// </summary>
	ShowAD_Start,
	ShowAD_Stack,
	/// <summary>
	/// GetReward and GetReward_Fail set this value; LateUpdate turns it into Play only when a saved
	/// game was loaded.
	/// </summary>
	ShowAD_End,
	Loading,
	Play,
	Pause,
	Move_TileSet,
	MovePieceView,
	PiecesAlign,
	Clear_Start,
	Clear_End,
	Exit,
};

/// <summary>
/// Single stage controller reached through Instance. Awake hides the object, and coroutines start
/// only on active objects, so it must be active again before StartGame runs.
/// </summary>
public class Manager_Stage : MonoBehaviour
{
	public UnityEngine.UI.Button Button_AutoClear = null;
	public AdMob_NativeAdvanced NativeAD_Clear = null;
	public AdMob_NativeAdvanced NativeAD_LargePause = null;
	public TestCamera TestCam = null;
	public Control_Stage_Clear Control_StageClear = null;
	public Control_Floatting_Preview Control_Floatting = null;
	public RawImage Image_Preview = null;
	public Text[] Text_Debug = null;
	public Button Button_Setting = null;
	public CameraWalk Control_CameraWork = null;
	/// <summary>
	/// One Data_Touch per active fingerId; Get_Touch adds entries and the end of
	/// CheckMultiTouchState removes those whose touch ended or was cancelled.
	/// </summary>
	public List<Data_Touch> List_DataTouches = new List<Data_Touch>();
	public RawImage Image_Stage_Background = null;
	public Transform Root_Tiles = null;
	public Texture2D Texture_Source = null;
	public Data_StageInfo StageInfo = null;
	public bool IsMakeRandomMask = false;
	public Texture2D Texture_Pack = null;
	public State_Stage State = State_Stage.None;
	public Canvas Canvas_StageRoot = null;
	public RectTransform RectTrans_StageRoot = null;
	public GameObject Obj_Game_Root = null;

	public GameObject Obj_Panel_Clear = null;
	public RectTransform RectTrans_Panel_Clear = null;
	public GameObject Obj_Frame_GameClear = null;
	public GameObject Obj_Image_Logo = null;

	/// <summary>
	/// Snap offsets used by Check_TilePosition: a neighbour's facing edge is measured fSliceHalf
	/// from its centre, and a snapped neighbour is moved fSliceSize away from the held tile.
	/// </summary>
	public float fSliceSize = 0.0f;
	public float fSliceDouble = 0.0f;
	public float fSliceHalf = 0.0f;
	/// <summary>
	/// Registry of joined groups. Each inner list is the same object held by every member's
	/// List_LinkedTiles, so a change through either reference is seen by both.
	/// </summary>
	public List<List<Unit_Tile>> List_LinkedTiles = new List<List<Unit_Tile>>();

	public Canvas[] List_Canvas;
	public Image Panel_Loading = null;
	public Text Text_LoadingDesc = null;
	public MyProgressText Progress_Loading = null;
	public float fPlayTime = 0.0f;
	public Text Text_Hint = null;
	public bool IsUIDrag = false;
	/// <summary>
	/// Snap radius, set in Process_Start to half of Half_Sliced_Size; for example Sliced_Size 100
	/// gives Half 50 and radius 25, which Check_TilePosition widens to 32.5 when the floating
	/// effect option is on.
	/// </summary>
	public float CheckRadius = 0.0f;
	public GameObject Obj_Root_Pause = null;
	public GameObject Obj_Panel_Pause = null;

	/// <summary>
	/// Side-block mode flag flipped by ShowSideBlock; while true, only edge tiles and joined tiles
	/// stay in List_ShowTiles.
	/// </summary>
	bool IsShowSideBlock = false;
	public Data_Mask_TextureInfo m_TextureInfo = null;
	public List<RectInt>[] List_TreeRects = null;

	public Camera Camera_Game = null;
	/// <summary>
	/// Grid indexed [LineX, LineY], filled only while Make_SliceSprite wires neighbours and then
	/// set to null; later lookups go through Find_TileXY.
	/// </summary>
	public Unit_Tile[,] Arr_UnitTiles = null;
	bool isShowSetup = false;
	public GameObject Obj_Setup = null;
	bool isShowPreivew = false;
	public Unit_Tile Last_Selected_Target = null;
	/// <summary>
	/// Deferred request from RefreshOrder, consumed by LateUpdate in the next Play frame.
	/// </summary>
	bool UpdateOrder = false;
	public Button Button_Share = null;
	public Button Button_Exit = null;
	public List<Unit_Tile>[] List_MyUnitTrees = null;
	/// <summary>
	/// Countdown reduced in LateUpdate in every state and clamped at zero; the scatter routines set
	/// it to 1 and wait that long before saving.
	/// </summary>
	public float fLeftRandomMoveTime = 0.3f;
	public float Distance_Touch = 0.0f;
	public float Distance_Touch_First = 0.0f;
	public int MaxPuzzleFrameSize = 1;
	public int Texture_Size = -1;
	public int Sliced_Size = -1;
	/// <summary>
	/// Cache for Half_Sliced_Size, where -1 means not yet computed; ReleaseStage resets it, so
	/// Sliced_Size must hold the new stage's value before the first read.
	/// </summary>
	int m_Half_Sliced_Size = -1;

	public List<Data_Mask_TextureInfo> List_DataMaskTextures = new List<Data_Mask_TextureInfo>();
	public List<Sprite> List_Sprites = new List<Sprite>();

	/// <summary>
	/// Tiles not yet placed; Check_Clear_Game treats an empty list as the puzzle being solved.
	/// </summary>
	public List<Unit_Tile> List_LeftTiles = new List<Unit_Tile>();
	/// <summary>
	/// Tiles currently held by a finger; Set_SelectedTarget keeps it free of duplicates and a
	/// non-empty list blocks map control.
	/// </summary>
	public List<Unit_Tile> List_Selected_Targets = new List<Unit_Tile>();
	/// <summary>
	/// Tiles that touches and hints can reach; in side-block mode it holds only unplaced edge tiles
	/// and joined tiles, and otherwise a copy of List_LeftTiles.
	/// </summary>
	public List<Unit_Tile> List_ShowTiles = new List<Unit_Tile>();

	/// <summary>
	/// Reset in Process_Start, then scaled by 4 / SliceCount; for example 8 slices turn 32 into 16
	/// and the shadow height of 5 into 2.5.
	/// </summary>
	public float MoveHeight = 32.0f;
	public float ShadowHeight = 5.0f;
	public int SliceDouble = -1;
	/// <summary>
	/// List_Rects and List_TileInfo are parallel: entry i of each describes tile i, and
	/// List_UnitTiles gets tile i at the same index.
	/// </summary>
	public List<RectInt> List_Rects = new List<RectInt>();
	public List<TileInfo> List_TileInfo = new List<TileInfo>();
	public List<Unit_Tile> List_UnitTiles = new List<Unit_Tile>();
	public int MaxRandomX = 1180;
	public int MaxRandomY = 670;
	/// <summary>
	/// Scatter spacing as a multiple of Sliced_Size; it also sets how many rows fit in one scatter
	/// column.
	/// </summary>
	public float RandomGap = 1.2f;
	/// <summary>
	/// Indexed by SliceCount to give the scatter start x. Its 22 entries cover SliceCount 0 to 21,
	/// and the first four are zero.
	/// </summary>
	int[] arr_randommove_gap = new int[]{0,0,0,0,
                                    722+30,
                                    694+31,
                                    664+31,
                                    647+29,
                                    634+30,
                                    622+30,
                                    611+29,
                                    607+30,
                                    595+29,
                                    592+29,
                                    588+29,
                                    586+29,
                                    583+29,
                                    580+29,
                                    579+28,
                                    576+28,
                                    574+28,
                                    572+29
                                    };

	public Touch_State CurrentTouch = Touch_State.None;
	public Touch_State PrevTouch = Touch_State.None;
	public List<int> List_UpdateTiles = new List<int>();
	/// <summary>
	/// Back-to-front order list; RefreshOrder gives each tile its index here as Order, so moving a
	/// tile to the end gives it the highest Order.
	/// </summary>
	public List<Unit_Tile> List_OrderTiles = new List<Unit_Tile>();
    /// <summary>
    /// Set in Awake; read by Instance and inside CheckMultiTouchState.
    /// </summary>
    private static Manager_Stage m_this = null;

	public static Manager_Stage Instance
	{
		get
		{
			return m_this;
		}
	}
	
	/// <summary>
	/// True only in Play with no held tile and no UI drag; CheckMultiTouchState requires it before
	/// a double tap resets the camera.
	/// </summary>
	public bool CanMapControl
	{
		get
		{
			if (State == State_Stage.Play && IsHaveSelectedTarget == false && IsUIDrag == false)
			{
				return true;
			}
			else
				return false;
		}
	}

	/// <summary>
	/// Each assignment writes the value to the current game and saves the header at once.
	/// </summary>
	public int HintCount
	{
		get
		{
			return Document.Instance.Current_PlayGame.HintCount;
		}
		set
		{
			Document.Instance.Current_PlayGame.HintCount = value;
			Document.Instance.SaveHeader();
		}
	}

	public int UseHintCount
	{
		get
		{
			return Document.Instance.Current_PlayGame.UseHintCount;
		}
		set
		{
			Document.Instance.Current_PlayGame.UseHintCount = value;
			Document.Instance.SaveHeader();
		}
	}
	/// <summary>
	/// Tears the stage down in order. It sets Exit, saves, fades in the loading panel and closes
	/// pause and setup. It asks every tile to release and waits 0.3 s, then destroys sprites, tiles
	/// and textures, reactivates the menu and swaps camera tags. Last it deactivates itself and
	/// frees unused assets.
	/// </summary>
	IEnumerator ReleaseStage()
	{
        m_Half_Sliced_Size = -1;
		Text_LoadingDesc.text = string.Empty;
		Progress_Loading.Value = 0;
		Progress_Loading.gameObject.SetActive(false);
		Control_Floatting.Reset();
		Document.Instance.Save_Option(false);

		State = State_Stage.Exit;
        List_Canvas[2].gameObject.SetActive(true);
        Document.Instance.SaveAllPuzzle();
        iTween.FadeTo(Panel_Loading.gameObject, 1.0f, 0.3f);
		AdMob.Instance.Show_Bottom_Banner(false);
		if (Obj_Panel_Pause.gameObject.activeSelf == true)
		{
			// Passing the current state, which is Exit, closes the pause panel and restores
			// timeScale to 1 without returning to Play; the WaitForSeconds below would not finish
			// while timeScale is 0.
			yield return Process_Resume(State);
		}
        if (isShowSetup)
        {
            OnClick_Setup();
        }
        for (int i = 0; i < List_UnitTiles.Count; ++i)
        {
            List_UnitTiles[i].Set_Next_State(Unit_State.Release);
        }
        // Gives each tile 0.3 s to act on its Release state before Reset_Stage destroys it.
        yield return new WaitForSeconds(0.3f);
        yield return 0;
        Obj_Frame_GameClear.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        Obj_Image_Logo.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        {
            Texture_Source = null;
            for (int i = 0; i < List_Sprites.Count; ++i)
            {
                Destroy(List_Sprites[i]);
                List_Sprites[i] = null;
            }

            List_Sprites.Clear();
        }

        // Runs after the sprite loop, so Reset_Stage finds List_Sprites already empty.
        Reset_Stage();

        DestroyImmediate(Texture_Pack);
        Texture_Pack = null;
        Texture_Source = null;
        Manager_Downloader.Instance.Release_Texture_Image(StageInfo.Data_Puzzle);

        Manager_Game.Instance.CheckMemory("Exit Stage");
        Manager_MainMenu.Instance.gameObject.SetActive(true);

        Manager_MainMenu.Instance.Camera_Menu.gameObject.SetActive(true);
		// Camera.main looks up the "MainCamera" tag, so the menu camera takes the tag and the game
		// camera is renamed "Sub".
		Manager_MainMenu.Instance.Camera_Menu.gameObject.tag = "MainCamera";
		Manager_MainMenu.Instance.Init();
		
		Camera_Game.tag = "Sub";
		// Deactivating this object stops its coroutines at their next yield; no yield follows, so
		// the unload, collection and music calls still run.
		gameObject.SetActive(false);
		
		Resources.UnloadUnusedAssets();
		System.GC.Collect();

		Manager_MainMenu.Instance.PlayBGM();
	}

	void Awake()
	{
		m_this = this;
		RectTrans_Panel_Clear = Obj_Panel_Clear.GetComponent<RectTransform>();
		gameObject.SetActive(false);
		Button_AutoClear.gameObject.SetActive(false);
	}

	/// <summary>
	/// Returns early when already paused. It sets timeScale to 0, which is why both tweens pass
	/// ignoretimescale; the pause root pops from 0.2 scale to 1 with easeOutBack, and the setup
	/// panel slides back closed.
	/// </summary>
	public void OnClick_Pause()
	{
		if (State == State_Stage.Pause)
		{
			return;
		}

        Screen.sleepTimeout = SleepTimeout.SystemSetting;
		Manager_Analytics.Set_CurrentScreen("Game", "Pause");
		AdMob.Instance.Show_Bottom_Banner(true);
		State = State_Stage.Pause;
        Obj_Panel_Pause.gameObject.SetActive(true);
		Obj_Root_Pause.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
		iTween.MoveTo(Obj_Setup, iTween.Hash("position", new Vector3(0, 0, 0), "time", 1.0f, "ignoretimescale", true));
		isShowSetup = false;
		Time.timeScale = 0.0f;
		iTween.ScaleTo(Obj_Root_Pause, iTween.Hash("scale", Vector3.one, "time", 0.5f, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutBack));
	}

	public void OnClick_Button_Resume()
	{
		Document.Instance.Save_Option(false);
        AdMob.Instance.Show_Bottom_Banner(false);
		StartCoroutine(Process_Resume(State_Stage.Play));
    }

	/// <summary>
	/// Runs the pause root's shrink tween and waits on real time, because timeScale is still 0
	/// here. Only after the panel is hidden does it set the target state and restore timeScale to
	/// 1.
	/// </summary>
	IEnumerator Process_Resume(State_Stage state)
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		iTween.ScaleTo(Obj_Root_Pause, iTween.Hash("scale", Vector3.one * 0.2f, "time", 0.5f, "ignoretimescale", true, "easetype", iTween.EaseType.easeInBack));
		yield return StartCoroutine(Util.WaitForRealSecond(0.5f));
		Obj_Panel_Pause.gameObject.SetActive(false);
		State = state;
		Manager_Analytics.Set_CurrentScreen("Game", "Play");
		Time.timeScale = 1.0f;
	}

    /// <summary>
    /// Computed once from Sliced_Size and truncated; for example Sliced_Size 101 gives 50.5, stored
    /// as 50.
    /// </summary>
    public int Half_Sliced_Size
    {
        get 
        {
            if (m_Half_Sliced_Size == -1)
            {
                m_Half_Sliced_Size = (int)(Sliced_Size / 2.0f);
            }
            return m_Half_Sliced_Size;
        }
    }

    public Data_Mask_TextureInfo TextureInfo
	{
		get { return m_TextureInfo; }
	}

	/// <summary>
	/// Toggles side-block mode. When turned on, it rebuilds List_ShowTiles from unplaced edge tiles
	/// and unplaced joined tiles and hides unplaced loose interior tiles at z 10000. Placed tiles
	/// are left as they are. When turned off, it copies List_LeftTiles back and puts every tile at
	/// z 0.
	/// </summary>
	void ShowSideBlock()
	{
		IsShowSideBlock = !IsShowSideBlock;
		if (IsShowSideBlock == true)
		{
			List_ShowTiles.Clear();
			for (int i = 0; i < List_UnitTiles.Count; ++i)
			{
				if (List_UnitTiles[i].IsPlaced == true)
				{
					continue;
				}
				if (List_UnitTiles[i].IsSideBlock == true)
				{
					List_UnitTiles[i].IsShow = true;
					List_ShowTiles.Add(List_UnitTiles[i]);
					List_UnitTiles[i].gameObject.transform.localPosition
                        = new Vector3(List_UnitTiles[i].gameObject.transform.localPosition.x, List_UnitTiles[i].gameObject.transform.localPosition.y, 0);
				}
				else
				{
					if (List_UnitTiles[i].List_LinkedTiles.Count == 0)
					{
						List_UnitTiles[i].IsShow = false;
						// A z of 10000 takes the tile out of view, and Play_Random_Hint skips any
						// tile whose z is above 0.
						List_UnitTiles[i].gameObject.transform.localPosition
                            = new Vector3(List_UnitTiles[i].gameObject.transform.localPosition.x, List_UnitTiles[i].gameObject.transform.localPosition.y, 10000);
                    }
					else
					{
						List_ShowTiles.Add(List_UnitTiles[i]);
					}
				}
			}
		}
		else
		{
			List_ShowTiles.Clear();
			// The show list goes back to all unplaced tiles, including those that joined groups
			// while the mode was on.
			List_ShowTiles.AddRange(List_LeftTiles);
			for (int i = 0; i < List_UnitTiles.Count; ++i)
			{
				List_UnitTiles[i].IsShow = true;
				List_UnitTiles[i].gameObject.transform.localPosition
                    = new Vector3(List_UnitTiles[i].gameObject.transform.localPosition.x, List_UnitTiles[i].gameObject.transform.localPosition.y, 0);
			}
		}
	}

	public void OnClick_ShowSide()
	{
		ShowSideBlock();
	}

	public void StartGame()
	{
		Camera_Game.tag = "MainCamera";
		Camera_Game.gameObject.SetActive(true);
		StartCoroutine(Process_Start());
	}	

	public void OnClick_ShowRewardVideo()
	{
		AdMob.Instance.Show_RewardBasedVideo_Download(gameObject);
	}

	/// <summary>
	/// Prepares a stage. It resets controls and the clear panel, enters Loading, and makes the
	/// source texture square at Global.MaxTextureSize. It polls each frame until
	/// Manager_GameTexture reports IsInit, scales the lift heights and snap radius to the slice
	/// count, then builds the tiles.
	/// </summary>
	IEnumerator Process_Start()
	{
		NativeAD_Clear.Init();
		NativeAD_LargePause.Init();
        TestCam.Init();
        List_DataTouches.Clear();
		Control_StageClear.Reset();
		Control_Floatting.Reset();
		Manager_Analytics.Set_CurrentScreen("Game", "Loading");
		Obj_Frame_GameClear.GetComponent<Image>().color = new Color(1, 1, 1, 0);
		Obj_Image_Logo.GetComponent<Image>().color = new Color(1, 1, 1, 0);
		if (Manager_Game.Instance.Platform == Game_Platform.iPad)
		{
			// Parks the clear panel off screen by its own width. On other platforms the width is
			// first set to canvas width minus 720; for example a 1480 canvas gives width 760 and
			// anchored x 760.
			RectTrans_Panel_Clear.anchoredPosition = new Vector2(RectTrans_Panel_Clear.sizeDelta.x, 0);
		}
		else
		{
			RectTrans_Panel_Clear.sizeDelta = new Vector2(Canvas_StageRoot.GetComponent<RectTransform>().sizeDelta.x - 720, RectTrans_Panel_Clear.sizeDelta.y);
			RectTrans_Panel_Clear.anchoredPosition = new Vector2(RectTrans_Panel_Clear.sizeDelta.x, 0);
		}
		State = State_Stage.Loading;
		IsUIDrag = false;
		// These are reset before the scaling below, so a restart does not compound the previous
		// stage's factor.
		MoveHeight = 32.0f;
		ShadowHeight = 5.0f;
		Progress_Loading.gameObject.SetActive(true);
		Progress_Loading.Value = 20.0f;
		Obj_Panel_Pause.SetActive(false);

		LogTimer.Instance.Push();
		StageInfo = Manager_Game.Instance.StageInfo;

        Texture_Source = StageInfo.Data_Puzzle.Texture_Puzzle;
		// Resizes when either side differs, so a non-square source also ends up square.
		if (Texture_Source.width != Global.MaxTextureSize || Texture_Source.height != Global.MaxTextureSize)
		{
			Texture_Source = Util.ResizeTexture(Texture_Source, Global.MaxTextureSize, Global.MaxTextureSize, true);
		}
		Control_Floatting.Init(this);

		Image_Preview.texture = Texture_Source;
        Image_Preview.gameObject.SetActive(false);
    
        Panel_Loading.color = new Color(0, 0, 0, 0.4f);
		Text_LoadingDesc.text = LanguageManager.Instance.GetTextValue("Loading.key");
		yield return 0;

		Manager_Game.Instance.CheckMemory("Start");
		Manager_GameTexture.Instance.Init();
		while (Manager_GameTexture.Instance.IsInit == false)
		{
			yield return 0;
		}
		// For example SliceCount 4 leaves both heights unchanged and SliceCount 8 halves them.
		float fT = 4.0f / (float)StageInfo.SliceCount;
		MoveHeight *= fT;
		ShadowHeight *= fT;
		CheckRadius = Half_Sliced_Size * 0.5f;
		LogTimer.Instance.Push();
		{
			yield return Make_SliceSprite();
		}
		LogTimer.Instance.Pop("Make_SliceSprite");
		LogTimer.Instance.Pop("Start");
		Manager_Game.Instance.CheckMemory("End");
    }

	/// <summary>
	/// Builds one sprite and one tile per rectangle. Each sprite is cut from Texture_Pack with its
	/// pivot at the piece centre, each tile goes into the grid and starts at its placed position,
	/// and grid neighbours are then linked. List_Rects must hold SliceCount squared entries that
	/// fill every grid cell once, or the neighbour loop meets a null cell.
	/// </summary>
	IEnumerator Make_SliceSprite()
	{ 
		Arr_UnitTiles = new Unit_Tile[StageInfo.SliceCount,StageInfo.SliceCount];
		TileInfo info = null;
		RectInt iRect = null;
		Unit_Tile unitTile = null;
		Sprite spr = null;
		for (int i = 0; i < List_Rects.Count; ++i)
		{
			info = List_TileInfo[i];
			iRect = List_Rects[i];
			info.PackTexture = Texture_Pack;
			// The pack offset uses LineY before the flip below, so this must stay ahead of that
			// line.
			info.Pack_Rect.x = iRect.X + info.LineX * SliceDouble;
			info.Pack_Rect.y = iRect.Y + info.LineY * SliceDouble;
			info.Pack_Rect.width = iRect.Width;
			info.Pack_Rect.height = iRect.Height;
			// The pivot is the piece centre as a fraction of its rectangle; for example CenterX 60
			// in a 120-wide rectangle gives 0.5.
			Vector2 pivot = new Vector2((float)List_TileInfo[i].CenterX / (float)iRect.Width, (float)List_TileInfo[i].CenterY / (float)iRect.Height);
			spr = Sprite.Create(Texture_Pack, info.Pack_Rect, pivot, 1.0f, 0, SpriteMeshType.FullRect);
			spr.name = "spr_" + i;
			List_Sprites.Add(spr);
			// Flips the row so the grid counts from the other edge; with 8 slices, row 0 becomes 7
			// and row 7 becomes 0.
			info.LineY = StageInfo.SliceCount - info.LineY - 1;
			unitTile = Instantiate(Manager_Resource.Instance.Prefab_UnitTile);
			unitTile.transform.SetParent(Root_Tiles);
			unitTile.transform.localScale = Vector3.one;
			unitTile.Index = i;
			List_UnitTiles.Add(unitTile);
			Arr_UnitTiles[List_TileInfo[i].LineX, List_TileInfo[i].LineY] = unitTile;
			unitTile.name = string.Format("Tille {0}, {1}", List_TileInfo[i].LineX, List_TileInfo[i].LineY);
			List_UnitTiles[i].Init(this, List_TileInfo[i], spr);
			// Every tile starts on its solved position; saved positions or the scatter move it
			// afterwards.
			unitTile.transform.localPosition = unitTile.Position_Place;
        }

		// In the flipped grid, Tile_Up is row y-1 and Tile_Down row y+1; edge tiles keep null on
		// their outer sides.
		for (int y = 0; y < StageInfo.SliceCount; ++y)
		{
			for (int x = 0; x < StageInfo.SliceCount; ++x)
			{
				if (y > 0)
				{
					Arr_UnitTiles[x, y].Tile_Up = Arr_UnitTiles[x, y - 1];
				}
				if (x > 0)
				{
					Arr_UnitTiles[x, y].Tile_Left = Arr_UnitTiles[x - 1, y];
				}
				if (y < StageInfo.SliceCount - 1)
				{
					Arr_UnitTiles[x, y].Tile_Down = Arr_UnitTiles[x, y + 1];
				}
				if (x < StageInfo.SliceCount - 1)
				{
					Arr_UnitTiles[x, y].Tile_Right = Arr_UnitTiles[x + 1, y];
				}
			}
		}
		Arr_UnitTiles = null;
		List_LinkedTiles = new List<List<Unit_Tile>>();
		List_LeftTiles.AddRange(List_UnitTiles);
		List_ShowTiles.AddRange(List_UnitTiles);
		// All three lists start in index order, so the first RefreshOrder gives tile i Order i.
		List_OrderTiles.AddRange(List_UnitTiles);
		Progress_Loading.Value = 100.0f;

        yield return 0;
		// For a saved game it restores positions and groups, forces the order refresh, and unmutes
		// sound after 0.5 s. It may show an interstitial and then enters Play directly, without
		// the wait loop that Set_FirstPosition uses.
		if (Document.Instance.IsLoadGame == true)
		{
			LoadGame_CheckTilePosition();

			Manager_Analytics.Event_LoadPuzzle(Document.Instance.Current_PlayGame);
			RefreshOrder(true);
			Root_Tiles.localPosition = new Vector3(0, 0, -300);
			iTween.FadeTo(Panel_Loading.gameObject, 0, 0.3f);
			List_Canvas[2].gameObject.SetActive(false);
			Invoke("Invoke_GameStart", 0.5f);
			Text_Hint.text = HintCount.ToString();
			if (Document.Instance.Check_Admob_InterstitialAdPlay() == true)
			{
				if (AdMob.Instance.Show_InterstitialAD() == true)
				{
					State = State_Stage.ShowAD_Start;
					Manager_Analytics.Set_CurrentScreen("Game", "InterstitalAD");
				}
				else
				{
					State = State_Stage.Play;
					Manager_Analytics.Set_CurrentScreen("Game", "Play");
				}
			}
			else
			{
				State = State_Stage.Play;
				Manager_Analytics.Set_CurrentScreen("Game", "Play");
			}
        }
		else
		{
			yield return Set_FirstPosition();
		}
    }

	/// <summary>
	/// Relies on List_Puzzles entry i belonging to List_UnitTiles entry i, which holds as long as
	/// List_Rects keeps the saved order. Every tile is put at its saved x and y with z 0, placed
	/// tiles take their placed state, and unplaced ones rebuild their groups.
	/// </summary>
	void LoadGame_CheckTilePosition()
	{
		for (int i = 0; i < List_UnitTiles.Count; ++i)
		{
            List_UnitTiles[i].transform.localPosition = new Vector3(
                Document.Instance.Current_PlayGame.List_Puzzles[i].PositionX
                , Document.Instance.Current_PlayGame.List_Puzzles[i].PositionY, 0);
            List_UnitTiles[i].IsPlaced = Document.Instance.Current_PlayGame.List_Puzzles[i].IsPlaced;
			if (List_UnitTiles[i].IsPlaced == false)
			{
				First_Check_TilePosition(List_UnitTiles[i]);
			}
			else
			{
				List_UnitTiles[i].Set_Place_State();
			}
		}	
	}

	/// <summary>
	/// Rebuilds saved groups by checking each of the four neighbours that is unlinked, unplaced and
	/// enabled. A link forms only when the facing edge midpoints lie within 1 unit, which is an
	/// exact match rather than the snap radius. For example, a tile at (100,200) with half size 50
	/// has its top edge at (100,250), so an upper neighbour must sit at (100,300).
	/// </summary>
	void First_Check_TilePosition(Unit_Tile tile)
	{
		if (tile.Tile_Up != null)
		{
			if (tile.Link_Up == false && tile.Tile_Up.IsPlaced == false)
			{
				if (tile.Tile_Up.enabled == true)
				{
                    Vector3 selectTilePos = tile.transform.localPosition + new Vector3(0, Half_Sliced_Size, 0);
					Vector3 downTilePos = tile.Tile_Up.transform.localPosition + new Vector3(0, -Half_Sliced_Size, 0);
					if (Util.Place_Vector2_In_Radius(selectTilePos, downTilePos, 1.0f) == true)
					{
						tile.Link_Up = true;
						// Both sides get the flag, so when the neighbour is checked later the pair
						// is skipped and is not joined twice.
						tile.Tile_Up.Link_Down = true;
						Add_LinkedTile(tile, tile.Tile_Up);
					}
				}
			}
		}

		if (tile.Tile_Down != null)
		{
			if (tile.Link_Down == false && tile.Tile_Down.IsPlaced == false)
			{
				if (tile.Tile_Down.enabled == true)
				{
					Vector3 selectTilePos = tile.transform.localPosition + new Vector3(0, -Half_Sliced_Size, 0);
					Vector3 upTilePos = tile.Tile_Down.transform.localPosition + new Vector3(0, Half_Sliced_Size, 0);
					if (Util.Place_Vector2_In_Radius(selectTilePos, upTilePos, 1.0f) == true)
					{
						tile.Link_Down = true;
						tile.Tile_Down.Link_Up = true;
						Add_LinkedTile(tile, tile.Tile_Down);
					}
				}
			}
		}

		if (tile.Tile_Left != null)
		{
			if (tile.Link_Left == false && tile.Tile_Left.IsPlaced == false)
			{
				if (tile.Tile_Left.enabled == true)
				{
					Vector3 selectTilePos = tile.transform.localPosition + new Vector3(-Half_Sliced_Size, 0, 0);
					Vector3 rightTilePos = tile.Tile_Left.transform.localPosition + new Vector3(Half_Sliced_Size, 0, 0);
					if (Util.Place_Vector2_In_Radius(selectTilePos, rightTilePos, 1.0f) == true)
					{
						tile.Link_Left = true;
						tile.Tile_Left.Link_Right = true;
						Add_LinkedTile(tile, tile.Tile_Left);
					}
				}
			}
		}

		if (tile.Tile_Right != null)
		{
			if (tile.Link_Right == false && tile.Tile_Right.IsPlaced == false)
			{
				if (tile.Tile_Right.enabled == true)
				{
					Vector3 selectTilePos = tile.transform.localPosition + new Vector3(Half_Sliced_Size, 0, 0);
					Vector3 leftTilePos = tile.Tile_Right.transform.localPosition + new Vector3(-Half_Sliced_Size, 0, 0);

					if (Util.Place_Vector2_In_Radius(selectTilePos, leftTilePos, 1.0f) == true)
					{
						tile.Link_Right = true;
						tile.Tile_Right.Link_Left = true;
						Add_LinkedTile(tile, tile.Tile_Right);
					}
				}
			}
		}
	}

    /// <summary>
    /// Called by name through Invoke 0.5 s after a saved game loads.
    /// </summary>
    void Invoke_GameStart()
    {
        Manager_Sound.Instance.IsOff = false;
    }

	public void OnClick_Show_Float_Preview()
	{
		Control_Floatting.OnOff();
    }

    #region 세팅
	public void OnClick_Show_Preview()
	{
		isShowPreivew = !isShowPreivew;
		Image_Preview.gameObject.SetActive(isShowPreivew);
    }

	/// <summary>
	/// Toggles the setup panel. Sliding open uses scaled time, while sliding closed ignores
	/// timeScale so it also works while paused.
	/// </summary>
	public void OnClick_Setup()
	{
		isShowSetup = !isShowSetup;
        if (isShowSetup == true)
		{
			iTween.MoveTo(Obj_Setup, iTween.Hash("position", new Vector3(-153, 0, 0), "time", 1.0f));
        }
		else
		{
			iTween.MoveTo(Obj_Setup, iTween.Hash("position", new Vector3(0, 0, 0), "time", 1.0f, "ignoretimescale", true));
        }
	}

	public void OnClick_Set_Random_Side()
	{
		StartCoroutine(Set_Random_Position());
	}

	/// <summary>
	/// Enters Pause without stopping time, so tiles keep animating but LateUpdate ignores touches
	/// until Hide_SettingWindow returns to Play.
	/// </summary>
	public void OnClick_Show_Setting()
	{
		Manager_Analytics.Set_CurrentScreen("Game", "Option");
		State = State_Stage.Pause;
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		Manager_Setting.Instance.ShowWindow(gameObject, false);
    }

	public void Hide_SettingWindow()
	{
		Manager_Analytics.Set_CurrentScreen("Game", "Play");
		State = State_Stage.Play;
		// OnClick_Setup toggles, so the panel moves to the other side from where it was.
		OnClick_Setup();
    }
	#endregion

	/// <summary>
	/// Scatters movable pieces on demand: one entry per loose tile and one per group, using the
	/// group's first member and skipping repeats. Each piece draws a random free slot. The first
	/// half of the slots go in columns to the left and the rest to the right. Slots past nOverID go
	/// into staggered columns. Positions are saved after the move time.
	/// </summary>
	IEnumerator Set_Random_Position()
	{
		float fGap = Sliced_Size * RandomGap;
		int xMax = 1080 - Half_Sliced_Size;
		fLeftRandomMoveTime = 1.0f;
		List<Unit_Tile> list_MoveTiles = new List<Unit_Tile>();
		for (int i = 0; i < List_ShowTiles.Count; ++i)
		{
			if (List_ShowTiles[i].List_LinkedTiles.Count == 0)
			{
				list_MoveTiles.Add(List_ShowTiles[i]);
			}
			else
			{
				if (list_MoveTiles.IndexOf(List_ShowTiles[i].List_LinkedTiles[0]) == -1)
				{
					list_MoveTiles.Add(List_ShowTiles[i].List_LinkedTiles[0]);
				}
			}
		}

		byte[] IsPlace = new byte[list_MoveTiles.Count];
		// Rows per column; for example SliceCount 8 and RandomGap 1.2 give (int)(6.67 + 1.2) = 7.
		int nPositionSlice = (int)(StageInfo.SliceCount / RandomGap + RandomGap);

		int xStart = arr_randommove_gap[StageInfo.SliceCount];
		int yStart = (int)(550 - Half_Sliced_Size / RandomGap);

		// Counts how many gap widths fit between the start x and the right limit. Past that many
		// columns, slots shift into staggered columns; for example Sliced_Size 100 gives xMax
		// 1030, fGap 120 and xStart 637 for 8 slices, so nOverX is 3.275 and nOverID is (int)4.775
		// * 7 = 28.
		float nOverX = (float)(xMax - xStart) / fGap;
		int nOverID = 0;
		if (nOverX > 1.0f)
		{
			nOverID = (int)(nOverX + 1.5f) * nPositionSlice;
		}
		for (int i = 0; i < list_MoveTiles.Count; ++i)
		{
			// Draws until it hits an unused slot, so each slot is used once; with no pieces the
			// loop never runs.
			int nIndex = UnityEngine.Random.Range(0, IsPlace.Length);
			while (IsPlace[nIndex] == 1)
			{
                nIndex = UnityEngine.Random.Range(0, IsPlace.Length);
			}
			IsPlace[nIndex] = 1;

			Vector3 movePos;
			// With 9 pieces Count / 2 is 4, so slots 0 to 3 go left and 4 to 8 go right.
			if (nIndex < list_MoveTiles.Count / 2)
			{
				int x = nIndex / nPositionSlice;
				int y = nIndex % nPositionSlice;
				if (nOverX > 1.0f && nIndex >= nOverID)
				{
					// Staggered slots sit half a gap over and down, with one row fewer per column,
					// and their pieces move to the top of the draw order.
					x = (nIndex - nOverID) / (nPositionSlice - 1);
					y = (nIndex - nOverID) % (nPositionSlice - 1);
					Set_TileOrder_Last(list_MoveTiles[i], true);
					movePos = new Vector3(-xStart + 5 - (x * fGap) - fGap * 0.5f
						, yStart - fGap * 0.5f - y * fGap
						, list_MoveTiles[i].PositionZ);
				}
				else
				{
					movePos = new Vector3(-xStart + 5 - (x * fGap)
						, yStart - y * fGap
						, list_MoveTiles[i].PositionZ);
				}
				list_MoveTiles[i].MoveToSidePosition(movePos);
			}
			else
			{
				// Rebases the index so the right side counts its slots from 0.
				nIndex -= (list_MoveTiles.Count / 2);
				int x = nIndex / nPositionSlice;
				int y = nIndex % nPositionSlice;
				// This is the default position; the staggered case just below replaces it.
				movePos = new Vector3(xStart + x * fGap
					, yStart - y * fGap
					, list_MoveTiles[i].PositionZ);
				if (nOverX > 1.0f && nIndex >= nOverID)
				{
					x = (nIndex - nOverID) / (nPositionSlice - 1);
					y = (nIndex - nOverID) % (nPositionSlice - 1);
					Set_TileOrder_Last(list_MoveTiles[i], true);
					movePos = new Vector3(xStart + x * fGap + fGap * 0.5f
						, yStart - fGap * 0.5f - y * fGap
						, list_MoveTiles[i].PositionZ);
				}
				list_MoveTiles[i].MoveToSidePosition(movePos);
			}
		}
		yield return new WaitForSeconds(fLeftRandomMoveTime);
		Document.Instance.SaveAllPuzzle();
	}

	/// <summary>
	/// Start routine for a new game. It gathers movable pieces, waits 0.3 s and hides the loading
	/// canvas. It may show an interstitial and waits while State stays ShowAD_Start. It then
	/// scatters with the same slot layout as Set_Random_Position, waits the move time, saves and
	/// enters Play.
	/// </summary>
	IEnumerator Set_FirstPosition()
	{
		// Pushes the tile root to z -300, the same value the saved-game branch uses.
		Root_Tiles.localPosition = new Vector3(0, 0, -300);
		float fGap = Sliced_Size * RandomGap;
		int xMax = 1080 - Half_Sliced_Size;
		fLeftRandomMoveTime = 1.0f;
		List<Unit_Tile> list_MoveTiles = new List<Unit_Tile>();
		for (int i = 0; i < List_ShowTiles.Count; ++i)
		{
			if (List_ShowTiles[i].List_LinkedTiles.Count == 0)
			{
				list_MoveTiles.Add(List_ShowTiles[i]);
			}
			else
			{
				if (list_MoveTiles.IndexOf(List_ShowTiles[i].List_LinkedTiles[0]) == -1)
				{
					list_MoveTiles.Add(List_ShowTiles[i].List_LinkedTiles[0]);
				}
			}
		}

		yield return new WaitForSeconds(0.3f);
		List_Canvas[2].gameObject.SetActive(false);
		if (Document.Instance.Check_Admob_InterstitialAdPlay() == true)
		{
			if (AdMob.Instance.Show_InterstitialAD() == true)
			{
				State = State_Stage.ShowAD_Start;
			}
			else
			{
				State = State_Stage.Play;
			}
		}
		else
		{
			State = State_Stage.Play;
		}

		// Any state change ends the wait; GetReward and GetReward_Fail set ShowAD_End, which
		// LateUpdate leaves alone for a new game, so State stays there until the end of this
		// routine.
		while (State == State_Stage.ShowAD_Start)
		{
			yield return 0;
		}
		yield return 0;
		fLeftRandomMoveTime = 1.0f;
		
		byte[] IsPlace = new byte[list_MoveTiles.Count];
		int nPositionSlice = (int)(StageInfo.SliceCount / RandomGap + RandomGap);

		int xStart = arr_randommove_gap[StageInfo.SliceCount];
		int yStart = (int)(550 - Half_Sliced_Size / RandomGap);

		float nOverX = (float)(xMax - xStart) / fGap;
		int nOverID = 0;
		if (nOverX > 1.0f)
		{
			nOverID = (int)(nOverX + 1.5f) * nPositionSlice;
		}
		for (int i = 0; i < list_MoveTiles.Count; ++i)
		{
			int nIndex = UnityEngine.Random.Range(0, IsPlace.Length);
			while (IsPlace[nIndex] == 1)
			{
				nIndex = UnityEngine.Random.Range(0, IsPlace.Length);
			}
			IsPlace[nIndex] = 1;
			
			Vector3 movePos;
			if (nIndex < list_MoveTiles.Count / 2)
			{
				int x = nIndex / nPositionSlice;
				int y = nIndex % nPositionSlice;
				if (nOverX > 1.0f && nIndex >= nOverID)
				{
					x = (nIndex - nOverID) / (nPositionSlice - 1);
					y = (nIndex - nOverID) % (nPositionSlice - 1);
					Set_TileOrder_Last(List_UnitTiles[i], true);
					movePos = new Vector3
						(-xStart + 5 - (x * fGap) - fGap * 0.5f
						, yStart - fGap * 0.5f - y * fGap
						, List_UnitTiles[i].PositionZ);
				}
				else
				{
					movePos = new Vector3
						(-xStart + 5 - (x * fGap)
						, yStart - y * fGap
						, List_UnitTiles[i].PositionZ);
				}
				list_MoveTiles[i].MoveToSidePosition(movePos);
			}
			else
			{
				nIndex -= (list_MoveTiles.Count / 2);
				int x = nIndex / nPositionSlice;
				int y = nIndex % nPositionSlice;
				movePos = new Vector3
					(xStart + x * fGap
					, yStart - y * fGap
					, List_UnitTiles[i].PositionZ);
				if (nOverX > 1.0f && nIndex >= nOverID)
				{
					x = (nIndex - nOverID) / (nPositionSlice - 1);
					y = (nIndex - nOverID) % (nPositionSlice - 1);
					Set_TileOrder_Last(List_UnitTiles[i], true);
					movePos = new Vector3
						(xStart + x * fGap + fGap * 0.5f
						, yStart - fGap * 0.5f - y * fGap
						, List_UnitTiles[i].PositionZ);
				}
				list_MoveTiles[i].MoveToSidePosition(movePos);
			}
		}
		yield return new WaitForSeconds(fLeftRandomMoveTime);
		Document.Instance.SaveNewStage();

		Manager_Analytics.Event_StartPuzzle(Document.Instance.Current_PlayGame);
		Text_Hint.text = HintCount.ToString();
		Document.Instance.SaveAllPuzzle();
		// Only now does LateUpdate start handling touches, so tiles cannot be grabbed while they
		// are still flying to their slots.
		State = State_Stage.Play;
	}

	/// <summary>
	/// During the clear screen a reward only opens the popup. Otherwise it sets ShowAD_End, which
	/// ends Set_FirstPosition's wait or, for a loaded game, becomes Play in LateUpdate.
	/// </summary>
	public void GetReward()
	{
		switch(State)
		{
			case State_Stage.Clear_Start:
			case State_Stage.Clear_End:
				Manager_Popup.Show_GetRewardVideo(null);
				break;

			default:
				State = State_Stage.ShowAD_End;
				break;
			
		}
	}

	public void GetReward_Fail()
	{
		State = State_Stage.ShowAD_End;
	}

	private void FixedUpdate()
	{
    }

    /// <summary>
    /// Reset_Stage destroys the tiles and clears the rectangle list and pack texture, so these must
    /// be filled again before StartGame builds tiles.
    /// </summary>
    public void OnClick_Reset()
	{
		Reset_Stage();
		StartGame();
    }

	public void OnClick_MainMenu()
	{
        StartCoroutine(ReleaseStage());
    }

	/// <summary>
	/// Sets None first so LateUpdate stops touching tiles, then releases and destroys every tile at
	/// once. It clears each group list, which also empties the lists members still reference, and
	/// destroys sprites and the pack texture. It also returns the camera, clear panel and game root
	/// to their start layout.
	/// </summary>
	void Reset_Stage()
	{
		TestCam.Init();
        Control_StageClear.Reset();
		Progress_Loading.Value = 0;
		Progress_Loading.gameObject.SetActive(false);
		Button_Setting.gameObject.SetActive(true);
		Control_CameraWork.Reset();
		if (Manager_Game.Instance.Platform == Game_Platform.iPad)
		{
			RectTrans_Panel_Clear.anchoredPosition = new Vector2(RectTrans_Panel_Clear.sizeDelta.x, 0);
		}
		else
		{
			RectTrans_Panel_Clear.sizeDelta = new Vector2(Canvas_StageRoot.GetComponent<RectTransform>().sizeDelta.x - 720, RectTrans_Panel_Clear.sizeDelta.y);
			RectTrans_Panel_Clear.anchoredPosition = new Vector2(RectTrans_Panel_Clear.sizeDelta.x, 0);
		}
		Obj_Game_Root.transform.localPosition = Vector3.zero;
		Obj_Game_Root.transform.localScale = Vector3.one;
		State = State_Stage.None;
		for (int i = 0; i < List_UnitTiles.Count; ++i)
		{
			List_UnitTiles[i].Release();
			DestroyImmediate(List_UnitTiles[i].gameObject);
			List_UnitTiles[i] = null;
		}

		List_TileInfo.Clear();
		List_UnitTiles.Clear();
		List_LeftTiles.Clear();
		List_ShowTiles.Clear();
		List_OrderTiles.Clear();

		for (int i = 0; i < List_LinkedTiles.Count; ++i)
		{
			List_LinkedTiles[i].Clear();
			List_LinkedTiles[i] = null;
		}

		List_LinkedTiles.Clear();

        for (int i = 0; i < List_Sprites.Count; ++i)
            Destroy(List_Sprites[i]);
        List_Sprites.Clear();

        DestroyImmediate(Texture_Pack);
        Texture_Pack = null;
        List_Rects.Clear();
    }

	public void OnClick_RandomHint()
	{
		Play_Random_Hint();
    }

	/// <summary>
	/// Returns true when no tile is visible and nothing was done. Otherwise it redraws until it
	/// finds a tile with z at most 0, skipping tiles hidden by side-block mode, sends that tile to
	/// its place and returns false. The hint count is not changed here.
	/// </summary>
	bool Play_Random_Hint()
	{
		if (List_ShowTiles.Count == 0)
		{
			return true;
		}
		int nIndex = UnityEngine.Random.Range(0, List_ShowTiles.Count);

		while (List_ShowTiles[nIndex].transform.localPosition.z > 0.0f)
		{
			nIndex = UnityEngine.Random.Range(0, List_ShowTiles.Count);
		}
		Unit_Tile target = List_ShowTiles[nIndex];
		target.MoveToPlacePosition();
		return false;
    }

	/// <summary>
	/// Sets Order at once when forced, or otherwise flags LateUpdate to do it in the next Play
	/// frame. Each tile gets its list index, then every group member copies its first member's
	/// Order; for example [A,B,C] with group [C,A] gives A=0, B=1, C=2, and then A=2.
	/// </summary>
	public void RefreshOrder(bool bForceUpdate = false)
	{
		if (bForceUpdate == true)
		{
			for (int i = 0; i < List_OrderTiles.Count; ++i)
			{
				List_OrderTiles[i].Order = i;
			}

			for (int i = 0; i < List_LinkedTiles.Count; ++i)
			{
				for (int j = 0; j < List_LinkedTiles[i].Count; ++j)
				{
					List_LinkedTiles[i][j].Order = List_LinkedTiles[i][0].Order;
				}
			}
		}
		else
		{
			UpdateOrder = true;
		}
	}
    
	public bool IsHaveSelectedTarget
	{
		get
		{
			if (List_Selected_Targets.Count > 0)
			{
				return true;
			}
			else
				return false;
		}
	}

	public void Set_SelectedTarget(Unit_Tile unit)
	{
		if (List_Selected_Targets.IndexOf(unit) != -1)
		{
			return;
		}
		else
		{
            List_Selected_Targets.Add(unit);
		}
	}

	/// <summary>
	/// Clears the touch reference and sends Move_Down to the tile, or to every member when it is
	/// grouped; removing a tile that is not in the list does nothing.
	/// </summary>
	public void Release_SelectedTarget(Unit_Tile unit)
	{
		if (unit.List_LinkedTiles.Count == 0)
		{
			unit.Set_Touch_Press(null);
			unit.Set_Next_State(Unit_State.Move_Down);
		}
		else
		{
			for (int i = 0; i < unit.List_LinkedTiles.Count; ++i)
			{
				unit.List_LinkedTiles[i].Set_Touch_Press(null);
				unit.List_LinkedTiles[i].Set_Next_State(Unit_State.Move_Down);
			}
		}
		List_Selected_Targets.Remove(unit);
	}

	/// <summary>
	/// The countdown, the ShowAD_End to Play step for loaded games and Escape run every frame. Time
	/// counting, deferred ordering, touches, the periodic time save and the side-block and clear
	/// checks run only in Play.
	/// </summary>
	void LateUpdate()
	{
		if (fLeftRandomMoveTime > 0.0f)
		{
			fLeftRandomMoveTime -= Manager_Game.deltaTime;
			if (fLeftRandomMoveTime < 0.0f)
			{
				fLeftRandomMoveTime = 0.0f;
			}
		}

		if (State == State_Stage.ShowAD_End && Document.Instance.IsLoadGame == true)
		{
			State = State_Stage.Play;
		}

		// Escape is also what Unity reports for the Android back button; it pauses in Play,
		// resumes in Pause and leaves in Clear_End.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (State == State_Stage.Play)
			{
				OnClick_Pause();
			}	
			else if (State == State_Stage.Pause)
			{
                OnClick_Button_Resume();
			}
			else if (State == State_Stage.Clear_End)
			{
				OnClick_MainMenu();
			}
		}

		if (State != State_Stage.Play)
		{
			return;
		}

		// Saved play time uses Time.deltaTime, while fPlayTime below uses Manager_Game.deltaTime.
		Document.Instance.Current_PlayGame.PlayTime += Time.deltaTime;
		Document.Instance.fSaveTime += Time.deltaTime;

		if (UpdateOrder == true)
		{
			for (int i = 0; i < List_OrderTiles.Count; ++i)
			{
				List_OrderTiles[i].Order = i;
			}

			for (int i = 0; i < List_LinkedTiles.Count; ++i)
			{
				for (int j = 0; j < List_LinkedTiles[i].Count; ++j)
				{
					List_LinkedTiles[i][j].Order = List_LinkedTiles[i][0].Order;
				}
			}
			UpdateOrder = false;
		}

		CheckMultiTouchState();
		fPlayTime += Manager_Game.deltaTime;
		// The whole accumulated value is passed before the reset, so nothing is dropped; for
		// example 60.02 s is sent and the counter restarts at 0.
		if (fPlayTime > 60)
		{
			Document.Instance.Update_Stage_Time(fPlayTime);
			fPlayTime = 0;
		}

		Check_ShowTiles();
		Check_Clear_Game();
	}

	/// <summary>
	/// When side-block mode has placed or hidden every tile in the show list, it switches the mode
	/// off so all remaining tiles come back.
	/// </summary>
	private void Check_ShowTiles()
	{
		if (IsShowSideBlock == true)
		{
			if (List_ShowTiles.Count == 0)
			{
				ShowSideBlock();
			}
		}
	}

	/// <summary>
	/// Moves the tile, or every member of its group in group order, to the end of List_OrderTiles
	/// so it gets the highest Order; removing a tile that is missing does nothing.
	/// </summary>
	public void Set_TileOrder_Last(Unit_Tile tile, bool bForceUpdate = false)
	{
		if (tile.List_LinkedTiles.Count == 0)
		{
			List_OrderTiles.Remove(tile);
			List_OrderTiles.Add(tile);
		}
		else
		{
			for (int i = 0; i < tile.List_LinkedTiles.Count; ++i)
			{
				List_OrderTiles.Remove(tile.List_LinkedTiles[i]);
			}
			List_OrderTiles.AddRange(tile.List_LinkedTiles);
		}
		RefreshOrder(bForceUpdate);
    }

	public void Set_Next_State_Tiles(Unit_Tile tile, Unit_State state)
	{
		if (tile.List_LinkedTiles.Count == 0)
		{
			tile.Set_Next_State(state);
		}
		else
		{
			for (int i = 0; i < tile.List_LinkedTiles.Count; ++i)
			{
				tile.List_LinkedTiles[i].Set_Next_State(state);
			}
		}
    }

	/// <summary>
	/// Fires on the first Play frame with no unplaced tile, and setting Clear_Start at once keeps
	/// it from running again. It closes menus, disables the exit and share buttons, records the
	/// clear and saves. It fades in the frame after 1 s and the logo after 3 s. The clear panel
	/// slides in while the board shrinks to one side.
	/// </summary>
	private void Check_Clear_Game()
	{
		if (List_LeftTiles.Count == 0)
		{
			Manager_Analytics.Set_CurrentScreen("Game", "Clear");
			State = State_Stage.Clear_Start;
			if (isShowSetup == true)
			{
				OnClick_Setup();
			}

			for (int i = 0; i < Text_Debug.Length; ++i)
			{
				Text_Debug[i].gameObject.SetActive(false);
			}
			Button_Exit.interactable = false;
			Button_Share.interactable = false;
			Control_Floatting.Off();

			Manager_Sound.Instance.Play_Effect(5);
			Manager_Sound.Instance.Play_Effect(6);
			Document.Instance.Current_PlayGame.IsClear = true;
			Manager_Analytics.Event_ClearPuzzle(Document.Instance.Current_PlayGame);

			Document.Instance.SaveHeader();
			Document.Instance.UserInfo.CurrentGame.PlayTime = Document.Instance.Current_PlayGame.PlayTime;
			Manager_GameDB.Instance.Set_EndGame(Document.Instance.UserInfo.CurrentGame);

			iTween.FadeTo(Obj_Frame_GameClear, iTween.Hash("alpha", 1.0f, "time", 1.0f, "delay", 1.0f));
			iTween.FadeTo(Obj_Image_Logo, iTween.Hash("alpha", 1.0f, "time", 1.0f, "delay", 3.0f));

			if (Manager_Game.Instance.Platform == Game_Platform.iPad)
			{
				iTween.MoveTo(Obj_Panel_Clear, iTween.Hash("position", new Vector3(0, 0, 0), "delay", 1.0f, "time", 0.5f, "islocal", false, "easetype", iTween.EaseType.easeInQuart));
		        iTween.ScaleTo(Obj_Game_Root, iTween.Hash("scale", new Vector3(0.5f, 0.5f, 0.5f), "time", 1.0f, "easetype", iTween.EaseType.easeOutSine));
				iTween.MoveTo(Obj_Game_Root, iTween.Hash("position", new Vector3(-218, 91, 0), "time", 1.0f, "islocal", true, "easetype", iTween.EaseType.easeOutSine));
            }
			else
			{
				iTween.MoveTo(Obj_Panel_Clear, iTween.Hash("position", new Vector3(0, 0, 0), "delay", 1.0f, "time", 0.5f, "islocal", false, "easetype", iTween.EaseType.easeInQuart));
		        iTween.ScaleTo(Obj_Game_Root, iTween.Hash("scale", Vector3.one * 0.61433446f, "time", 1.0f, "easetype", iTween.EaseType.easeOutSine));
				// Puts the shrunk board's centre 360 units in from the left edge; for example a
				// 1480-wide root gives x = -740 + 360 = -380.
				int nX = (int)(-RectTrans_StageRoot.sizeDelta.x * 0.5f + 360);
				iTween.MoveTo(Obj_Game_Root, iTween.Hash("position", new Vector3(nX, 0, 0), "time", 1.0f, "islocal", true, "easetype", iTween.EaseType.easeOutSine));
			}
            Button_Setting.gameObject.SetActive(false);
            Document.Instance.Save_UserData();
            Manager_Sound.Instance.Play_Effect(9);
            Control_StageClear.SetClear();
        }
    }
    /// <summary>
    /// Unity calls this on focus changes; regaining focus during Play opens the pause panel.
    /// </summary>
    void OnApplicationFocus(bool isFocus)
	{
		if (isFocus == true)
		{
			if (State == State_Stage.Play)
			{
				OnClick_Pause();
			}
		}
	}

	/// <summary>
	/// Scans linearly, comparing against the flipped LineY that Make_SliceSprite stored; returns
	/// null when no tile matches.
	/// </summary>
	Unit_Tile Find_TileXY(int nX, int nY)
	{
		for (int i = 0; i < List_UnitTiles.Count; ++i)
		{
			if (List_UnitTiles[i].Info.LineX == nX && List_UnitTiles[i].Info.LineY == nY)
			{
				return List_UnitTiles[i];
			}
		}
		return null;
    }

	/// <summary>
	/// Random.Range(0, 1) on ints excludes the upper bound, so nType is 0. nRemain is n² − (n−1)²,
	/// which is 2n−1; for example 8 slices give 15. The loop queues that many IsSideBlock tiles
	/// first, then all the rest, and places them one per frame.
	/// </summary>
	public void OnClick_AutoClear()
	{
		int nType = UnityEngine.Random.Range(0, 1);

		List<Unit_Tile> list_TempTile = new List<Unit_Tile>();
		List<Unit_Tile> listClearTiles = new List<Unit_Tile>();
		list_TempTile.AddRange(List_UnitTiles);
		

		if (nType == 0)
		{
			int nRemain = StageInfo.SliceCount * StageInfo.SliceCount - (StageInfo.SliceCount - 1) * (StageInfo.SliceCount - 1);
			while (list_TempTile.Count > 0)
			{
				for (int i = list_TempTile.Count - 1; i >= 0; --i)
				{
					if (nRemain > 0)
					{
						if (list_TempTile[i].IsSideBlock == true)
						{
							nRemain--;
							listClearTiles.Add(list_TempTile[i]);
							list_TempTile.RemoveAt(i);
						}
					}
					else
					{
						listClearTiles.Add(list_TempTile[i]);
						list_TempTile.RemoveAt(i);
					}
				}
			}
		}
		StartCoroutine(Process_Debug_AutoClear(listClearTiles));
	}

	IEnumerator Process_Debug_AutoClear(List<Unit_Tile> listClearTiles)
	{
		for (int i = 0; i < listClearTiles.Count; ++i)
		{
			listClearTiles[i].MoveToPlacePosition();
			yield return 0;
		}
	}

	/// <summary>
	/// Captures a region from the screen's left edge, full height and as wide as 720 root units;
	/// for example a 1480-wide root on a 2960-pixel screen gives 1440 pixels.
	/// </summary>
	public void OnClick_Share()
	{
		int nHeight = (int)(1.0f * Screen.height);
		int nWidth = (int)(720 / RectTrans_StageRoot.sizeDelta.x * Screen.width);
		Manager_Analytics.Event_ShareImage();
		Texture2D screenShot = new Texture2D(nWidth, nHeight, TextureFormat.RGBA32, false, true);
		StartCoroutine(ScreenCapture_Share(screenShot));
	}

    /// <summary>
    /// Builds the share text from the piece count and the play time; for example 8 slices and 3725
    /// s give "[64]… 01:02:05". It waits for the end of the frame, since ReadPixels reads the
    /// finished frame buffer, then sends the image and destroys the texture.
    /// </summary>
    private IEnumerator ScreenCapture_Share
    (Texture2D tex)
    {
        TimeSpan span
            = new TimeSpan(0, 0, (int)Document.Instance.Current_PlayGame.PlayTime);

        string strURL = "https://puzzle-share.example/link";

        string strShare = string.Format("[{0}]Piece Puzzle Clear! {1:00}:{2:00}:{3:00}\n{4}",
            StageInfo.SliceCount * StageInfo.SliceCount, span.Hours, span.Minutes, span.Seconds, strURL);
        yield return new WaitForEndOfFrame();
        GeneralShare share = new GeneralShare();

        tex.ReadPixels(new Rect(0f, 0f, tex.width, tex.height), 0, 0);
        tex.Apply();

        Manager_Sound.Instance.Play_Effect(7);

        share.shareImageWithText("Jigsaw Puzzle Master", strShare, tex);
        Destroy(tex);
        tex = null;
    }

    /// <summary>
    /// Moves the tile, or every member of its group, by the negative of vDelta in world space; a
    /// null or empty group list means a single tile.
    /// </summary>
    void Move_Unit_Delta_LinkedList(Unit_Tile unit, Vector3 vDelta)
	{
		if (unit.List_LinkedTiles == null || unit.List_LinkedTiles.Count == 0)
		{
			unit.transform.position -= vDelta;
		}
		else
		{
			for (int i = 0; i < unit.List_LinkedTiles.Count; ++i)
			{
				unit.List_LinkedTiles[i].transform.position -= vDelta;
			}
		}
	}

	/// <summary>
	/// Holds IsStop true for 0.31 s of scaled time while a snapped neighbour moves into place.
	/// </summary>
	IEnumerator StopAndComplete(Unit_Tile tile)
	{
		tile.IsStop = true;
		yield return new WaitForSeconds(0.31f);
		tile.IsStop = false;
	}

    /// <summary>
    /// Snaps after a drop. A tile within fGap of its own placed position goes there and the check
    /// stops. Otherwise each unlinked, unplaced and idle neighbour is checked by the distance
    /// between facing edge midpoints, using the neighbour's sprite offset. On a hit the held group
    /// waits, the neighbour moves to exactly fSliceSize away, and the groups merge. Several sides
    /// can join in one call.
    /// </summary>
    bool Check_TilePosition(Unit_Tile tile, bool isFirst)
	{
		Vector3 selectTilePos = tile.transform.localPosition;
        float fGap = CheckRadius;
        if (Document.Instance.Option.IsFloatingEffect == true)
		{
			fGap *= 1.3f;
		}
		Vector3 leftDownTilePos, rightUpTilePos;
        bool bResult = false;
        if (Util.Place_Vector2_In_Radius(tile.Position_Place, selectTilePos, fGap) == true) 
		{
			tile.MoveToPlacePosition();
			return true;
		}

        if (tile.Tile_Up != null)
		{
			if (tile.Link_Up == false && tile.Tile_Up.IsPlaced == false)
			{
				if (tile.Tile_Up.Current_State == Unit_State.None && tile.Tile_Up.Reserved_State == Unit_State.None)
				{
					// For example fSliceHalf 50 with the held tile at (0,0) puts its top edge at
					// (0,50); an upper neighbour at (0,120) has its bottom at (0,70), 20 away, so
					// it joins at radius 25.
					leftDownTilePos = selectTilePos + new Vector3(0, fSliceHalf, 0);
					rightUpTilePos = tile.Tile_Up.transform.localPosition + tile.Tile_Up.MySprite.transform.localPosition + new Vector3(0, -fSliceHalf, 0);
					if (Util.Place_Vector2_In_Radius(leftDownTilePos, rightUpTilePos, fGap) == true)
					{
						Set_Next_State_Tiles(tile, Unit_State.Move_To_Wait);
						StartCoroutine(StopAndComplete(tile));
						tile.Tile_Up.MovetoTile(tile.transform.localPosition + new Vector3(0, fSliceSize, 0), tile);
						
						tile.Link_Up = true;
						tile.Tile_Up.Link_Down = true;
						Add_LinkedTile(tile, tile.Tile_Up);
						bResult = true;
					}
				}
			}
		}

		if (tile.Tile_Down != null)
		{
			if (tile.Link_Down == false && tile.Tile_Down.IsPlaced == false)
			{
				if (tile.Tile_Down.Current_State == Unit_State.None && tile.Tile_Down.Reserved_State == Unit_State.None)
				{
					leftDownTilePos = selectTilePos + new Vector3(0, -fSliceHalf, 0);
					rightUpTilePos = tile.Tile_Down.transform.localPosition + tile.Tile_Down.MySprite.transform.localPosition + new Vector3(0, fSliceHalf, 0);
					if (Util.Place_Vector2_In_Radius(leftDownTilePos, rightUpTilePos, fGap) == true)
					{
                        Set_Next_State_Tiles(tile, Unit_State.Move_To_Wait);
						StartCoroutine(StopAndComplete(tile));
						tile.Tile_Down.MovetoTile(tile.transform.localPosition + new Vector3(0, -fSliceSize, 0), tile);

                        tile.Link_Down = true;
						tile.Tile_Down.Link_Up = true;
						Add_LinkedTile(tile, tile.Tile_Down);
						bResult = true;
					}
				}
			}
		}

		if (tile.Tile_Left != null)
		{
			if (tile.Link_Left == false && tile.Tile_Left.IsPlaced == false)
			{
				if (tile.Tile_Left.Current_State == Unit_State.None && tile.Tile_Left.Reserved_State == Unit_State.None)
				{
					leftDownTilePos = selectTilePos + new Vector3(-fSliceHalf, 0, 0);
					rightUpTilePos = tile.Tile_Left.transform.localPosition + tile.Tile_Left.MySprite.transform.localPosition + new Vector3(fSliceHalf, 0, 0);
					if (Util.Place_Vector2_In_Radius(leftDownTilePos, rightUpTilePos, fGap) == true)
					{
                        Set_Next_State_Tiles(tile, Unit_State.Move_To_Wait);
						StartCoroutine(StopAndComplete(tile));
						tile.Tile_Left.MovetoTile(tile.transform.localPosition + new Vector3(-fSliceSize, 0, 0), tile);

                        tile.Link_Left = true;
						tile.Tile_Left.Link_Right = true;
						Add_LinkedTile(tile, tile.Tile_Left);
						bResult = true;
					}
				}
			}
		}

		if (tile.Tile_Right != null)
		{
			if (tile.Link_Right == false && tile.Tile_Right.IsPlaced == false)
			{
				if (tile.Tile_Right.Current_State == Unit_State.None && tile.Tile_Right.Reserved_State == Unit_State.None)
				{
					leftDownTilePos = selectTilePos + new Vector3(fSliceHalf, 0, 0);
					rightUpTilePos = tile.Tile_Right.transform.localPosition + tile.Tile_Right.MySprite.transform.localPosition + new Vector3(-fSliceHalf, 0, 0);
					if (Util.Place_Vector2_In_Radius(leftDownTilePos, rightUpTilePos, fGap) == true)
					{
                        Set_Next_State_Tiles(tile, Unit_State.Move_To_Wait);
						StartCoroutine(StopAndComplete(tile));
						tile.Tile_Right.MovetoTile(tile.transform.localPosition + new Vector3(fSliceSize, 0, 0), tile);

                        tile.Link_Right = true;
						tile.Tile_Right.Link_Left = true;
						Add_LinkedTile(tile, tile.Tile_Right);
						bResult = true;
					}
				}
			}
		}

		// The first call rechecks every group member once. The loop reads Count on each pass, so
		// tiles that join during these calls are also checked.
		if (isFirst == true)
        {
			for (int i = 0; i < tile.List_LinkedTiles.Count; ++i)
			{
				Check_TilePosition(tile.List_LinkedTiles[i], false);
			}
		}
		return bResult;
    }

	/// <summary>
	/// Covers four cases: two loose tiles start a new registered group, and a loose tile joins the
	/// other tile's group. Two different groups merge, with the smaller list appended to the
	/// larger, dropped from List_LinkedTiles, and its members pointed at the larger list. Tiles
	/// already in the same group change nothing. For example, a group of 2 merging with a group of
	/// 3 leaves all five tiles on the 3-list, now of size 5.
	/// </summary>
	void Add_LinkedTile(Unit_Tile tile1, Unit_Tile tile2)
	{
		if (tile1.List_LinkedTiles.Count == 0)
		{
			if (tile2.List_LinkedTiles.Count == 0)
			{
				int index = List_LinkedTiles.Count;
				List_LinkedTiles.Add(new List<Unit_Tile>());
				List_LinkedTiles[index].Add(tile1);
				List_LinkedTiles[index].Add(tile2);
				tile1.List_LinkedTiles = List_LinkedTiles[index];
				tile2.List_LinkedTiles = List_LinkedTiles[index];
			}
			else
			{
				tile2.List_LinkedTiles.Add(tile1);
				tile1.List_LinkedTiles = tile2.List_LinkedTiles;
			}
		}
		else
		{
			if (tile2.List_LinkedTiles.Count == 0)
			{
				tile1.List_LinkedTiles.Add(tile2);
				tile2.List_LinkedTiles = tile1.List_LinkedTiles;
			}
			else
			{
				if (tile1.List_LinkedTiles == tile2.List_LinkedTiles)
				{
					return;
				}
				// On equal sizes tile1's group is appended to tile2's list.
				if (tile1.List_LinkedTiles.Count > tile2.List_LinkedTiles.Count)
				{
					tile1.List_LinkedTiles.AddRange(tile2.List_LinkedTiles);
					List_LinkedTiles.Remove(tile2.List_LinkedTiles);
					for (int i = 0; i < tile2.List_LinkedTiles.Count; ++i)
					{
						tile2.List_LinkedTiles[i].List_LinkedTiles = tile1.List_LinkedTiles;
					}
				}
				else
				{
					tile2.List_LinkedTiles.AddRange(tile1.List_LinkedTiles);
					List_LinkedTiles.Remove(tile1.List_LinkedTiles);
					for (int i = 0; i < tile1.List_LinkedTiles.Count; ++i)
					{
						tile1.List_LinkedTiles[i].List_LinkedTiles = tile2.List_LinkedTiles;
					}
				}
			}

		}
    }

    /// <summary>
    /// Waits 0.3 s, then moves the transform to the first sibling slot, which Unity's UI draws
    /// first, behind its siblings.
    /// </summary>
    private IEnumerator Invoke_FirstSibling(Transform trans)
	{
		yield return new WaitForSeconds(0.3f);
		trans.SetAsFirstSibling();
    }

	public bool IsSelectedTile(Unit_Tile tile)
	{
		for (int i = 0; i < List_DataTouches.Count; ++i)
		{
			if (List_DataTouches[i].Target_Unit == tile)
			{
                return true;
            }
		}
		return false;
    }

	/// <summary>
	/// Touch is a struct copied each frame, so the stored copy is refreshed by fingerId; an unknown
	/// finger gets a new entry.
	/// </summary>
	private Data_Touch Get_Touch(Touch touch)
	{
		for (int i = 0; i < List_DataTouches.Count; ++i)
		{
			if (touch.fingerId == List_DataTouches[i].touch.fingerId)
			{
				List_DataTouches[i].touch = touch;
				return List_DataTouches[i];
			}
		}
		return Add_Touch(touch);
	}

	private Data_Touch Add_Touch(Touch touch)
	{
		Data_Touch data = new Data_Touch();
		data.touch = touch;
		data.FingerID = touch.fingerId;
		List_DataTouches.Add(data);
		return data;
	}

	private void Release_Touch(Data_Touch data)
	{
		List_DataTouches.Remove(data);
		data = null;
	}

	/// <summary>
	/// Processes each finger. A new press either marks a UI drag, when the selected object is on
	/// layer 12, or picks a shown tile and lifts it with its group. A release snaps and drops the
	/// held tile. A single-finger move without a held tile refreshes the UI-drag flag. Afterwards a
	/// double tap can reset the camera, every touch is passed to the camera controller, and
	/// finished touches are removed.
	/// </summary>
	private void CheckMultiTouchState()
	{
		Vector2 vTouchPos = Vector2.zero;
		List<Touch> list_Touches = new List<Touch>();
		list_Touches.AddRange(Input.touches);
		for (int i = 0; i < list_Touches.Count; ++i)
		{
			Data_Touch data = Get_Touch(list_Touches[i]);
			data.Prev_Position = vTouchPos = Instance.Camera_Game.ScreenToWorldPoint(data.touch.position);
			if (data.touch.phase == TouchPhase.Began)
			{
				PointerEventData ped = new PointerEventData(EventSystem.current);
				ped.position = data.touch.position;
				List<RaycastResult> results = new List<RaycastResult>();
				EventSystem.current.RaycastAll(ped, results);
				if (EventSystem.current.currentSelectedGameObject != null)
				{
					if (EventSystem.current.currentSelectedGameObject.layer == 12)
					{
						IsUIDrag = true;
					}
					else
					{
						IsUIDrag = false;
					}
				}
				else
				{
					IsUIDrag = false;
				}

				if (IsUIDrag == false && CameraWalk.Instance.IsWorking == false)
				{
					if (isShowSetup == true)
					{
						OnClick_Setup();
					}
					for (int j = 0; j < List_ShowTiles.Count; ++j)
					{
						// Each shown tile gets the current best pick and returns the one to keep,
						// so the result is whatever the last call returns.
						data.Target_Unit = List_ShowTiles[j].Check_InputInside(vTouchPos, data.Target_Unit);
                    }

					if (data.Target_Unit != null)
					{
						data.Target_Unit.Set_Touch_Press(data);
						Set_SelectedTarget(data.Target_Unit);
						for (int j = 0; j < data.Target_Unit.List_LinkedTiles.Count; ++j)
						{
							data.Target_Unit.List_LinkedTiles[j].Set_Touch_Press(data);
						}
						Set_Next_State_Tiles(data.Target_Unit, Unit_State.Move_Up);
					}
				}
			}
			else if (data.touch.phase == TouchPhase.Ended || data.touch.phase == TouchPhase.Canceled)
			{
				if (data.Target_Unit != null)
				{
					// The snap check runs before the release, while the tile and its group are
					// still held.
					Check_TilePosition(data.Target_Unit, true);
					Release_SelectedTarget(data.Target_Unit);
				}
			}
			else if (data.touch.phase == TouchPhase.Moved && list_Touches.Count == 1)
			{
				if (IsHaveSelectedTarget == false)
				{
					PointerEventData pointerData = new PointerEventData(EventSystem.current);
					pointerData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

					List<RaycastResult> results = new List<RaycastResult>();
					EventSystem.current.RaycastAll(pointerData, results);
					if (EventSystem.current.currentSelectedGameObject != null)
					{
						if (EventSystem.current.currentSelectedGameObject.layer == 12)
						{
							IsUIDrag = true;
						}
					}
					else
					{
						IsUIDrag = false;
					}
				}
			}
		}

		if (CanMapControl == true && List_DataTouches.Count == 1 && List_DataTouches[0].touch.phase == TouchPhase.Began)
		{
			// A second quick tap with one finger on an otherwise free map resets the camera.
			if (List_DataTouches[0].touch.tapCount == 2)
			{
				Control_CameraWork.Reset();
			}
		}

		for (int i = 0; i < List_DataTouches.Count; ++i)
		{
			switch(List_DataTouches[i].touch.phase)
			{
				case TouchPhase.Began:
					Control_CameraWork.OnPointerDown(List_DataTouches[i].touch);
					break;
				case TouchPhase.Moved:
				case TouchPhase.Stationary:
					Control_CameraWork.OnDrag(List_DataTouches[i].touch);
					break;
				case TouchPhase.Ended:
				case TouchPhase.Canceled:
					Control_CameraWork.OnPointerUp(List_DataTouches[i].touch);
					break;
			}
		}

		// Walks backwards so removing entries does not skip the next one.
		for (int i = List_DataTouches.Count - 1; i >= 0; --i)
		{
			if (List_DataTouches[i].touch.phase == TouchPhase.Ended || List_DataTouches[i].touch.phase == TouchPhase.Canceled)
			{
				Release_Touch(List_DataTouches[i]);
			}
		}
	}
}

/// <summary>
/// Only None is defined; CurrentTouch and PrevTouch start with it.
/// </summary>
public enum Touch_State
{
    None,
}
