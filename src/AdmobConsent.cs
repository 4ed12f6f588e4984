/*
 * Bridges AdMob consent between Unity and an Android Java plugin. Init gets the current activity
 * and the plugin's singleton and passes it the activity. Recv_ConsentStatus takes the reply: it
 * saves any non-error status to the user data and opens the consent form for an EEA user who has
 * no status yet.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;

public enum ConsentStatus
{
    None = 0,
    PERSONALIZED,
    NON_PERSONALIZED,
    ERROR
}
public class AdmobConsent : MonoBehaviour
{
    /// <summary>
    /// Awake keeps the newest instance even when one already exists, after logging the duplicate.
    /// </summary>
    public static AdmobConsent Instance = null;
	public bool IsEEA = false;

    public ConsentStatus ConsentStatus = ConsentStatus.None;

    private AndroidJavaObject activityContext;
    private AndroidJavaClass javaClass;
    AndroidJavaObject javaClassInstance = null;

    private bool isSavedConsent;

    void Awake()
    {
        if (Instance != null)
        {
            Debug.LogError(name + " duplicate");
        }

        Instance = this;
    }

    public void Init()
    {
        Debug.Log("Unity Consent Init");
        if (Document.Instance.UserInfo.ConsentStatus != ConsentStatus.None)
        {
            isSavedConsent = true;
        }

        using (var actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            activityContext = actClass.GetStatic<AndroidJavaObject>("currentActivity");
        }

        // The class handle is disposed at the end of this block; only javaClassInstance is kept
        // for later calls.
        using (javaClass = new AndroidJavaClass("com.quadatro.consent.PluginAdmobConsent"))
        {
            if (javaClass != null)
            {
                Debug.Log("get javaclass pluginadmobconsent");
                javaClassInstance = javaClass.CallStatic<AndroidJavaObject>("Instance");
                javaClassInstance.Call("setContext", activityContext, string.Empty);
                Debug.Log("get javaclass pluginadmobconsent");
            }
            else
            {
                Debug.Log("javaClass is null");
            }
        }
    }

    /// <summary>
    /// Expects "STATUS,bool", e.g. "NON_PERSONALIZED,true"; the first part must match a
    /// ConsentStatus name exactly and the second must parse as a boolean, or Enum.Parse or
    /// bool.Parse throws.
    /// </summary>
    public void Recv_ConsentStatus(string strStatus)
    {
        Debug.Log("Recv_ConsentStatus : " + strStatus);

        string[] Data = strStatus.Split(',');

        Debug.Log("Recv_ConsentStatus : " + Data[0] + " / EEA : " + Data[1]);

        ConsentStatus = (ConsentStatus)Enum.Parse(typeof(ConsentStatus), Data[0]);
        IsEEA = bool.Parse(Data[1]);

        if (ConsentStatus != ConsentStatus.ERROR)
        {
            Document.Instance.UserInfo.ConsentStatus = ConsentStatus;
            Document.Instance.Save_UserData();
        }

        if (ConsentStatus == ConsentStatus.None && IsEEA == true)
        {
            Show_ConsentForm();
        }
    }

    public void Show_ConsentForm()
    {
        Debug.Log("Unity : Show_ConsentForm()");
        // The plugin's form loading is posted to the Android UI thread through runOnUiThread.
        activityContext.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            Debug.Log("Unity : Load_ConsentForm()");
            javaClassInstance.Call("Load_ConsentForm");
        }));
    }
}
