/*
 * Drives the game end to end with Game_Play scripts of waits, taps and shows, and checks both the
 * captured screen text and the firebase-db.json file in the game's data folder. Seed, Save and
 * Set_Statistics edit that JSON between runs, so the next Play starts from the altered server
 * state. Last_Screen and Items pick the asserted parts out of the screen dumps. The last two tests
 * and J4_Streak instead build a signed-in DB_User in process with Signed_In_User, call its methods
 * inside Engine.Run, and read server values back with Value.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Firebase.Database;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// J3 Facebook, J4 daily reward, J5 main menu, J7 unlock, J8's coins, J20 quest data; the game server's rules under them.
public class Tests_Server
{
    /// <summary>
    /// Script prefix shared by most tests: the waits let the title load, and the tap at the screen
    /// centre passes its "Tap to continue" prompt. Game_Play.With appends further commands after
    /// it.
    /// </summary>
    static readonly string[] To_Menu = { "wait 5", "tap 640 360", "wait 5" };

    static void Save(Game_Play game, JObject db)
    {
        // Overwrites the whole DB file, so callers first load it with game.Db or Seed, edit the
        // JObject, and pass it back; the next Play run sees the edited state.
        File.WriteAllText(Path.Combine(game.Data, "firebase-db.json"), db.ToString());
    }

    static JObject Seed()
    {
        // Returns a fresh copy of the seed DB from the stubs folder, for tests that need the
        // starting server data rather than what an earlier run wrote.
        return JObject.Parse(File.ReadAllText(Path.Combine(Game_Play.Root, "stubs", "firebase", "seed.json")));
    }

    // Changes the only user's statistics (US) in the DB file before the next run.
    static void Set_Statistics(Game_Play game, object values)
    {
        // Merge overwrites only the keys given and keeps the other US fields, so new { HC = 0 }
        // changes that one value alone.
        JObject db = game.Db();
        ((JObject)Game_Play.User(db)["US"]).Merge(JObject.FromObject(values));
        Save(game, db);
    }

    static long Ms(DateTime local)
    {
        // A DateTime of Local or Unspecified kind is read as local time, so the result is the Unix
        // millisecond timestamp of that local moment.
        return new DateTimeOffset(local).ToUnixTimeMilliseconds();
    }

    // What the screen shows of each element NAME (up to the next button).
    static string[] Items(string screen, string name)
    {
        // Splits on the element's button line, drops the text before the first match, and cuts
        // each chunk at the next button. For example, "Button A\nImage X\nButton B" with name A
        // gives one item, "Image X\n".
        return screen.Split("Button " + name + "\n").Skip(1).Select(s => s.Split("Button ")[0]).ToArray();
    }

    [Fact]
    public void J3_Facebook_Without_A_User_Fails_On_The_Title()
    {
        using (Game_Play game = new Game_Play())
        {
            // With no JIGSAW_FACEBOOK setting the Facebook login fails, the title stays, and the
            // guest button is still offered.
            string output = game.Play("wait 0.1", "tap Button_Facebook", "wait 5", "show");
            Assert.Contains("Text Text_LoginStatus: Facebook Login Fail", Game_Play.Last_Screen(output));
            Assert.Contains("Button Button_Guest\n", Game_Play.Last_Screen(output));
            Assert.DoesNotContain("Tap to continue", output);
        }
    }

    [Fact]
    public void J3_New_Facebook_User_700_Then_A_Guest_Linking_It_Restores_It()
    {
        using (Game_Play game = new Game_Play())
        {
            // Comma-separated Facebook identity for the run; the later asserts find the id in
            // UI/ID and the name in UI/N.
            game.Settings["JIGSAW_FACEBOOK"] = "fb1,Kim,kim@example.com";
            game.Play("wait 0.1", "tap Button_Facebook", "wait 5");
            JObject user = Game_Play.User(game.Db());
            // A Facebook user new to the DB starts with 700 in US/HC.
            Assert.Equal(700, (int)user["US"]["HC"]);
            Assert.Equal("Kim", (string)user["UI"]["N"]);

            // Second run: a guest reaches the menu, closes the daily popup and links the same
            // Facebook account. Because that account already has data, a restore popup appears and
            // the menu shows the account's coins and name instead of the guest's.
            string output = game.Play("wait 0.1", "tap Button_Guest", "wait 5", "tap 640 360", "wait 5", "tap Button_Close", "wait 1",
                "tap Button_LoginFacebook", "wait 1", "tap Button_Yes", "wait 3", "show");
            string screen = Game_Play.Last_Screen(output);
            Assert.Contains("Text Text_Popup_Title: Account Restore", screen);
            Assert.Contains("Text Text_HaveCoin: 700", screen);
            Assert.Contains("Text Text_UserName: Kim", screen);
        }
    }

    [Fact]
    public void J3_Guest_Linking_Facebook_Gets_500_Once()
    {
        using (Game_Play game = new Game_Play())
        {
            game.Settings["JIGSAW_FACEBOOK"] = "fb1,Kim,kim@example.com";
            // The three shows capture the link prompt with its No button, the 500 reward popup,
            // and the menu afterwards.
            string output = game.Play(Game_Play.With(To_Menu, "tap Button_Close", "wait 1", "tap Button_LoginFacebook", "wait 1", "show",
                "tap Button_Yes", "wait 3", "show", "tap Button_Yes", "wait 2", "show"));
            // screens[0] is the output before the first show; each later element is the dump of
            // one show.
            string[] screens = output.Split("--- screen");
            Assert.Contains("Button Button_No", screens[1]);
            Assert.Contains("Text Text_Popup_Desc: 500", screens[2]);
            // The guest's 300 on the menu (as J5 checks) plus the 500 link reward gives 800.
            Assert.Contains("Text Text_HaveCoin: 800", screens[3]);
            JObject user = Game_Play.User(game.Db());
            Assert.Equal("fb1", (string)user["UI"]["ID"]);
            Assert.True((bool)user["US"]["GLR"]);

            // A second run the same day must not pay the link reward again: GLR stays set and HC
            // stays at 800.
            output = game.Play(Game_Play.With(To_Menu, "show"));
            Assert.DoesNotContain("Text_Popup_Desc: 500", output);
            Assert.Contains("Text Text_HaveCoin: 800", Game_Play.Last_Screen(output));
            Assert.Equal(800, (int)Game_Play.User(game.Db())["US"]["HC"]);
        }
    }

    [Fact]
    public void J4_Second_Day_In_A_Row_Pays_150_With_One_Day_Checked()
    {
        using (Game_Play game = new Game_Play())
        {
            // The first run creates the guest; the statistics are then edited so the next login
            // falls on the day after a single logged-in day.
            game.Play("wait 5");
            Set_Statistics(game, new { LT = Ms(DateTime.Now.AddDays(-1)), CL = 1 });
            string screen = Game_Play.Last_Screen(game.Play(Game_Play.With(To_Menu, "show")));
            // The guest's 200 plus the 150 second-day payment gives 350, with one check mark for
            // the earlier day, and CL advances from 1 to 2.
            Assert.Contains("Text Text_HaveCoin: 350", screen);
            Assert.Single(Regex.Matches(screen, "Image Image_Check\\(Clone\\)"));
            Assert.Contains("Button Button_Close", screen);
            Assert.Equal(2, (int)Game_Play.User(game.Db())["US"]["CL"]);
        }
    }

    [Fact]
    public void J5_Main_Menu_Categories_Favourites_Recommended_Coins_And_Notice()
    {
        using (Game_Play game = new Game_Play())
        {
            string output = game.Play(Game_Play.With(To_Menu, "tap Button_Close", "wait 1", "show", "tap Button_Notice", "wait 1", "show"));
            string menu = output.Split("--- screen")[1];
            // Each category's text runs up to the next button, so Icon_New can be checked per
            // category.
            string[] categories = Items(menu, "Control_Category(Clone)");
            Assert.Equal(12, categories.Length);
            Assert.Equal(new[] { 0, 4, 8 }, Enumerable.Range(0, 12).Where(i => categories[i].Contains("Image Icon_New")));   // more puzzles than seen
            // The favourites row must hold puzzles 000000 to 000003.
            for (int i = 0; i < 4; i++)
                Assert.Contains("Button Puzzle_ImageList_00000" + i, menu);
            // The recommended title must be followed directly by a button for some six-digit
            // puzzle.
            Assert.Matches("Text Text_Title: Recommended Puzzle\nButton Puzzle_ImageList_\\d{6}", menu);
            Assert.Contains("Text Text_HaveCoin: 300", menu);
            string notice = Game_Play.Last_Screen(output);
            Assert.Contains("Text Text_Popup_Desc: Welcome to Jigsaw Puzzle Master!", notice);
            Assert.DoesNotContain("Button Button_Yes", notice);

            JObject db = game.Db();
            // Raising SI/GV changes the notice: it gains a Yes button, tapping Yes opens a store
            // URL, and US/RN becomes 1.
            db["SI"]["GV"] = 132;
            Save(game, db);
            output = game.Play(Game_Play.With(To_Menu, "tap Button_Notice", "wait 1", "show", "tap Button_Yes", "wait 1"));
            Assert.Contains("Button Button_Yes", Game_Play.Last_Screen(output));
            Assert.Contains("OpenURL market://details?id=com.examplestudio.jigsawmaster", output);
            Assert.Equal(1, (int)Game_Play.User(game.Db())["US"]["RN"]);
        }
    }

    [Fact]
    public void J7_Unlock_Takes_300_Coins_With_Less_The_Video_Offer()
    {
        using (Game_Play game = new Game_Play())
        {
            // With the menu's 300 coins, locked puzzle 000004 is bought by its Yes. That spends
            // all 300, so locked puzzle 000005 shows no unlock popup, only an offer with a Close
            // button.
            string output = game.Play(Game_Play.With(To_Menu, "tap Button_Close", "wait 1", "tap Control_Category(Clone)#0", "wait 1",
                "tap Puzzle_ImageList_000004", "wait 1", "show", "tap Button_Yes", "wait 2", "show", "tap Puzzle_ImageList_000005", "wait 1", "show"));
            string[] screens = output.Split("--- screen");
            Assert.Contains("Text Text_Popup_Title: Unlock Puzzle", screens[1]);
            Assert.Contains("Icon_Lock", Items(screens[1], "Puzzle_ImageList_000004")[0]);
            Assert.DoesNotContain("Icon_Lock", Items(screens[2], "Puzzle_ImageList_000004")[0]);
            Assert.DoesNotContain("Unlock Puzzle", screens[3]);
            Assert.Contains("Button Button_Close", screens[3]);
            JObject user = Game_Play.User(game.Db());
            Assert.Equal(0, (int)user["US"]["HC"]);
            // The unlock is saved as true under GS/CA/00/000004/I/O.
            Assert.True((bool)user["GS"]["CA"]["00"]["000004"]["I"]["O"]);
        }
    }

    [Fact]
    public void J8_Each_Reward_Video_Pays_200_Once()
    {
        using (Game_Play game = new Game_Play())
        {
            game.Play("wait 5");
            // HC is set to 0 so that tapping a locked puzzle leads to the video offer instead of
            // the coin unlock.
            Set_Statistics(game, new { HC = 0 });
            // Two locked puzzles, each offer accepted once: 0 + 200 + 200 = 400. The first show
            // captures the 200 popup.
            string output = game.Play(Game_Play.With(To_Menu, "tap Control_Category(Clone)#0", "wait 1", "tap Puzzle_ImageList_000004", "wait 1",
                "tap Button_Yes", "wait 3", "show", "tap Button_Close", "wait 2", "tap Puzzle_ImageList_000005", "wait 1",
                "tap Button_Yes", "wait 3", "tap Button_Close", "wait 2", "tap Button_Back_List", "wait 1", "show"));
            Assert.Contains("Text Text_Popup_Desc: 200", output.Split("--- screen")[1]);
            Assert.Contains("Text Text_HaveCoin: 400", Game_Play.Last_Screen(output));
            Assert.Equal(400, (int)Game_Play.User(game.Db())["US"]["HC"]);
        }
    }

    [Fact]
    public void J20_Quest_Data_Fetched_Only_When_The_Versions_Differ()
    {
        using (Game_Play game = new Game_Play())
        {
            JObject db = Seed();
            db["SI"]["QV"] = 0;     // as saved by a fresh install
            Save(game, db);
            // With QV at 0, the run writes no questdata.dat.
            game.Play("wait 5");
            Assert.False(File.Exists(Path.Combine(game.Data, "questdata.dat")));

            db = game.Db();
            // After QV moves to 2, the next run saves quest data to questdata.dat.
            db["SI"]["QV"] = 2;
            Save(game, db);
            game.Play("wait 5");
            Assert.True(File.Exists(Path.Combine(game.Data, "questdata.dat")));
        }
    }

    [Fact]
    public void Old_DB_User_Is_Copied_At_Login()
    {
        using (Game_Play game = new Game_Play())
        {
            // auth.json makes the next run sign in as old1, whose data exists only under
            // real/Users with long field names.
            File.WriteAllText(Path.Combine(game.Data, "auth.json"), "{ \"Current\": \"old1\", \"Anonymous\": \"old1\" }");
            JObject db = Seed();
            db["real"] = JObject.Parse(@"{ ""Users"": { ""old1"": {
                ""User_Info"": { ""Email"": """", ""Create_TimeStamp"": 1500000000000, ""ID"": ""old1"", ""Name"": ""Guest"", ""Provider"": ""Anomy"", ""UnRegist"": false },
                ""User_Statistics"": { ""Have_Coin"": 1234, ""Login_Count"": 40, ""Play"": 12, ""Last_Login_Day_TimeStamp"": 1500000000000 },
                ""Game_Statistics"": { ""Category"": { ""00"": { ""000004"": { ""Info"": { ""Open"": true }, ""Slice"": { ""04"": { ""BestTime"": 30.5 } } } } } } } } }");
            Save(game, db);
            // The copy maps long names to short keys, as the asserts show: Have_Coin to HC,
            // Login_Count to LC (40 becomes 41 with this login), Play to P, Create_TimeStamp to
            // CT, Open to I/O and BestTime to SL/04/R.
            string output = game.Play(Game_Play.With(To_Menu, "show"));
            // 1,334 is 1234 plus 100, the amount J4_Streak shows for CL 1, since the old last
            // login is long past.
            Assert.Contains("Text Text_HaveCoin: 1,334", Game_Play.Last_Screen(output));
            JObject user = Game_Play.User(game.Db());
            Assert.Equal(41, (int)user["US"]["LC"]);
            Assert.Equal(12, (int)user["US"]["P"]);
            Assert.Equal(1500000000000, (long)user["UI"]["CT"]);
            Assert.True((bool)user["GS"]["CA"]["00"]["000004"]["I"]["O"]);
            Assert.Equal(30.5, (double)user["GS"]["CA"]["00"]["000004"]["SL"]["04"]["R"]);

            // Without game statistics: the statistics are written whole, then the old user goes.
            File.WriteAllText(Path.Combine(game.Data, "auth.json"), "{ \"Current\": \"old2\", \"Anonymous\": \"old2\" }");
            db = game.Db();
            db["real"]["Users"]["old2"] = JObject.Parse(@"{ ""User_Info"": { ""Email"": """", ""ID"": ""old2"", ""Name"": ""Guest"", ""Provider"": ""Anomy"", ""UnRegist"": false },
                ""User_Statistics"": { ""Have_Coin"": 50, ""GetLinkReward"": true, ""Create_DateTime_TimeStamp"": 1500000000000 } }");
            Save(game, db);
            game.Play("wait 5");
            db = game.Db();
            // GetLinkReward lands as GLR and Create_DateTime_TimeStamp as CT under the new U/old2
            // entry.
            Assert.True((bool)db["U"]["old2"]["US"]["GLR"]);
            Assert.Equal(1500000000000, (long)db["U"]["old2"]["US"]["CT"]);
            Assert.Null(db["real"]["Users"]["old2"]);
        }
    }

    // A login a year (and a day) after the last one: a new day, a new month, the streak broken.
    [Fact]
    public void Day_And_Month_First_Across_A_Year()
    {
        using (Game_Play game = new Game_Play())
        {
            game.Play("wait 5");
            // Noon on today's day of year, one year back: January 1 plus DayOfYear - 1 days.
            DateTime lastYear = new DateTime(DateTime.Today.Year - 1, 1, 1, 12, 0, 0).AddDays(DateTime.Today.DayOfYear - 1);
            // LT, MT and CT all take that moment, with CL 3 and DC 5. The login then raises DC to
            // 6, restarts CL at 1, and sets MT to a time after today began.
            Set_Statistics(game, new { LT = Ms(lastYear), MT = Ms(lastYear), CL = 3, DC = 5, CT = Ms(lastYear) });
            Assert.Contains("analytics set_user_property StartDays=S360", game.Play("wait 5"));
            JObject us = (JObject)Game_Play.User(game.Db())["US"];
            Assert.Equal(6, (int)us["DC"]);
            Assert.Equal(1, (int)us["CL"]);
            Assert.True((long)us["MT"] > Ms(DateTime.Today));

            // A gap of a year and a day also resets CL from 3 to 1.
            Set_Statistics(game, new { LT = Ms(lastYear.AddDays(-1)), CL = 3 });
            game.Play("wait 5");
            Assert.Equal(1, (int)Game_Play.User(game.Db())["US"]["CL"]);
        }
    }

    // In-process: a user signed in on the DB stand-in (no server info read), with the coins the server holds.
    static DB_User Signed_In_User(int nCoins)
    {
        Game_Engine.Reset();
        DB_User user = new DB_User();
        Engine.Run(() =>
        {
            GameObject obj = new GameObject("Manager_GameDB");
            obj.SetActive(false);
            user.Init(obj.AddComponent<Manager_GameDB>(), "u1");
            user.DBRef = user.Manager.RootRef.Child("U/u1");
            // The server's coin count is written before Set_DatabaseReference, so the server can
            // hold nCoins while the local statistics say something else, as the abort test needs.
            user.DBRef.Child("US/HC").SetValueAsync(nCoins);
            user.Set_DatabaseReference();
        });
        return user;
    }

    static long Value(string path)
    {
        // Reads one server value by blocking on the task's Result and converts it with
        // DBUtil.ParseLong.
        return GameDB.DBUtil.ParseLong(FirebaseDatabase.DefaultInstance.RootReference.Child(path).GetValueAsync().Result.Value);
    }

    [Fact]
    public void J4_Streak_Pays_100_150_200_250_400_Then_Again()
    {
        DB_User user = Signed_In_User(0);
        // CL 1 to 5 pay rising amounts, and CL 6 pays the same as CL 1.
        int[] pays = { 100, 150, 200, 250, 400, 100 };
        for (int i = 0; i < pays.Length; i++)
        {
            // Each payment is measured as the change in US/HC around a single call.
            long before = Value("U/u1/US/HC");
            Engine.Run(() =>
            {
                user.User_Statistics.CL = i + 1;
                user.Get_Reward_Week_Continuous_Login();
            });
            Assert.Equal(pays[i], Value("U/u1/US/HC") - before);
        }
    }

    // The device saw 300 coins, the server holds 50 (spent elsewhere): unlock and photo puzzle abort, nothing changes.
    [Fact]
    public void Coin_Transactions_Abort_When_The_Server_Has_Too_Few()
    {
        DB_User user = Signed_In_User(50);
        Engine.Run(() =>
        {
            // The local HC says 300 while the server holds 50, so both spends look affordable on
            // the device.
            user.User_Statistics.HC = 300;
            user.UseCoin_OpenPuzzle(user.Game_Statistics.GetCategory(0).GetPuzzle(4));
            user.UseCoin_CreatePuzzle();
        });
        // Two frames pass before the server values are read.
        Game_Engine.Frames(2);
        Assert.Equal(50, Value("U/u1/US/HC"));
        // Neither OP nor CP rose, and no GS data was written, so no puzzle was opened.
        Assert.Equal(0, Value("U/u1/US/OP") + Value("U/u1/US/CP"));
        Assert.Null(FirebaseDatabase.DefaultInstance.RootReference.Child("U/u1/GS").GetValueAsync().Result.Value);
    }
}
