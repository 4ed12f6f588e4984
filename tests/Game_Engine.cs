using System;
using System.IO;
using UnityEngine;

// The game's code in this process, on the engine stand-in: a fresh engine and data folder for each test.
public static class Game_Engine
{
    public static string Reset()
    {
        // A new folder each call, so no test reads files that another test saved.
        string data = Path.Combine(Path.GetTempPath(), "jigsaw-unit-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("JIGSAW_DATA", data);
        Engine.Reset();
        return data;
    }

    public static T Make<T>(string name) where T : Component
    {
        T component = null;
        Engine.Run(() => component = new GameObject(name, typeof(RectTransform)).AddComponent<T>());
        return component;
    }

    // A Manager_Stage with the parts its Awake needs.
    public static Manager_Stage Make_Stage()
    {
        Manager_Stage stage = null;
        Engine.Run(() =>
        {
            GameObject obj = new GameObject("Manager_Stage");
            // The object stays inactive while the fields are set. Unity defers Awake until
            // activation, so Awake already finds Obj_Panel_Clear and Button_AutoClear.
            obj.SetActive(false);
            stage = obj.AddComponent<Manager_Stage>();
            stage.Obj_Panel_Clear = new GameObject("Panel_Clear", typeof(RectTransform));
            stage.Button_AutoClear = new GameObject("Button_AutoClear").AddComponent<UnityEngine.UI.Button>();
            obj.SetActive(true);
        });
        return stage;
    }

    /// <summary>
    /// A count of zero or less runs no frame.
    /// </summary>
    public static void Frames(int nCount)
    {
        for (int i = 0; i < nCount; i++)
            Engine.Frame();
    }
}
