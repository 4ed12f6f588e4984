/*
 * Drives Google Mobile Ads for the game through a single AdMob MonoBehaviour that owns an
 * interstitial, a reward-based video and optional bottom banners. Init starts a coroutine that
 * waits until the screen height matches the game manager's value and a consent status exists. It
 * then builds the ads with one shared, cached AdRequest that carries an npa extra for EEA users
 * with non-personalized consent. SDK callbacks only set flags and remember the sender, and Update
 * consumes those flags once per frame to rebuild the interstitial, pay rewards and resume music.
 * The Show methods use objects created by Init, so Init has to have run first.
 */
using UnityEngine;
using System.Collections;
using GoogleMobileAds.Api;
/// <summary>
/// Singleton that other code reaches through AdMob.Instance. Banner sizes are computed in a virtual
/// resolution whose height is fixed and whose width follows the device aspect ratio.
/// </summary>
public class AdMob : MonoBehaviour
{
    public GameObject NativeCollider;
    /// <summary>
    /// Starts at 1280 and is overwritten with Adjust_Screen_Width during Init_Process.
    /// </summary>
    int Size_Banner_Width = 1280;
    int n_Will_Banner_Height;

    int n_Size_SmartBanner_Height;
    int n_Size_NativeBanner_Height;

    /// <summary>
    /// Selects which banner Show_Bottom_Banner toggles and which stored height Size_Banner_Height
    /// returns.
    /// </summary>
    public eType_ADBanner BannerType = eType_ADBanner.None;

    BannerView adBannerView;

    public bool IsLoad_ExitBanner = false;

    private InterstitialAd adInterstitial;

    private BannerView adSmartBanner;
    private RewardBasedVideoAd adRewardVideo;

    State_AD State_NativeBanner = State_AD.None;

    bool isShowHideCreate = false;
    /// <summary>
    /// Backing field for Instance, set by the first Awake to run.
    /// </summary>
    static AdMob m_this;
    AdSize dpSize;
    /// <summary>
    /// Virtual width with the same aspect as the screen. A 1920x1080 screen with a virtual height
    /// of 720 gives 1920 / (1080 / 720) = 1280.
    /// </summary>
    public int Adjust_Screen_Width;
    public int Adjust_Screen_Height;
    /// <summary>
    /// Counts interstitials closed by the SDK. On the second one, later interstitials switch to the
    /// video ID.
    /// </summary>
    int nInterstitialShowCount = 0;

    /// <summary>
    /// Indexed by (int)ADID_Type in Get_ADID, so the entry order has to match the enum's numeric
    /// values.
    /// </summary>
    string[] ADIDs = new string[] {
   
		"ca-app-pub-0000000000000000/0000000001",
        "ca-app-pub-0000000000000000/0000000002",
        "ca-app-pub-0000000000000000/0000000003",
        "ca-app-pub-0000000000000000/0000000004",
        "ca-app-pub-0000000000000000/0000000005",
        "ca-app-pub-0000000000000000/0000000006",
        "ca-app-pub-0000000000000000/0000000007",
        "ca-app-pub-0000000000000000/0000000008"
    };


    /// <summary>
    /// The setter always writes the smart banner height, whatever BannerType is. The getter returns
    /// the height for the current type and 0 for any other type.
    /// </summary>
    public int Size_Banner_Height
    {
        set { n_Size_SmartBanner_Height = value; }
        get
        {
            if (BannerType == eType_ADBanner.SmartBanner)
                return n_Size_SmartBanner_Height;
            else if (BannerType == eType_ADBanner.NativeExpress)
                return n_Size_NativeBanner_Height;
            return 0;
        }
    }
    public static AdMob Instance
    {
        get { return m_this; }
    }
    /// <summary>
    /// ID that Create_Interstitial loads. It flips between Interstitial and Interstitial_Video when
    /// a load fails and becomes the video ID after the second close.
    /// </summary>
    ADID_Type Current_Interstitial_ADID = ADID_Type.Interstitial;
    private void Awake()
    {
        // A second copy is destroyed and returns before it can overwrite m_this, so the first
        // instance survives.
        if (Instance != null)
        {
            DestroyImmediate(this.gameObject);
            return;
        }
        m_this = this;
        Current_Interstitial_ADID = ADID_Type.Interstitial;
    }

