/*
 * Keeps one persistent game manager that survives scene loads and exposes it through the static
 * Instance, together with shared screen, safe-area and stage data. Awake claims the singleton,
 * sets input and frame-rate defaults, and seeds SafeArea with the full screen. Update then
 * refreshes an unscaled per-frame delta and SafeArea on every frame. SetResolution is called from
 * elsewhere; on the Mobile platform it may cut the render height to a 9:16 ratio before calling
 * AdMob.Instance.Init. CheckTexture keeps a snapshot of loaded textures, keyed by name, between
 * calls.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Profiling;

public class Manager_Game : MonoBehaviour
{
    public Game_Platform Platform;

    /// <summary>
    /// These are -1 until SetResolution fills them from Screen.
    /// </summary>
    public int OriginScreenWidth = -1;
    public int OriginScreenHeight = -1;
    public int CurrentScreenWidth = -1;
    public int CurrentScreenHeight = -1;
    /// <summary>
    /// This is height divided by width, scaled by 10000 with integer truncation, and it is set only
    /// on the Mobile path.
    /// </summary>
    public int OriginRatio;
    public const float GameRatio = 9f / 16f;
    /// <summary>
    /// This is true only when the Mobile path called Screen.SetResolution; the non-Mobile path
    /// leaves it unchanged.
    /// </summary>
    public bool IsChangedScreenSize;

    public Rect SafeArea = new Rect();

    public Data_StageInfo StageInfo = new Data_StageInfo();

    /// <summary>
    /// These are unscaled seconds between the last two Update calls, taken from
    /// realtimeSinceStartup, so Time.timeScale has no effect. The value is 0 before the first
    /// Update, and the first value is the whole time since startup.
    /// </summary>
    public static float deltaTime
    {
        get
        {
            return m_this.m_deltaTime;
        }
    }

    public static Manager_Game Instance
    {
        get
        {
            return m_this;
        }
    }

    void Awake ()
    {
        // A second manager, for example one in a reloaded scene, destroys its own object at once
        // and returns, so m_this keeps pointing at the first one.
        if (Instance != null)
        {
            DestroyImmediate(gameObject);
            return;
        }

        // This turns off the default logger, so the Debug.Log and LogWarning calls in this class
        // print nothing.
        Debug.unityLogger.logEnabled = false;

        m_this = this;

        Input.multiTouchEnabled = true;
        Application.targetFrameRate = 60;
        
        DontDestroyOnLoad(gameObject);

        // SafeArea starts as the full screen, so the first Update records any inset that
        // Screen.safeArea reports.
        SafeArea = new Rect(0f, 0f, Screen.width, Screen.height);
    }

    public void SetResolution ()
    {
        int originWidth;
        if(Platform == Game_Platform.Mobile)
        {
            OriginScreenWidth = originWidth = Screen.width;
            int height = OriginScreenHeight = Screen.height;

            // On a 1920x1200 screen this gives 1200*10000/1920 = 6250 against newRatio 5625, so
            // height becomes (int)(1920*0.5625) = 1080 and the resolution is set to 1920x1080. A
            // 1920x1080 screen gives exactly 5625 and keeps its size.
            OriginRatio = OriginScreenHeight * 10000 / OriginScreenWidth;
            int newRatio = (int)(GameRatio * 10000);

            if (OriginRatio > newRatio)
            {
                height = (int)(Screen.width * GameRatio);
                CurrentScreenWidth = originWidth;
                CurrentScreenHeight = height;
                Debug.Log(string.Format("Set Resolution {0}x{1} => {2}x{3} ({4}x{5})", OriginScreenWidth, OriginScreenHeight, originWidth, height, Screen.width, Screen.height));
                Screen.SetResolution(originWidth, height, true);
                IsChangedScreenSize = true;
            }
            else
            {
                // The height ratio is already at or below 9:16, so the origin and current sizes
                // stay equal.
                OriginScreenWidth = CurrentScreenWidth = Screen.width;
                OriginScreenHeight = CurrentScreenHeight = Screen.height;
                IsChangedScreenSize = false;
            }  
        }
        else
        {
            // Non-Mobile platforms never change the resolution.
            OriginScreenWidth = CurrentScreenWidth = Screen.width;
            OriginScreenHeight = CurrentScreenHeight = Screen.height;
        }

        // This runs on every platform, after the size fields are filled.
        AdMob.Instance.Init();
    }

    void Start ()
    {
        AdmobConsent.Instance.Init();
    }

    public void CheckMemory(string str = "")
    {
        prevMemory = (uint)Profiler.GetTotalAllocatedMemory();
    }

    uint prevMemory;
    Dictionary<string, DebugTextureInfo> dicTextures = new Dictionary<string, DebugTextureInfo>();

    /// <summary>
    /// Refreshes dicTextures by mark and sweep: it clears every mark, marks each texture found in
    /// memory, then drops the entries that were left unmarked.
    /// </summary>
    public void CheckTexture()
    {
        int allMemory = 0;

        HideFlags hideFlags = HideFlags.HideAndDontSave | HideFlags.HideInInspector;
        HideFlags hideFlags2 = HideFlags.HideInHierarchy | HideFlags.DontSaveInEditor | HideFlags.NotEditable | HideFlags.DontUnloadUnusedAsset;

        int count = 0;

        // FindObjectsOfTypeAll also returns loaded assets that are in no scene.
        UnityEngine.Object[] allTexture = Resources.FindObjectsOfTypeAll(typeof(Texture));

        foreach (KeyValuePair<string, DebugTextureInfo> texInfo in dicTextures)
        {
            texInfo.Value.isCheck = false;
        }

        for (int n = 0; n < allTexture.Length; n++)
        {
            Texture temp = allTexture[n] as Texture;

            // The flags are compared for exact equality with three combinations, so a texture with
            // any other mix of flags is still counted.
            if (temp.hideFlags == HideFlags.HideAndDontSave || temp.hideFlags == hideFlags || temp.hideFlags == hideFlags2)
            {
                continue;
            }

            int textureMemory = Profiler.GetRuntimeMemorySize(temp);

            // Textures that share a name share one entry, and the size is recorded only the first
            // time that name is seen.
            if (!dicTextures.ContainsKey(temp.name))
            {
                DebugTextureInfo info = new DebugTextureInfo();
                info.name = temp.name;
                info.tex = temp;
                info.size = textureMemory;
                info.isCheck = true;
                dicTextures.Add(temp.name, info);
                info.isCheck = true;
            }
            else
            {
                dicTextures[temp.name].isCheck = true;
            }

            count++;
            allMemory += textureMemory;
        }

        // Keys are collected first because removing from a Dictionary while enumerating it throws
        // InvalidOperationException.
        List<string> removeList = new List<string>();

        foreach (KeyValuePair<string, DebugTextureInfo> texInfo in dicTextures)
        {
            if (!texInfo.Value.isCheck)
            {
                removeList.Add(texInfo.Value.name);
            }
        }

        for (int n = 0; n < removeList.Count; n++)
        {
            dicTextures.Remove(removeList[n]);
        }

        removeList.Clear();
    }

    static Manager_Game m_this = null;
    float m_prevTime, m_deltaTime;

    void Update ()
    {
        // Subtracting before storing the new time makes m_deltaTime the gap since the previous
        // frame.
        m_deltaTime = Time.realtimeSinceStartup - m_prevTime;
        m_prevTime = Time.realtimeSinceStartup;

        // The safe area is polled each frame and nothing is notified of a change, so readers must
        // check SafeArea themselves.
        if(Screen.safeArea != SafeArea)
        {
            Debug.LogWarning("Change Safe Area : " + Screen.safeArea);
            SafeArea = Screen.safeArea;
        }
    }

    public string GetUrl_MahjongMyth(string campain)
    {
        return string.Empty;
    }
}

/// <summary>
/// Marked Serializable so Unity can show and save it as part of the manager's StageInfo field.
/// </summary>
[Serializable]
public class Data_StageInfo
{
    public DB_User_Puzzle_Info_Statistics Data_Puzzle;
    public int Index = -1;
    public int SliceCount = 4;
}

public enum Game_Platform
{
    Mobile,
    PlayGoogle,
    iPhone,
    iPhoneX,
    iPad,
    Amazon,
    SlideMe,
}
