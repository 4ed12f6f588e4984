/*
 * Keeps one scene-wide popup manager reachable through a static instance set in Awake, and every
 * static method goes through that instance, so it must have awoken before any call. Popups come
 * from List_Prefab_Popups by index: most Show_ methods reuse a fixed entry in place, while
 * Create_Popup clones the entry at the style's integer value. Each shown popup is appended to
 * List_Created_Popups, which IsOpenPopup reads and Release_Popup trims, hiding the shared dimming
 * background once the list is empty. A separate toast message is cloned, faded out with iTween and
 * destroyed on a timer.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class Manager_Popup : MonoBehaviour
{
    public Canvas Canvas_Popup;
    public Control_Popup Prefab_PopMessage;
    /// <summary>
    /// Holds the toast currently on screen; a new toast replaces it instead of stacking on top.
    /// </summary>
    public Control_Popup Created_PopMessage;
    /// <summary>
    /// Fixed slots: 2 daily reward, 3 ask video, 4 shared by both get-reward popups, 5 link, 6
    /// exit, 7 notice; Create_Popup also indexes this list by the Style_Popup value.
    /// </summary>
    public List<Control_Popup> List_Prefab_Popups = new List<Control_Popup>();
    /// <summary>
    /// Open popups in the order they were shown; the last entry is the one Close_LastPopup acts on.
    /// </summary>
    public List<Control_Popup> List_Created_Popups = new List<Control_Popup>();
    public Image Image_Background;

    /// popup window turn on or off
    public static bool IsOpenPopup
    {
        get
        {
            // True while at least one popup is listed; it reads m_this, so Awake must already have
            // run.
            if (m_this.List_Created_Popups.Count == 0)
                return false;
            else
                return true;
        }
    }

    #region Singleton Class: Manager_Popup
    private static Manager_Popup m_this = null;
    /// Manager_Popup Instance
    /// <value> Get current Manager_Popup.</value>
    public static Manager_Popup Instance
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
    }
    #endregion

    // init popup canvas
    public static void Init_PopupCanvas()
    {
        // Call this before creating toasts or cloned popups, which are parented to this canvas; if
        // no active object has that name, Find returns null and this line throws.
        m_this.Canvas_Popup = GameObject.Find("Canvas_Popup").GetComponent<Canvas>();
    }

    ///  create pop message.
    public static void Create_PopMessage(string description, float fPlayTime)
    {
        // Only one toast at a time: the previous one's tween is stopped and the object is
        // destroyed almost at once.
        if (m_this.Created_PopMessage != null) // if exist message
        {
            iTween.Stop(m_this.Created_PopMessage.gameObject);
            GameObject.Destroy(m_this.Created_PopMessage.gameObject, 0.01f);
        }
        m_this.Created_PopMessage = Instantiate(m_this.Prefab_PopMessage);

        m_this.Created_PopMessage.transform.SetParent(m_this.Canvas_Popup.transform);
        // On iPad the toast sits at -270 units below the canvas centre, against -172 on other
        // platforms.
        if (Manager_Game.Instance.Platform == Game_Platform.iPad)
            m_this.Created_PopMessage.MyRectTransfrom.localPosition = new Vector3(0f, -270f, 0f);
        else
            m_this.Created_PopMessage.MyRectTransfrom.localPosition = new Vector3(0f, -172f, 0f);

        // Scale is reset after reparenting so the clone is sized relative to the canvas.
        m_this.Created_PopMessage.MyRectTransfrom.localScale = Vector3.one;
        // Moving it to the last sibling draws the toast above the canvas's other children.
        m_this.Created_PopMessage.MyRectTransfrom.SetAsLastSibling();
        m_this.Created_PopMessage.PopMessage(description);
        // Example: with fPlayTime 2 the text shows for 2 s and then fades to alpha 0 over 0.5 s,
        // children included; the next line destroys it at 2.51 s, just after the fade ends.
        iTween.FadeTo(m_this.Created_PopMessage.gameObject, iTween.Hash("delay", fPlayTime, "alpha", 0, "time", 0.5f, "includechildren", true));
        GameObject.Destroy(m_this.Created_PopMessage.gameObject, fPlayTime + 0.51f);
    }

    // close last popup
    public void Close_LastPopup()
    {
        // Expects at least one open popup and closes it through that popup's own No handler; with
        // an empty list the index is -1 and the indexer throws.
        List_Created_Popups[List_Created_Popups.Count - 1].OnClick_No();
    }

    ///  show daily reward popup.
    public static void Show_DailyReward()
    {
        m_this.Image_Background.gameObject.SetActive(true);
        m_this.List_Prefab_Popups[2].Init();
        m_this.List_Created_Popups.Add(m_this.List_Prefab_Popups[2]);
    }

    ///  show ask reward video popup.
    public static void Show_AskRewardVideo(OnClick_Popup delYes)
    {
        m_this.Image_Background.gameObject.SetActive(true);
        m_this.List_Prefab_Popups[3].Init_RewardPopup(Style_Popup.AskRewardVideo, delYes);
        m_this.List_Created_Popups.Add(m_this.List_Prefab_Popups[3]);
    }

    ///  show get reward video popup.
    public static void Show_GetRewardVideo(OnClick_Popup delOK)
    {
        m_this.Image_Background.gameObject.SetActive(true);
        // Slot 4 serves both get-reward styles; the style passed to Init_RewardPopup decides which
        // one it shows.
        m_this.List_Prefab_Popups[4].Init_RewardPopup(Style_Popup.GetRewardVideo, delOK);
        m_this.List_Created_Popups.Add(m_this.List_Prefab_Popups[4]);
    }

    ///  show get reward popup for link facebook.
    public static void Show_GetRewardLinkFacebook(OnClick_Popup delOK)
    {
        m_this.Image_Background.gameObject.SetActive(true);
        m_this.List_Prefab_Popups[4].Init_RewardPopup(Style_Popup.GetRewardLinkFacebook, delOK);
        m_this.List_Created_Popups.Add(m_this.List_Prefab_Popups[4]);
    }

    /// show link with facebook popup
    public static void Show_Popup_LinkWithFacebook(OnClick_Popup delYes = null, OnClick_Popup delNo = null)
    {
        m_this.Image_Background.gameObject.SetActive(true);
        // Release_Popup deactivates popups whose IsPrefab is false instead of destroying them, so
        // the popup is reactivated here before Init.
        m_this.List_Prefab_Popups[5].gameObject.SetActive(true);
        m_this.List_Prefab_Popups[5].Init(null, null, delYes, delNo);
        m_this.List_Created_Popups.Add(m_this.List_Prefab_Popups[5]);
    }

    ///  show exit game
    public static void Show_Popup_ExitGame(OnClick_Popup delYes)
    {
        m_this.Image_Background.gameObject.SetActive(true);
        m_this.List_Prefab_Popups[6].gameObject.SetActive(true);
        m_this.List_Prefab_Popups[6].Init_ExitPopup(delYes, null);
        m_this.List_Created_Popups.Add(m_this.List_Prefab_Popups[6]);
    }

    public static void Show_Popup_Notice()
    {
        m_this.Image_Background.gameObject.SetActive(true);
        m_this.List_Prefab_Popups[7].gameObject.SetActive(true);
        // Literal backslash-n sequences in the stored notice text become real line breaks.
        m_this.List_Prefab_Popups[7].Init_Notice(null,
            Manager_GameDB.Instance.Notice.StrNotice.Replace(@"\n", Environment.NewLine),
            delegate () {
                Manager_GameDB.Instance.User.Read_Notice();
                string AppLink = string.Empty;

                switch (Manager_Game.Instance.Platform)
                {
                    case Game_Platform.PlayGoogle:
                        AppLink = "market://details?id=com.examplestudio.jigsawmaster&referrer=utm_source%3Dpopuprategame";
                        break;
                    case Game_Platform.iPhone:
                    case Game_Platform.iPhoneX:
                        AppLink = "itms-apps://itunes.apple.com/app/idYOUR_APPSTORE_APP_ID";
                        break;
                    case Game_Platform.iPad:
                        AppLink = "itms-apps://itunes.apple.com/app/idYOUR_APPSTORE_APP_ID";
                        break;
                    case Game_Platform.Amazon:
                        AppLink = "amzn://apps/android?p=com.examplestudio.jigsawmaster";
                        break;
                    case Game_Platform.SlideMe:
                        AppLink = "sam://details?bundleId=YOUR_SLIDEME_BUNDLE_ID";
                        break;
                }
                Manager_Analytics.Event_String("Notice_Click_Update");

                Document.Instance.Save_UserData();
                Application.OpenURL(AppLink);
            },
            delegate () {
                Manager_GameDB.Instance.User.Read_Notice();
            });
        m_this.List_Created_Popups.Add(m_this.List_Prefab_Popups[7]);
    }

    /// create popup
    public static void Create_Popup(Style_Popup style, string title, string desc, OnClick_Popup delYes = null, OnClick_Popup delNo = null)
    {
        m_this.Image_Background.gameObject.SetActive(true);

        // The style's integer value doubles as the prefab slot, so the enum order and the list
        // order must match.
        Control_Popup temp = Instantiate(m_this.List_Prefab_Popups[(int)style]);
        temp.transform.SetParent(m_this.Canvas_Popup.transform);
        temp.MyRectTransfrom.localPosition = Vector3.zero;

        temp.MyRectTransfrom.SetAsLastSibling();

        temp.Init(title, desc, delYes, delNo);

        m_this.List_Created_Popups.Add(temp);

    }

    ///  release popup window.
    public static void Release_Popup(Control_Popup popup)
    {
        // Removing first lets the count check below tell whether this was the last popup; removing
        // a popup that is not listed changes nothing.
        m_this.List_Created_Popups.Remove(popup);

        // Popups flagged IsPrefab are destroyed; the rest are only deactivated, so the Show_
        // methods can reuse them.
        if (popup.IsPrefab)
            Destroy(popup.gameObject);
        else
            popup.gameObject.SetActive(false);

        // The dimming background stays on while any popup remains open.
        if (m_this.List_Created_Popups.Count == 0)
            m_this.Image_Background.gameObject.SetActive(false);
    }
}
