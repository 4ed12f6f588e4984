/*
 * Runs the puzzle game's main menu: it lays out the menu canvases for the safe area, waits for
 * login and startup checks, builds the category and picture lists, and hands control to the stage
 * when a game starts. Awake sizes the canvases and parks every canvas except index 0 off-screen,
 * then the Start coroutine (rerun through Init when the menu returns) runs Init_FirstJob and fades
 * the menu in. MenuIndex picks the visible canvas (0 main, 1 puzzle setting, 2 making a puzzle, 3
 * category list), and SetMenu, OnClick_Back and the Escape key in LateUpdate move between them.
 * Current_Category and Current_Data carry the user's selection from the list handlers into SetMenu
 * and OnClick_NewGame. Process_LoadScene_Stage fades out, destroys the list controls, starts the
 * stage and disables this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;







public class Manager_MainMenu : MonoBehaviour
{
    public string PlayFrom = string.Empty;

    /// <summary>
    /// Menus 1 and 2 let their own setting control decide whether Back is allowed, and every other
    /// menu always allows it.
    /// </summary>
    public bool CanBack
    {
        get
        {
            if (MenuIndex == 1 || MenuIndex == 2)
            {
                return Control_Settings [MenuIndex].CanBack;
            }
            else
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Returns the instance stored by Awake, so it is null until Awake has run.
    /// </summary>
    public static Manager_MainMenu Instance
    {
        get
        {
            return m_this;
        }
    }

    public RectTransform Prefab_ImageBar;
    public List<RectTransform> List_SafeAreaRectTransforms;
    public AdMob_NativeAdvanced ControlAD_Bottom;
    public AdMob_NativeAdvanced ControlAD_Exit;

    /// <summary>
    /// Indexes List_Canvas, Control_Settings and ArrMenuName together, so all three must agree on
    /// the order 0 to 3.
    /// </summary>
    public int MenuIndex=0;
    public int MenuDepth=0;
    public int PuzzleType=0;

    public Image Prefab_Sprite_Video;
    public Image Prefab_Sprite_Camera;
    public Image Prefab_Sprite_Add;
    public Image Prefab_Sprite_Download;

    public Canvas[] List_Canvas;
    public List<Canvas> List_ResizeCanvas = new List<Canvas>();

    public ScrollRect ScrollRect_Category;
    public ScrollRect ScrollRect_CategoryDetail;

    public Control_Setting_Stage[] Control_Settings;

    public Control_Puzzle_Image Prefab_DataPuzzle;
    public Control_Puzzle_Category Prefab_Control_Category;
    public Control_Puzzle_Category Prefab_Control_ImageList;
    public Control_Puzzle_Category Prefab_Control_Category_MyPhoto;
    public Transform Root_Puzzle_Image;

    public List<GameObject> List_Obj_LoadedPhoto_After_Disable;
    public Control_Puzzle_Image Detail_Puzzle_Setting;
    public Image Panel_GameBlock;
    public Control_Puzzle_Category Control_PrevGame;

    /// <summary>
    /// True until the first Init_FirstJob finishes the one-time startup work; later runs of Start
    /// take the return-to-menu path.
    /// </summary>
    private bool isFirst = true;

    /// <summary>
    /// Set each time Start runs, and Process_LoadScene_Stage adds the time elapsed since then to
    /// the user's total menu time.
    /// </summary>
    public DateTime Date_Menu;
    public GameObject Root_Cate_Image;
    public ScrollRect ScrollRect_CateImage;

    public Toggle Toggle_Delete;

    /// <summary>
    /// Last coin total seen, compared with each new value in OnValueChange_HaveCoin to tell a spend
    /// from a gain.
    /// </summary>
    public int HaveCoin;

    public int BGMIndex = 0;

    public RawImage Photo_Image;
    public Texture2D Resized_Photo_Texture;

    void Awake()
    {
        // These objects are switched on here, before any other setup in Awake.
        for(int i=0; i<List_UI_Activate.Count; i++)
            List_UI_Activate[i].SetActive(true);
        // Index 0 is the main menu and stays in place, while the rest move 5000 units to the
        // right; SetMenu later shows a canvas by moving it back to the origin.
        for (int k = 1; k < List_Canvas.Length; k++)
        {
            if (List_Canvas[k] != null)
                List_Canvas[k].transform.localPosition = new Vector3(5000f, 0f, 0f);
        }
        Panel_GameBlock.gameObject.SetActive(true);

        m_this = this;
        Toggle_Delete.onValueChanged.AddListener((bool value) =>
        {
            OnValueChange_Toggle_Delete(value);
        });

        // The layout is designed at a fixed height of 720 units. For example, a 2340 by 1080
        // screen gives a scale of 1.5 and a design width of 1560, and a safe area 2220 pixels wide
        // gives a ratio of about 0.9487 and a resized width of 1480.
        if (Manager_Game.Instance.Platform != Game_Platform.iPad)
        {
            int nOriginalHeight = 720;

            float safeAreaWidth = Manager_Game.Instance.SafeArea.width / (float)Screen.width;       // 0.xx round
            Debug.Log("safeAreaWidth : " + safeAreaWidth);
            int nOriginalWidth = (int)(Screen.width / (((float)Screen.height / (float)nOriginalHeight)));
            int nResizeWidth = (int)(nOriginalWidth*safeAreaWidth);

            for (int i = 0; i < List_ResizeCanvas.Count; i++)
            {
                // An inactive canvas is switched on while it is resized, and its earlier active
                // state is restored afterwards.
                bool isActive = List_ResizeCanvas[i].gameObject.activeSelf;
                if (!isActive)
                    List_ResizeCanvas[i].gameObject.SetActive(true);
                
                // The first seven canvases in the list get the safe-area width and the rest get
                // the full design width, so the order of this list matters.
                if(i<7)
                    List_ResizeCanvas[i].GetComponent<RectTransform>().sizeDelta = new Vector2(nResizeWidth, nOriginalHeight);
                else
                    List_ResizeCanvas[i].GetComponent<RectTransform>().sizeDelta = new Vector2(nOriginalWidth, nOriginalHeight);
                if (!isActive)
                    List_ResizeCanvas[i].gameObject.SetActive(false);
            }


            // Converts the bottom safe-area inset from pixels to design units, so a 63 pixel inset
            // at a scale of 1.5 becomes 42, and that value is used as each listed rect's bottom
            // offset.
            float fSafeAreaBottom = Manager_Game.Instance.SafeArea.y / (((float)Screen.height / nOriginalHeight));
            Debug.LogWarning("RealHeight : " + fSafeAreaBottom);
            for (int i = 0; i < List_SafeAreaRectTransforms.Count; i++)
            {
                List_SafeAreaRectTransforms[i].offsetMin = new Vector2(List_SafeAreaRectTransforms[i].offsetMin.x, fSafeAreaBottom);
            }
        }


        // A special mode of 1 switches on the seasonal setup, while 0 and any other value change
        // nothing here.
        if (DB_ServerInfo.Instance.SP >= 1)
        {
            switch (DB_ServerInfo.Instance.SP)
            {
                case 1:
                    Setting_Special_Christmas();
                    break;
            }
        }
    }
    public List<GameObject> List_SpecialObjects = new List<GameObject>();
    /// <summary>
    /// Activates the first special object and switches to background music track 1, which PlayBGM
    /// uses from then on.
    /// </summary>
    private void Setting_Special_Christmas()
    {
        List_SpecialObjects[0].SetActive(true);
        BGMIndex = 1;
    }

    private void OnValueChange_Toggle_Delete(bool isOn)
    {
        // Starts at 1 because in the category 99 list the first control is the add-photo entry,
        // which has no delete button to show.
        for (int i = 1; i < List_PuzzleImages.Count; i++)
        {
            List_PuzzleImages[i].Button_Delete.gameObject.SetActive(isOn);
        }
        if (isOn)
            Manager_Sound.Instance.Play_Effect(11);
        else
            Manager_Sound.Instance.Play_Effect(12);
    }

    /// <summary>
    /// Restarts the Start coroutine when the menu is shown again. By then isFirst is false, so the
    /// menu resets to the main canvas and the rate check runs.
    /// </summary>
    public void Init()
    {
        StartCoroutine(Start());
    }

    public Image Icon_New;
    public RectTransform RectTransform_PuzzleList;

    public List<RectTransform> List_ImageBar = new List<RectTransform>();

    public void OnClick_Notice()
    {
        Manager_Popup.Show_Popup_Notice();
        Icon_New.gameObject.SetActive(false);
    }

    /// <summary>
    /// With the default of -1, the list's bottom edge is raised by the current banner height; any
    /// other value is used as that offset directly.
    /// </summary>
    public void Update_BannerHeight(int nSize = -1)
    {
        if (nSize == -1)
        {
            Debug.LogWarning("Update_BannerHeight() : " + AdMob.Instance.Size_Banner_Height);
            RectTransform_PuzzleList.offsetMin = new Vector2(RectTransform_PuzzleList.offsetMin.x, AdMob.Instance.Size_Banner_Height);
        }
        else
        {
            Debug.LogWarning("Update_BannerHeight() : " + AdMob.Instance.Size_Banner_Height);
            RectTransform_PuzzleList.offsetMin = new Vector2(RectTransform_PuzzleList.offsetMin.x, nSize);
        }
    }

    

    /// <summary>
    /// Opens the store page for the other game that matches the current platform. If the platform
    /// is not listed, an empty address is passed.
    /// </summary>
    public void OnClick_OurGame_Mahjong()
    {
        string url = string.Empty;
        switch (Manager_Game.Instance.Platform)
        {
            case Game_Platform.PlayGoogle:
                url = "market://details?id=com.velvobex.mahjongmaster&referrer=utm_source%3Djigsaw";
                break;
            case Game_Platform.iPhone:
            case Game_Platform.iPhoneX:
                url = "itms-apps://itunes.apple.com/app/idYOUR_MAHJONG_IPHONE_APP_ID";
                break;
            case Game_Platform.iPad:
                url = "itms-apps://itunes.apple.com/app/idYOUR_MAHJONG_IPAD_APP_ID";
                break;
            case Game_Platform.Amazon:
                url = "amzn://apps/android?p=com.velvobex.mahjongmaster";
                break;
            case Game_Platform.SlideMe:
                url = "sam://details?bundleId=YOUR_MAHJONG_SLIDEME_BUNDLE_ID";
                break;
        }
        Application.OpenURL(url);
    }
    public void OnClick_OurGame_MineSweeper()
    {
        string url = string.Empty;
        switch (Manager_Game.Instance.Platform)
        {
            case Game_Platform.PlayGoogle:
                url = "market://details?id=com.quadatro.minesweepermaster&referrer=utm_source%3Djigsaw";
                break;
            case Game_Platform.iPhone:
            case Game_Platform.iPad:
            case Game_Platform.iPhoneX:
            case Game_Platform.SlideMe:
                url = "https://apps.example/minesweeper";
                break;
            case Game_Platform.Amazon:
                url = "amzn://apps/android?p=com.quadatro.minesweepermaster";
                break;
        }
        Application.OpenURL(url);
    }

    /// <summary>
    /// Unity runs this coroutine on its own at startup, and Init runs it again later. The menu
    /// fades in only after Init_FirstJob has finished, and the exit ad is set up two seconds later
    /// on Android store platforms only.
    /// </summary>
    IEnumerator Start()
    {
        if (!isFirst)
        {
            SetMenu(0);
        }

        Document.Instance.MenuCount++;
        Date_Menu = DateTime.Now;

        yield return StartCoroutine(Init_FirstJob());
        StartCoroutine(Show_Menu(true));
        ControlAD_Bottom.Init();

        Game_Platform platform = Manager_Game.Instance.Platform;
        if (platform == Game_Platform.PlayGoogle || platform == Game_Platform.Amazon)
        {
            yield return new WaitForSeconds(2.0f);
            ControlAD_Exit.Init();
        }
    }
    
    #region FACEBOOK

    public UnityEngine.UI.Text Text_FacebookLogin;
    public List<GameObject> List_UI_Activate;
    public Button Button_Option;
    public Button Button_Notice;
    public Control_Favorite_Puzzles Control_FavoritePuzzle;
    public Text[] Text_HaveCoin;
    public Transform[] Position_UseCoin;
    public GameObject Prefab_Effect_UseCoin;
    public Text Text_UserName;
    public Button Button_LoginFacebook;
    public RawImage Texture_UserFace;
    public Texture2D Default_Blank_Texture;
    public Camera Camera_Menu;
    /// <summary>
    /// Does nothing once the user is already logged in with Facebook. Otherwise it asks for
    /// confirmation, clears the user's login flag, and starts the link process when the login call
    /// reports success.
    /// </summary>
    public void OnClick_LoginFacebook()
    {
        if(!Manager_GameLogin.Instance.IsFacebookLogin)
        Manager_Popup.Show_Popup_LinkWithFacebook(()=> {
                Manager_GameDB.Instance.User.IsLogin = false;
            	Manager_GameLogin.Instance.Login_Facebook(()=> {
                StartCoroutine(Facebook_Link_Process());
            }, null);
        }, null);
    }

    /// <summary>
    /// Removes the login listener so that the button stops starting a login once a face is shown.
    /// </summary>
    public void Set_UserFace()
    {
        Button_LoginFacebook.onClick.RemoveListener(OnClick_LoginFacebook);
        StartCoroutine(Set_UserFaceProcess());
    }

    /// <summary>
    /// Shows the stored user name at once, then downloads the profile picture and shows it at full
    /// color.
    /// </summary>
    IEnumerator Set_UserFaceProcess()
    {
        Text_UserName.text = Manager_GameDB.Instance.User.User_Info.N;
        WWW www = new WWW(Manager_GameLogin.Instance.FacebookUserInfo.picture.data.url);
        yield return www;
        if (www.isDone)
        {
            Texture_UserFace.texture = www.texture;
            Texture_UserFace.color = Color.white;
        }
        www.Dispose();
    }

    /// <summary>
    /// Blocks input behind a dimmed panel until the account link is complete, and animates the
    /// label every half second, cycling through zero to three dots.
    /// </summary>
    IEnumerator Facebook_Link_Process()
    {
        Panel_GameBlock.transform.parent.gameObject.SetActive(true);
        Panel_GameBlock.raycastTarget = true;
        iTween.FadeTo(Panel_GameBlock.gameObject, 0.8f, 0.2f);

        int nLoginCount = 0;
        float fTimeLeft = 0.5f;
        string strLogin = "Login Process";
        while (!Manager_GameDB.Instance.User.IsFacebookLinkComplete)
        {
            fTimeLeft -= Time.deltaTime;
            if(fTimeLeft < 0)
            {
                // The count runs 0, 1, 2, 3 and back to 0, so after 1.5 seconds the label has
                // three dots and after 2 seconds it has none.
                nLoginCount = (nLoginCount + 1) % 4;
                fTimeLeft += 0.5f;
                StringBuilder sb = new StringBuilder(strLogin);
                for (int i = 0; i < nLoginCount; i++)
                {
                    sb.Append(".");
                }

                Text_FacebookLogin.text = sb.ToString();
            }
            yield return null;
        }

        // Once linked, the lists are rebuilt and the coin total is refreshed from the linked
        // account's statistics.
        InitList();
        iTween.FadeTo(Panel_GameBlock.gameObject, 0, 0.2f);
        Panel_GameBlock.raycastTarget = false;
        Text_FacebookLogin.text = string.Empty;

        HaveCoin = Manager_GameDB.Instance.User.User_Statistics.HC;
        for (int i = 0; i < Text_HaveCoin.Length; i++)
        {
            Text_HaveCoin[i].text = string.Format("{0:#,##0}", Manager_GameDB.Instance.User.User_Statistics.HC);
        }

        // After this, every change to the coin statistic also updates the labels and plays the
        // spend effect.
        Manager_GameDB.Instance.User.User_Statistics.ValueChanged += new EventHandler<DB_Valuechange_EventArgs>(OnValueChange_HaveCoin);
        Set_UserFace();
        yield return new WaitForSeconds(0.1f);
        Panel_GameBlock.transform.parent.gameObject.SetActive(false);

        // The popup depends on the login type: a first link shows the link reward popup and an
        // existing link shows a restore message.
        if (Manager_GameDB.Instance.User.LoginType == Type_Login.Facebook_Link_First)
        {
            Manager_Popup.Show_GetRewardLinkFacebook(null);
        }
        else if (Manager_GameDB.Instance.User.LoginType == Type_Login.Facebook_Link_Already)
        {
            Manager_Popup.Create_Popup(Style_Popup.OK, "Account Restore", "Your acount restored");
        }
    }

    #endregion

    /// <summary>
    /// Runs on each change to the coin statistic. A drop below HaveCoin plays a sound and spawns
    /// one coin effect at each position, each removed after four seconds, while a rise only updates
    /// the stored value. All labels are then rewritten, so 12345 shows with a thousands separator,
    /// as 12,345.
    /// </summary>
    private void OnValueChange_HaveCoin(object sender, DB_Valuechange_EventArgs e)
    {
        if(HaveCoin != e.intValue)
        {
            if(HaveCoin > e.intValue)
            {
                Manager_Sound.Instance.Play_Effect(13);
                for (int i = 0; i < Position_UseCoin.Length; i++)
                {
                    GameObject go = Instantiate(Prefab_Effect_UseCoin, Position_UseCoin[i]);
                    Destroy(go.gameObject, 4);
                }
            }
            else
            {
            }
            HaveCoin = e.intValue;
        }
        for (int i = 0; i < Text_HaveCoin.Length; i++)
        {
            Text_HaveCoin[i].text = string.Format("{0:#,##0}", e.intValue);
        }
    }

    /// <summary>
    /// Only the first run does the startup work: it waits for login, then the version check, then
    /// the daily check, in that order. It then applies the saved skin and background, sets up the
    /// Facebook button or face, and refreshes coins and the notice icon. Later runs only check
    /// whether to ask for a rating. Both paths rebuild the favorites and category lists.
    /// </summary>
    IEnumerator Init_FirstJob()
    {
        Manager_Analytics.Set_CurrentScreen("Menu", "Main");
        if (isFirst)
        {
            Manager_Popup.Init_PopupCanvas();

            yield return new WaitUntil(()=> { return Manager_GameDB.Instance.User.IsLogin;});
            yield return new WaitUntil(() => { return Manager_Downloader.Instance.VersionCheck; });
            yield return new WaitUntil(() => { return Manager_GameDB.Instance.User.CheckDayFirst; });
            // The weekly login reward is granted before the daily reward popup opens.
            if (Manager_GameDB.Instance.User.IsDayFirst)
            {

                Manager_GameDB.Instance.User.Get_Reward_Week_Continuous_Login();
                Manager_Popup.Show_DailyReward();
            }

            // Index 0 leaves the current skin and background as they are.
            if (Document.Instance.Option.SkinIndex != 0)
                Manager_Skin.Instance.Change_Skin(Document.Instance.Option.SkinIndex);

            if (Document.Instance.Option.BackgroundIndex != 0)
            {
                Manager_Skin.Instance.Change_Background(Document.Instance.Option.BackgroundIndex);
            }
            
            if (Manager_GameLogin.Instance.IsFacebookLogin)
            {
                Set_UserFace();
            }
            else
            {
                Button_LoginFacebook.onClick.AddListener(OnClick_LoginFacebook);
            }

            // Extends the saved list to the server's puzzle count by adding 12 for each new entry,
            // and saves only if something was added. For example, 20 saved entries and 23 on the
            // server add three entries.
            if (Document.Instance.UserInfo.List_Update_Puzzle.Count < DB_ServerInfo.Instance.PuzzleList.Count)
            {
                for (int i = Document.Instance.UserInfo.List_Update_Puzzle.Count; i < DB_ServerInfo.Instance.PuzzleList.Count; i++)
                {
                    Document.Instance.UserInfo.List_Update_Puzzle.Add(12);
                }
                Document.Instance.Save_UserData();
            }

            List_Update_Puzzle.AddRange(Document.Instance.UserInfo.List_Update_Puzzle.ToArray());
            
            HaveCoin = Manager_GameDB.Instance.User.User_Statistics.HC;
            for (int i = 0; i < Text_HaveCoin.Length; i++)
            {
                Text_HaveCoin[i].text = string.Format("{0:#,##0}", Manager_GameDB.Instance.User.User_Statistics.HC);
            }
            Text_DPI.text = AdMob.Instance.Adjust_DPI.ToString();

            Manager_GameDB.Instance.User.User_Statistics.ValueChanged += new EventHandler<DB_Valuechange_EventArgs>(OnValueChange_HaveCoin);

            Document.Instance.Init();
            isFirst = false;
            // The new-notice icon shows only while the server's notice version is above the
            // version the user has read.
            if (Manager_GameDB.Instance.Notice.NoticeVersion > Manager_GameDB.Instance.User.User_Statistics.RN)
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
            Check_Rate_Game();
        }

        Control_FavoritePuzzle.Init();
        InitList();
    }

    /// <summary>
    /// Asks for a rating only after at least 5 app launches and 7 new games, and only if the user
    /// has neither rated nor refused. Yes records the rating and opens the store page for the
    /// platform, and No stops the question for good; both answers are saved.
    /// </summary>
    private void Check_Rate_Game()
    {
        if (Document.Instance.UserInfo.AppPlayCount >= 5 &&
           Document.Instance.UserInfo.NewGameCount >= 7 &&
           Document.Instance.UserInfo.RateGame == false &&
           Document.Instance.UserInfo.DontShowRateGame == false)
        {
            Manager_Popup.Create_Popup(Style_Popup.YesNo, SmartLocalization.LanguageManager.Instance.GetTextValue("Popup_Review_Title.key"),
                SmartLocalization.LanguageManager.Instance.GetTextValue("Popup_Review_Desc.key"),
                () => {
                    string url = string.Empty;
                    switch (Manager_Game.Instance.Platform)
                    {
                        case Game_Platform.PlayGoogle:
                            url = "market://details?id=com.quadatro.jigsawmaster&referrer=utm_source%3Dpopuprategame";
                            break;
                        case Game_Platform.iPhone:
                        case Game_Platform.iPad:
                        case Game_Platform.iPhoneX:
                            url = "itms-apps://itunes.apple.com/app/idYOUR_JIGSAW_IOS_APP_ID";
                            break;
                        case Game_Platform.Amazon:
                            url = "amzn://apps/android?p=com.quadatro.jigsawmaster";
                            break;
                        case Game_Platform.SlideMe:
                            url = "sam://details?bundleId=YOUR_JIGSAW_SLIDEME_BUNDLE_ID";
                            break;
                    }
                    Manager_Analytics.Event_String("RateGame_Yes");
                    Document.Instance.UserInfo.RateGame = true;
                    Document.Instance.Save_UserData();
                    Application.OpenURL(url);
                }, 
                () =>
                {
                    Manager_Analytics.Event_String("RateGame_No");
                    Document.Instance.UserInfo.DontShowRateGame = true;
                    Document.Instance.Save_UserData();
                });
        }
    }

    public void OnClick_LoginAnomy()
    {
        Manager_GameLogin.Instance.Login_Anonymously(false);
    }

    /// <summary>
    /// Passes true to the settings window only while the category list (menu 3) is open.
    /// </summary>
    public void OnClick_ShowOption()
    {
        Manager_Analytics.Set_CurrentScreen("Menu", "Option");
        if (MenuIndex == 3)
        {
            Manager_Setting.Instance.ShowWindow(this.gameObject, true);
        }
        else
        {
            Manager_Setting.Instance.ShowWindow(this.gameObject, false);
        }
    }

    /// <summary>
    /// Puts the analytics screen name back to the current menu after the settings window closes.
    /// </summary>
    public void Hide_SettingWindow()
    {
        Manager_Analytics.Set_CurrentScreen("Menu", ArrMenuName [MenuIndex]);
    }
    
    /// <summary>
    /// Fades the blocking panel out over one second to show the menu, or in over one second to hide
    /// it. The panel blocks touches for the whole fade, and after a fade-out it is switched off.
    /// </summary>
    private IEnumerator Show_Menu(bool isShow)
    {

        if (isShow)
        {
            Panel_GameBlock.raycastTarget = true;
            iTween.FadeTo(Panel_GameBlock.gameObject, 0, 1.0f);
            yield return new WaitForSeconds(1.0f);
            Panel_GameBlock.raycastTarget = false;
            Panel_GameBlock.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            Panel_GameBlock.transform.parent.gameObject.SetActive(true);
            Panel_GameBlock.raycastTarget = true;
            iTween.FadeTo(Panel_GameBlock.gameObject, 1, 1.0f);
            yield return new WaitForSeconds(1.0f);
        }
        yield return 0;
    }

    public List<int> List_Update_Puzzle = new List<int>();
    public List<Sprite> List_PreviewSprites = new List<Sprite>();

    /// <summary>
    /// Screen names for analytics, indexed by MenuIndex.
    /// </summary>
    private string[] ArrMenuName = new string[4] { "Main", "Setting Puzzle", "Making Puzzle", "List Category" };

    public List<Control_Puzzle_Category> List_PuzzleCategorys = new List<Control_Puzzle_Category>();
    public List<Control_Puzzle_Category> List_PuzzleImages = new List<Control_Puzzle_Category>();
    
    /// <summary>
    /// Rebuilds the main category list from scratch. It destroys the old controls, clears any
    /// loaded game, reloads the saved header and reinitializes each setting control, then creates
    /// one category control per category.
    /// </summary>
    private void InitList()
    {
        for (int i = 0; i < List_PuzzleCategorys.Count; i++)
        {
            DestroyImmediate(List_PuzzleCategorys[i].gameObject);
        }
        List_PuzzleCategorys.Clear();

        for (int i = 0; i < List_PuzzleImages.Count; i++)
        {
            DestroyImmediate(List_PuzzleImages[i].gameObject);
        }
        List_PuzzleImages.Clear();

        Document.Instance.IsLoadGame = false;
        Document.Instance.Current_PlayGame = null;
        Document.Instance.LoadHeader();
        
        for (int i = 0; i < Control_Settings.Length; i++)
        {
            Control_Settings[i].Init(this);
        }
        
        for (int i = 0, nIndex=0; i < Manager_GameDB.Instance.User.Game_Statistics.Categories.Count; i++)
        {            
            // Category 10 is left out when the special mode is 0.
            if (DB_ServerInfo.Instance.SP == 0 && Manager_GameDB.Instance.User.Game_Statistics.Categories[i].Index == 10)
                continue;

            Control_Puzzle_Category control = Instantiate(Prefab_Control_Category);
            control.transform.SetParent(this.Root_Puzzle_Image);
            control.transform.localScale = Vector3.one;
            control.InitCategory(this, Manager_GameDB.Instance.User.Game_Statistics.Categories[i]);
            List_PuzzleCategorys.Add(control);
            // Category 99 is moved to sibling position 11 and category 10 to position 4, no matter
            // where they come in the statistics list.
            if (Manager_GameDB.Instance.User.Game_Statistics.Categories[i].Index == 99)
                control.GetComponent<RectTransform>().SetSiblingIndex(11);
            if (Manager_GameDB.Instance.User.Game_Statistics.Categories[i].Index == 10)
                control.GetComponent<RectTransform>().SetSiblingIndex(4);
            nIndex++;
        }

        // A vertical scrollbar value of 1 puts the list at the top.
        ScrollRect_Category.verticalScrollbar.value = 1.0f;
    }

    public void PlayBGM()
    {
        Manager_Sound.Instance.Play_BGM(BGMIndex);
    }

    /// <summary>
    /// Background music restarts each time the menu object is switched back on after a game.
    /// </summary>
    void OnEnable()
    {
        PlayBGM();
    }

    /// <summary>
    /// With a saved game, it resumes with the data held by setting control 0, loading the full
    /// texture first if it is missing. Without one, it opens the previous-game entry like any other
    /// picture.
    /// </summary>
    public void OnClick_PlayPrevGame()
    {
        if (Document.Instance.HavePrevGame)
        {
            Manager_Game.Instance.StageInfo.Data_Puzzle = Control_Settings[0].Data;
            Manager_Game.Instance.StageInfo.SliceCount = Document.Instance.Current_PlayGame.SliceCount;

            if (Manager_Game.Instance.StageInfo.Data_Puzzle.Texture_Puzzle == null)
            {
                Manager_Downloader.Instance.Load_Texture_Image(Manager_Game.Instance.StageInfo.Data_Puzzle);
            }
            
            Document.Instance.LoadGame();
            LoadScene_Stage();
            Manager_Analytics.Event_LoadPuzzle(Document.Instance.Current_PlayGame);
        }
        else
        {
            OnClick_PuzzleImage(Control_PrevGame);
        }
    }
    
    public void LoadScene_Stage()
    {
        StartCoroutine(Process_LoadScene_Stage());
    }

    /// <summary>
    /// Adds the time spent in the menu to the saved total, then picks a random game track before
    /// fading out. Random.Range with integers excludes the upper bound, so category 10 gets tracks
    /// 12 to 15 and the others get 2 to 10.
    /// </summary>
    IEnumerator Process_LoadScene_Stage()
    {
        TimeSpan span = DateTime.Now - Date_Menu;
        Document.Instance.UserInfo.Time_AllMenu += span;
        Document.Instance.Save_UserData();

        if (Document.Instance.UserInfo.CurrentGame.Category == 10)
            Manager_Sound.Instance.Play_BGM(UnityEngine.Random.Range(12, 16));
        else
            Manager_Sound.Instance.Play_BGM(UnityEngine.Random.Range(2, 11));

        yield return StartCoroutine(Show_Menu(false));

        Release_MainMenu();
    }

    /// <summary>
    /// Must run after the fade-out: it counts the game, destroys all list controls and releases
    /// thumbnails, starts the stage, retags and disables the menu camera, then disables the whole
    /// menu.
    /// </summary>
    private void Release_MainMenu()
    {
        Document.Instance.UserInfo.GameCount++;

        for (int i = 0; i < List_PuzzleCategorys.Count; i++)
        {
            DestroyImmediate(List_PuzzleCategorys[i].gameObject);
        }
        List_PuzzleCategorys.Clear();

        for (int i = 0; i < List_PuzzleImages.Count; i++)
        {
            DestroyImmediate(List_PuzzleImages[i].gameObject);
        }
        List_PuzzleImages.Clear();

        Manager_Downloader.Instance.Release_All_Texture_Thumb();

        Manager_Stage.Instance.gameObject.SetActive(true);
        Manager_Stage.Instance.StartGame();

        Camera_Menu.tag = "Sub";
        Camera_Menu.gameObject.SetActive(false);

        this.gameObject.SetActive(false);

        ScrollRect_Category.verticalScrollbar.value = 0.0f;
        System.GC.Collect();
    }





    private Control_Puzzle_Category selectedDeletePhotoControl;
    /// <summary>
    /// Stores the chosen control for Delete_MyPhoto, which runs only if the user confirms the
    /// popup.
    /// </summary>
    public void OnClick_DeleteMyPhoto(Control_Puzzle_Category control)
    {
        selectedDeletePhotoControl = control;
        Manager_Popup.Create_Popup(Style_Popup.YesNo, SmartLocalization.LanguageManager.Instance.GetTextValue("Popup_Delete_Title.key"), SmartLocalization.LanguageManager.Instance.GetTextValue("Popup_Delete_Desc.key"), Delete_MyPhoto);
    }

    public Control_Puzzle_Category Current_Category;
    public DB_User_Puzzle_Info_Statistics Current_Data;
    /// <summary>
    /// Removes the photo's data from the open category, the game statistics, the document and the
    /// user database, and releases its thumbnail before the control is destroyed.
    /// </summary>
    private void Delete_MyPhoto()
    {

        if (!Current_Category.List_Puzzles.Remove(selectedDeletePhotoControl.Data))
        {
            Debug.LogError("Not found data");
        }
        
        Manager_Downloader.Instance.Release_Texture_Thumb(selectedDeletePhotoControl, selectedDeletePhotoControl.Data);
        
        Manager_GameDB.Instance.User.Game_Statistics.Puzzles.Remove(selectedDeletePhotoControl.Data);
        Document.Instance.Delete_MyPhoto(selectedDeletePhotoControl.Data);
        Manager_GameDB.Instance.User.Delete_Puzzle(selectedDeletePhotoControl.Data);


        List_PuzzleImages.Remove(selectedDeletePhotoControl);

        // A count of one means only the add-photo entry is left, so delete mode is switched off
        // and locked.
        if (List_PuzzleImages.Count == 1)
        {
            Toggle_Delete.isOn = false;
            Toggle_Delete.interactable = false;
        }
        Destroy(selectedDeletePhotoControl.gameObject);
        selectedDeletePhotoControl = null;
    }
    
    public void OnClick_PuzzleImage(Control_Puzzle_Category control)
    {
        Set_Puzzle_Menu(control);
    }

    /// <summary>
    /// Builds the picture grid for the chosen category before switching to menu 3, then scrolls the
    /// grid to the top.
    /// </summary>
    public void OnClick_PuzzleCategory(Control_Puzzle_Category sender)
    {
        Current_Category = sender;
        Init_Category_Puzzle_List();
        SetMenu(3);
        Root_Cate_Image.GetComponent<RectTransform>().localPosition = new Vector3(0.5f, 0, 0);
        ScrollRect_CateImage.verticalScrollbar.value = 1.0f;
    }

    /// <summary>
    /// The add-photo entry opens the making menu (2). Every other entry opens the setting menu (1),
    /// with PlayFrom set to a source label for that entry type.
    /// </summary>
    private void Set_Puzzle_Menu(Control_Puzzle_Category control)
    {
        Current_Data = control.Data;
        if (control.ControlType == Type_Control_Category.MyPicture_Add)
        {
            SetMenu(2);
        }
        else
        {
            if(control.ControlType == Type_Control_Category.FavoritePuzzle)
            {
                PlayFrom = "Favorite";
            }
            else if(control.ControlType == Type_Control_Category.Recommand)
            {
                PlayFrom = "Recommand";
            }
            else if(control.ControlType == Type_Control_Category.ImageList)
            {
                PlayFrom = "Category";
            }
            else
            {
                PlayFrom = control.ControlType.ToString();
            }
            SetMenu(1);
        }
    }

    /// <summary>
    /// Only index 2 does anything: it opens the category list.
    /// </summary>
    public void OnClick_Button_TopMenu(int nIndex)
    {
        switch (nIndex)
        {
            case 0:
                break;
            case 1:
                break;
            case 2:
                SetMenu(3);
                break;
            case 3:
                break;
        }
    }



    /// <summary>
    /// Hides the banner, hands the selected data and slice count to the stage, and records a new
    /// play log before loading the stage.
    /// </summary>
    public void OnClick_NewGame()
    {
        AdMob.Instance.Show_Bottom_Banner(false);
        Manager_Game.Instance.StageInfo.SliceCount = SliceCount;
        Manager_Game.Instance.StageInfo.Data_Puzzle = Current_Data;
        Document.Instance.UserInfo.CurrentGame = new DB_GamePlayLog(Current_Data.Category, Current_Data.Index, SliceCount);
        Manager_GameDB.Instance.Set_StartGame(Document.Instance.UserInfo.CurrentGame);
        LoadScene_Stage();
    }

    public void OnClick_GameStart()
    {
    }

    public void OnChange_Toggle_PuzzleType(int nIndex)
    {
        PuzzleType = nIndex;
    }

    /// <summary>
    /// The back key is ignored while CanBack is false. Otherwise an open settings window closes
    /// first. With no popup open, the main menu asks to exit and any other menu goes back; with a
    /// popup open, the last popup closes.
    /// </summary>
    void LateUpdate()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && CanBack)
        {
            if(Manager_Setting.Instance.IsShow)
            {
                Manager_Setting.Instance.HideWindow();
            }
            else if (!Manager_Popup.IsOpenPopup)
            {                
                if (MenuIndex == 0)
                {
                    Manager_Popup.Show_Popup_ExitGame(Popup_Yes_ExitGame);
                }
                else
                {
                    Manager_Sound.Instance.Play_Effect(2);
                    OnClick_Back();
                }
            }
            else
            {
                Manager_Popup.Instance.Close_LastPopup();
            }
        }
    }

    /// <summary>
    /// Moves the Android activity to the background, then ends the process.
    /// </summary>
    void Popup_Yes_ExitGame()
    {
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call<bool>("moveTaskToBack", true);
        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }

    private static Manager_MainMenu m_this = null;

    public int SliceCount=4;
    public Text Text_SliceSize;
    
    public List<DB_User_Puzzle_Info_Statistics> List_Data_CategoryInPuzzle = new List<DB_User_Puzzle_Info_Statistics>();

    /// <summary>
    /// Category 99 sorts by Index from high to low. Other entries put those with O set first, then
    /// new ones, then sort by Index from low to high. For example, an entry with O set and Index 9
    /// comes before an entry without O and Index 2.
    /// </summary>
    private int Sort_List_Data_Category_Puzzles(DB_User_Puzzle_Info_Statistics a, DB_User_Puzzle_Info_Statistics b)
    {
        if (a.Category == 99)
        {
            if (a.Index > b.Index)
            {
                return -1;
            }
            else if (a.Index < b.Index)
            {
                return 1;
            }
        }
        else
        {
            if (a.O && !b.O)
            {
                return -1;
            }
            else if (!a.O && b.O)
            {
                return 1;
            }
            else if (a.IsNew && !b.IsNew)
            {
                return -1;
            }
            else if (!a.IsNew && b.IsNew)
            {
                return 1;
            }
            if (a.Index < b.Index)
            {
                return -1;
            }
            else if(a.Index > b.Index)
            {
                return 1;
            }
        }

        return 0;
    }

    private GridLayoutGroup Grid_ImageList;
    private int nPuzzleRowCount = -1;

    /// <summary>
    /// On the first call it works out how many cells fit in a row and spreads the leftover width
    /// into the spacing. It then fills the grid for Current_Category, optionally destroying the old
    /// controls first.
    /// </summary>
    private void Init_Category_Puzzle_List(bool bDestroyList = false)
    {
        if(nPuzzleRowCount == -1)
        {
            Grid_ImageList = ScrollRect_CategoryDetail.content.GetComponent<GridLayoutGroup>();
            float nWidth = Grid_ImageList.GetComponent<RectTransform>().rect.width;
            // For example, a width of 1200 with padding of 20 on each side, 200-unit cells and a
            // spacing of 20 fits (1160 / 220) = 5 cells, and the new spacing becomes (1160 - 1000)
            // / 4 = 40. The right padding is then set to zero.
            nPuzzleRowCount = (int)((nWidth - (Grid_ImageList.padding.left + Grid_ImageList.padding.right)) / (Grid_ImageList.cellSize.x + Grid_ImageList.spacing.x));
            Debug.Log(nWidth);
            Debug.Log("nPuzzleRowCount : " + nPuzzleRowCount);
            float fSpacingX = (nWidth - Grid_ImageList.padding.left - Grid_ImageList.padding.right - Grid_ImageList.cellSize.x * nPuzzleRowCount) / (nPuzzleRowCount -1);
            Grid_ImageList.spacing = new Vector2(fSpacingX, Grid_ImageList.spacing.y);
            Grid_ImageList.padding.right = 0;
        }
        

        if (bDestroyList)
        {
            // A thumbnail is released only when no main-list category control shows the same data,
            // and every image control is then destroyed.
            for (int i = 0; i < List_PuzzleImages.Count; i++)
            {
                if (List_PuzzleCategorys.Find(obj => obj.Data == List_PuzzleImages[i].Data) == null)
                {
                    Manager_Downloader.Instance.Release_Texture_Thumb(List_PuzzleImages[i], List_PuzzleImages[i].Data);
                }
                DestroyImmediate(List_PuzzleImages[i].gameObject);
            }
            List_PuzzleImages.Clear();
        }

        List_Data_CategoryInPuzzle.Clear();
        List_Data_CategoryInPuzzle.AddRange(Current_Category.List_Puzzles);

        // Needs one bar per full row plus one, so 23 pictures in rows of 5 need 5 bars. Bars
        // already made are kept and reused, and only the missing ones are created.
        if (List_Data_CategoryInPuzzle.Count/ nPuzzleRowCount+1 > List_ImageBar.Count)
        {
            int nLastImageHeightIndex = -(int)(Grid_ImageList.padding.top + (Grid_ImageList.cellSize.y + 10));
            for (int i = List_ImageBar.Count; i < List_Data_CategoryInPuzzle.Count / nPuzzleRowCount + 1; i++)
            {
                RectTransform rectTransform = Instantiate(Prefab_ImageBar);
                List_ImageBar.Add(rectTransform);
                rectTransform.SetParent(Root_Cate_Image.transform);
                rectTransform.SetSiblingIndex(i);
                rectTransform.transform.localScale = Vector3.one;
                // The first bar sits at the top padding plus one cell height plus 10 units down,
                // and each later bar is one cell height plus the vertical spacing lower.
                rectTransform.anchoredPosition = new Vector2(0, nLastImageHeightIndex - (Grid_ImageList.cellSize.y + Grid_ImageList.spacing.y) * i);
                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Grid_ImageList.GetComponent<RectTransform>().rect.width);
            }
        }

        
        Control_Puzzle_Category control;

        // The photo category (99) always starts with an add-photo entry, shows the delete toggle
        // and hides the option button.
        if (Current_Category.CategoryIndex == 99)
        {
            control = Instantiate(Prefab_Control_ImageList);
            Manager_Skin.Instance.Change_Object_Skin(control.gameObject);
            control.transform.SetParent(Root_Cate_Image.transform);
            control.transform.localScale = Vector3.one;
            control.Init_Image(this, null, Type_Control_Category.MyPicture_Add);
            List_PuzzleImages.Add(control);

            Button_Option.gameObject.SetActive(false);
            Toggle_Delete.gameObject.SetActive(true);
        }
        else
        {
            Toggle_Delete.gameObject.SetActive(false);
            Button_Option.gameObject.SetActive(true);
        }

        List_Data_CategoryInPuzzle.Sort(Sort_List_Data_Category_Puzzles);

        for (int i = 0; i < List_Data_CategoryInPuzzle.Count; i++)
        {
            if (Current_Category.CategoryIndex == 99)
            {
                // Photos without both a full image and a thumbnail are skipped.
                if (!List_Data_CategoryInPuzzle [i].IsHaveImage || !List_Data_CategoryInPuzzle[i].IsHaveThumb)
                    continue;
                
                control = Instantiate(Prefab_Control_Category_MyPhoto);
                Manager_Skin.Instance.Change_Object_Skin(control.gameObject);
            }
            else
            {
                control = Instantiate(Prefab_Control_ImageList);
                Manager_Skin.Instance.Change_Object_Skin(control.gameObject);
            }
                
            control.transform.SetParent(Root_Cate_Image.transform);
            control.transform.localScale = Vector3.one;
            control.Init_Image(this, List_Data_CategoryInPuzzle [i], Type_Control_Category.ImageList);
            List_PuzzleImages.Add(control);
        }

        // Delete is allowed only when at least one photo follows the add-photo entry.
        if (Current_Category.CategoryIndex == 99)
        {
            if (List_PuzzleImages.Count > 1)
            {
                Toggle_Delete.interactable = true;
            }
            else
            {
                Toggle_Delete.interactable = false;
            }
        }
    }

    /// <summary>
    /// Always turns delete mode off first. Leaving the setting menu for the category list releases
    /// the full image and locks the start button. Leaving the making menu rebuilds the grid before
    /// returning. Leaving the category list releases thumbnails not shared with the main list.
    /// Everything else returns to the main menu.
    /// </summary>
    public void OnClick_Back()
    {
        Toggle_Delete.isOn = false;
        if (MenuIndex == 1 && PrevMenuIndex == 3)
        {
            Control_Settings[1].Button_Start.interactable = false;
            Manager_Downloader.Instance.Release_Texture_Image(Current_Data);
            SetMenu(3);
            return;
        }
        else if (MenuIndex == 2 && PrevMenuIndex == 3)
        {
            Init_Category_Puzzle_List(true);
            SetMenu(3);
        }
        else if (MenuIndex == 3)
        {
            for (int i = 0; i < List_PuzzleImages.Count; i++)
            {
                if (List_PuzzleCategorys.Find(obj => obj.Data == List_PuzzleImages[i].Data) == null)
                {
                    Manager_Downloader.Instance.Release_Texture_Thumb(List_PuzzleImages[i], List_PuzzleImages[i].Data);
                }
                DestroyImmediate(List_PuzzleImages[i].gameObject);
            }
            List_PuzzleImages.Clear();
            System.GC.Collect();
            SetMenu(0);
        }
        else
        {
            SetMenu(0);
        }
    }

    public int PrevMenuIndex = -1;

    /// <summary>
    /// Saves the options, records the previous menu, shows the new canvas and moves the old one
    /// off-screen. It then sets up the new menu: the setting and making menus get Current_Data, and
    /// the category list shows the banner, which is hidden again when leaving it.
    /// </summary>
    private void SetMenu(int nIndeX)
    {
        Document.Instance.Save_Option(false);
        PrevMenuIndex = MenuIndex;
        MenuIndex = nIndeX;
        Manager_Analytics.Set_CurrentScreen("Menu", ArrMenuName[MenuIndex]);

        if(PrevMenuIndex != -1)
        {
            List_Canvas [PrevMenuIndex].transform.localPosition = new Vector3(5000f, 0f, 0f);
            List_Canvas [MenuIndex].transform.localPosition = Vector3.zero;
        }
        
        if (PrevMenuIndex == 3)
        {
            AdMob.Instance.Show_Bottom_Banner(false);
        }

        switch (MenuIndex)
        {
            case 0:
                break;
            case 1:
                Control_Settings[1].Show_Control(Current_Data);                
                break;
            case 2:
                Control_Settings[2].Show_Control(Current_Data);
                break;
            case 3:
                Manager_Analytics.Event_ShowCategory(Current_Category.CategoryIndex);
                Toggle_Delete.isOn = false;
                AdMob.Instance.Show_Bottom_Banner(true);
                break;
        }
    }

    public Text Text_DPI;
}