    /// <summary>
    /// -1 means not computed yet. Adjust_DPI caches its result here on first read.
    /// </summary>
    float mfAdjust_DPI = -1;
    /// <summary>
    /// Density factor relative to a 160 dpi baseline. On iPad and iPhone it is rounded to an
    /// integer, so 326 dpi / 160 = 2.04 becomes 2. Other platforms keep the fraction, so 420 / 160
    /// = 2.625.
    /// </summary>
    public float Adjust_DPI
    {
        get
        {
            if (mfAdjust_DPI < 0)
            {

                if (0 != Screen.dpi)
                {
                    if (Manager_Game.Instance.Platform == Game_Platform.iPad)
                    {
                        DebugLog("iPad set Screen.dpi : " + Screen.dpi);
                        mfAdjust_DPI = Mathf.RoundToInt(Screen.dpi / 160f);
                    }
                    else if (Manager_Game.Instance.Platform == Game_Platform.iPhone)
                    {
                        mfAdjust_DPI = Mathf.RoundToInt(Screen.dpi / 160f);
                    }
                    else
                    {
                        mfAdjust_DPI = Screen.dpi / 160f;
                        DebugLog("mfAdjust_DPI RoudToInt : " + Screen.dpi + " / 160 = " + mfAdjust_DPI);
                    }
                }
                else
                {
                    // Unity reports 0 when it cannot tell the dpi. The width is then used as an
                    // estimate: a 1280-pixel-wide screen gives 1280 / 4 / 160 = 2.0.
                    mfAdjust_DPI = Screen.width / 4.0f / 160f;
                    DebugLog("mfAdjust_DPI / 4 / 160");
                }
            }
            return mfAdjust_DPI;
        }
    }

    public void Init()
    {
        // Nothing is created when Init returns. The ads appear only after the coroutine below gets
        // past both of its wait loops.
        StartCoroutine(Init_Process());
    }
    IEnumerator Init_Process()
    {
        DebugLog("InitProcess");
        // Polls once per frame so the widths computed below use the screen height the game manager
        // expects.
        while (Screen.height != Manager_Game.Instance.CurrentScreenHeight)
            yield return 0;

        DebugLog("Wait Consent");
        // ADRequestInstance reads the consent status to decide on the npa extra, so no request is
        // built until a status exists.
        while (AdmobConsent.Instance.ConsentStatus == ConsentStatus.None)
            yield return 0;

        DebugLog("Consent OK");

        Adjust_Screen_Height = 720;
        if (Manager_Game.Instance.Platform == Game_Platform.iPad)
            Adjust_Screen_Height = 768;

        // Divides the screen width by the pixels-per-virtual-unit ratio, which keeps
        // Adjust_Screen_Width in the same units as Adjust_Screen_Height.
        Adjust_Screen_Width = (int)(Screen.width / ((float)Screen.height / (float) Adjust_Screen_Height));
        Size_Banner_Width = Adjust_Screen_Width;
        adInterstitial = new InterstitialAd(Get_ADID(ADID_Type.Interstitial));
        // RewardBasedVideoAd instance
        adRewardVideo = RewardBasedVideoAd.Instance;
        // Called when an ad request has successfully loaded.
        adRewardVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
        // Called when an ad request failed to load.
        adRewardVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        // Called when an ad is shown.
        adRewardVideo.OnAdOpening += HandleRewardBasedVideoOpened;
        // Called when the ad starts to play.
        adRewardVideo.OnAdStarted += HandleRewardBasedVideoStarted;
        // Called when the user should be rewarded for watching a video.
        adRewardVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        // Called when the ad is closed.
        adRewardVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        // Called when the ad click caused the user to leave the application.
        adRewardVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

        // A close only sets flags for Update. A failed load flips the interstitial ID and
        // schedules a retry.
        adInterstitial.OnAdClosed += EventAdClose;
        adInterstitial.OnAdLoaded += Handle_Banner_Loaded;
        adInterstitial.OnAdFailedToLoad += Handle_Interstitial_Fail;
        adInterstitial.LoadAd(ADRequestInstance);


        DebugLog("최초 요청");
        dpSize = Get_BannerSize(Adjust_Screen_Width, Adjust_Screen_Height);
        BannerType = eType_ADBanner.SmartBanner;
        BannerType = eType_ADBanner.NativeAdvanced;

        if (BannerType == eType_ADBanner.SmartBanner)
        {
            // Both banners are loaded and then hidden straight away, and stay hidden until
            // Show_Bottom_Banner or Show_Banner reveals them.
            adSmartBanner = new BannerView(Get_ADID(ADID_Type.Banner), AdSize.SmartBanner, AdPosition.BottomLeft);
            adSmartBanner.OnAdFailedToLoad += Smart_Handle_AdMob_Fail;
            adSmartBanner.OnAdLoaded += Handle_SmartBanner_Loaded;

            adSmartBanner.LoadAd(ADRequestInstance);
            adSmartBanner.Hide();
            adBannerView = new BannerView(Get_ADID(ADID_Type.Banner), AdSize.Banner, AdPosition.BottomRight);
            adBannerView.OnAdFailedToLoad += Banner_Handle_AdMob_Fail;
            adBannerView.OnAdLoaded += Handle_Banner_Loaded;
            adBannerView.LoadAd(ADRequestInstance);
            adBannerView.Hide();
        }


        Load_RewardAD();

        DebugLog("Init Admob IsNativeSizeOK : " + BannerType);
        yield return 0;
    }


