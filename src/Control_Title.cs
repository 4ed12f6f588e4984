/*
 * Runs the title scene. InitTitle sets the seasonal background and version, starts the data check,
 * and polls the downloader each frame until it completes or the network is reported disabled.
 * LateUpdate handles taps: a tap while the network is disabled restarts InitTitle, and a tap once
 * the user is logged in starts LoadScene. It also animates the login dots and, the first time the
 * user is logged in, switches to the tap-to-continue state. The Facebook and guest login buttons
 * share Process_Login, and Set_Ready picks one of them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SmartLocalization;

public class Control_Title : MonoBehaviour {
	public Button							Button_Facebook;
	public Button							Button_Guest;
	public Text								Text_Version;
	public Text								Text_LoginStatus;
	public Slider							Progress_Download;
	public GameObject						Obj_Logo;
	public EMTransition						Transition;
	
	public GameObject						Obj_Group_Login;
	public Text								Text_Login_Continue;
	
	public List<Sprite>						List_BGSprite;
	public List<GameObject>					List_ObjectSpeical;
	public SpriteRenderer					Sprite_BG;
	public Text								Text_Test;
	
	
	/// <summary>
	/// Assigned in Awake, so Instance is null before this component wakes.
	/// </summary>
	protected static Control_Title			m_this = null;
	public static Control_Title Instance{
		get{
			return m_this;	
		} 	
	}	
	
	// Use Login Process
	bool	IsProcessLogin = false;
	int		nCount_NetError = 0;
	bool	IsContinue = false;
	bool	bLoadScene = false;
	
	// Login process
	int		nLoginCount = 0;
	/// <summary>
	/// Only the first InitTitle run waits 2.2 seconds and shows the logo. Restarts after a network
	/// error skip that step.
	/// </summary>
	bool	isFirst = true;
	string	strLogin = "Now Loading";
	float	fTimeLeft = 0.5f;
	bool	bEnable = true;
	
	// Init
    void Awake() {
		m_this = this;
    }
    
    void Start() {
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Manager_Sound.Instance.Play_BGM( 3 );
		StartCoroutine(InitTitle());
	}

	void DebugLog(object obj) {
		Debug.Log(obj.ToString());
	}

	IEnumerator InitTitle() {
        Text_Test.text = string.Empty;

        bool isCristmas = false;
        System.DateTime now = System.DateTime.Now;
        // Days 1 to 15 and day 351 onward count as the holiday season, which uses the first
        // background sprite and special object.
        if(now.DayOfYear < 16 || now.DayOfYear > 350) {
            isCristmas = true;
        }
        Debug.Log("Now : " + now.DayOfYear + " : " + isCristmas);
        if (isCristmas) {
            Sprite_BG.sprite = List_BGSprite[0];
            List_ObjectSpeical[0].gameObject.SetActive(true);
        }

		Text_Version.text = "v" + Application.version;
		Progress_Download.gameObject.SetActive(true);
		Text_Login_Continue.gameObject.SetActive(false);

		Manager_New_Downloader.Instance.Check_Data();
		Manager_Analytics.Set_CurrentScreen("Title", null);
		
		LanguageManager.Instance.ChangeLanguage(Document.Instance.Option.LaugnageCode );
		Text_LoginStatus.text = string.Empty;
		if( isFirst ) {
			Manager_New_Downloader.Instance.Progress_Download = Progress_Download;
			
			yield return new WaitForSeconds(2.2f);
			
			Manager_Game.Instance.SetResolution();
			Obj_Logo.gameObject.SetActive(true);
		}
		isFirst = false;
		// Make title view.
		while(!Manager_New_Downloader.Instance.IsComplete) {
			// On a disabled network the error count rises and the retry prompt is shown. From the
			// third error onward the message changes, and the loop stops so that a tap can restart
			// it.
			if(Manager_New_Downloader.Instance.State == State_Network.Disable) {
				nCount_NetError ++;
				Progress_Download.gameObject.SetActive(false);
				Text_Login_Continue.gameObject.SetActive(true);

				Manager_Sound.Instance.Play_Effect(1);
				yield return 0;
				if( nCount_NetError < 3 )
					Text_Login_Continue.text = "Network Error. Need Connect to Internet. Tap to restart";
				else
					Text_Login_Continue.text = "Network Error. Check your network state";
				break;
			}
			yield return 0;
		}

		if( Manager_New_Downloader.Instance.State == State_Network.Enable )
			Progress_Download.gameObject.SetActive(false);
	}
	
	public void OnClick_FacebookLogin()	{
		Manager_GameLogin.Instance.Login_Facebook(null, new Delegate_Facebook_Login_Fail(FailTo_Facebook ) );
		
		Process_Login();
	}
	/// <summary>
	/// Resets the login state so both buttons can be used again, then logs out of Facebook.
	/// </summary>
	public void FailTo_Facebook() {
		DebugLog("Fail to Facebook");
		IsProcessLogin = false;
		Button_Guest.interactable = true;
		Button_Facebook.interactable = true;
		
		Text_LoginStatus.text = "Facebook Login Fail";
		Manager_GameLogin.Instance.FBLogout();
	}
	void Process_Login() {
		Button_Guest.interactable = false;
		Button_Facebook.interactable = false;
		Text_LoginStatus.text = strLogin;
		IsProcessLogin = true;
	}
	public void OnClick_GuestLogin() {
		Manager_GameLogin.Instance.Login_Anonymously(false);
		Process_Login();
	}
	
	public void Set_Ready() {
		// A Facebook session uses Facebook login, and every other case falls through to guest
		// login.
		if (Manager_GameLogin.Instance.IsFacebookLogin || Document.Instance.UserInfo.TypeLogin == Type_Login.Anomymous)
        {
            if (Manager_GameLogin.Instance.IsFacebookLogin)
            {
                OnClick_FacebookLogin();
            }
            else if (Document.Instance.UserInfo.TypeLogin == Type_Login.Anomymous)
            {
                OnClick_GuestLogin();
            }
        }
        else
        {
            OnClick_GuestLogin();
        }
	}
	
	void LateUpdate() {
		if( bEnable == false )
			return;
		// StartCoroutine runs LoadScene up to its first yield, which sets bEnable to false. Later
		// frames therefore return early and start no second load.
		if(bLoadScene && Input.GetMouseButton(0) ) {
			StartCoroutine(LoadScene());
		}
		if(Manager_New_Downloader.Instance.State == State_Network.Disable && Input.GetMouseButton(0)) {
			StartCoroutine(InitTitle());
		}
		
		// Login Process
		if( IsProcessLogin ) {
			// Every 0.5 seconds the dot count cycles through 0, 1, 2 and 3, so the text goes from
			// Now Loading to Now Loading... and back.
			fTimeLeft -= Time.deltaTime;
			if( fTimeLeft <= 0 ) {
				nLoginCount = (nLoginCount+1) % 4;
				fTimeLeft = 0.5f;
				StringBuilder		strbuilder = new StringBuilder(strLogin);
				for( int i = 0 ; i < nLoginCount ; i++ ) {
					strbuilder.Append(".");
				}
				Text_LoginStatus.text = strbuilder.ToString();
			}
		}
		// bLoadScene makes this block run only once, the first time the user is logged in.
		if( bLoadScene == false && Manager_GameDB.Instance.User.IsLogin ) {
			Manager_Analytics.Event_Login();
			
			Manager_Sound.Instance.Play_Effect ( 2 );
			bLoadScene = true;
			
			Obj_Group_Login.gameObject.SetActive(false);
			Text_Login_Continue.gameObject.SetActive(true);
			Text_Login_Continue.text = LanguageManager.Instance.GetTextValue("TapToContinue.key");
			IsProcessLogin = false;
			Text_LoginStatus.text = string.Empty;
		}
	}

	IEnumerator LoadScene()
	{
		bEnable = false;
		Transition.Play();
		// Waits 0.51 seconds for the transition and then two more frames. It then loads scene 2 on
		// iPad and scene 1 on every other platform.
		yield return new WaitForSeconds(0.51f);
		
		yield return 0;
		yield return 0;
		
		if( Manager_Game.Instance.Platform == Game_Platform.iPad ) {
			SceneManager.LoadScene( 2 );
		}
		else
			SceneManager.LoadScene( 1 );
	}

} // End of class Control_Title
