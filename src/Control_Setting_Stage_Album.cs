/*
 * Setup panel for photo puzzles. With HC of at least 100, the user picks a gallery image, which is
 * cropped to a centred square and resized to Global.MaxTextureSize. Manager_GameDB then creates a
 * new puzzle slot, both a full-size JPG and a 256-pixel JPG are written under its index, and the
 * result is bound to the view. Below 100 HC the user is offered a rewarded video instead, and
 * Reset redraws the empty or filled state after the coin value changes. The loading mark is shown
 * and hidden by moving it along z rather than deactivating it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class Control_Setting_Stage_Album : Control_Setting_Stage {
	public Image						Image_Mark_Plus;
	public Texture2D					Texture_MyPhoto;
	public GameObject					Obj_Get_Reward_Video;

	public void OnClick_OpenAlbum() {
		// HC of 100 or more opens the gallery, and anything less offers the rewarded video.
		if( Manager_GameDB.Instance.User.User_Statistics.HC >= 100 ) {
			Image_Mark_Plus.gameObject.SetActive(false);
			
			NativeGallery.GetImageFromGallery( (path) => {
				if( path != null ) {
					// Create Texture from selected image
					NativeGallery.ImageProperties		pProperty = NativeGallery.GetImageProperties(path);
					// The image is loaded with its largest side capped at 1024.
					Texture2D		texture		= NativeGallery.LoadImageAtPath(path, 1024, false, false );				
					
					// Data is cleared so the panel no longer refers to the previous photo puzzle.
					Data = null;
					
					if( texture != null )
						StartCoroutine( Process_LoadPhotoTexture(texture) );
					else
						Image_Mark_Plus.gameObject.SetActive(true);
				}
				else			
					Image_Mark_Plus.gameObject.SetActive(true);
			});
		}
		else {
			// Show reward video dialog
			ShowRewardedAd();
		}
	}
	
    void Start() {
		// Pushes the loading mark to z 1000 to hide it. Process_LoadPhotoTexture brings it back to
		// zero to show it.
		Image_Mark_Loading.transform.localPosition = new Vector3(0,0, 1000);
	}
	
	/// <summary>
	/// Replaces the base download and preview logic entirely. Reset decides what to show from Data
	/// and HC.
	/// </summary>
	public override void Show_Control( DB_User_Puzzle_Info_Statistics data) {
		Data = data;
		Set_Text_BestScore();
		Reset();
	}
	public void Reset() {
		Text_SliceSize.text = string.Format("{0} x {0} {1}", SliceSize, LanguageManager.Instance.GetTextValue("Piece.key") );
		// With no photo, the slot shows the empty background and keeps Start locked. It offers the
		// plus mark or the reward video depending on HC, and the later HC check overrides the
		// settings made just above it.
		if( Data == null ) {
			Image_Preview.gameObject.SetActive(false);
			Image_Mark_Plus.gameObject.SetActive(true);
			Obj_Get_Reward_Video.SetActive(false);
			Puzzle_Image.Image.texture = Manager_Resource.Instance.Texture_EmptyBG;
			Puzzle_Image.Image.color = Color.white;
			Puzzle_Image.Image_Loading.gameObject.SetActive(true);
			Button_Start.interactable = false;
			if( Manager_GameDB.Instance.User.User_Statistics.HC >= 100 ) {
				Obj_Get_Reward_Video.gameObject.SetActive(false);
				Image_Mark_Plus.gameObject.SetActive(true);
			}
			else {
				Image_Mark_Plus.gameObject.SetActive(false);
				Obj_Get_Reward_Video.gameObject.SetActive(true);
			}
		}
		else {
			Obj_Get_Reward_Video.SetActive(false);
			Image_Mark_Plus.gameObject.SetActive(false);

			Puzzle_Image.Init_Image_SettingView(this, Data, Type_Control_Category.SettingView);
		}
		Set_Star();
	}
	
	System.Collections.IEnumerator Process_LoadPhotoTexture( Texture2D openTex )
    {
		Image_Mark_Loading.transform.localPosition = Vector3.zero;
		Texture2D		tex = openTex;

        yield return new WaitForSeconds(0.1f);
		Manager_Sound.Instance.Play_Effect(7);

		if( tex.width > tex.height ) {
			// Crops the centre square of a landscape image. For example, 1024 x 768 gives nStartX
			// = 128 and a 768 x 768 crop.
			int		nStartX = (tex.width - tex.height)/2;
			// RGB24 drops any alpha from the photo.
			Texture2D		cropTexture = new Texture2D(tex.height, tex.height, TextureFormat.RGB24, false);
			cropTexture.SetPixels(tex.GetPixels(nStartX,0,tex.height,tex.height) );

			yield return new WaitForSeconds(0.1f);
			cropTexture.Apply();
			Texture_MyPhoto = Util.ResizeTexture(cropTexture, Global.MaxTextureSize, Global.MaxTextureSize);
			GameObject.DestroyImmediate(cropTexture);
		}
		else if( tex.width < tex.height ) {
			int		nStartY = (tex.height- tex.width)/2;
			Texture2D		cropTexture = new Texture2D(tex.width, tex.width, TextureFormat.RGB24, false);
			cropTexture.SetPixels(tex.GetPixels(0,nStartY,tex.width,tex.width) );

			yield return new WaitForSeconds(0.1f);	
			cropTexture.Apply();
			Texture_MyPhoto = Util.ResizeTexture(cropTexture, Global.MaxTextureSize, Global.MaxTextureSize);
			GameObject.DestroyImmediate(cropTexture);
		}
		else {
			Texture_MyPhoto = Util.ResizeTexture(tex, Global.MaxTextureSize, Global.MaxTextureSize);
		}
		// The source texture is destroyed once the resized copy exists.
		GameObject.DestroyImmediate(tex);

		Manager_GameDB.Instance.Create_Photo_Puzzle();

		int		nLastPuzzle = Manager_GameDB.Instance.User.User_Statistics.CP;
		// Polls once per frame until CP changes from the value read before Create_Photo_Puzzle,
		// and only then reads the new entry.
		while( Manager_GameDB.Instance.User.User_Statistics.CP == nLastPuzzle )
			yield return 0;

		// Photo puzzles are indexed as 990000 plus the earlier CP. For example, a CP of 3 gives
		// 990003.
		int		nDataIndex = 990000 + nLastPuzzle;	
		Data = Manager_GameDB.Instance.User.Game_Statistics.Get_Puzzle( nDataIndex );
		Manager_MainMenu.Instance.Current_Data = Data;

		// The six-digit index names both files. The full size is written with quality 80 under the
		// MaxTextureSize prefix, and the thumbnail with quality 70 under the 256_ prefix.
		string	fileName = string.Format("{0:000000}.jpg", Data.Index );
		Manager_File.Write_TextureJPG( Global.MaxTextureSize + "_" + fileName, Texture_MyPhoto, 80 );

		Texture2D		thumb = Util.ResizeTexture( Texture_MyPhoto, 256, 256 );
		Manager_File.Write_TextureJPG("256_" + fileName, thumb, 70);
		GameObject.DestroyImmediate(thumb);
		thumb = null;

        yield return new WaitForSeconds(0.1f);
        Texture_MyPhoto.Apply();
        
		Manager_MainMenu.Instance.Toggle_Delete.interactable = true;
		Data.Texture_Puzzle = Texture_MyPhoto;
		Data.CanUse = true;
		
		// The photo counter is saved at once, together with the rest of the user data.
		Document.Instance.UserInfo.LastCustomPhotoIndex++;
		Document.Instance.Save_UserData();

		Puzzle_Image.Init_Image_SettingView( this, Data, Type_Control_Category.SettingView );
		Puzzle_Image.Image.color = Color.white;

        yield return new WaitForSeconds(0.1f);
        Button_Start.interactable = true;
		Manager_Analytics.Event_CreatePhoto();
		Image_Preview.gameObject.SetActive(true);
		// Moving the mark to z 3000 hides it again.
		Image_Mark_Loading.transform.localPosition = new Vector3(0,0, 3000);
	}
	
	#region Reward_Video
	/// <summary>
	/// The handler subscribes before the ad so that the coin change from the reward triggers Reset.
	/// If the ad cannot be shown, it unsubscribes and resets immediately.
	/// </summary>
	void OnClick_Popup_Reward_Yes() {
		Data = null;

		Obj_Get_Reward_Video.SetActive(false);

		Manager_GameDB.Instance.User.User_Statistics.ValueChanged += OnValueChange_HaveCoin_Once;
		if( AdMob.Instance.Show_RewardBasedVideo_Download(gameObject ) == false ) {
			// fail to ad show
			Manager_Analytics.Event_String("Video_NotReady");
			Manager_Popup.Create_PopMessage("Sorry, Not Yet Ready to Video", 1);
			Manager_GameDB.Instance.User.User_Statistics.ValueChanged -= OnValueChange_HaveCoin_Once;
			Reset();
		}
	}
	void OnValueChange_HaveCoin_Once( object sender, DB_Valuechange_EventArgs e ) {
		// The handler removes itself first, so it runs for at most one value change.
		Manager_GameDB.Instance.User.User_Statistics.ValueChanged -= OnValueChange_HaveCoin_Once;

		Reset();
	}

    /// <summary>
    /// Counts the watched ad, reports the reward, shows the reward popup and redraws the panel.
    /// </summary>
    public void GetReward() {
		Document.Instance.UserInfo.View_MyPhoto_Ads_Count_A ++;
        Document.Instance.Update_AdmobReward( );

		Manager_Popup.Show_GetRewardVideo(null);		
		Reset();
    }	
    
    public void GetReward_Fail() {
		Reset();
    }
  	
	public void ShowRewardedAd() {
		Manager_Popup.Show_AskRewardVideo( OnClick_Popup_Reward_Yes );
	}		
	#endregion
} // End of Control_Setting_Stage_Album