    /// <summary>
    /// No bounds check is made, so an ADID_Type value at or beyond the array length throws
    /// IndexOutOfRangeException.
    /// </summary>
    public string Get_ADID(ADID_Type adType)
    {
        DebugLog("Get ADID : " + adType + " : " + ADIDs[(int)adType]);
        return ADIDs[(int)adType];
    }


    /// <summary>
    /// Requests a new video only when none is loaded. Failure and close handlers also call this
    /// through Invoke by its string name, so renaming it breaks those retries.
    /// </summary>
    public void Load_RewardAD()
    {
        DebugLog("Load_RewardAD IsLoaded : " + adRewardVideo.IsLoaded());
        if(adRewardVideo.IsLoaded() == false)
        {
            DebugLog("RewardVideo : Load");
            adRewardVideo.LoadAd(ADRequestInstance, Get_ADID(ADID_Type.RewardMediation));
        }
    }

    #region Log

    public void ADLog(object obj)
    {
        DebugLog(obj.ToString());
    }

    #endregion


    #region Show

    public void Show_Banner(bool isShow)
    {

        DebugLog("Show Banner : " + isShow);
        if (isShow)
            adBannerView.Show();
        else
            adBannerView.Hide();
    }

    #region Show Interstitial AD

    /// <summary>
    /// When the ad is loaded, music is paused and the later close callback resumes it and grants
    /// the reward. Otherwise the ad is destroyed and EventAdClose is called with a null sender,
    /// which sends Update down its failure path.
    /// </summary>
    public bool Show_InterstitialAD()
    {
        if (adInterstitial.IsLoaded())
        {
            DebugLog("Show Interstital AD : " + Current_Interstitial_ADID);
            Manager_Sound.Instance.PauseBGM(true);
            adInterstitial.Show();
            return true;
        }
        else
        {
            adInterstitial.Destroy();
            EventAdClose(null, null);
            return false;
        }
    }



    /// <summary>
    /// Handlers are unhooked before Destroy so the old object cannot raise events into this
    /// component. Handle_Interstitial_Fail also reaches this method through Invoke by name.
    /// </summary>
    void Create_Interstitial()
    {

        DebugLog("Create Interstital");
        if(adInterstitial != null)
        {
            adInterstitial.OnAdClosed -= EventAdClose;
            adInterstitial.OnAdLoaded -= Handle_Banner_Loaded;
            adInterstitial.OnAdFailedToLoad -= Handle_Interstitial_Fail;
            adInterstitial.Destroy();
            adInterstitial = null;
        }
        adInterstitial = new InterstitialAd(Get_ADID(Current_Interstitial_ADID));
        adInterstitial.OnAdClosed += EventAdClose;
        adInterstitial.OnAdLoaded += Handle_Banner_Loaded;
        adInterstitial.OnAdFailedToLoad += Handle_Interstitial_Fail;
        adInterstitial.LoadAd(ADRequestInstance);
    }


    /// <summary>
    /// Only records the close. A null sender marks the local call from Show_InterstitialAD, and a
    /// non-null sender marks a real SDK close.
    /// </summary>
    public void EventAdClose(object sender, System.EventArgs args)
    {
        IsInterstitialClose = true;
        interstitalSender = sender;
    }

