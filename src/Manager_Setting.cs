/*
 * Drives the settings window: on Start it fills the language dropdown, loads the slider, toggle
 * and selection-marker states from Document.Instance.Option, wires their change listeners and then
 * deactivates itself until ShowWindow is called. Each control handler writes straight into
 * Document.Instance.Option and calls the sound, skin or localization manager so the change takes
 * effect at once. HideWindow tweens the panel away, pushes the option values into the user
 * statistics through ApplyOption and notifies the object that opened the window. It also opens
 * store pages for more games or for rating, and the consent form through AdmobConsent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SmartLocalization;
using Firebase.Analytics;

public class Manager_Setting : MonoBehaviour
{
    public Dropdown DropDown_Language;
    /// <summary>
    /// After Init this list is reordered so English comes first, matching the dropdown options
    /// index for index.
    /// </summary>
    public List<SmartCultureInfo> List_LangInfos;

    public Slider Slider_BGM;
    public Slider Slider_Effect;
    public Toggle Toggle_FloatingEffect;
    public GameObject Obj_EUGDPRConsent;

    public Button[] Button_Skin;
    public Image Image_Skin_Selected;

    public Button[] Button_BG;
    public Image Image_BG_Selected;

    public GameObject TweenObject;

    public GameObject Group_Theme;
    public GameObject Group_Background;

    /// <summary>
    /// True from ShowWindow until HideWindow.
    /// </summary>
    public bool IsShow;

    /// <summary>
    /// The object that opened the window; it receives Hide_SettingWindow when the window closes.
    /// </summary>
    private GameObject Obj_Sender;

    #region Singleton Class: Manager_Setting
    private static Manager_Setting m_this = null;
    /// Manager_Setting Instance
    /// <value> Get current Manager_Setting.</value>
    public static Manager_Setting Instance
    {
        get
        {
            return m_this;
        }
    }

    /// <summary>
    ///  1. Setting this gameObejct the captain at hierarchy.
    /// </summary>
    void Awake()
    {
        m_this = this;
        IsShow = false;
    }
    #endregion

    void Start()
    {
        // Init runs while the object is still active, and only then is the window hidden.
        Init();
        gameObject.SetActive(false);
    }

    /// init
    private void Init()
    {
        LanguageManager langManager = LanguageManager.Instance;
        // The saved language is applied first so that CurrentlyLoadedCulture matches it when the
        // dropdown selection is set below.
        langManager.ChangeLanguage(Document.Instance.Option.LaugnageCode);

        List_LangInfos = langManager.GetSupportedLanguages();

        SmartCultureInfo selectedInfo = null;

        List<string> listNativeName = new List<string>();

        // Native names are collected in the same order as List_LangInfos, so dropdown indices and
        // list indices stay aligned.
        foreach (SmartCultureInfo info in List_LangInfos)
        {
            listNativeName.Add(info.nativeName);
               
            if (info.englishName == "English")
                selectedInfo = info;
        }

        // Both lists move English to index 0 so they stay parallel: for example [Deutsch, English,
        // Français] becomes [English, Deutsch, Français] in each.
        List_LangInfos.Remove(selectedInfo);
        List_LangInfos.Insert(0, selectedInfo);

        listNativeName.Remove("English");
        listNativeName.Insert(0, "English");

        DropDown_Language.AddOptions(listNativeName);

        // The value is set before the listener is added, so selecting the saved language does not
        // fire OnValueChange_Language.
        DropDown_Language.value = List_LangInfos.IndexOf(langManager.CurrentlyLoadedCulture);
        DropDown_Language.onValueChanged.AddListener((value) => OnValueChange_Language(value));

        // Starting values are assigned before the listeners below are attached, so loading neither
        // changes the BGM volume nor plays the effect sample.
        Slider_BGM.value = Document.Instance.Option.Volume_BGM;
        Slider_Effect.value = Document.Instance.Option.Volume_Effect;

        Toggle_FloatingEffect.isOn = Document.Instance.Option.IsFloatingEffect;

        Slider_BGM.onValueChanged.AddListener((fVolume) => OnValueChange_Slider_BGM(fVolume));
        Slider_Effect.onValueChanged.AddListener((fVolume) => OnValueChange_Slider_Effect(fVolume));
        Toggle_FloatingEffect.onValueChanged.AddListener((isOn) => OnChange_Option_FloatingEffect(isOn));

        // Each selection marker is moved onto the button for the saved index; an index outside the
        // button array throws.
        Image_Skin_Selected.gameObject.transform.position = Button_Skin[Document.Instance.Option.SkinIndex].transform.position;
        Image_BG_Selected.gameObject.transform.position = Button_BG[Document.Instance.Option.BackgroundIndex].transform.position;
    }

    // on click theme button
    public void OnClick_Theme()
    {
        Manager_Sound.Instance.Play_Effect(8);

        Group_Theme.gameObject.SetActive(true);
        Group_Background.gameObject.SetActive(false);
    }

    // on click background button
    public void OnClick_Background()
    {
        Manager_Sound.Instance.Play_Effect(8);

        Group_Theme.gameObject.SetActive(false);
        Group_Background.gameObject.SetActive(true);
    }

    /// change language
    private void OnValueChange_Language(int nIndex)
    {
        // nIndex is the dropdown index, which is valid for List_LangInfos because Init ordered
        // both the same way.
        Document.Instance.Option.LaugnageCode = List_LangInfos[nIndex].languageCode;
        LanguageManager.Instance.ChangeLanguage(Document.Instance.Option.LaugnageCode);

        Document.Instance.Save_Option(true);
    }

    /// on click skin button.
    public void OnClick_Button_Skin(int nSkinIndex)
    {
        // Change_Skin returns early when the index is already current, but the marker move and
        // click sound still run.
        Manager_Skin.Instance.Change_Skin(nSkinIndex);
        Image_Skin_Selected.gameObject.transform.position = Button_Skin[nSkinIndex].transform.position;

        Manager_Sound.Instance.Play_Effect(4);
    }

    // on click background button.
    public void OnClick_Button_BG(int nBGIndex)
    {
        Manager_Skin.Instance.Change_Background(nBGIndex);
        Image_BG_Selected.gameObject.transform.position = Button_BG[nBGIndex].transform.position;
        Manager_Sound.Instance.Play_Effect(4);
    }

    private void OnChange_Option_FloatingEffect(bool isOn)
    {
        // The options are flagged as changed here; unlike the language handler, this one does not
        // save.
        Document.Instance.Option.IsUpdate = true;

        Document.Instance.Option.IsFloatingEffect = isOn;

        if (isOn)
            Manager_Sound.Instance.Play_Effect(11);
        else
            Manager_Sound.Instance.Play_Effect(12);
    }

    public void OnClick_ChangeConsent()
    {
        AdmobConsent.Instance.Show_ConsentForm();
    }

    /// show window
    public void ShowWindow(GameObject sender, bool isAD)
    {
        // Stored so HideWindow can notify the same object later.
        Obj_Sender = sender;

        Manager_Sound.Instance.Play_Effect(15);

        gameObject.SetActive(true);

        // The consent button is shown only when AdmobConsent reports the user as inside the EEA.
        if (AdmobConsent.Instance.IsEEA)
            Obj_EUGDPRConsent.gameObject.SetActive(true);
        else
            Obj_EUGDPRConsent.gameObject.SetActive(false);

        // When isAD is true the panel sits 60 units higher.
        if (isAD)
            TweenObject.transform.localPosition = new Vector3(0f, 60f, 0f);
        else
            TweenObject.transform.localPosition = Vector3.zero;

        // The panel starts at 0.2 scale and eases with overshoot to 0.8 over 0.5 s; HideWindow
        // reverses it back to 0.2.
        TweenObject.transform.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
        iTween.ScaleTo(TweenObject, iTween.Hash("scale", Vector3.one * 0.8f, "time", 0.5f, "easetype", iTween.EaseType.easeOutBack));

        IsShow = true;
    }

    // change BGM volume from slider component
    private void OnValueChange_Slider_BGM(float fVolume)
    {
        Document.Instance.Option.Volume_BGM = fVolume;
        Manager_Sound.Instance.SetBGMVolume();
    }

    // change Effect volume from slider component
    private void OnValueChange_Slider_Effect(float fVolume)
    {
        Document.Instance.Option.Volume_Effect = fVolume;
        // Plays a sample at the new volume as feedback; Play_Effect reads the volume from Option
        // on every call, so nothing else needs updating.
        Manager_Sound.Instance.Play_Effect(8);
    }

    // hide window
    public void HideWindow()
    {
        Manager_Sound.Instance.Play_Effect(17);

        iTween.ScaleTo(TweenObject, iTween.Hash("scale", new Vector3(0.2f, 0.2f, 0.2f), "time", 0.5f, "easetype", iTween.EaseType.easeInBack));

        // Deactivation waits 0.51 s, just past the 0.5 s shrink, so the tween finishes while the
        // object is still active.
        Invoke("CompeleteHide", 0.51f);
        // ApplyOption and the IsShow change run right away, not after the tween.
        ApplyOption();
        IsShow = false;

        if (Obj_Sender != null)
        {
            // SendMessage calls Hide_SettingWindow on the sender's components; with the default
            // options a sender without such a method logs an error.
            Obj_Sender.SendMessage("Hide_SettingWindow");
        }
    }

    private void CompeleteHide()
    {
        this.gameObject.SetActive(false);
    }

    private void ApplyOption()
    {
        // Copies the six option values into the user statistics; the argument order must match
        // Set_Option's parameters.
        Manager_GameDB.Instance.User.User_Statistics.Set_Option(
            Document.Instance.Option.Volume_BGM,
            Document.Instance.Option.Volume_Effect,
            Document.Instance.Option.IsFloatingEffect,
            Document.Instance.Option.LaugnageCode,
            Document.Instance.Option.SkinIndex,
            Document.Instance.Option.BackgroundIndex
            );
    }

    public void OnClick_MoreGames()
    {
        // Stays empty on platforms without a case, in which case OpenURL receives an empty string.
        string AppLink = string.Empty;

        switch (Manager_Game.Instance.Platform)
        {
            case Game_Platform.PlayGoogle:
                AppLink = "market://search?q=pub:Example Studio";
                break;
            case Game_Platform.iPhone:
            case Game_Platform.iPad:
            case Game_Platform.iPhoneX:
                AppLink = "itms://itunes.com/apps/examplestudio";
                break;
            case Game_Platform.SlideMe:
                AppLink = "sam://search?q=pub:examplestudio";
                break;
            case Game_Platform.Amazon:
                AppLink = "amzn://apps/android?p=com.examplestudio.mahjongmaster&showAll=1";
                break;
        }

        Manager_Analytics.Event_String("Click_MoreGame");
        Application.OpenURL(AppLink);
    }

    public void OnClick_RateGame()
    {
        string AppLink = string.Empty;

        switch (Manager_Game.Instance.Platform)
        {
            case Game_Platform.PlayGoogle:
                AppLink = "market://details?id=com.examplestudio.jigsawmaster&referrer=utm_source%3Drategame";
                break;
            case Game_Platform.iPhone:
            case Game_Platform.iPad:
            case Game_Platform.iPhoneX:
                AppLink = "itms-apps://itunes.apple.com/app/idYOUR_APPSTORE_APP_ID";
                break;
            case Game_Platform.Amazon:
                AppLink = "amzn://apps/android?p=com.examplestudio.jigsawmaster";
                break;
            case Game_Platform.SlideMe:
                AppLink = "sam://details?bundleId=YOUR_SLIDEME_BUNDLE_ID";
                break;
        }

        // The rated flag is set and saved before the store page opens.
        Document.Instance.UserInfo.RateGame = true;
        Document.Instance.Save_UserData();

        Manager_Analytics.Event_String("Click_RateGame");
        Application.OpenURL(AppLink);
    }
}
