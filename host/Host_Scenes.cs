/*
 * Builds scene objects in code instead of loading them: Build sends 0 to the title builder and any
 * other number to the main builder. Build_Title makes two roots. The first is Manager_Game with
 * its managers as children: sound sources, database, login, download and ads. The second is the
 * title, with its camera, canvas and a Control_Title whose fields are filled one by one as each
 * object is made. Both roots are activated only at the end, once every field is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// Scene 0 (title with the persistent managers) and scene 1 (main menu, stage, popups, settings), built as the
// editor had them: every reference the code reads is set, each button wired to the handler its name says.
public static partial class Host_Scenes
{
    public static void Build(int nScene)
    {
        // Only 0 picks the title, so 1, 2 or -1 all build the main scene.
        if (nScene == 0)
            Build_Title();
        else
            Build_Main();
    }

    static void Build_Title()
    {
        // The persistent managers: children of Manager_Game, which keeps itself on scene loads.
        GameObject root = Host_Build.Obj("Manager_Game", null, false);
        Manager_Game game = root.AddComponent<Manager_Game>();
        game.Platform = Game_Platform.PlayGoogle;

        Host_Build.Add<Document>("Document", root.transform);

        Manager_Sound sound = Host_Build.Add<Manager_Sound>("Manager_Sound", root.transform);
        for (int i = 0; i < 16; i++)
        {
            // Indexing BGMs[i] right after Add assumes the list starts empty; any earlier entry
            // would shift i onto an older source. The BGM clips are made 60 times the length of
            // the effect clips.
            sound.BGMs.Add(Host_Build.Audio("BGM_" + i, sound.transform, 44100 * 60));
            sound.BGMs[i].loop = true;      // music loops
        }
        for (int i = 0; i < 29; i++)
            sound.Effects.Add(Host_Build.Audio("Effect_" + i, sound.transform, 44100));

        Host_Build.Add<Manager_Analytics>("Manager_Analytics", root.transform);
        // Manager_GameDB and Manager_GameDB_Quest share one GameObject, while every other manager
        // gets its own child.
        GameObject objDB = Host_Build.Obj("Manager_GameDB", root.transform);
        objDB.AddComponent<Manager_GameDB>();
        objDB.AddComponent<Manager_GameDB_Quest>();
        Host_Build.Add<Manager_GameLogin>("Manager_GameLogin", root.transform);
        Host_Build.Add<Manager_Downloader>("Manager_Downloader", root.transform);
        Host_Build.Add<AdMob>("AdMob", root.transform);
        Host_Build.Add<AdmobConsent>("AdmobConsent", root.transform);

        // The title
        GameObject objTitle = Host_Build.Obj("Title", null, false);
        Host_Build.Add<Manager_New_Downloader>("Manager_New_Downloader", objTitle.transform);
        // Add returns the component, so camera.gameObject is the new Camera_Title child; the
        // MainCamera tag lets Camera.main find it.
        Camera camera = Host_Build.Add<Camera>("Camera_Title", objTitle.transform);
        camera.orthographic = true;
        // An orthographic size of 360 is half the view height, so the title view spans 720 world
        // units vertically.
        camera.orthographicSize = 360;
        camera.gameObject.tag = "MainCamera";

        Control_Title title = objTitle.AddComponent<Control_Title>();
        Transform canvas = Host_Build.Canvas("Canvas_Title", objTitle.transform).transform;
        // The background sprite sits on objTitle itself, outside the canvas that holds the rest of
        // the title UI.
        title.Sprite_BG = Host_Build.Add<SpriteRenderer>("Sprite_BG", objTitle.transform);
        title.Sprite_BG.sprite = Host_Build.Art("title_bg");
        // Each seasonal list holds one entry, the Christmas background sprite and the Christmas
        // object.
        title.List_BGSprite = new List<Sprite>() { Host_Build.Art("title_bg_christmas") };
        title.List_ObjectSpeical = new List<GameObject>() { Host_Build.Obj("Obj_Christmas", canvas, false) };
        title.Obj_Logo = Host_Build.Image("Obj_Logo", canvas, "title_logo", false).gameObject;
        title.Text_Version = Host_Build.Text("Text_Version", canvas);
        title.Text_Test = Host_Build.Text("Text_Test", canvas);
        title.Progress_Download = Host_Build.Slider("Progress_Download", canvas, 0, 100, false, false);
        // Text_Progress is kept in no field, so code that needs it must search below the slider.
        Host_Build.Text("Text_Progress", title.Progress_Download.transform);
        title.Obj_Group_Login = Host_Build.Obj("Group_Login", canvas);
        // Handlers are named by string, so these names must match the methods on Control_Title.
        title.Button_Facebook = Host_Build.Button("Button_Facebook", title.Obj_Group_Login.transform, title, "OnClick_FacebookLogin");
        title.Button_Guest = Host_Build.Button("Button_Guest", title.Obj_Group_Login.transform, title, "OnClick_GuestLogin");
        title.Text_LoginStatus = Host_Build.Text("Text_LoginStatus", canvas);
        title.Text_Login_Continue = Host_Build.Text("Text_Login_Continue", canvas);
        title.Transition = Host_Build.Add<EMTransition>("Transition", canvas);

        root.SetActive(true);
        objTitle.SetActive(true);
    }
}