    private bool IsInterstitialClose = false;
    private object interstitalSender;
    /// <summary>
    /// Each flag is handled once per frame and then cleared, so several callbacks in the same frame
    /// are handled only once.
    /// </summary>
    private void Update()
    {
        if(IsInterstitialClose)
        {
            // The interstitial is rebuilt before anything else so a fresh one starts loading after
            // every close or failed show.
            Create_Interstitial();
            DebugLog("EventAdClose");
            if (interstitalSender != null)
            {
                Document.Instance.Update_AdmobInterstital();
                Manager_Stage.Instance.GetReward();
                nInterstitialShowCount++;
                // The check is == 2, so only the second close switches to the video ID. Later
                // closes keep whatever the fail handler last set.
                if (nInterstitialShowCount == 2)
                    Current_Interstitial_ADID = ADID_Type.Interstitial_Video;
            }
            else
            {
                Manager_Stage.Instance.GetReward_Fail();
            }

            Manager_Sound.Instance.PauseBGM(false);
            interstitalSender = null;
            IsInterstitialClose = false;
        }

        // Set both by the close callback and by the rewarded callback. Get_RewardVideo_Rewarded
        // clears it.
        if(IsRewardVideo_Close)
        {
            Get_RewardVideo_Rewarded();
        }

        if(IsRewardVideo_Start)
        {
            IsRewardVideo_Start = false;
        }
    }

    /// <summary>
    /// Receives SendMessage("GetReward"), so the GameObject passed in needs a component with a
    /// GetReward method.
    /// </summary>
    public GameObject RewardSender;

    public bool Show_RewardBasedVideo_Download(GameObject sender)
    {
        DebugLog("ShowRewardBasedVideo_Download : " + sender.name);
        RewardSender = sender;
        // Both flags are reset before showing so a reward from an earlier video cannot be paid for
        // this one.
        IsGetRewarded = false;
        IsRewardVideo_Rewarded = false;
        if (adRewardVideo.IsLoaded())
        {
            Manager_Sound.Instance.PauseBGM(true);
            adRewardVideo.Show();
            return true;
        }
        else
        {
            DebugLog("Reward based video ad is not ready yet");
            // Returns false without asking for a new load.
            return false;
        }
    }

    /// <summary>
    /// Lets a single show pay out and reload only once, even though both the rewarded and closed
    /// callbacks set IsRewardVideo_Close.
    /// </summary>
    bool IsGetRewarded = false;
    #endregion
    #endregion

    // 디버그 로그
    void DebugLog(string str)
    {
    }

    #region Reward Function

    /// <summary>
    /// Never reset in this class. Failures one to five each schedule a retry, and from the sixth
    /// failure on no retry is scheduled.
    /// </summary>
    int nRewardFailCount = 0;
    bool IsRewardVideo_Close = false;
    bool IsRewardVideo_Start = false;
    bool IsRewardVideo_Rewarded = false;
    private void HandleRewardBasedVideoLoaded(object sender, System.EventArgs args)
    {
        DebugLog("RewardVideo : Loaded!");
    }

