/*
 * Base popup behaviour for dialogs that scale in from 0.2 to full size, play an opening sound and
 * send button presses to caller-supplied callbacks. Each Init variant wires Button_Yes and
 * Button_No to OnClick_Yes and OnClick_No, stores the callbacks and reskins the object through
 * Manager_Skin. A click strips every listener from both buttons, runs the matching callback once,
 * then scales the popup back down. When that tween ends, iTween's oncomplete message reaches
 * Complete_CloseAnimation_Yes or Complete_CloseAnimation, which pass the popup to
 * Manager_Popup.Release_Popup. Subclasses override Init, Init_RewardPopup and the click handlers.
 */
using UnityEngine;
using UnityEngine.UI;

public class Control_Popup : MonoBehaviour
{
    public bool IsPrefab = false;
    public RectTransform MyRectTransfrom;
    /// <summary>
    /// Read by subclasses to choose which text to show and which reward to grant; this class leaves
    /// it at None (-1).
    /// </summary>
    public Style_Popup Style = Style_Popup.None;
    /// <summary>
    /// OnClick_Yes and OnClick_No set their callback to null after calling it, so each stored
    /// callback runs at most once.
    /// </summary>
    public OnClick_Popup Click_Yes;
    public OnClick_Popup Click_No;

    public Text Title;
    /// <summary>
    /// When this is null, Init and Init_Notice write the description to DescriptionPro instead, so
    /// one of the two must be assigned.
    /// </summary>
    public Text Descriptoion;
    public TMPro.TextMeshProUGUI DescriptionPro;
    public Button Button_Yes;
    public Button Button_No;

    public GameObject Obj_PopupChild;

    public virtual void Init()
    {
    }

    public virtual void Init_RewardPopup(Style_Popup style, OnClick_Popup clickYes)
    {
        
    }

    public void Init_ExitPopup(OnClick_Popup yes, OnClick_Popup no)
    {
        // Starting at 0.2 and tweening to Vector3.one with easeOutBack gives the overshooting
        // pop-in that all three Init variants here share.
        MyRectTransfrom.localScale = new Vector3(0.2f, 0.2f, 0.2f);
        Manager_Sound.Instance.Play_Effect((int)Type_Sound_Main.Popup);
        iTween.ScaleTo(gameObject, iTween.Hash(
            "scale", Vector3.one,
            "time", 0.35f,
            "easetype", iTween.EaseType.easeOutBack));

        if (Button_Yes != null)
            Button_Yes.onClick.AddListener(OnClick_Yes);

        if (Button_No != null)
            Button_No.onClick.AddListener(OnClick_No);

        // Obj_PopupChild is hidden while AdMob reports the exit banner as loaded, and shown
        // otherwise.
        if (Obj_PopupChild != null)
        {
            if (AdMob.Instance.IsLoad_ExitBanner == true)
            {
                Obj_PopupChild.SetActive(false);
            }
            else
            {
                Obj_PopupChild.SetActive(true);
            }
        }

        this.Click_Yes = yes;
        this.Click_No = no;

        Manager_Skin.Instance.Change_Object_Skin(gameObject);
    }

    public void Init_Notice(string title, string desc, OnClick_Popup yes = null, OnClick_Popup no = null)
    {
        MyRectTransfrom.localScale = new Vector3(0.2f, 0.2f, 0.2f);
        Manager_Sound.Instance.Play_Effect((int)Type_Sound_Main.Popup);
        iTween.ScaleTo(gameObject, iTween.Hash(
            "scale", Vector3.one,
            "time", 0.35f,
            "easetype", iTween.EaseType.easeOutBack));

        if (Button_Yes != null)
            Button_Yes.onClick.AddListener(OnClick_Yes);

        if (Button_No != null)
            Button_No.onClick.AddListener(OnClick_No);

        if (title != null && Title != null)
            Title.text = title;

        if (desc != null)
        {
			// With no legacy Text assigned, the description goes to the TextMeshPro field.
			if (Descriptoion == null)
				DescriptionPro.SetText(desc);
			else
				Descriptoion.text = desc;
        }

		int serverVer = DB_ServerInfo.Instance.Get_GameVersion();

		// Dots are stripped and the rest parsed as one integer, e.g. "1.2.3" becomes 123; a
		// version string with anything other than digits and dots makes int.Parse throw.
		int currentVer = int.Parse(Application.version.Replace(".", string.Empty));

		// Button_Yes is shown only when the running version is lower than the server's, e.g. 123 <
		// 124; 124 against 124 hides it.
		if( currentVer < serverVer )
		{
			Button_Yes.gameObject.SetActive( true ); 
		}
		else
		{
			Button_Yes.gameObject.SetActive(false);
		}

        this.Click_Yes = yes;
        this.Click_No = no;

        Manager_Skin.Instance.Change_Object_Skin(gameObject);
    }

