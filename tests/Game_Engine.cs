using System;
using System.IO;
using UnityEngine;

// The game's code in this process, on the engine stand-in: a fresh engine and data folder for each test.
public static class Game_Engine
{
    public static string Reset()
    {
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

    public static void Frames(int nCount)
    {
        for (int i = 0; i < nCount; i++)
            Engine.Frame();
    }
}
