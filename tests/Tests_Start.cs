/*
 * Runs the game from a fresh start with Game_Play scripts and checks the title screen, the guest
 * login stored in the DB file, downloaded thumbnails, and the order of a category's puzzle list.
 * Each show adds a screen dump to the output, and the tests split or cut the output at "---
 * screen" markers.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

// J1 title, J2 guest login: the program as a player starts it.
public class Tests_Start
{
    [Fact]
    public void J1_Title_Shows_Version_And_Downloads_Missing_Thumbnails()
    {
        using (Game_Play game = new Game_Play())
        {
            string output = game.Play("wait 1", "show", "wait 4", "show");
            // Everything before the last dump, that is the title at one second, where progress is
            // shown as a percentage.
            string first = output.Substring(0, output.LastIndexOf("--- screen"));
            Assert.Matches(@"Text Text_Progress: \d+%", first);
            Assert.Contains("Text Text_Version: v1.3.1", Game_Play.Last_Screen(output));
            // Thumbnails 000004 and 110011 are written to the data folder; 000000 is not.
            Assert.True(File.Exists(Path.Combine(game.Data, "256_000004.jpg")));
            Assert.True(File.Exists(Path.Combine(game.Data, "256_110011.jpg")));
            Assert.False(File.Exists(Path.Combine(game.Data, "256_000000.jpg")));
        }
    }

    [Fact]
    public void J1_Without_Content_Server_Network_Error_And_A_Tap_Retries()
    {
        // Game_Play(false) runs without the content server. Each tap on the error screen retries,
        // and after the retries the message turns into the network check text.
        using (Game_Play game = new Game_Play(false))
        {
            string output = game.Play("wait 8", "show", "tap 640 360", "wait 8", "tap 640 360", "wait 8", "show");
            Assert.Contains("Network Error. Need Connect to Internet. Tap to restart", output);
            Assert.Contains("Network Error. Check your network state", Game_Play.Last_Screen(output));
        }
    }

    [Fact]
    public void J2_New_Guest_Then_Returning_Guest()
    {
        using (Game_Play game = new Game_Play())
        {
            string output = game.Play("wait 5", "show");
            Assert.Contains("Text Text_Login_Continue: Tap to continue", Game_Play.Last_Screen(output));
            JObject user = game.User();
            // A new guest starts with HC 200 and LC 1.
            Assert.Equal(200, (int)user["US"]["HC"]);
            Assert.Equal(1, (int)user["US"]["LC"]);
            string id = (string)user["UI"]["ID"];

            output = game.Play("wait 5", "tap 640 360", "wait 3", "show");
            Assert.Contains("Text Text_HaveCoin: 200", Game_Play.Last_Screen(output));
            user = game.User();
            // The returning run keeps the same ID, counts LC 2, and sets DC to 1.
            Assert.Equal(2, (int)user["US"]["LC"]);
            Assert.Equal(1, (int)user["US"]["DC"]);
            Assert.Equal(id, (string)user["UI"]["ID"]);
        }
    }

    [Fact]
    public void J6_Category_Lists_Open_Then_New_Then_By_Index_Locked_Ones_Marked_And_Back_Returns()
    {
        using (Game_Play game = new Game_Play())
        {
            string output = game.Play("wait 5", "tap 640 360", "wait 3", "tap Button_Close", "wait 2",
                "tap Control_Category(Clone)#0", "wait 1", "show", "tap Button_Back_List", "wait 1", "show");
            string list = output.Substring(0, output.LastIndexOf("--- screen"));
            string[] order = Regex.Matches(list, @"Button Puzzle_ImageList_0000(\d\d)").Select(m => m.Groups[1].Value).ToArray();
            // Puzzles 00–03 come first, then 12–15, then the rest by index.
            Assert.Equal(new[] { "00", "01", "02", "03", "12", "13", "14", "15", "04", "05", "06", "07", "08", "09", "10", "11" }, order);
            Assert.DoesNotContain("Icon_Lock", list.Substring(0, list.IndexOf("Puzzle_ImageList_000012")));
            // Together with the check above, the 12 locks fall on every entry from 000012 on.
            Assert.Equal(12, Regex.Matches(list, "Image Icon_Lock\n").Count);
            // Back returns to the menu with its 12 categories.
            Assert.Equal(12, Regex.Matches(Game_Play.Last_Screen(output), @"Button Control_Category\(Clone\)").Count);
        }
    }
}