	public void Init(string title, string desc, OnClick_Popup yes = null, OnClick_Popup no = null)
    {
        MyRectTransfrom.localScale = new Vector3(0.2f, 0.2f, 0.2f);
        Manager_Sound.Instance.Play_Effect((int)Type_Sound_Main.Popup);
        iTween.ScaleTo(gameObject, iTween.Hash(
            "scale", Vector3.one,
            "time", 0.35f,
            "easetype", iTween.EaseType.easeOutBack));

        if (Button_Yes != null)
            Button_Yes.onClick.AddListener(OnClick_Yes);

        if (Button_No != null)
            Button_No.onClick.AddListener(OnClick_No);

        if (title != null && Title != null)
            Title.text = title;

        if (desc != null)
        {
			if (Descriptoion == null)
				DescriptionPro.SetText(desc);
			else
				Descriptoion.text = desc;
        }

        this.Click_Yes = yes;
        this.Click_No = no;

        Manager_Skin.Instance.Change_Object_Skin(gameObject);
    }

    /// <summary>
    /// Listeners are cleared before the callback runs, so a later Init on the same object starts
    /// with only its own listeners and a second press cannot fire again.
    /// </summary>
    public virtual void OnClick_Yes()
    {
        if (Button_Yes != null)
            Button_Yes.onClick.RemoveAllListeners();

        if (Button_No != null)
            Button_No.onClick.RemoveAllListeners();

        if (Click_Yes != null) 
        {
            Click_Yes();
            Click_Yes = null;
        }
        
        Manager_Sound.Instance.Play_Effect((int)Type_Sound_Main.Popup_Close, 0.3f);

        // No oncompletetarget is given, so iTween sends Complete_CloseAnimation_Yes to this
        // gameObject, where a subclass override is the one that runs.
        iTween.ScaleTo(gameObject, iTween.Hash(
            "scale", new Vector3(0.2f, 0.2f, 0.2f),
            "time", 0.5f,
            "easetype", iTween.EaseType.easeInBack,
            "oncomplete", "Complete_CloseAnimation_Yes"));
    }

    public virtual void OnClick_No()
    {
        if (Button_Yes != null)
            Button_Yes.onClick.RemoveAllListeners();

        if (Button_No != null)
            Button_No.onClick.RemoveAllListeners();

        Manager_Sound.Instance.Play_Effect((int)Type_Sound_Main.Popup_Close, 0.3f);

        if (Click_No != null)
        {
            Click_No();
            Click_No = null;
        }

        iTween.ScaleTo(gameObject, iTween.Hash(
            "scale", new Vector3(0.2f, 0.2f, 0.2f),
            "time", 0.5f,
            "easetype", iTween.EaseType.easeInBack,
            "oncomplete", "Complete_CloseAnimation"));
    }

    /// <summary>
    /// Because it is a separate virtual from Complete_CloseAnimation, a subclass can override the
    /// Yes ending on its own.
    /// </summary>
    public virtual void Complete_CloseAnimation_Yes()
    {
        Manager_Popup.Release_Popup(this);
    }

    public virtual void Complete_CloseAnimation()
    {
        Manager_Popup.Release_Popup(this);
    }

    /// <summary>
    /// Writes str to Title with no null check, so Title must be assigned before this is called.
    /// </summary>
    public void PopMessage(string str)
    {
        Title.text = str;
    }
}

public delegate void OnClick_Popup();

/// <summary>
/// The values after OK are implicit: AskRewardVideo is 2, GetRewardVideo 3 and
/// GetRewardLinkFacebook 4.
/// </summary>
public enum Style_Popup
{
    None = -1,
    YesNo = 0,
    OK = 1,
    AskRewardVideo,
    GetRewardVideo,
    GetRewardLinkFacebook,
}
