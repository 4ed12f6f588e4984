/*
 * Builds scene 1's menu, popups and settings window in code, filling the fields of the manager and
 * control components directly and wiring buttons and sliders to handlers by method name.
 * Build_Menu makes an inactive root holding four canvases (main, chosen puzzle setup, photo setup,
 * category list), with prefab objects parented under the prefabs transform. Setting_Stage fills
 * one setup panel and is shared by the previous-game panel and both setup panels. Build_Popups
 * adds a popup manager, its canvas, two prefab popups and the scene's own popups, and
 * Build_Setting builds the settings window. Every root made here is added to the caller's roots
 * list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Scene 1's menus, popups and settings window.
public static partial class Host_Scenes
{
    /// <summary>
    /// A null startTarget makes the start button call the control itself. The button is named
    /// Button_Start only for OnClick_GameStart; any other method gets Button_PlayPrevGame.
    /// </summary>
    static Control_Setting_Stage Setting_Stage(Control_Setting_Stage control, Object startTarget, string startMethod, Control_Puzzle_Category prefabImage)
    {
        Transform t = control.transform;
        control.Text_Title = Host_Build.Text("Text_Title", t);
        control.Text_SliceSize = Host_Build.Text("Text_SliceSize", t);
        Control_Puzzle_Category image = Object.Instantiate(prefabImage, t);
        image.name = "Puzzle_Image";
        control.Puzzle_Image = image;
        // Whole steps from 0 to MaxSlice - MinSlice give one position per entry of the menu's
        // List_PreviewSprites, which runs from MinSlice to MaxSlice.
        control.Slider_Slice_Size = Host_Build.Slider("Slider_Slice_Size", t, 0, MaxSlice - MinSlice, true);
        control.Slider_Slice_Size.onValueChanged.AddPersistentListener(control, "OnChange_Slice_Slider");
        control.Button_Start = Host_Build.Button(startMethod == "OnClick_GameStart" ? "Button_Start" : "Button_PlayPrevGame", t, startTarget ?? control, startMethod);
        control.Button_Back = Host_Build.Button("Button_Back", t, control, "OnClick_Back");
        control.Image_Preview = Host_Build.Image("Image_Preview", t, "preview_4");
        control.Texture_Thumb = Host_Build.Raw("Texture_Thumb", t);
        control.Image_Download = Host_Build.Image("Image_Download", t, "icon_download", false);
        // The download icon starts hidden and is clickable through the Button added to it.
        control.Image_Download.gameObject.AddComponent<Button>().onClick.AddPersistentListener(control, "OnClick_DownloadImage");
        control.Image_Mark_Loading = Host_Build.Image("Image_Mark_Loading", t, "icon_loading", false);
        control.List_ImageStars = new List<Image>();
        for (int i = 0; i < 3; i++)
            control.List_ImageStars.Add(Host_Build.Image("Image_Star_" + i, t, "icon_star"));
        control.Text_BestClear_Time = Host_Build.Text("Text_BestClear_Time", t);
        control.Text_ClearBonus = Host_Build.Text("Text_ClearBonus", t);
        control.Text_FirstClear = Host_Build.Text("Text_FirstClear", t);
        control.Obj_Check_FirstClear = Host_Build.Image("Obj_Check_FirstClear", t, "icon_check").gameObject;
        // The download progress runs continuously from 0 to 1 and starts hidden.
        control.DownloadProgress = Host_Build.Slider("DownloadProgress", t, 0, 1, false, false);
        return control;
    }

    static Manager_MainMenu Build_Menu(List<GameObject> roots, Transform prefabs, Camera cameraMenu)
    {
        // The menu root starts inactive.
        GameObject obj = Host_Build.Obj("Manager_MainMenu", null, false);
        roots.Add(obj);
        Manager_MainMenu menu = obj.AddComponent<Manager_MainMenu>();
        menu.Camera_Menu = cameraMenu;
        menu.Default_Blank_Texture = Host_Build.Blank("Default_Blank");
        // One preview sprite per slice count, MinSlice to MaxSlice inclusive.
        for (int n = MinSlice; n <= MaxSlice; n++)
            menu.List_PreviewSprites.Add(Host_Build.Art("preview_" + n));

        // Prefabs
        menu.Prefab_Control_Category = Prefab_Category("Control_Category", prefabs, menu, false);
        menu.Prefab_Control_ImageList = Prefab_Category("Control_ImageList", prefabs, menu, true);
        menu.Prefab_Control_Category_MyPhoto = Prefab_Category("Control_MyPhoto", prefabs, menu, true);
        menu.Prefab_Sprite_Video = Host_Build.Image("Sprite_Video", prefabs, "icon_video");
        menu.Prefab_Sprite_Camera = Host_Build.Image("Sprite_Camera", prefabs, "icon_camera");
        menu.Prefab_Sprite_Add = Host_Build.Image("Sprite_Add", prefabs, "icon_add");
        menu.Prefab_Sprite_Download = Host_Build.Image("Sprite_Download", prefabs, "icon_download");
        menu.Prefab_ImageBar = (RectTransform)Host_Build.Image("ImageBar", prefabs, "image_bar").transform;
        menu.Prefab_Effect_UseCoin = Host_Build.Image("Effect_UseCoin", prefabs, "effect_coin").gameObject;

        Canvas[] canvases = new Canvas[4];
        string[] names = { "Canvas_Main", "Canvas_Setting_Puzzle", "Canvas_Making_Puzzle", "Canvas_List_Category" };
        // List_Canvas keeps this order, and the sections below use indexes 0 to 3 for main, puzzle
        // setup, photo setup and category list.
        for (int i = 0; i < 4; i++)
            canvases[i] = Host_Build.Canvas(names[i], obj.transform);
        menu.List_Canvas = canvases;
        menu.List_UI_Activate = new List<GameObject>();
        foreach (Canvas c in canvases)
            menu.List_UI_Activate.Add(c.gameObject);
        menu.List_SafeAreaRectTransforms = new List<RectTransform>();
        menu.List_Obj_LoadedPhoto_After_Disable = new List<GameObject>();
        // The seasonal object under the main canvas starts hidden.
        menu.List_SpecialObjects.Add(Host_Build.Obj("Obj_Christmas", canvases[0].transform, false));

        // 0: main
        Transform main = canvases[0].transform;
        menu.Text_HaveCoin = new Text[] { Host_Build.Text("Text_HaveCoin", main) };
        menu.Position_UseCoin = new Transform[] { Host_Build.Obj("Position_UseCoin", main).transform };
        menu.Text_UserName = Host_Build.Text("Text_UserName", main, "Guest");
        menu.Texture_UserFace = Host_Build.Raw("Texture_UserFace", main);
        // The Facebook button is built with no click handler.
        menu.Button_LoginFacebook = Host_Build.Button("Button_LoginFacebook", main, null, null);
        menu.Button_Notice = Host_Build.Button("Button_Notice", main, menu, "OnClick_Notice");
        // The new-mark is a hidden child of the notice button.
        menu.Icon_New = Host_Build.Image("Icon_New", menu.Button_Notice.transform, "icon_new", false);
        Host_Build.Button("Button_Option_Main", main, menu, "OnClick_ShowOption");
        Host_Build.Button("Button_OurGame_Mahjong", main, menu, "OnClick_OurGame_Mahjong");
        Host_Build.Button("Button_OurGame_MineSweeper", main, menu, "OnClick_OurGame_MineSweeper");
        menu.Text_DPI = Host_Build.Text("Text_DPI", main, "", false);
        menu.ScrollRect_Category = Host_Build.Add<MyScrollRect>("ScrollRect_Category", main);
        menu.ScrollRect_Category.verticalScrollbar = Host_Build.Scrollbar("Scrollbar_Category", menu.ScrollRect_Category.transform);
        menu.Root_Puzzle_Image = Host_Build.Obj("Root_Puzzle_Image", menu.ScrollRect_Category.transform).transform;
        menu.ScrollRect_Category.content = (RectTransform)menu.Root_Puzzle_Image;
        // The puzzle list content is a grid layout, so Walk does not add its children's local
        // positions.
        menu.Root_Puzzle_Image.gameObject.AddComponent<GridLayoutGroup>();
        menu.RectTransform_PuzzleList = (RectTransform)menu.ScrollRect_Category.transform;

        menu.Control_FavoritePuzzle = Host_Build.Add<Control_Favorite_Puzzles>("Favorite_Puzzles", main);
        for (int i = 0; i < 4; i++)
        {
            Control_Puzzle_Category favorite = Object.Instantiate(menu.Prefab_Control_ImageList, menu.Control_FavoritePuzzle.transform);
            favorite.name = "Favorite_" + i;
            // Each favorite's click calls OnClick_PuzzleImage with that favorite as its argument.
            favorite.MyButton.onClick.AddPersistentListener(menu, "OnClick_PuzzleImage", favorite);
            menu.Control_FavoritePuzzle.List_Puzzle_Images.Add(favorite);
        }

        // The previous-game panel sits on the main canvas, its start goes to the menu's
        // OnClick_PlayPrevGame, and its Back button is hidden.
        Control_Setting_Stage prev = Host_Build.Add<Control_Setting_Stage>("Setting_PrevGame", main);
        Setting_Stage(prev, menu, "OnClick_PlayPrevGame", menu.Prefab_Control_ImageList);
        prev.IsPreviosGame = true;
        prev.Button_Back.gameObject.SetActive(false);
        menu.Control_PrevGame = prev.Puzzle_Image;
        menu.ControlAD_Bottom = Native_AD("NativeAD_Bottom", main, ADID_Type.Native_Advanced_Bottom);

        // 1: the chosen puzzle's setup, 2: my photo's setup
        Control_Setting_Stage setting = Host_Build.Add<Control_Setting_Stage>("Setting_Puzzle", canvases[1].transform);
        // A null start target makes the setup panel and the album panel each call their own
        // OnClick_GameStart.
        Setting_Stage(setting, null, "OnClick_GameStart", menu.Prefab_Control_ImageList);
        Control_Setting_Stage_Album album = Host_Build.Add<Control_Setting_Stage_Album>("Setting_Album", canvases[2].transform);
        Setting_Stage(album, null, "OnClick_GameStart", menu.Prefab_Control_ImageList);
        album.Image_Mark_Plus = Host_Build.Image("Image_Mark_Plus", album.transform, "icon_add");
        album.Image_Mark_Plus.gameObject.AddComponent<Button>().onClick.AddPersistentListener(album, "OnClick_OpenAlbum");
        // After the rename the plus mark is tapped as Button_OpenAlbum.
        album.Image_Mark_Plus.name = "Button_OpenAlbum";
        album.Obj_Get_Reward_Video = Host_Build.Button("Button_Get_Reward_Video", album.transform, album, "ShowRewardedAd").gameObject;
        // Replacing the event drops the OnClick_Back listener Setting_Stage put on the album,
        // leaving only the menu's.
        album.Button_Back.onClick = new Button.ButtonClickedEvent();    // the album's Back goes to the menu: no photo yet = no Data to release
        album.Button_Back.onClick.AddPersistentListener(menu, "OnClick_Back");
        // The order is previous game, chosen puzzle, then album.
        menu.Control_Settings = new Control_Setting_Stage[] { prev, setting, album };
        menu.Detail_Puzzle_Setting = null;
        menu.Photo_Image = Host_Build.Raw("Photo_Image", canvases[2].transform);

        // 3: a category's puzzles
        Transform list = canvases[3].transform;
        Host_Build.Button("Button_Back_List", list, menu, "OnClick_Back");
        menu.Button_Option = Host_Build.Button("Button_Option", list, menu, "OnClick_ShowOption");
        menu.Toggle_Delete = Host_Build.Toggle("Toggle_Delete", list);
        MyScrollRect scroll = Host_Build.Add<MyScrollRect>("ScrollRect_CateImage", list);
        scroll.verticalScrollbar = Host_Build.Scrollbar("Scrollbar_CateImage", scroll.transform);
        menu.Root_Cate_Image = Host_Build.Obj("Root_Cate_Image", scroll.transform);
        // A 1000 by 600 grid with 180 cells, 10 spacing and 10 padding on the left and right: five
        // cells fit across, 5×180 + 4×10 = 940 of the 980 left.
        Host_Build.Size(menu.Root_Cate_Image.transform, 1000, 600);
        GridLayoutGroup grid = menu.Root_Cate_Image.AddComponent<GridLayoutGroup>();
        grid.cellSize = new Vector2(180, 180);
        grid.spacing = new Vector2(10, 10);
        grid.padding = new RectOffset();
        // A new RectOffset is all zeros, so the bottom padding stays 0.
        grid.padding.left = grid.padding.right = grid.padding.top = 10;
        scroll.content = (RectTransform)menu.Root_Cate_Image.transform;
        menu.ScrollRect_CateImage = scroll;
        // Both scroll fields point to the same scroll rect.
        menu.ScrollRect_CategoryDetail = scroll;

        // The block panel of menu changes and Facebook linking
        GameObject block = Host_Build.Obj("Group_GameBlock", obj.transform);
        menu.Panel_GameBlock = Host_Build.Image("Panel_GameBlock", block.transform, "ui_panel");
        menu.Text_FacebookLogin = Host_Build.Text("Text_FacebookLogin", block.transform);
        return menu;
    }

    static Control_Popup Popup<T>(string name, Transform parent, bool isPrefab, bool hasNo) where T : Control_Popup
    {
        // isPrefab also sets the active state: prefab popups are active under the prefabs
        // transform, and the scene's popups start hidden.
        GameObject obj = Host_Build.Obj(name, parent, isPrefab);
        T popup = obj.AddComponent<T>();
        popup.IsPrefab = isPrefab;
        popup.MyRectTransfrom = (RectTransform)obj.transform;
        popup.Title = Host_Build.Text("Text_Popup_Title", obj.transform);
        popup.Descriptoion = Host_Build.Text("Text_Popup_Desc", obj.transform);
        // The Yes and No buttons get no click handler here.
        popup.Button_Yes = Host_Build.Button("Button_Yes", obj.transform, null, null);
        if (hasNo)
            popup.Button_No = Host_Build.Button("Button_No", obj.transform, null, null);
        // The return type is Control_Popup, so callers cast back to T to fill subclass fields.
        return popup;
    }

    static void Build_Popups(List<GameObject> roots, Transform prefabs, Manager_MainMenu menu)
    {
        // The popup manager and its canvas are inactive roots of their own.
        Manager_Popup manager = Host_Build.Add<Manager_Popup>("Manager_Popup", null, false);
        roots.Add(manager.gameObject);
        Canvas canvas = Host_Build.Canvas("Canvas_Popup", null, false);
        roots.Add(canvas.gameObject);
        Transform t = canvas.transform;
        manager.Canvas_Popup = canvas;
        manager.Image_Background = Host_Build.Image("Image_Popup_Background", t, "ui_panel", false);

        // The message prefab has only a title text.
        Control_Popup message = Host_Build.Add<Control_Popup>("PopMessage", prefabs);
        message.MyRectTransfrom = (RectTransform)message.transform;
        message.Title = Host_Build.Text("Text_PopMessage", message.transform);
        manager.Prefab_PopMessage = message;

        List<Control_Popup> list = manager.List_Prefab_Popups;
        // The two prefab popups come first in the list, ahead of the scene's own.
        list.Add(Popup<Control_Popup>("Popup_YesNo", prefabs, true, true));
        list.Add(Popup<Control_Popup>("Popup_OK", prefabs, true, false));

        Control_Popup_DailyReward daily = (Control_Popup_DailyReward)Popup<Control_Popup_DailyReward>("Popup_DailyReward", t, false, false);
        for (int i = 0; i < 5; i++)
        {
            GameObject day = Host_Build.Image("Day_" + (i + 1), daily.transform, "daily_day").gameObject;
            // Five days placed from x -300 to 300, 150 apart.
            Host_Build.Position(day.transform, -300 + i * 150, 0);
            daily.List_DayObjects.Add(day);
        }
        daily.Image_Check = Host_Build.Image("Image_Check", daily.transform, "icon_check");
        daily.Button_Close = Host_Build.Button("Button_Close", daily.transform, null, null);
        daily.Particle_Dust = Host_Build.Add<ParticleSystem>("Particle_Dust", daily.transform);
        list.Add(daily);

        Control_Popup_RewardVideo ask = (Control_Popup_RewardVideo)Popup<Control_Popup_RewardVideo>("Popup_AskRewardVideo", t, false, true);
        // The close button of the reward-video question calls OnClick_No.
        ask.Button_Close = Host_Build.Button("Button_Close", ask.transform, ask, "OnClick_No");
        list.Add(ask);

        Control_Popup_Reward reward = (Control_Popup_Reward)Popup<Control_Popup_Reward>("Popup_Reward", t, false, false);
        reward.Button_Close = Host_Build.Button("Button_Close", reward.transform, null, null);
        list.Add(reward);

        list.Add(Popup<Control_Popup>("Popup_LinkFacebook", t, false, true));

        Control_Popup exit = Popup<Control_Popup>("Popup_ExitGame", t, false, true);
        exit.Obj_PopupChild = Host_Build.Obj("Obj_Exit_Promotion", exit.transform);
        // The exit popup's native ad sits under Obj_Exit_Promotion and is stored on the menu.
        menu.ControlAD_Exit = Native_AD("NativeAD_Exit", exit.Obj_PopupChild.transform, ADID_Type.Native_Advanced_Exit);
        list.Add(exit);

        list.Add(Popup<Control_Popup>("Popup_Notice", t, false, true));
    }

    static void Build_Setting(List<GameObject> roots)
    {
        // The settings manager is an inactive root, with its canvas as a child.
        Manager_Setting setting = Host_Build.Add<Manager_Setting>("Manager_Setting", null, false);
        roots.Add(setting.gameObject);
        Transform t = Host_Build.Canvas("Canvas_Setting", setting.transform).transform;
        setting.TweenObject = Host_Build.Obj("Window_Setting", t);
        Transform w = setting.TweenObject.transform;
        setting.DropDown_Language = Host_Build.Add<Dropdown>("DropDown_Language", w);
        setting.Slider_BGM = Host_Build.Slider("Slider_BGM", w, 0, 1, false);
        setting.Slider_Effect = Host_Build.Slider("Slider_Effect", w, 0, 1, false);
        setting.Toggle_FloatingEffect = Host_Build.Toggle("Toggle_FloatingEffect", w);
        setting.Obj_EUGDPRConsent = Host_Build.Button("Button_ChangeConsent", w, setting, "OnClick_ChangeConsent").gameObject;
        Host_Build.Button("Button_Theme", w, setting, "OnClick_Theme");
        Host_Build.Button("Button_Background", w, setting, "OnClick_Background");
        setting.Group_Theme = Host_Build.Obj("Group_Theme", w);
        // Only the theme group starts shown; the background group is hidden.
        setting.Group_Background = Host_Build.Obj("Group_Background", w, false);
        setting.Button_Skin = new Button[2];
        for (int i = 0; i < 2; i++)
        {
            // Each skin button passes its own index: Button_Skin_1 calls OnClick_Button_Skin with
            // 1, at x 100.
            setting.Button_Skin[i] = Host_Build.Button("Button_Skin_" + i, setting.Group_Theme.transform, setting, "OnClick_Button_Skin", i);
            Host_Build.Position(setting.Button_Skin[i], -100 + i * 200, 0);
        }
        setting.Image_Skin_Selected = Host_Build.Image("Image_Skin_Selected", setting.Group_Theme.transform, "icon_check");
        setting.Button_BG = new Button[3];
        for (int i = 0; i < 3; i++)
        {
            setting.Button_BG[i] = Host_Build.Button("Button_BG_" + i, setting.Group_Background.transform, setting, "OnClick_Button_BG", i);
            // Background buttons pass 0 to 2 and stand at x -200, 0 and 200.
            Host_Build.Position(setting.Button_BG[i], -200 + i * 200, 0);
        }
        setting.Image_BG_Selected = Host_Build.Image("Image_BG_Selected", setting.Group_Background.transform, "icon_check");
        Host_Build.Button("Button_MoreGames", w, setting, "OnClick_MoreGames");
        Host_Build.Button("Button_RateGame", w, setting, "OnClick_RateGame");
        // Closing the window calls HideWindow.
        Host_Build.Button("Button_Close_Setting", w, setting, "HideWindow");
    }
}
