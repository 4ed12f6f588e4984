/*
 * Builds scene 1 in code and switches it on only at the end. Build_Main creates each top-level
 * object, wires its fields and collects it in one list. It then passes that list and a prefab
 * holder to Build_Stage, Build_Menu, Build_Popups and Build_Setting, and each of these adds its
 * own roots to the list. The prefab holder is never put in the list, so the loop at the end does
 * not switch it on. Buttons name their handler as a target component plus a method name string, so
 * renaming a handler means changing the string here too.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// Scene 1: main menu, stage, popups, settings, skin and resources.
public static partial class Host_Scenes
{
    /// <summary>
    /// Slice counts inclusive at both ends. Build_Stage makes one plain mask for each count from 4
    /// to 12, which is nine masks.
    /// </summary>
    public const int MinSlice = 4;
    public const int MaxSlice = 12;

    static void Build_Main()
    {
        // All roots wait in this list and are switched on together by the last loop, after every
        // reference between them has been set.
        List<GameObject> roots = new List<GameObject>();
        roots.Add(Host_Build.Obj("EventSystem", null, false));
        // roots[0] is valid here only because the event system is the first root added.
        roots[0].AddComponent<EventSystem>();

        // Assets kept out of the scene: prefabs get no callbacks, their clones do.
        GameObject prefabs = Host_Build.Obj("Prefabs", null, false);

        Manager_Resource resource = Host_Build.Add<Manager_Resource>("Manager_Resource", null, false);
        roots.Add(resource.gameObject);
        resource.Texture_EmptyBG = Host_Build.Blank("EmptyBG");
        // Twelve sprites named category_0 to category_11, added in that order.
        for (int i = 0; i < 12; i++)
            resource.List_CategorySprites.Add(Host_Build.Art("category_" + i));
        // A single promotion entry whose icon and image are blank textures.
        Data_Promotion promotion = new Data_Promotion();
        promotion.Str_Title = "Mahjong Master";
        promotion.Str_Desc = "Play our other game";
        promotion.Str_AppLink_Google = "com.velvobex.mahjongmaster";
        promotion.Texture_Icon = Host_Build.Blank("promotion_icon");
        promotion.Texture_Image = Host_Build.Blank("promotion_image");
        resource.List_Promotions.Add(promotion);
        // The tile template is built under the prefab holder. The resource manager keeps its
        // Unit_Tile component, not the GameObject.
        resource.Prefab_UnitTile = Prefab_UnitTile(prefabs.transform);

        Manager_Skin skin = Host_Build.Add<Manager_Skin>("Manager_Skin", null, false);
        roots.Add(skin.gameObject);
        for (int i = 0; i < 3; i++)
            skin.List_Background.Add(Host_Build.Blank("background_" + i));

        // Both cameras use an orthographic size of 360, so each shows 720 world units from top to
        // bottom.
        Camera cameraMenu = Host_Build.Add<Camera>("Camera_Menu", null, false);
        roots.Add(cameraMenu.gameObject);
        cameraMenu.orthographic = true;
        cameraMenu.orthographicSize = 360;
        // The MainCamera tag makes this camera the one Camera.main finds. The game camera gets
        // "Sub" so it does not compete for that tag.
        cameraMenu.gameObject.tag = "MainCamera";

        Build_Stage(roots, prefabs.transform);
        // Build_Popups takes the menu that Build_Menu returns, so these two calls must stay in
        // this order.
        Manager_MainMenu menu = Build_Menu(roots, prefabs.transform, cameraMenu);
        Build_Popups(roots, prefabs.transform, menu);
        Build_Setting(roots);

        foreach (GameObject root in roots)
            root.SetActive(true);
    }

    /// <summary>
    /// Piece template: a holder carrying Unit_Tile, with a child SpriteRenderer that the tile keeps
    /// as MySprite.
    /// </summary>
    static Unit_Tile Prefab_UnitTile(Transform prefabs)
    {
        GameObject obj = Host_Build.Obj("Unit_Tile", prefabs);
        Unit_Tile tile = obj.AddComponent<Unit_Tile>();
        tile.MySprite = Host_Build.Add<SpriteRenderer>("Sprite", obj.transform);
        return tile;
    }

    /// <summary>
    /// Category button template. With isImage it also gets a lock icon with a "300" label, three
    /// star images grouped under Stars, and a hidden delete button wired to OnClick_Delete.
    /// </summary>
    static Control_Puzzle_Category Prefab_Category(string name, Transform prefabs, Manager_MainMenu menu, bool isImage)
    {
        GameObject obj = Host_Build.Obj(name, prefabs);
        Control_Puzzle_Category control = obj.AddComponent<Control_Puzzle_Category>();
        control.MyButton = obj.AddComponent<Button>();
        control.Image = Host_Build.Raw("Image", obj.transform);
        control.Image_Category = Host_Build.Image("Image_Category", obj.transform, "category");
        control.Icon_New = Host_Build.Image("Icon_New", obj.transform, "icon_new", false);
        control.Image_Loading = Host_Build.Image("Image_Loading", obj.transform, "icon_loading", false);
        if (isImage)
        {
            control.Icon_Lock = Host_Build.Image("Icon_Lock", obj.transform, "icon_lock", false).gameObject;
            control.Icon_Lock_Text = Host_Build.Text("Icon_Lock_Text", obj.transform, "300", false).gameObject;
            GameObject stars = Host_Build.Obj("Stars", obj.transform, false);
            control.Icon_Star = new Image[3];
            for (int i = 0; i < 3; i++)
                control.Icon_Star[i] = Host_Build.Image("Icon_Star_" + i, stars.transform, "icon_star");
            control.Button_Delete = Host_Build.Button("Button_Delete", obj.transform, control, "OnClick_Delete");
            control.Button_Delete.gameObject.SetActive(false);
        }
        else
        {
            // The other kind gets an empty star array rather than null, so loops over Icon_Star
            // still run safely and simply do nothing.
            control.Icon_Star = new Image[0];
        }
        return control;
    }

    /// <summary>
    /// A native ad block 1280 by 120 with a 240 by 120 image. The badge and choice images each sit
    /// in their own group object, and the choice, image, both texts and the action image each get a
    /// BoxCollider.
    /// </summary>
    static AdMob_NativeAdvanced Native_AD(string name, Transform parent, ADID_Type type)
    {
        GameObject obj = Host_Build.Obj(name, parent);
        AdMob_NativeAdvanced ad = obj.AddComponent<AdMob_NativeAdvanced>();
        ad.ADType = type;
        // This cast only works if Host_Build.Obj gives a parented object a RectTransform;
        // otherwise it throws InvalidCastException. The same holds at 173 and 204.
        ad.rectTransform = (RectTransform)obj.transform;
        Host_Build.Size(ad, 1280, 120);
        ad.ADBadge = Host_Build.Raw("ADBadge", Host_Build.Obj("Group_ADBadge", obj.transform).transform);
        ad.ADChoice = Host_Build.Raw("ADChoice", Host_Build.Obj("Group_ADChoice", obj.transform).transform);
        ad.ADChoice.gameObject.AddComponent<BoxCollider>();
        ad.ADImage = Host_Build.Raw("ADImage", obj.transform);
        Host_Build.Size(ad.ADImage, 240, 120);
        ad.ADImage.gameObject.AddComponent<BoxCollider>();
        ad.Text_AppName = Host_Build.Text("Text_AppName", obj.transform);
        ad.Text_AppName.gameObject.AddComponent<BoxCollider>();
        ad.Text_AppDesc = Host_Build.Text("Text_AppDesc", obj.transform);
        ad.Text_AppDesc.gameObject.AddComponent<BoxCollider>();
        ad.Image_Action = Host_Build.Image("Image_Action", obj.transform, "ad_action");
        ad.Image_Action.gameObject.AddComponent<BoxCollider>();
        ad.Text_CallToAction = Host_Build.Text("Text_CallToAction", ad.Image_Action.transform);
        // The banner button gets a UIMyButton but is not stored on the ad.
        Host_Build.Obj("Button_Banner", obj.transform).AddComponent<UIMyButton>();
        return ad;
    }

    /// <summary>
    /// Game side. It builds the texture and effect managers, the game camera, and Manager_Stage
    /// with its tile roots, the stage canvas, and three UI canvases that it then fills. It returns
    /// the stage, though Build_Main does not keep it.
    /// </summary>
    static Manager_Stage Build_Stage(List<GameObject> roots, Transform prefabs)
    {
        GameObject objTexture = Host_Build.Obj("Manager_GameTexture", null, false);
        roots.Add(objTexture);
        objTexture.AddComponent<Manager_GameTexture>();

        Manager_Effect effect = Host_Build.Add<Manager_Effect>("Manager_Effect", null, false);
        roots.Add(effect.gameObject);
        effect.TestColor = new Color(1, 1, 1, 0.5f);
        // The effect template lives under the prefab holder. Its SpriteRenderer is added before
        // Control_Effect, which is the component the effect manager keeps.
        GameObject objEffect = Host_Build.Obj("Effect_Piece", prefabs);
        objEffect.AddComponent<SpriteRenderer>();
        effect.List_Effect_Prefabs.Add(objEffect.AddComponent<Control_Effect>());

        Camera cameraGame = Host_Build.Add<Camera>("Camera_Game", null, false);
        roots.Add(cameraGame.gameObject);
        cameraGame.orthographic = true;
        cameraGame.orthographicSize = 360;
        cameraGame.transform.localPosition = new Vector3(0, 0, -1000);
        cameraGame.gameObject.tag = "Sub";
        // The camera walker and test camera both sit on the game camera's object and are handed to
        // the stage just below.
        CameraWalk walk = cameraGame.gameObject.AddComponent<CameraWalk>();
        TestCamera testCamera = cameraGame.gameObject.AddComponent<TestCamera>();

        GameObject obj = Host_Build.Obj("Manager_Stage", null, false);
        roots.Add(obj);
        Manager_Stage stage = obj.AddComponent<Manager_Stage>();
        stage.Camera_Game = cameraGame;
        stage.Control_CameraWork = walk;
        stage.TestCam = testCamera;
        // An empty array rather than null.
        stage.Text_Debug = new Text[0];
        // Nine masks are appended in ascending order of slice count, from 4 up to 12.
        for (int n = MinSlice; n <= MaxSlice; n++)
            stage.List_DataMaskTextures.Add(Data_Mask_TextureInfo.Create_Plain(n));

        stage.Obj_Game_Root = Host_Build.Obj("Game_Root", obj.transform);
        // Root_Tiles hangs under Game_Root, which hangs under the stage object.
        stage.Root_Tiles = Host_Build.Obj("Root_Tiles", stage.Obj_Game_Root.transform).transform;

        stage.Canvas_StageRoot = Host_Build.Canvas("Canvas_Stage", obj.transform);
        stage.RectTrans_StageRoot = (RectTransform)stage.Canvas_StageRoot.transform;
        Transform canvas = stage.Canvas_StageRoot.transform;
        stage.Image_Stage_Background = Host_Build.Raw("Image_Stage_Background", canvas);

        Canvas canvasUI = Host_Build.Canvas("Canvas_Game_UI", obj.transform);
        Canvas canvasClear = Host_Build.Canvas("Canvas_Clear", obj.transform);
        Canvas canvasLoading = Host_Build.Canvas("Canvas_Loading", obj.transform);
        // The canvas order is fixed: index 0 is the game UI, 1 is the clear screen and 2 is
        // loading.
        stage.List_Canvas = new Canvas[] { canvasUI, canvasClear, canvasLoading };
        Transform ui = canvasUI.transform;

        stage.Button_Setting = Host_Build.Button("Button_Setting", ui, stage, "OnClick_Setup");
        stage.Obj_Setup = Host_Build.Obj("Obj_Setup", ui);
        // Every tool button hangs from this one anchor, so they move together.
        Transform setup = Host_Build.Obj("Anchor_Setup", stage.Obj_Setup.transform).transform;
        Host_Build.Position(setup, 715, 0);     // the tools wait off the right edge; Obj_Setup at -153 slides them in
        Host_Build.Button("Button_Pause", setup, stage, "OnClick_Pause");
        Host_Build.Button("Button_Hint", setup, stage, "OnClick_RandomHint");
        stage.Text_Hint = Host_Build.Text("Text_Hint", setup, "0");
        Host_Build.Button("Button_ShowSide", setup, stage, "OnClick_ShowSide");
        Host_Build.Button("Button_Shuffle", setup, stage, "OnClick_Set_Random_Side");
        Host_Build.Button("Button_Preview", setup, stage, "OnClick_Show_Preview");
        Host_Build.Button("Button_Float_Preview", setup, stage, "OnClick_Show_Float_Preview");
        Host_Build.Button("Button_Option", setup, stage, "OnClick_Show_Setting");
        // Of the tool buttons, only Button_AutoClear is kept on the stage; the rest exist only
        // through their wiring.
        stage.Button_AutoClear = Host_Build.Button("Button_AutoClear", setup, stage, "OnClick_AutoClear");
        stage.Image_Preview = Host_Build.Raw("Image_Preview", ui);

        // The floating preview, its dragger and its sizer
        GameObject objFloat = Host_Build.Obj("Floating_Preview", ui);
        // The panel's Image, Button and drag trigger all sit on the same object as the preview
        // control.
        Control_Floatting_Preview floating = objFloat.AddComponent<Control_Floatting_Preview>();
        objFloat.AddComponent<Image>().sprite = Host_Build.Art("ui_panel");
        objFloat.AddComponent<Button>();
        objFloat.AddComponent<EventTrigger_Float_Dragger>();
        floating.rectTransform = (RectTransform)objFloat.transform;
        floating.Image_Preview = Host_Build.Raw("Image_Float_Preview", objFloat.transform);
        floating.Button_Close = Host_Build.Button("Button_Float_Close", objFloat.transform, floating, "OnClick_Close");
        // The sizer has no click target. Its behaviour comes from the EventTrigger_Size_Change
        // added below, and it is placed at (256, -256).
        floating.Button_Sizer = Host_Build.Button("Button_Sizer", objFloat.transform, null, null);
        Host_Build.Position(floating.Button_Sizer, 256, -256);
        floating.Trigger_Size_Change = floating.Button_Sizer.gameObject.AddComponent<EventTrigger_Size_Change>();
        stage.Control_Floatting = floating;

        // Pause
        stage.Obj_Panel_Pause = Host_Build.Obj("Panel_Pause", ui, false);
        // Root_Pause sits inside Panel_Pause and holds the four pause buttons and the pause ad.
        stage.Obj_Root_Pause = Host_Build.Obj("Root_Pause", stage.Obj_Panel_Pause.transform);
        Transform pause = stage.Obj_Root_Pause.transform;
        Host_Build.Button("Button_Resume", pause, stage, "OnClick_Button_Resume");
        Host_Build.Button("Button_Restart", pause, stage, "OnClick_Reset");
        Host_Build.Button("Button_MainMenu", pause, stage, "OnClick_MainMenu");
        Host_Build.Button("Button_Pause_Option", pause, stage, "OnClick_Show_Setting");
        // The pause ad and the clear ad at 239 use different ADID_Type values.
        stage.NativeAD_LargePause = Native_AD("NativeAD_Pause", pause, ADID_Type.Native_Advanced_Exit_E1);

        // Clear
        Transform clear = canvasClear.transform;
        stage.Obj_Frame_GameClear = Host_Build.Image("Frame_GameClear", clear, "clear_frame").gameObject;
        stage.Obj_Image_Logo = Host_Build.Image("Image_Logo", clear, "clear_logo").gameObject;
        Transform anchor = Host_Build.Obj("Anchor_Right", clear).transform;
        // Anchor_Right at x 640 carries the clear panel, its texts, stars, buttons and ad.
        Host_Build.Position(anchor, 640, 0);
        stage.Obj_Panel_Clear = Host_Build.Obj("Panel_Clear", anchor);
        Transform panel = stage.Obj_Panel_Clear.transform;
        Control_Stage_Clear stageClear = panel.gameObject.AddComponent<Control_Stage_Clear>();
        stageClear.Text_PlayTime = Host_Build.Text("Text_PlayTime", panel);
        stageClear.Text_ClearBonus = Host_Build.Text("Text_ClearBonus", panel);
        stageClear.Text_FirstClear = Host_Build.Text("Text_FirstClear", panel);
        for (int i = 0; i < 3; i++)
            stageClear.List_Icon_Star.Add(Host_Build.Image("Icon_Clear_Star_" + i, panel, "icon_star"));
        // The chained assignment stores the same button on both the clear control and the stage.
        // The same is done for Exit on the next line.
        stageClear.Button_Share = stage.Button_Share = Host_Build.Button("Button_Share", panel, stage, "OnClick_Share");
        stageClear.Button_Exit = stage.Button_Exit = Host_Build.Button("Button_Exit", panel, stage, "OnClick_MainMenu");
        stage.Control_StageClear = stageClear;
        stage.NativeAD_Clear = Native_AD("NativeAD_Clear", panel, ADID_Type.Native_Advanced_BackToMain_E1);

        // Loading
        Transform loading = canvasLoading.transform;
        stage.Panel_Loading = Host_Build.Image("Panel_Loading", loading, "ui_panel");
        stage.Text_LoadingDesc = Host_Build.Text("Text_LoadingDesc", loading);
        // The progress text is a child of Progress_Loading.
        stage.Progress_Loading = Host_Build.Add<MyProgressText>("Progress_Loading", loading, false);
        Host_Build.Text("Text_Progress_Loading", stage.Progress_Loading.transform);
        return stage;
    }
}
