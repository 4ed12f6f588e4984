/*
 * Menu tile that shows a category, a puzzle thumbnail, a full puzzle image or an add-picture slot,
 * depending on ControlType, and forwards clicks to Manager_MainMenu. InitCategory, Init_Image,
 * InitPreviousImage and Init_Image_SettingView each set ControlType, Data and the parent before
 * anything is drawn. Images arrive through coroutines that ask Manager_Downloader to fill Data's
 * texture fields and then check those fields once per frame. Set_Icon derives the lock, star and
 * New badges from Data. For ImageList tiles it reruns whenever Data raises Data_ValueChanged,
 * until OnDestroy unsubscribes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Control_Puzzle_Category : MonoBehaviour
{
    public Image Icon_New;
    public DB_User_Category_Statistics	DBCategory = null;
    public GameObject	Icon_Lock;
    public GameObject	Icon_Lock_Text;
    public Type_Control_Category ControlType = Type_Control_Category.None;

    public Button   	MyButton;
    public RawImage	    Image;
    public Image 		Image_Category;
    public Manager_MainMenu  Parents_Control;
    public Control_Setting_Stage Parents_Setting_Stage;

    public DB_User_Puzzle_Info_Statistics Data;
    public bool IsDetailMenu = false;

    public System.Collections.Generic.List<DB_User_Puzzle_Info_Statistics> List_Puzzles
    {
        get
        {
            if (DBCategory == null)
                return null;

            return DBCategory.Puzzles;
        }
    }

    /// <summary>
    /// Uses DBCategory.Index first, then Data.Category, and -1 when neither is set; InitCategory
    /// and OnClick_This treat 99 as a boundary.
    /// </summary>
    public int CategoryIndex
    {
        get
        {
            if (DBCategory == null)
            {
                if (Data != null)
                    return Data.Category;

                return -1;
            }
            return DBCategory.Index;
        }
    }

    public Image[]	Icon_Star;
    public Image 	Image_Loading;
    public Button	Button_Delete;
    public Image Image_Icon;
    public Text Text_PuzzleCount;

    public void InitCategory( Manager_MainMenu parentsControl, DB_User_Category_Statistics dbCategory)
    {
        ControlType = Type_Control_Category.CategoryList;
        DBCategory = dbCategory;

        Parents_Control = parentsControl;
        MyButton.onClick.AddListener( () => { OnClick_This(); } );

        // Category 99 gets no category sprite; every other index reads List_CategorySprites
        // directly.
        if( CategoryIndex != 99 )
            Image_Category.sprite = Manager_Resource.Instance.List_CategorySprites[CategoryIndex];
		
        if (CategoryIndex < 99)
        {
            // Picks again until the chosen puzzle has a thumbnail, but only while at least one
            // puzzle has one; if none does, the first random pick is kept and the loop never runs.
            int rand = UnityEngine.Random.Range(0, List_Puzzles.Count);

            while (List_Puzzles[rand].IsHaveThumb == false && List_Puzzles.Exists(o => o.IsHaveThumb))
            {
                rand = UnityEngine.Random.Range(0, List_Puzzles.Count);
            }
            
            Data = List_Puzzles[rand];

            SetImage_Thumb();

            // The New badge compares the menu's stored count for this category with the server's,
            // e.g. 12 against 15 shows it and 15 against 15 hides it.
            if (Parents_Control.List_Update_Puzzle[CategoryIndex] < DB_ServerInfo.Instance.PuzzleList[CategoryIndex])
            {
                Icon_New.gameObject.SetActive(true);
            }
            else
            {
                Icon_New.gameObject.SetActive(false);
            }
        }


        else
        {
            Icon_New.gameObject.SetActive(false);
            // Indexes of 99 and above get a camera sprite at sibling index 1, so it draws over the
            // first child and under any later ones.
            Image_Icon = Instantiate(Manager_MainMenu.Instance.Prefab_Sprite_Camera, this.transform);
            Image_Icon.transform.localScale = Vector3.one;
            Image_Icon.transform.localPosition = Vector3.zero;
            Image_Icon.transform.SetSiblingIndex(1);
        }

    }

    public void Init_Image( Manager_MainMenu parentsControl, DB_User_Puzzle_Info_Statistics data, Type_Control_Category type)
    {
        ControlType = type;
        Parents_Control = parentsControl;
        Data	= data;
        // DBCategory is taken from Data.Parents, so CategoryIndex then follows the parent category
        // rather than Data.Category.
        if (Data != null)
        {
            DBCategory = data.Parents;
            gameObject.name = string.Format("Puzzle_ImageList_{0}", Data.Name);
        }

        if ( type == Type_Control_Category.ImageList || type == Type_Control_Category.FavoritePuzzle )
        {
            if ( Data.Category < 100 )
            {
                SetImage_Thumb();
            }
            else
            {
                SetImage_Thumb();
            }
        }

        else if( type == Type_Control_Category.MyPicture_Add )
        {
            MyButton.onClick.AddListener( () => { OnClick_This(); } );
            Image Icon = Instantiate(Manager_MainMenu.Instance.Prefab_Sprite_Add);
            Icon.transform.SetParent(this.transform);
            Icon.transform.localPosition = new Vector3( -3.0f, 3.0f, 0.0f );
            Icon.transform.localScale = Vector3.one * 0.5f;
        }
        else if( ControlType == Type_Control_Category.SettingView )
        {
            // The tile starts with the empty background. A stored image or an already loaded
            // texture is shown directly; otherwise the button is disabled and a download starts.
            Image_Loading.gameObject.SetActive( true );

            Image.texture	= Manager_Resource.Instance.Texture_EmptyBG;

            if( Data.Index != -1 )
            {
                if (Data.IsHaveImage || Data.Texture_Puzzle != null)
                {
                    SetImage_Image();
                }
                else
                {
                    if (MyButton != null)
                        MyButton.interactable = false;

                    StartCoroutine(Process_Download_Image());
                }
            }
        }

        Set_Icon();

        // Only ImageList tiles subscribe. OnDestroy removes a handler built from the same method
        // and target, which C# delegate equality matches, so the event drops its reference to the
        // tile.
        if ( type == Type_Control_Category.ImageList )
            Data.Data_ValueChanged += new EventHandler<EventArgs>(OnValueChange_Open);
    }

    private void OnDestroy()
    {
        if (ControlType == Type_Control_Category.ImageList)
            Data.Data_ValueChanged -= new EventHandler<EventArgs>(OnValueChange_Open);
    }

    private void OnValueChange_Open(System.Object sender, EventArgs e)
    {
        Set_Icon();
        Manager_Analytics.Event_PuzzleOpen(Data);
    }

    private void Set_Icon()
    {
        if( Data != null )
        {
            if ( Icon_New != null)
            {
                if( Data.IsNew == true )
                    Icon_New.gameObject.SetActive( true );
                else
                    Icon_New.gameObject.SetActive( false );
            }
        }
        else
        {
            if ( Icon_New != null)
            Icon_New.gameObject.SetActive( false );
        }

        if ( Image_Loading != null)
            Image_Loading.gameObject.SetActive( false );

        // The add slot has no puzzle state to show, so it hides both lock objects and returns
        // before Data.O is read.
        if( ControlType == Type_Control_Category.MyPicture_Add )
        {
            if ( Icon_Lock != null) 
            {   
                Icon_Lock.gameObject.SetActive( false );
                Icon_Lock_Text.gameObject.SetActive( false );
            }
            return;
        }

        if( Icon_Lock != null )
        {
            if( Data.O == false )
            {
                Icon_Lock.gameObject.SetActive( true );
                Icon_Lock_Text.gameObject.SetActive(true);
                Image.color = new Color(0.6f, 0.6f, 0.6f, 1.0f);
            }
            else
            {
                Icon_Lock.gameObject.SetActive( false );
                Icon_Lock_Text.gameObject.SetActive(false);
                Image.color = Color.white;

                // Stars are drawn only when Data.O is true. Each Icon_Star is white for i < Data.S
                // and fully transparent otherwise, e.g. S = 2 with three stars lights the first
                // two.
                for( int i = 0 ; i < Icon_Star.Length ; ++i )
                    Icon_Star[i].transform.parent.gameObject.SetActive( true );

                for( int i = 0 ; i < Icon_Star.Length ; ++i )
                {
                    Icon_Star[i].gameObject.SetActive( true );
                    if( Data.S >= i+1 )
                        Icon_Star[i].color = Color.white;
                    else
                        Icon_Star[i].color = new Color( 0, 0, 0, 0 );
                }
            }
        }
    }

    public void OnClick_Delete()
    {
        Parents_Control.OnClick_DeleteMyPhoto( this );
    }

    public void InitPreviousImage( Manager_MainMenu parentsControl, DB_User_Puzzle_Info_Statistics data, Type_Control_Category type)
    {
        ControlType = type;
        Parents_Control = parentsControl;
        Data = data;

        SetImage_Thumb();
    }

    float fRotTime;

    /// <summary>
    /// Turns the loading image in 45-degree steps every 1/8 s, one full turn per second.
    /// Subtracting the interval rather than resetting it keeps the leftover time, so the rate does
    /// not drift with frame length.
    /// </summary>
    private void LateUpdate() {
        if (Image_Loading != null)
        {
            fRotTime += Time.deltaTime;
            if (fRotTime > (1f/8f))
            {
                fRotTime -= (1f / 8f);
                Image_Loading.transform.Rotate(new Vector3(0, 0, -45));
            }
        }
    }



    public void Init_Image_SettingView( Control_Setting_Stage parentsControl, DB_User_Puzzle_Info_Statistics data, Type_Control_Category type)
    {
        ControlType = type;
        Parents_Setting_Stage = parentsControl;

        Image.texture = Manager_Resource.Instance.Texture_EmptyBG;
        Data = data;

        // With Data.Index -1 nothing is loaded and the tile keeps Texture_EmptyBG.
        if( Data.Index != -1 )
        {
            if( Data.IsHaveImage || Data.Texture_Puzzle != null)
            {
                SetImage_Image();
            }
            else
            {
                StartCoroutine(Process_Download_Image());
            }
        }
    }

    public void DownloadImage()
    {
        StartCoroutine(Process_Download_Image());
    }

    /// <summary>
    /// For ImageList tiles, Start requests the thumbnail again when Data.IsInclude or
    /// Data.IsHaveThumb is set; Process_Set_Image_Thumb skips the load if Texture_Thumb is already
    /// filled.
    /// </summary>
    void Start()
    {
        if (ControlType == Type_Control_Category.ImageList)
        {
            if (Data.Index != -1)
            {
                if (Data.IsInclude || Data.IsHaveThumb) 
                {
                    SetImage_Thumb();
                }
            }
        }
    }

    /// <summary>
    /// Checks every frame until the downloader sets Data.IsHaveImage, copying Data.ProgressDownload
    /// to the setting stage's slider. It then shows the texture and calls Set_Ready, so
    /// Parents_Setting_Stage must be set.
    /// </summary>
    IEnumerator Process_Download_Image()
    {
        Image_Loading.gameObject.SetActive(true);

        Manager_Downloader.Instance.Download_Image(Data);

        while (Data.IsHaveImage == false)
        {
            Parents_Setting_Stage.DownloadProgress.value = Data.ProgressDownload;
            yield return 0;
        }

        Image_Loading.gameObject.SetActive(false);
        SetImage_Image();

        Parents_Setting_Stage.Set_Ready();
    }
    
    void SetImage_Image()
    {
        StartCoroutine(Process_Set_Image());
    }

    /// <summary>
    /// Checks Data.Texture_Puzzle every frame, so it finishes only when Load_Texture_Image, or an
    /// earlier load, fills that field.
    /// </summary>
    IEnumerator Process_Set_Image()
    {
        if(Data.Texture_Puzzle == null)
        {
            Image_Loading.gameObject.SetActive(true);

            Manager_Downloader.Instance.Load_Texture_Image(Data);
        }

        while (Data.Texture_Puzzle == null)
        {
            yield return 0;
        }

        Image.texture = Data.Texture_Puzzle;
        Image_Loading.gameObject.SetActive(false);
    }

    IEnumerator Process_Set_Image_Thumb()
    {
        if(Data.Texture_Thumb == null)
        {
            // Yielding the downloader's result suspends this coroutine on it before the thumbnail
            // is read.
            yield return Manager_Downloader.Instance.Load_Texture_Thumb(this, Data);
        }
        
        Image.texture = Data.Texture_Thumb;

        if (ControlType == Type_Control_Category.ImageList)
        {
            // Removing before adding keeps exactly one OnClick_This listener of this kind, however
            // many times the thumbnail is set.
            MyButton.onClick.RemoveListener(OnClick_This);
            MyButton.onClick.AddListener(OnClick_This);
        }
    }

    void SetImage_Thumb()
    {
        StartCoroutine(Process_Set_Image_Thumb());
    }

    void OnClick_Popup_OpenPuzzle_Yes()
    {
        Manager_GameDB.Instance.Open_Puzzle(Data);
    }

    /// <summary>
    /// When the video cannot be shown, a message and the Video_NotReady analytics event are
    /// produced instead; a shown video needs no action here.
    /// </summary>
    void OnClick_Popup_Reward_Yes()
    {
        if (AdMob.Instance.Show_RewardBasedVideo_Download(this.gameObject) == true)
        {
        }
        else
        {
            Manager_Popup.Create_PopMessage("Sorry, Not yet Ready to Video", 1.0f);
            Manager_Analytics.Event_String("Video_NotReady");
        }
    }

    public void OnClick_This()
    {
        // While the delete toggle is on, any tile click only shows a message.
        if (Manager_MainMenu.Instance.Toggle_Delete.isOn == true)
        {
            Manager_Popup.Create_PopMessage("Before Off the Delete Toggle", 2.0f);
            return;
        }
            
        if (ControlType == Type_Control_Category.MyPicture_Add)
        {
            Parents_Control.OnClick_PuzzleImage(this);
        }
        else if (ControlType == Type_Control_Category.ImageList)
        {
            if (Data.O == true)
            {
                Parents_Control.OnClick_PuzzleImage(this);
            }
            else
            {
                // For a tile with Data.O false, an HC of at least 300 offers a YesNo popup that
                // calls Manager_GameDB.Open_Puzzle (300 qualifies, 299 does not); below that, the
                // ask-reward-video popup is shown instead.
                if (Manager_GameDB.Instance.User.User_Statistics.HC >= 300)
                    Manager_Popup.Create_Popup(Style_Popup.YesNo, SmartLocalization.LanguageManager.Instance.GetTextValue("Popup_UnlockPuzzle_Title.key"), SmartLocalization.LanguageManager.Instance.GetTextValue("Popup_UnlockPuzzle_Desc.key"), OnClick_Popup_OpenPuzzle_Yes, null);
                else
                    Manager_Popup.Show_AskRewardVideo(OnClick_Popup_Reward_Yes);
            }
        }
        else
        {
            // Category clicks below 99 first raise the saved update count to the server's, saving
            // only when it was lower.
            if (CategoryIndex < 99)
            {
                if (Document.Instance.UserInfo.List_Update_Puzzle[CategoryIndex] < DB_ServerInfo.Instance.PuzzleList[CategoryIndex])
                {
                    Document.Instance.UserInfo.List_Update_Puzzle[CategoryIndex] = DB_ServerInfo.Instance.PuzzleList[CategoryIndex];

                    Document.Instance.Save_UserData();
                }
            }

            Parents_Control.OnClick_PuzzleCategory(this);
        }
    }

    /// <summary>
    /// GetReward and GetReward_Fail both open the get-reward-video popup with no callback.
    /// </summary>
    public void GetReward()
    {
        Manager_Popup.Show_GetRewardVideo(null);
    }

    public void GetReward_Fail()
    {
        GetReward();
    }
}

/// <summary>
/// The implicit values run from None = 0 to MyPicture_Add = 7.
/// </summary>
public enum Type_Control_Category
{
    None,
    CategoryList,
    ImageList,
    FavoritePuzzle,
    PreviousGame,
    Recommand,
    SettingView,
    MyPicture_Add,
}
