/*
 * End-to-end tests of the host's phone-side features: reward videos, the photo puzzle, settings,
 * consent, sound, ads and analytics. Each test plays through Game_Play and checks the printed
 * screens, the log lines the host prints (ad, analytics, OpenURL, consent form) and the saved
 * JSON. From_Menu prefixes a script with the steps that bring a new guest to the main menu.
 * Spend_All then leaves that guest with 0 coins, which opens the low-coin paths. The sound test
 * ends in-process, calling Manager_Sound directly.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using StbImageSharp;
using Xunit;

// J8 reward video, J15 my photo, J16 settings, J17 sound, J18 ads, J19 analytics: the joins to what only a phone has.
public class Tests_Phone
{
    // A new guest on the main menu, the daily reward popup closed (300 coins), then the commands.
    static string[] From_Menu(params string[] commands)
    {
        // wait 5 reaches the title, a tap at the screen centre (640, 360) leaves it, and
        // Button_Close dismisses the popup that grants 300 coins. Each wait lets a transition end
        // before the next tap.
        return new[] { "wait 5", "tap 640 360", "wait 3", "tap Button_Close", "wait 1" }.Concat(commands).ToArray();
    }

    // Taps category 0, unlocks puzzle 12 for 300 coins (0 left) and goes back to the main menu.
    static readonly string[] Spend_All =
    {
        "tap Control_Category(Clone)#0", "wait 1", "tap Puzzle_ImageList_000012", "wait 1", "tap Button_Yes", "wait 1", "tap Button_Back_List", "wait 1"
    };

    [Fact]
    public void J8_Reward_Video_Gives_200_Coins_And_The_Reward_Popup_While_The_Music_Pauses()
    {
        using (Game_Play game = new Game_Play())
        {
            // With 0 coins, tapping puzzle 13 and Button_Yes plays the reward video instead of
            // buying. The three shows fall during the reward popup, a second later, and back on
            // the main menu.
            string output = game.Play(From_Menu(Spend_All.Concat(new[] {
                "tap Control_Category(Clone)#0", "wait 1", "tap Puzzle_ImageList_000013", "wait 1", "tap Button_Yes", "wait 0.5", "show",
                "wait 1", "show", "tap Button_Close", "wait 1", "tap Button_Back_List", "wait 1", "show" }).ToArray()));
            string[] screens = Game_Play.Screens(output);
            // The analytics line directly precedes the ad line, so VideoView_Yes is logged before
            // the video shows.
            Assert.Contains("analytics VideoView_Yes\nad reward video shown\n", output);
            Assert.Contains("Text Text_Popup_Desc: 200", screens[0]);
            // While the reward popup is up, no background music is listed. A second later BGM_0
            // plays at full volume again.
            Assert.DoesNotContain("Sound BGM_", screens[0]);
            Assert.Contains("Sound BGM_0 volume 1", screens[1]);
            Assert.Contains("Text Text_HaveCoin: 200", screens[2]);
            // The stored US.HC must equal the 200 on the coin text: 0 after Spend_All plus 200
            // from the video.
            Assert.Equal(200, (int)game.User()["US"]["HC"]);
        }
    }

    [Fact]
    public void J15_My_Photo_Is_Cropped_Saved_Paid_Played_And_Deleted()
    {
        using (Game_Play game = new Game_Play())
        {
            // Category 11 leads to the album screen. pick gives the file that Button_OpenAlbum
            // will return, so it must come before that tap.
            string[] play = From_Menu("tap Control_Category(Clone)#11", "wait 1", "tap Control_ImageList(Clone)", "wait 1",
                "pick tests/photo_wide.jpg", "tap Button_OpenAlbum", "wait 2", "show", "tap Button_Start", "wait 4", "show");
            // Scout replays these commands on a copy of the data folder to find where the new
            // puzzle's pieces lie. Place_All turns that into one drag per piece, and wait 12
            // leaves time for the clear screen.
            string output = game.Play(Game_Play.With(Game_Play.With(play, Tests_Play.Place_All(Tests_Play.Scout(game, play))), "wait 12", "show"));
            string[] screens = Game_Play.Screens(output);
            Assert.Contains("Button Button_Start\n", screens[0]);
            Assert.Contains("analytics Puzzle_Create Count=1", output);
            // The photo is played as category 99, puzzle 990000, with Slice=4, which gives the 16
            // pieces counted next.
            Assert.Contains("analytics Game_Start Category=99 Puzzle=990000 Slice=4", output);
            Assert.Equal(16, Regex.Matches(screens[1], "Piece ").Count);
            JObject user = game.User();
            Assert.Contains("Text_ClearBonus: 8", screens[2]);
            Assert.Contains("Text_FirstClear: 20", screens[2]);
            // 300 starting coins, minus 100 for the photo, plus the 8 clear bonus and the 20
            // first-clear bonus, gives 228.
            Assert.Equal(300 - 100 + 8 + 20, (int)user["US"]["HC"]);
            Assert.Equal(1, (int)user["US"]["CP"]);
            Assert.True((bool)user["GS"]["CA"]["99"]["990000"]["I"]["O"]);

            // 96 x 48: red, green, blue bands; the square cut from its middle is all green
            ImageResult image = ImageResult.FromMemory(File.ReadAllBytes(Path.Combine(game.Data, "1024_990000.jpg")), ColorComponents.RedGreenBlue);
            // The wide photo is stored as a 1024 x 1024 square.
            Assert.Equal(1024, image.Width);
            Assert.Equal(1024, image.Height);
            // x = 48 and 975 lie near the left and right edges of the middle row. Both being green
            // shows the square was cut from the middle and not squeezed from the full width.
            foreach (int x in new[] { 48, 975 })
            {
                // Pixels are stored row by row with three bytes each, so row 512, column x starts
                // at (512 * 1024 + x) * 3.
                int i = (512 * 1024 + x) * 3;
                Assert.True(image.Data[i] < 64 && image.Data[i + 1] > 192 && image.Data[i + 2] < 64, "crop: pixel " + x);
            }
            // The small copy is checked only by the width in its header.
            Assert.Equal(256, ImageInfo.FromStream(File.OpenRead(Path.Combine(game.Data, "256_990000.jpg"))).Value.Width);

            // A second run on the same data folder: delete mode, Button_Delete, then confirmation.
            output = game.Play("wait 5", "tap 640 360", "wait 3", "tap Control_Category(Clone)#11", "wait 1", "tap Toggle_Delete",
                "tap Button_Delete", "wait 1", "tap Button_Yes", "wait 1", "show");
            Assert.DoesNotContain("Puzzle_ImageList_990000", Game_Play.Last_Screen(output));
            Assert.False(File.Exists(Path.Combine(game.Data, "1024_990000.jpg")));
            Assert.False(File.Exists(Path.Combine(game.Data, "256_990000.jpg")));
            Assert.Null(game.User()["GS"]["CA"]["99"]["990000"]["I"]);
        }
    }

    [Fact]
    public void J15_A_Cancelled_Pick_Takes_Nothing_And_Too_Few_Coins_Offer_The_Reward_Video()
    {
        using (Game_Play game = new Game_Play())
        {
            // These steps lead to the photo screen. They are played twice: first with 300 coins,
            // then again after Spend_All.
            string[] album = { "tap Control_Category(Clone)#11", "wait 1", "tap Control_ImageList(Clone)", "wait 1" };
            // With no pick given, Button_OpenAlbum brings back no image, so Start stays off, no
            // Puzzle_Create is logged and no file is written.
            string output = game.Play(From_Menu(album.Concat(new[] { "tap Button_OpenAlbum", "wait 1", "show", "tap Button_Back", "wait 1",
                "tap Button_Back_List", "wait 1" }).Concat(Spend_All).Concat(album).Concat(new[] { "show", "tap Button_Get_Reward_Video", "wait 1",
                "tap Button_Yes", "wait 1", "tap Button_Close", "wait 2", "show" }).ToArray()));
            string[] screens = Game_Play.Screens(output);
            Assert.Contains("Button Button_OpenAlbum", screens[0]);
            Assert.Contains("Button Button_Start (off)", screens[0]);
            Assert.DoesNotContain("Puzzle_Create", output);
            Assert.False(File.Exists(Path.Combine(game.Data, "1024_990000.jpg")));

            // With 0 coins the screen shows Button_Get_Reward_Video in place of the album button.
            // After the video's 200 coins, the album button returns.
            Assert.Contains("Button Button_Get_Reward_Video", screens[1]);
            Assert.DoesNotContain("Button_OpenAlbum", screens[1]);
            Assert.Contains("ad reward video shown", output);
            Assert.Contains("Button Button_OpenAlbum", screens[2]);
            Assert.DoesNotContain("Button_Get_Reward_Video", screens[2]);
            Assert.Equal(200, (int)game.User()["US"]["HC"]);
        }
    }

    [Fact]
    public void J16_Settings_Reach_The_Texts_And_Are_Kept_After_A_Restart()
    {
        using (Game_Play game = new Game_Play())
        {
            // Settings are changed on the menu and then seen on a puzzle setup. Button_MoreGames
            // and Button_RateGame are checked only through the OpenURL lines they print.
            string output = game.Play(From_Menu("tap Button_Option_Main", "wait 1", "tap DropDown_Language=1", "slide Slider_BGM 0.4",
                "slide Slider_Effect 0.5", "tap Toggle_FloatingEffect", "tap Button_Skin_1", "tap Button_MoreGames", "tap Button_RateGame", "show",
                "tap Button_Close_Setting", "wait 1", "tap Control_Category(Clone)#0", "wait 1", "tap Puzzle_ImageList_000000", "wait 1", "show"));
            string[] screens = Game_Play.Screens(output);
            // Without JIGSAW_CONSENT the settings have no consent button; the next test sets it
            // and gets one.
            Assert.DoesNotContain("Button_ChangeConsent", screens[0]);
            Assert.Contains("OpenURL market://search?q=pub:Example Studio", output);
            Assert.Contains("OpenURL market://details?id=com.examplestudio.jigsawmaster&referrer=utm_source%3Drategame", output);
            // Right after closing the settings, puzzle 0's setup already uses the chosen
            // language's text and skin 1's star icon.
            Assert.Contains("Text Text_SliceSize: 4 x 4 조각", screens[1]);
            Assert.Contains("Image Image_Star_0 swapped to icon_star", screens[1]);

            // A new run on the same data, to see what was kept: the title, then the settings, then
            // skin 0 chosen again before the notice.
            output = game.Play("wait 5", "show", "tap 640 360", "wait 3", "tap Button_Option_Main", "wait 1", "show", "tap Button_Skin_0",
                "tap Button_Close_Setting", "wait 1", "tap Button_Notice", "wait 1", "show");
            screens = Game_Play.Screens(output);
            // The title already speaks the saved language before any menu opens.
            Assert.Contains("Text Text_Login_Continue: 계속하려면 탭하세요", screens[0]);
            Assert.Contains("Dropdown DropDown_Language = 1 한국어", screens[1]);
            Assert.Contains("Slider Slider_BGM = 0.4", screens[1]);
            Assert.Contains("Slider Slider_Effect = 0.5", screens[1]);
            Assert.Contains("Toggle Toggle_FloatingEffect = off", screens[1]);
            Assert.Contains("Image Image_Skin_Selected swapped to icon_check", screens[1]);
            Assert.Contains("Sound BGM_0 volume 0.4", screens[1]);
            Assert.DoesNotContain("swapped to", screens[2]);     // back to the default skin: also the popup background, hidden then
        }
    }

    [Fact]
    public void J16_An_EEA_Player_Gets_The_Consent_Form_And_Non_Personalized_Ads()
    {
        using (Game_Play game = new Game_Play())
        {
            // The host receives the consent state as this comma-separated value.
            game.Settings["JIGSAW_CONSENT"] = "None,true,NON_PERSONALIZED";
            string output = game.Play(From_Menu(new[] { "tap Button_Option_Main", "wait 1", "show", "tap Button_ChangeConsent", "wait 1",
                "tap Button_Close_Setting", "wait 1" }.Concat(Spend_All).Concat(new[] { "tap Control_Category(Clone)#0", "wait 1",
                "tap Puzzle_ImageList_000013", "wait 1", "tap Button_Yes", "wait 1" }).ToArray()));
            Assert.Contains("Button Button_ChangeConsent", Game_Play.Screens(output)[0]);
            // Exactly one form with this result is printed before the first screen. The other of
            // the two forms counted next comes after Button_ChangeConsent.
            Assert.Single(Regex.Matches(output.Substring(0, output.IndexOf("--- screen")), "consent form: NON_PERSONALIZED,true\n"));
            Assert.Equal(2, Regex.Matches(output, "consent form: ").Count);
            // The chosen status is saved in userinfo.json as the enum's integer value.
            Assert.Equal((int)ConsentStatus.NON_PERSONALIZED, (int)JObject.Parse(game.File_Text("userinfo.json"))["ConsentStatus"]);
            // After Spend_All, puzzle 13 brings the reward video, which is logged as
            // non-personalized.
            Assert.Contains("ad reward video shown (non-personalized)", output);
        }
    }

    [Fact]
    public void J17_Each_Screen_Fades_In_Its_Music_And_Effects_Play_At_Their_Volume()
    {
        using (Game_Play game = new Game_Play())
        {
            // wait 0.6 after leaving the title catches two tracks in mid-switch. The later show
            // after Button_Start and wait 0.5 catches the switch to the stage music.
            string output = game.Play("wait 2", "show", "wait 3", "tap 640 360", "wait 0.6", "show", "wait 2", "tap Button_Close", "wait 1",
                "tap Button_Option_Main", "wait 1", "slide Slider_Effect 0.5", "show", "slide Slider_Effect 0", "slide Slider_BGM 0.4", "wait 1.1",
                "tap Button_Theme", "show", "tap Button_Close_Setting", "wait 1", "tap Control_Category(Clone)#0", "wait 1",
                "tap Puzzle_ImageList_000000", "wait 1", "tap Button_Start", "wait 0.5", "show", "wait 1", "show");
            string[] screens = Game_Play.Screens(output);
            Assert.Contains("Sound BGM_3 volume 1", screens[0]);
            // Both tracks are listed at fractional volumes while the music changes.
            Assert.Matches(@"Sound BGM_0 volume 0\.\d+\nSound BGM_3 volume 0\.\d+", screens[1]);
            // The effect plays at 0.5, the slider value set just before.
            Assert.Contains("Sound Effect_8 volume 0.5", screens[2]);
            // With the effect slider at 0, no effect sound is listed.
            Assert.DoesNotContain("Sound Effect_", screens[3]);
            Assert.Contains("Sound BGM_0 volume 0.4", screens[3]);
            // Half a second into the stage, BGM_0 and a stage track from BGM_2 to BGM_10 overlap.
            // A second later only the stage track is left, at the 0.4 set earlier.
            Assert.Matches(@"Sound BGM_0 volume 0\.\d+\nSound BGM_([2-9]|10) volume 0\.\d+", screens[4]);
            Assert.Matches(@"Sound BGM_([2-9]|10) volume 0.4\d?\n", screens[5]);
            Assert.DoesNotContain("Sound BGM_0", screens[5]);
        }

        // on the engine stand-in: a switch without a fade, an effect of none with a delay
        Game_Engine.Reset();
        Game_Engine.Make<Document>("Document");
        Manager_Sound sound = Game_Engine.Make<Manager_Sound>("Manager_Sound");
        sound.BGMs.Add(Game_Engine.Make<UnityEngine.AudioSource>("BGM_0"));
        sound.BGMs.Add(Game_Engine.Make<UnityEngine.AudioSource>("BGM_1"));
        // A fade time of 0 switches at once: after one frame BGM_0 has stopped and BGM_1 plays at
        // full volume.
        sound.Play_BGM(0, 0f);
        sound.Play_BGM(1, 0f);
        Game_Engine.Frames(1);
        Assert.False(sound.BGMs[0].isPlaying);
        Assert.True(sound.BGMs[1].isPlaying);
        Assert.Equal(1f, sound.BGMs[1].volume);
        // An effect of None with a delay must return without throwing; no assertion follows.
        sound.Play_Effect(SOUND_EFFECT.None, 0.5f);
    }

    [Fact]
    public void J18_Native_Ads_Replace_The_Promotion_And_An_Interstitial_Comes_When_Due()
    {
        using (Game_Play game = new Game_Play())
        {
            // A first run creates userinfo.json. Admob_Game_Count is then raised to 2 by hand,
            // after which one interstitial is expected and the count is expected back at 0.
            game.Play(From_Menu());
            string file = Path.Combine(game.Data, "userinfo.json");
            JObject info = JObject.Parse(File.ReadAllText(file));
            info["Admob_Game_Count"] = 2;
            File.WriteAllText(file, info.ToString());

            // Escape on the main menu shows a screen carrying a native ad; Button_Banner follows
            // its link and Button_No closes it. The game is then started and paused with Escape.
            string output = game.Play("wait 5", "tap 640 360", "wait 1", "key Escape", "wait 0.5", "show", "tap Button_Banner", "wait 3", "show",
                "tap Button_No", "wait 1", "tap Control_Category(Clone)#0", "wait 1", "tap Puzzle_ImageList_000000", "wait 1", "tap Button_Start",
                "wait 4", "show", "key Escape", "wait 1", "show");
            string[] screens = Game_Play.Screens(output);
            Assert.Contains("Text Text_AppName: Mahjong Master\nText Text_AppDesc: Play our other game\nImage Image_Action\nButton Button_Banner", screens[0]);
            Assert.Contains("OpenURL market://details?id=com.velvobex.mahjongmaster&referrer=utm_source=jigsawpuzzlemaster&utm_campaign=Native_Advanced_Exit", output);
            // Three seconds after the banner tap, the promotion is gone and two native ad images
            // stand in its place.
            Assert.DoesNotContain("Mahjong Master", screens[1]);
            Assert.DoesNotContain("Button_Banner", screens[1]);
            Assert.Equal(2, Regex.Matches(screens[1], "Image Image_Action").Count);
            // The interstitial shows exactly once over the whole run.
            Assert.Single(Regex.Matches(output, "ad interstitial shown"));
            Assert.Contains("analytics Game_Start Category=0 Puzzle=0", output);     // the closed ad reached the stage: the game goes on
            // During play no native ad image shows; the pause screen has one.
            Assert.DoesNotContain("Image_Action", screens[2]);
            Assert.Contains("Button Button_Resume\n", screens[3]);
            Assert.Contains("Image Image_Action", screens[3]);
            // The counter is back at 0 once the interstitial has shown.
            Assert.Equal(0, (int)JObject.Parse(File.ReadAllText(file))["Admob_Game_Count"]);
        }
    }

    [Fact]
    public void J19_A_Play_Session_Logs_Its_Events_With_Their_Parameters()
    {
        using (Game_Play game = new Game_Play())
        {
            // Spend_All has unlocked puzzle 12, so tapping it opens its setup directly. The game
            // is paused, left for the main menu and resumed with Button_PlayPrevGame.
            string output = game.Play(From_Menu(Spend_All.Concat(new[] { "tap Control_Category(Clone)#0", "wait 1", "tap Puzzle_ImageList_000012",
                "wait 1", "tap Button_Start", "wait 4", "key Escape", "wait 1", "tap Button_MainMenu", "wait 3", "tap Button_PlayPrevGame" }).ToArray()));
            // The player's id is the name of the property under U that holds the user object.
            string id = ((JProperty)game.User().Parent).Name;
            string[] lines = output.Split('\n').Where(l => l.StartsWith("analytics ")).ToArray();
            string[] expected =
            {
                "analytics screen_view screen=Title",
                "analytics set_user_property LoginProvider=Anomy",
                "analytics login sign_up_method=Anomy",
                "analytics set_user_id id=" + id,
                "analytics screen_view screen=Menu class=Main",
                "analytics view_item_list item_category=0",
                "analytics Puzzle_Open Category=0 Puzzle=12",
                "analytics Open_Category_00 Index=12 Percent=31.25",
                "analytics screen_view screen=Menu class=Setting Puzzle",
                "analytics screen_view screen=Game class=Loading",
                "analytics select_content Category=0 Puzzle=12 Slice=4 From=Category",
                "analytics Game_Start Category=0 Puzzle=12 Slice=4 From=Category",
                "analytics screen_view screen=Game class=Pause",
                "analytics Game_Load Category=0 Puzzle=12 Slice=4 Time=",
            };
            // An in-order subsequence match: each expected prefix must be found after the one
            // before it, with other analytics lines allowed in between. n counts the matches.
            int n = 0;
            foreach (string line in lines)
                if (n < expected.Length && line.StartsWith(expected[n]))
                    n++;
            // On failure, the message names the first unmatched line and lists every analytics
            // line that was printed.
            Assert.True(n == expected.Length, "missing or out of order: " + (n < expected.Length ? expected[n] : "") + "\n" + string.Join("\n", lines));
            // The ALL category percentage is only checked for starting with a digit.
            Assert.Matches(@"analytics Open_Category_ALL Percent=\d", output);
        }
    }
}
