/*
 * Drives the puzzle setup panel. Init stores the main menu and, for the previous-game variant,
 * picks either the last played puzzle or a random recommended one. Show_Control switches between
 * the download prompt and the preview depending on whether the puzzle image exists, and
 * OnChange_Slice_Slider updates the slice count. PuzzleType and SliceSize read and write fields on
 * MainMenu, so Init must run before either is used. Best time, clear bonus, first-clear mark and
 * stars are recomputed from Data and SliceSize whenever the puzzle or the slider changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using SmartLocalization;

public class Control_Setting_Stage : MonoBehaviour {
	public Text								Text_SliceSize;
	/// <summary>
	/// When false, Init only stores the main menu and picks no puzzle.
	/// </summary>
	public bool								IsPreviosGame;
	public Text								Text_Title;

	protected Manager_MainMenu				MainMenu;
	public DB_User_Puzzle_Info_Statistics	Data;
	public Control_Puzzle_Category			Puzzle_Image;
	public Slider							Slider_Slice_Size;
	public Button							Button_Start;
	public Button							Button_Back;
	public Image							Image_Preview;
	public RawImage							Texture_Thumb;
	public Image							Image_Download;
	public Image							Image_Mark_Loading;
	public List<Image>						List_ImageStars;
	public Text								Text_BestClear_Time;
	public Text								Text_ClearBonus;
	public Text								Text_FirstClear;
	public GameObject						Obj_Check_FirstClear;
	/// <summary>
	/// Back is allowed exactly when Start is, so both stay blocked while the image is still
	/// missing.
	/// </summary>
	public bool								CanBack { get { return Button_Start.interactable; } }
	public Slider							DownloadProgress;
    public int PuzzleType
    {
        get
        {
            return MainMenu.PuzzleType;
        }
        set
        {
            MainMenu.PuzzleType = value;
        }
    }

    /// <summary>
    /// Stored on MainMenu.SliceCount, so a null MainMenu before Init throws here.
    /// </summary>
    public int SliceSize
    {
        get
        {
            return MainMenu.SliceCount;
        }
        set
        {
            MainMenu.SliceCount = value;
        }
    }

	public void Init( Manager_MainMenu mainMenu ) {
		MainMenu = mainMenu;
		
		if( IsPreviosGame ) {
			if( Document.Instance.HavePrevGame ) {				
				int		nIndex = Document.Instance.Current_PlayGame.Index;
				
				Data =  Manager_GameDB.Instance.User.Game_Statistics.Get_Puzzle( nIndex );
                // If the global statistics have no entry for this index, the puzzle is looked up
                // in its category instead.
                if( Data == null ) {
                    DB_User_Category_Statistics pCategory = Manager_GameDB.Instance.User.Game_Statistics.GetCategory(Document.Instance.Current_PlayGame.Category);
                    Data = pCategory.GetPuzzle(nIndex);
                }
                Debug.Log("Data : " + Data);
                Puzzle_Image.Init_Image(MainMenu, Data, Type_Control_Category.PreviousGame );
				Text_Title.text = LanguageManager.Instance.GetTextValue("PreviousPuzzle.key");
			}
			else {
                // Keeps drawing random entries until it finds one that is not in category 99 and
                // has O set. The loop only ends if at least one such entry exists.
                int        nIndex = UnityEngine.Random.Range(0, Manager_GameDB.Instance.User.Game_Statistics.Puzzles.Count);
                while( Manager_GameDB.Instance.User.Game_Statistics.Puzzles[nIndex].Category == 99 || 
                    Manager_GameDB.Instance.User.Game_Statistics.Puzzles[nIndex].O == false) {
                    nIndex = UnityEngine.Random.Range(0, Manager_GameDB.Instance.User.Game_Statistics.Puzzles.Count);
                }
                Text_Title.text = LanguageManager.Instance.GetTextValue("RecommendedPuzzle.key");
                Data =  Manager_GameDB.Instance.User.Game_Statistics.Puzzles[nIndex];
                Puzzle_Image.Init_Image(MainMenu, Data, Type_Control_Category.PreviousGame );
			}
		}
	}

	/// <summary>
	/// Puts the panel into its playable state: it hides every download indicator, shows the preview
	/// and unlocks both buttons.
	/// </summary>
	public void Set_Ready() {
		DownloadProgress.gameObject.SetActive(false);
		Image_Download.gameObject.SetActive(false);
		Image_Mark_Loading.gameObject.SetActive(false);
		Image_Preview.gameObject.SetActive(true);
		Button_Start.interactable = true;
		Button_Back.interactable = true;
	}
	// Set Image from network
	public void OnClick_DownloadImage() {		
		// Swaps the download button for the loading mark and a zeroed progress bar before
		// Puzzle_Image starts the fetch.
		Image_Download.gameObject.SetActive(false);
		Image_Mark_Loading.gameObject.SetActive(true);		
		DownloadProgress.gameObject.SetActive(true);	
		DownloadProgress.value = 0;
		Puzzle_Image.DownloadImage();
	}
	
	public virtual void Show_Control( DB_User_Puzzle_Info_Statistics data) {
		// Blanks the image first so the previous puzzle's texture is not shown while the new one
		// loads.
		Puzzle_Image.Image.texture = Manager_MainMenu.Instance.Default_Blank_Texture;
		Data = data;
		
		Text_SliceSize.text = string.Format("{0} x {0} {1}", SliceSize, LanguageManager.Instance.GetTextValue("Piece.key") );	

		// Category == 99 and Index == -1 => new Puzzle
		if( data.Category != 99 || data.Index != -1 ){
			// Both buttons start locked and everything is hidden. They are unlocked here only when
			// the image already exists.
			Button_Start.interactable = false;
			Button_Back.interactable = false;
			
			DownloadProgress.gameObject.SetActive(false);
			Image_Download.gameObject.SetActive(false);
			Image_Mark_Loading.gameObject.SetActive(false);
			Image_Preview.gameObject.SetActive(false);			
			
			if( data.IsHaveImage == false ) {	// No image file
				// Network Enable?
				if( Manager_Downloader.Instance.State == State_Network.Enable ) {
					Image_Download.gameObject.SetActive(true);
					DownloadProgress.gameObject.SetActive(true);
					DownloadProgress.value = 0;				
				}
			}
			else {	// Load image
				Button_Start.interactable = true;
				Button_Back.interactable = true;
				
				Image_Preview.gameObject.SetActive(true);			
			}
			
			Puzzle_Image.Init_Image_SettingView(this, data, Type_Control_Category.SettingView);
			Set_Text_BestScore();
		}
		
		Set_Star();
	}
	System.Collections.IEnumerator		Process_Set_Image_Thumb() {
		// The thumbnail is loaded only when Data has none cached, and is then assigned in either
		// case.
		if( Data.Texture_Thumb == null )
			yield return Manager_Downloader.Instance.Load_Texture_Thumb(this, Data );

		Texture_Thumb.texture = Data.Texture_Thumb;
	}
	void SetImage_Thumb() {
		StartCoroutine(Process_Set_Image_Thumb());
	}
	
	public void OnChange_Slice_Slider() {
		Manager_Sound.Instance.Play_Effect(8);

		// The slider step is offset by 4, so step 0 gives 4 x 4 and step 8 gives 12 x 12. The same
		// step indexes List_PreviewSprites, so that list needs one sprite per step.
		int 	nIndex = (int)Slider_Slice_Size.value;
		SliceSize = nIndex+4;
		Image_Preview.sprite = Manager_MainMenu.Instance.List_PreviewSprites[nIndex];
		Text_SliceSize.text = string.Format("{0} x {0} {1}", SliceSize, LanguageManager.Instance.GetTextValue("Piece.key") );		
				
		Set_Text_BestScore();
		Set_Star();
	}
	
	protected void Set_Text_BestScore() {
		// With no puzzle selected, the panel still shows the clear coin for the current slice
		// size.
		if( Data == null ) {
			Text_BestClear_Time.text = "no data";
			Text_ClearBonus.text = Util.Get_ClearCoin(SliceSize).ToString();
			Obj_Check_FirstClear.SetActive(false);
		}
		else {
			// Set text Best Time
			DB_GamePlayStatistics		pDataSlice = Data.Get_Slice(SliceSize);
			// No data
			if( pDataSlice.R == 0 ) {
				Text_BestClear_Time.text = "no data";
			}
			else {
				// For example, R = 3725 becomes 1 h 2 m 5 s and is shown as 01:02:05.
				System.TimeSpan		pBestTime = new System.TimeSpan(0, 0, (int)pDataSlice.R);
				Text_BestClear_Time.text = string.Format("{0:00}:{1:00}:{2:00}", pBestTime.Hours, pBestTime.Minutes, pBestTime.Seconds );
			}
			
			// Clear Coin
			Text_ClearBonus.text = Util.Get_ClearCoin(SliceSize).ToString();
			// Category 99 shows a first-clear reward of 20, and any other category shows 100.
			if( Data.Category == 99 )			// Recommend puzzle
				Text_FirstClear.text = "20";
			else
				Text_FirstClear.text = "100";
			// A nonzero S shows the first-clear check mark.
			if( Data.S == 0 ) {
				// First Clear Check
				Obj_Check_FirstClear.SetActive(false);			
			}
			else 
				Obj_Check_FirstClear.SetActive(true);
		}
	}

	/// <summary>
	/// Sizes 4 to 7 light one star, 8 to 11 light two, and 12 or more light three. For example, 10
	/// x 10 lights two, and the remaining stars are made fully transparent.
	/// </summary>
	public void Set_Star() {
		int		nCountBonus = 0;
		if( SliceSize >= 12 )
			nCountBonus = 3;
		else if( SliceSize >= 8 )
			nCountBonus = 2;
		else
			nCountBonus = 1;
		
		for( int i = 0 ; i < List_ImageStars.Count ; i++ ) {
			if( i < nCountBonus )
				List_ImageStars[i].color = UnityEngine.Color.white;
			else
				List_ImageStars[i].color = new Color(0, 0, 0, 0);
		}
	}
	
	public void OnClick_GameStart() {	
		MainMenu.OnClick_NewGame();
    }
	
	public void OnClick_Back() {	
		// The loaded image texture is released before the panel returns to the blank texture and
		// the main menu goes back.
		Manager_Downloader.Instance.Release_Texture_Image(Data);
		
		Puzzle_Image.Image.texture = Manager_MainMenu.Instance.Default_Blank_Texture;
		MainMenu.OnClick_Back();
    }	
	
}