    private void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        DebugLog("RewardVideo : Fail : " + args.Message);
        nRewardFailCount++;
        if (nRewardFailCount<6)
        Invoke("Load_RewardAD", 10.0f);
    }

    private void HandleRewardBasedVideoOpened(object sender, System.EventArgs args)
    {
        DebugLog("RewardVideo : open");
    }

    private void HandleRewardBasedVideoStarted(object sender, System.EventArgs args)
    {
        DebugLog("RewardVideo : start");
        IsRewardVideo_Start = true;
    }

    /// <summary>
    /// The first pass after a show sends GetReward only if the rewarded callback fired, resumes
    /// music and reloads after 1 second. A close without a reward skips the message but still
    /// reloads. A later pass only clears the close flag.
    /// </summary>
    void Get_RewardVideo_Rewarded()
    {
        if (IsGetRewarded == false)
        {
            // 비디오 광고를 끝까지 기다림.
            if (IsRewardVideo_Rewarded)
                RewardSender.SendMessage("GetReward");
            Manager_Sound.Instance.PauseBGM(false);
            Invoke("Load_RewardAD", 1.0f);
            IsGetRewarded = true;
        }

        IsRewardVideo_Close = false;
    }
    private void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
    {
        DebugLog("RewardVideo : close");

        IsRewardVideo_Close = true;
    }

    private void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;

        DebugLog("RewardVideo : rewarded - " + amount.ToString() + " " + type);
        // Also sets the close flag, so Update can pay the reward before the close callback
        // arrives.
        IsRewardVideo_Rewarded = true;
        IsRewardVideo_Close = true;
    }

    private void HandleRewardBasedVideoLeftApplication(object sender, System.EventArgs args)
    {
        DebugLog("HandleRewardBasedVideoLeftApplication event received");
    }

    #endregion

    #region Banner Callback handlers




    /// <summary>
    /// Turns the banner's device-pixel height into virtual units. 150 px on a 1080-pixel screen
    /// with a virtual height of 720 gives 150 * 720 / 1080 = 100. On iPhoneX it returns early and
    /// the stored height stays unchanged.
    /// </summary>
    private void Handle_SmartBanner_Loaded(object sender, System.EventArgs args)
    {
        DebugLog(sender.ToString() + " Smart Banner Loaded : " + args.ToString());

        if (Manager_Game.Instance.Platform == Game_Platform.iPhoneX)
            return;

        float fHeight = adSmartBanner.GetHeightInPixels();
        DebugLog("fHeight : " + fHeight);
        DebugLog("adj height : " + Adjust_Screen_Height);
        DebugLog("screen.height : " + Screen.height);
        float fW = Adjust_Screen_Height;
        float fH = Screen.height;
        float fSize_SmartBanner_Height = fHeight * (fW / fH);
        DebugLog("fSize_SmartBanner_Height : " + fSize_SmartBanner_Height);
        n_Size_SmartBanner_Height = Mathf.RoundToInt(fSize_SmartBanner_Height);
        DebugLog("Last SmartBanner Height : " + n_Size_SmartBanner_Height);
        if (Manager_MainMenu.Instance != null)
            Manager_MainMenu.Instance.Update_BannerHeight(-1);
    }


    private void Handle_Banner_Loaded(object sender, System.EventArgs args)
    {
        DebugLog(sender.ToString() + " Handle_Admob_Loaded : " + args.ToString());
    }

    /// <summary>
    /// Flips to the other interstitial ID and rebuilds after 10 seconds, with no limit on the
    /// number of retries.
    /// </summary>
    private void Handle_Interstitial_Fail(object sender, AdFailedToLoadEventArgs args)
    {
        if (Current_Interstitial_ADID == ADID_Type.Interstitial_Video)
            Current_Interstitial_ADID = ADID_Type.Interstitial;
        else
            Current_Interstitial_ADID = ADID_Type.Interstitial_Video;

        DebugLog(sender.ToString() + " Interstitial Fail: " + args.Message);
        Invoke("Create_Interstitial", 10.0f);
    }

    private void Banner_Handle_AdMob_Fail(object sender, AdFailedToLoadEventArgs args)
    {
        DebugLog("normal banner : " + sender.ToString() + " Handle_Admob Fail: " + args.Message);
    }


    private void Smart_Handle_AdMob_Fail(object sender, AdFailedToLoadEventArgs args)
    {
        DebugLog("smart banner : " + sender.ToString() + " Handle_Admob Fail: " + args.Message);
    }
    /// <summary>
    /// Turns a wanted virtual size into dp. With a 1920x1080 screen, OriginScreenHeight 1080,
    /// virtual size 1280x720 and Adjust_DPI 3: nTempHeight is 720, adjusted is 1920x1080, and the
    /// result is 640x360.
    /// </summary>
    AdSize Get_BannerSize(int nWantWidth, int nWantHeight)
    {
        DebugLog("Get_BannerSize : " + nWantWidth + ", " +nWantHeight);
        int nTempHeight = Mathf.RoundToInt(nWantHeight * ((float)Manager_Game.Instance.OriginScreenHeight / (float)Screen.height));
        DebugLog(string.Format("{0} * {1} / {2} = {3}", nWantHeight, Manager_Game.Instance.OriginScreenHeight, Screen.height, nTempHeight));
        int nAdjWidth = 0;
        int nAdjHeight = 0;
        nAdjWidth = Mathf.RoundToInt((float)(nWantWidth * Screen.width) / (float)Adjust_Screen_Width);
        nAdjHeight = Mathf.RoundToInt((float)(nTempHeight * Screen.height) / (float)Adjust_Screen_Height);
        // Dividing device pixels by the density factor gives the dp units that AdSize expects. The
        // int casts truncate any fraction.
        AdSize tempSize = new AdSize((int)(nAdjWidth/Adjust_DPI), (int)(nAdjHeight/Adjust_DPI));
        DebugLog(string.Format("adj : {0}, {1}, {2}x{3} => {4}x{5} => {6}x{7}",Adjust_DPI, Manager_Game.Instance.IsChangedScreenSize, nWantWidth, nWantHeight, nAdjWidth, nAdjHeight, tempSize.Width, tempSize.Height));
        return tempSize;
    }

    /// <summary>
    /// Converts the dp height from Calculate_Banner_DP into virtual units using the density factor
    /// and the ratio of virtual height to screen height.
    /// </summary>
    int Calculate_SmartBanner_Height()
    {
        int nBanner_DP = Calculate_Banner_DP();
        DebugLog("Calcuate SmartBanner DP : " + nBanner_DP);
        float fRealPixel = (nBanner_DP * Screen.dpi / 160f);
        
        // 레알 픽셀을 계산하고 현재 기기의 해상도와 기준 해상도로 차이를 구한다.
        int no_act_value = Mathf.RoundToInt(nBanner_DP * Adjust_DPI * Adjust_Screen_Height / Manager_Game.Instance.OriginScreenHeight);
        DebugLog("1 Real Pixel : " + no_act_value);

        // adj_dpi으로 보정된 dp에서 배분된 dot을 나눈만큼 실제 dp는 늘어나고 그에 따른 실제 높이를 알아낸다.
        no_act_value = Mathf.RoundToInt(nBanner_DP * Adjust_DPI * Adjust_Screen_Height / Manager_Game.Instance.CurrentScreenHeight);
        DebugLog("2 Real Pixel : " + no_act_value);
        return no_act_value;
    }


    /// <summary>
    /// Picks a standard banner height in dp from the screen height in inches. For example, 1080 /
    /// 420 dpi ≈ 2.57 inches returns 50.
    /// </summary>
    int Calculate_Banner_DP()
    {
        float fHeightAsInch = Manager_Game.Instance.OriginScreenHeight / Screen.dpi;
        float fSmall_Inch = 2.5f;
        float fLarge_Inch = 4.5f;
        DebugLog("Device Height Inch : " + fHeightAsInch);

        if (fHeightAsInch <= fSmall_Inch)
            return 32;
        else if (fHeightAsInch <= fLarge_Inch)
            return 50;
        else
            return 90;
    }


    #endregion

    #region AdMob

    /// <summary>
    /// Built once by CreateAdRequest and reused for every ad load.
    /// </summary>
    AdRequest m_Request;
    // Returns an ad request with custom ad targeting.
    public AdRequest ADRequestInstance
    {
        get
        {
            if (m_Request == null)
            {
                m_Request = CreateAdRequest();
            }

            // The consent state is checked on every access, so a request cached before
            // non-personalized consent still gets npa set to 1. An existing npa entry is left
            // alone when the condition is false.
            if(AdmobConsent.Instance.IsEEA && AdmobConsent.Instance.ConsentStatus == ConsentStatus.NON_PERSONALIZED)
            {
                if (m_Request.Extras.ContainsKey("npa") == false)
                    m_Request.Extras.Add("npa", "1");
                else if (m_Request.Extras["npa"] != "1")
                    m_Request.Extras["npa"] = "1";
            }
            if (m_Request.Extras.ContainsKey("npa"))
                Debug.Log("NPA : " + m_Request.Extras["npa"]);
            else
                Debug.Log("NPA : null");
            return m_Request;
        }
    }

    private AdRequest CreateAdRequest()
    {
        DebugLog("Create ADRequest");

        AdRequest.Builder tempBuilder = new AdRequest.Builder();
        // Adds the same npa flag at build time that the getter enforces on later accesses.
        if (AdmobConsent.Instance.IsEEA && AdmobConsent.Instance.ConsentStatus == ConsentStatus.NON_PERSONALIZED)
        {
            tempBuilder.AddExtra("npa", "1");
        }

        DebugLog("Build end");
        return tempBuilder.Build();
    }

    public void Show_SmartBanner(bool isShow)
    {
        DebugLog("Show_SmartBanner : " + isShow);
        // Null-checked because the smart banner exists only when Init_Process went through the
        // SmartBanner branch.
        if(adSmartBanner != null)
        {
            if (isShow)
                adSmartBanner.Show();
            else
                adSmartBanner.Hide();
        }
    }





    /// <summary>
    /// Normal uses the standard banner and SmartBanner uses the smart banner. None, NativeExpress
    /// and NativeAdvanced show or hide nothing.
    /// </summary>
    public void Show_Bottom_Banner(bool isShow)
    {
        DebugLog("Show_NativeBanner_Large : " + isShow + " / " + BannerType);
        if (BannerType == eType_ADBanner.SmartBanner)
            Show_SmartBanner(isShow);
        else if (BannerType == eType_ADBanner.Normal)
            Show_Banner(isShow);
    }


    #endregion
}

public enum eType_ADBanner
{
    None,
    Normal,
    SmartBanner,
    NativeExpress,
    NativeAdvanced,
}

public enum State_AD
{
    None,
}
