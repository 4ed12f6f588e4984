/*
 * Shows an AdMob native ad in a UI panel, first filling the panel with an in-house promotion whose
 * buttons open a store page. Init collects and disables the child box colliders and requests an
 * app-install or content ad, and a failed load calls Init again after 30 seconds. The load
 * handlers only store the ad and raise a flag. Update then calls InitInstall or InitContents,
 * which fill text and texture and fit the image to its aspect ratio. Two frames later a coroutine
 * registers the text, call-to-action and AdChoices objects through UseCollider and removes the
 * promotion buttons, while Update keeps the badge and AdChoices slots mirrored for right-to-left
 * languages.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;

using GoogleMobileAds.Api;
using SmartLocalization;

/// <summary>
/// Selects which ad unit id AdMob.Instance.Get_ADID returns for a panel; the entry name also
/// becomes the utm_campaign value of the promotion link.
/// </summary>
public enum ADID_Type
{
    Native_Advanced_Bottom = 0,
    Native_Advanced_Exit,
    Native_Advanced_Exit_E1,
    Native_Advanced_BackToMain_E1,
    Native_Advanced_Shuffle_E1,
    Native_Advanced_ShowResult_E1,
    Native_Advanced_Tips_E1,
    Native_Advanced_PuzzleFrame_E1,
    Native_Advanced_Easy1,
    Native_Advanced_Easy2,
    Native_Advanced_Easy3,
    Native_Advanced_Easy4,
    Native_Advanced_Easy5,
    Native_Advanced_Easy6,
    Native_Advanced_Easy7,
    Native_Advanced_Easy8,
    Native_Advanced_BackToMain,
    Native_Advanced_Shuffle,
    Native_Advanced_ShowResult,
    Native_Advanced_Tips,
    Native_Advanced_PuzzleFrame,
    Max,
    /// <summary>
    /// Entries up to Native_Advanced_PuzzleFrame count from 0 to 20, so Max is 21; Banner through
    /// RewardMediation are set explicitly to 4 to 7, the same numbers as Native_Advanced_Shuffle_E1
    /// through Native_Advanced_PuzzleFrame_E1.
    /// </summary>
    Banner = 4,
    Interstitial = 5,
    Interstitial_Video = 6,
    RewardMediation = 7,
}
public class AdMob_NativeAdvanced : MonoBehaviour 
{
    public RectTransform rectTransform;

    /// <summary>
    /// When set, a headline longer than 25 bytes is cut by Util.StringCutOff and shown with a
    /// trailing ellipsis.
    /// </summary>
    public bool Use25Length = true;

    public NativeAppInstallAd InstalledAD;
    public NativeContentAd ContentsAD;
    
    public ADID_Type ADType = ADID_Type.Native_Advanced_Bottom;
    
    /// <summary>
    /// Forces image sizing by height; textures taller than wide are sized by height even when this
    /// is false.
    /// </summary>
    public bool FixHeight;
    
    public RawImage ADIcon;
    public RawImage ADImage;
    public RawImage ADBadge;
    public RawImage ADChoice;

    public Image Image_Action;
    public Text Text_AppName;
    public Text Text_AppDesc;
    public Text Text_CallToAction;

    /// <summary>
    /// Filled in Start from all UIMyButton children; the SetDirty coroutines remove their promotion
    /// listener and destroy the components once a real ad is shown.
    /// </summary>
    public UIMyButton[] Buttons;

    /// <summary>
    /// Set only by a successful load, so Init keeps requesting until one ad arrives and returns at
    /// once afterwards.
    /// </summary>
    public bool isInit;

    /// <summary>
    /// When set, Start swaps badge and AdChoices once and Update stops following the current
    /// language's direction.
    /// </summary>
    public bool TestLeftToRight;

    /// <summary>
    /// Box colliders under the panel, disabled by Init while no ad is shown; UseCollider later
    /// re-enables the collider it sizes on each registered element.
    /// </summary>
    public List<BoxCollider> List_Colliders = new List<BoxCollider>();

    public void SetDisable_Collier()
    {
        foreach (var collider in List_Colliders)
        {
            collider.enabled = false;
        }
    }

    public void SetEnable_Collider()
    {
        foreach (var collider in List_Colliders)
        {
            collider.enabled = true;
        }
    }

    /// <summary>
    /// Promotion shown before a native ad loads, picked from
    /// Manager_Resource.Instance.List_Promotions by DB_ServerInfo.Instance.PI and looked up again
    /// on every access.
    /// </summary>
    public Data_Promotion DataPromotion
    {
        get
        {
            return Manager_Resource.Instance.List_Promotions[DB_ServerInfo.Instance.PI];
        }
    }
    
    private void Start( )
    {
        // The badge and AdChoices slots stay hidden while the promotion is shown; InitInstall
        // shows them again.
        ADBadge.transform.parent.gameObject.SetActive(false);
        ADChoice.transform.parent.gameObject.SetActive(false);
        // Only one texture slot is filled: the icon when there is one, otherwise the large image.
        if (ADIcon != null)
	    {
            ADIcon.texture = DataPromotion.Texture_Icon;
	    }
        else if (ADImage != null)
        {
            ADImage.texture = DataPromotion.Texture_Image;
        }
        if (Text_AppName != null)
	    {
            Text_AppName.text = DataPromotion.Str_Title;
	    }
        if (Text_AppDesc != null)
	    {
            // Turns literal backslash-n sequences in the stored text into real line breaks.
            Text_AppDesc.text = DataPromotion.Str_Desc.Replace("\\n", System.Environment.NewLine);
	    }

        Buttons = GetComponentsInChildren<UIMyButton>();
        // Each button opens the promotion's store page until a native ad takes over the panel.
        foreach (var item in Buttons)
        {
            Debug.Log("Button Insert : " + item.name);
            item.onClick.AddListener(OnClick_Banner);
        }

        // TestLeftToRight forces the right-to-left layout regardless of language; otherwise the
        // layout follows the loaded culture.
        if (TestLeftToRight)
        {
            Util.SwapParents(ADBadge.rectTransform, ADChoice.rectTransform);
            isRightToLeft = true;
        }
        else
        {
            Change_LeftToRight();
        }
    }

    /// <summary>
    /// Whether ADBadge and ADChoice currently sit in swapped parents.
    /// </summary>
    public bool isRightToLeft;
    /// <summary>
    /// Swaps the two parents only when the culture's direction differs from isRightToLeft, so
    /// repeated calls from Update change nothing until the language changes. Example: the flag is
    /// false, the culture switches to right-to-left, one swap happens and the flag becomes true.
    /// </summary>
    public void Change_LeftToRight()
    {
        if (isRightToLeft)
        {
            if (LanguageManager.Instance.CurrentlyLoadedCulture.isRightToLeft == false)
            {
                Util.SwapParents(ADBadge.rectTransform, ADChoice.rectTransform);
                isRightToLeft = false;
            }
        }
        else
        {
            if (LanguageManager.Instance.CurrentlyLoadedCulture.isRightToLeft)
            {
                Util.SwapParents(ADBadge.rectTransform, ADChoice.rectTransform);
                isRightToLeft = true;
            }
        }
    }
    /// <summary>
    /// Entry point for loading an ad; HandleNativeAdFailedToLoad also schedules it again.
    /// </summary>
    public void Init()
	{
        if (isInit)
        {
            return;
        }

        List_Colliders.AddRange(GetComponentsInChildren<BoxCollider>());
        SetDisable_Collier();
        Request_NativeAD();
        
    }

    private AdLoader adLoader;
    private NativeAppInstallAd nativeAD_Advanced;
    /// <summary>
    /// The loader is built once for both app-install and content formats and its handlers are
    /// attached once, so retries only issue a new LoadAd with the shared request.
    /// </summary>
    void Request_NativeAD()
    {
        string adid = AdMob.Instance.Get_ADID(ADType);
        Debug.LogWarning("Native : " + ADType + " - " + adid);
        if (this.adLoader == null)
        {
            this.adLoader = new AdLoader.Builder(adid)
                .ForNativeAppInstallAd()
                .ForNativeContentAd()
                .Build();

            this.adLoader.OnNativeAppInstallAdLoaded += this.HandleNativeAppInstallAdLoaded;
            adLoader.OnAdFailedToLoad += HandleNativeAdFailedToLoad;

            this.adLoader.OnNativeContentAdLoaded += this.HandleNativeContentAdLoaded;
        }

        this.adLoader.LoadAd(AdMob.Instance.ADRequestInstance);
    }

    int RetryCount = 0;
    /// <summary>
    /// Counts failures for the log only and calls Init again after 30 seconds; because isInit is
    /// still false, that call requests another ad.
    /// </summary>
    void HandleNativeAdFailedToLoad(System.Object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log(name + " " + RetryCount + " - Native ad failed to load: " + args.Message);

        RetryCount++;
        Invoke("Init", 30f);
    }

    /// <summary>
    /// Stores the ad and sets isInit, stopping later Init calls; the UI is filled by Update, not
    /// here.
    /// </summary>
    void HandleNativeContentAdLoaded(object sender, NativeContentAdEventArgs args)
    {
        Debug.Log(this.name + " Content ad loaded.");

        ContentsAD = args.nativeAd;
        isInit = true;
        isContentsADLoad = true;
    }
    
    /// <summary>
    /// nInitCount counts InitInstall and InitContents calls for logging and for the check at the
    /// end of SetDirty_Install; the two flags hand a loaded ad from the load handlers to Update.
    /// </summary>
    int nInitCount = 0;
    public bool isNativeADLoad;
    public bool isContentsADLoad;

    public void HandleNativeAppInstallAdLoaded(object sender, NativeAppInstallAdEventArgs args)
    {
        Debug.Log("HandleNativeAppInstallAdLoaded : " + InstalledAD);

        InstalledAD = args.nativeAd;
        isInit = true;

        isNativeADLoad = true;
    }

    /// <summary>
    /// Sizes the first BoxCollider under target, inactive ones included, to the target's rect,
    /// enables it as a trigger and returns its GameObject, which is what gets registered with the
    /// ad. If the collider sits on a child, the child's RectTransform first gets the target's size;
    /// if it sits on target itself, size and center come straight from the rect. Example: a 300x80
    /// rect gives a 300x80 collider.
    /// </summary>
    public static GameObject UseCollider(GameObject target)
    {
        var collider = target.GetComponentInChildren<BoxCollider>(true);
        
        if (collider == null)
        {
            Debug.LogError(target.name + " not have collider");
        }
        
        RectTransform rcTR = target.GetComponent<RectTransform>();
        if (collider.gameObject != target.gameObject)
        {
            RectTransform colliderTR = collider.GetComponent<RectTransform>();
            colliderTR.sizeDelta = rcTR.rect.size;
            collider.size = colliderTR.rect.size;
        }
        else
        {
            collider.size = rcTR.rect.size;
            collider.center = rcTR.rect.center;
        }

        collider.enabled = true;
        collider.isTrigger = true;

        return collider.gameObject;
    }

    /// <summary>
    /// Fills the panel from an app-install ad: headline, body, call to action, then icon or first
    /// large image. The image object is registered right away and the rest in SetDirty_Install.
    /// </summary>
    public void InitInstall()
    {
        Debug.LogWarning(nInitCount + " InitInstall : " + name + " : " + ADChoice.name);
        nInitCount++;

        ADBadge.transform.parent.gameObject.SetActive(true);
        ADChoice.transform.parent.gameObject.SetActive(true);

        Debug.Log("1");
        string strText = InstalledAD.GetHeadlineText();
        Text_AppName.text = strText;
        
        Debug.Log("2");
        // Length is counted in bytes of System.Text.Encoding.Default, so multi-byte characters can
        // reach the limit with fewer than 25 characters.
        if (Use25Length && (System.Text.Encoding.Default.GetBytes(strText).Length > 25))
        {
            strText = Util.StringCutOff(strText, 25);
            Text_AppName.text = strText + "...";
        }
        Debug.Log("3");
        if (Text_AppDesc != null)
        {
            Text_AppDesc.text = InstalledAD.GetBodyText();
        }

        Text_CallToAction.text = InstalledAD.GetCallToActionText();

        Debug.Log("4");
        Texture2D tex2D = null;
        RawImage ADRawImage = null;

        bool autosize = false;
        // The icon wins over the large image; an icon is registered with
        // RegisterIconImageGameObject, while the large image goes through RegisterImageGameObjects
        // in a one-element list.
        if (ADIcon != null)
        {
            Debug.Log("5");
            ADRawImage = ADIcon;
            autosize = true;

            tex2D = InstalledAD.GetIconTexture();
            InstalledAD.RegisterIconImageGameObject(UseCollider(ADRawImage.gameObject));
        }
        else if (ADImage != null)
        {
            Debug.Log("6");
            ADRawImage = ADImage;
            tex2D = InstalledAD.GetImageTextures()[0];

            List<GameObject> List = new List<GameObject>();
            List.Add(UseCollider(ADRawImage.gameObject));
            InstalledAD.RegisterImageGameObjects(List);
        }
        
        ADRawImage.texture = tex2D;
        Debug.LogFormat("ADTex Size : {0}, {1}", tex2D.width, tex2D.height);
        float ratio = 0;
        float height = 0;
        float width = 0;

        Debug.Log("7");
        LayoutElement le = ADRawImage.GetComponent<LayoutElement>();
        bool fillheight = FixHeight;

        // A texture taller than wide is always sized by height.
        if (tex2D.width < tex2D.height)
        {
            fillheight = true;
        }
        // Height mode keeps the rect height and scales width by width/height: an 80-high slot and
        // a 100x200 texture give width 40. Width mode keeps the rect width: a 300-wide slot and a
        // 1200x628 texture give height 300*628/1200, about 157. The LayoutElement minimum is
        // raised to match so a parent layout group reserves that size.
        if (fillheight)
        {
            Debug.Log("InstallApp : " + name + " : na 8");
            height = ADRawImage.rectTransform.rect.height;
            ratio = (float)tex2D.width / tex2D.height;
            width = height * ratio;
            if (le != null)
            {
                le.minWidth = width;
            }
            ADRawImage.rectTransform.sizeDelta = new Vector2(width, height);
        }
        else
        {
            Debug.Log("na 9");
            width = ADRawImage.rectTransform.rect.width;
            ratio = (float)tex2D.height / tex2D.width;
            height = width * ratio;
            if (le != null)
            {
                le.minHeight = height;
            }
            ADRawImage.rectTransform.sizeDelta = new Vector2(width, height);
        }

        Debug.LogFormat("{0} ADImage Size : {1}, {2}, {3}", FixHeight, width, ratio, height);
        Debug.Log("10");

        // Registration of the remaining elements is deferred to the coroutine.
        StartCoroutine(SetDirty_Install());
    }
    /// <summary>
    /// Same steps for a content ad, with these differences: the large image slot is preferred over
    /// the icon and always gets the first image texture, badge and AdChoices are tinted white
    /// instead of being reactivated, and the image object is registered after sizing.
    /// </summary>
    public void InitContents()
    {
        Debug.LogWarning(nInitCount +" Init Contents : " + name + " : " + ADChoice.name);
        nInitCount++;

        ADBadge.color = Color.white;
        ADChoice.color = Color.white;

        string str = ContentsAD.GetHeadlineText();
        Text_AppName.text = str;

        if (Use25Length && System.Text.Encoding.Default.GetBytes(str).Length > 25)
        {
            str = Util.StringCutOff(str, 25);
            Text_AppName.text = str + "...";
        }

        if (Text_AppDesc != null)
        {
            Text_AppDesc.text = ContentsAD.GetBodyText();
        }
           
        Text_CallToAction.text = ContentsAD.GetCallToActionText();
        

        List<GameObject> List = new List<GameObject>();

        Texture2D tex2D = ContentsAD.GetImageTextures()[0];
        RawImage ADRawImage = ADImage != null ? ADImage : ADIcon;
        ADRawImage.texture = tex2D;

        Debug.LogFormat("ADTex Size : {0}, {1}", tex2D.width, tex2D.height);
        float ratio = 0;
        float height = 0;
        float width = 0;

        Debug.Log(name + "-na 1");
        LayoutElement le = ADRawImage.GetComponent<LayoutElement>();

        Debug.Log(name + "-na 2");
        bool fillheight = FixHeight;
        if (tex2D.width < tex2D.height)
        {
            fillheight = true;
        }
        if (fillheight)
        {
            Debug.Log("Contents : " + name + "-na 3");
            height = ADRawImage.rectTransform.rect.height;
            ratio = (float)tex2D.width / tex2D.height;
            width = height * ratio;
            if (le != null)
            {
                le.minWidth = width;
            }
            ADRawImage.rectTransform.sizeDelta = new Vector2(width, height);
        }
        else
        {
            Debug.Log(name + "-na 4");
            width = ADRawImage.rectTransform.rect.width;
            ratio = (float)tex2D.height / tex2D.width;
            height = width * ratio;
            if (le != null)
            {
                le.minHeight = height;
            }
            ADRawImage.rectTransform.sizeDelta = new Vector2(width, height);
        }

        Debug.LogFormat("{0} ADImage Size : {1}, {2}, {3}", FixHeight, width, ratio, height);
        
        List.Add(UseCollider(ADRawImage.gameObject));

        ContentsAD.RegisterImageGameObjects(List);

        StartCoroutine(SetDirty_Contents());
    }
    
    /// <summary>
    /// Consumes the flags set by the load handlers so the UI work for each loaded ad runs once
    /// here; if both formats arrive before the same frame, both run.
    /// </summary>
    void Update()
    {
        if(isNativeADLoad)
        {
            InitInstall();
            isNativeADLoad = false;
        }
        
        if(isContentsADLoad)
        {
            InitContents();
            isContentsADLoad = false;
        }

        if (!TestLeftToRight)
            Change_LeftToRight();
    }

    /// <summary>
    /// Waits two frames after InitInstall, so UseCollider reads the rects after the new text and
    /// image sizes have had those frames to be laid out.
    /// </summary>
    IEnumerator SetDirty_Install()
    {
        Debug.LogWarning("Install SetDirty");
        yield return 0;
        yield return 0;

        if (Text_AppName != null)
        {
            InstalledAD.RegisterHeadlineTextGameObject(UseCollider(Text_AppName.gameObject));
        }

        if (Text_AppDesc != null)
        {
            InstalledAD.RegisterBodyTextGameObject(UseCollider(Text_AppDesc.gameObject));
        }
        InstalledAD.RegisterCallToActionGameObject(UseCollider(Image_Action.gameObject));

        Debug.Log("NativeAD Buttons : " + Buttons.Length);
        // Removes the promotion click listener and destroys each UIMyButton component, not its
        // GameObject, so taps reach the registered ad objects instead of the store link.
        foreach (var item in Buttons)
        {
            item.onClick.RemoveListener(OnClick_Banner);
            Destroy(item);
        }

        InstalledAD.RegisterAdChoicesLogoGameObject(UseCollider(ADChoice.gameObject));

        if (nInitCount <= 5)
        {
            Debug.Log("0 install adchoice register");
        }
        
    }
    /// <summary>
    /// Content-ad counterpart of SetDirty_Install; the call to action is registered through
    /// RegisterCallToActionTextGameObject.
    /// </summary>
    IEnumerator SetDirty_Contents()
    {
        Debug.LogWarning(name + " Contents SetDirty");
        yield return 0;
        yield return 0;
        
        if (Text_AppName != null)
        {
            Debug.Log(name + " 4");
            ContentsAD.RegisterHeadlineTextGameObject(UseCollider(Text_AppName.gameObject));
        }

        if (Text_AppDesc != null)
        {
            Debug.Log(name + " 5");
            ContentsAD.RegisterBodyTextGameObject(UseCollider(Text_AppDesc.gameObject));
        }
        Debug.Log(name + " 6");
        ContentsAD.RegisterCallToActionTextGameObject(UseCollider(Image_Action.gameObject));

        Debug.Log(name + " Contents Buttons : " + Buttons.Length);
        foreach (var item in Buttons)
        {
            item.onClick.RemoveListener(OnClick_Banner);
            Destroy(item);
        }
        Debug.Log("7");
        ContentsAD.RegisterAdChoicesLogoGameObject(UseCollider(ADChoice.gameObject));
    }
    
    /// <summary>
    /// Opens the promotion's Google Play page with a referrer whose campaign is the ADType name,
    /// for example Native_Advanced_Exit.
    /// </summary>
    void OnClick_Banner()
    {
        string urlString = string.Format("market://details?id={0}&referrer=utm_source=jigsawpuzzlemaster&utm_campaign={1}", DataPromotion.Str_AppLink_Google, ADType.ToString());

        if (!string.IsNullOrEmpty(urlString))
        {
            Application.OpenURL(urlString);
        }

    }
}
