/*
 * End-to-end tests of play on the board, mostly with puzzle 030001 cut 4 x 4, plus two in-process
 * checks. At each `show` the host lists every piece with its position and its home, and Pieces
 * parses that into Piece records. The tests then compute drags from those coordinates. A new
 * guest's first game scatters its pieces the same way on every run, so Fresh plays it once and
 * keeps the layout. Scout replays commands on a copy of a game's data when the layout depends on
 * earlier play. Slice, the x distance between neighbouring homes, serves as the offset between
 * joined pieces.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// J9 setup, J10 play, J11 tools, J12 pause, J13 clear, J14 resume; the board's rules: snapping, groups, links at load.
public class Tests_Play
{
    /// <summary>
    /// At is where the piece lies now, Place where it belongs, and Placed whether the screen marked
    /// it placed.
    /// </summary>
    internal class Piece
    {
        public Vector2 At, Place;
        public bool Placed;
    }

    /// <summary>
    /// From a new guest to puzzle 030001's setup in category 3. Start adds Button_Start and six
    /// seconds for the board to appear.
    /// </summary>
    static readonly string[] To_Puzzle = { "wait 5", "tap 640 360", "wait 3", "tap Button_Close", "wait 2",
        "tap Control_Category(Clone)#3", "wait 1", "tap Puzzle_ImageList_030001", "wait 2" };
    static readonly string[] Start = Game_Play.With(To_Puzzle, "tap Button_Start", "wait 6");
    /// <summary>
    /// Filled once by the first test that needs it and reused by every later one. Tests run one at
    /// a time, so it is never filled twice at once.
    /// </summary>
    static Dictionary<string, Piece> s_Fresh = null;

    /// <summary>
    /// Piece names exactly as the host prints them. x is the column, growing to the right; y is the
    /// row, growing downward, since a larger y lies one slice lower on screen.
    /// </summary>
    static string T(int x, int y)
    {
        return string.Format("Tille {0}, {1}", x, y);
    }

    static string Drag(Vector2 from, Vector2 to)
    {
        // The invariant culture keeps a dot as the decimal mark whatever the machine's locale.
        return string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {2} {3}", from.x, from.y, to.x, to.y);
    }

    static float F(Match m, int n)
    {
        return float.Parse(m.Groups[n].Value, CultureInfo.InvariantCulture);
    }

    // The pieces of the last screen in output.
    static Dictionary<string, Piece> Pieces(string output)
    {
        Dictionary<string, Piece> pieces = new Dictionary<string, Piece>();
        // Only text after the last marker is searched; with no marker, LastIndexOf gives -1 and
        // the whole output is used. Each line gives the name, x and y, the home's x and y, and an
        // optional placed flag. \r? allows Windows line ends.
        foreach (Match m in Regex.Matches(output.Substring(output.LastIndexOf("--- screen") + 1), @"^Piece (Tille \d+, \d+) at (\S+) (\S+) place (\S+) (\S+)( placed)?\r?$", RegexOptions.Multiline))
            pieces[m.Groups[1].Value] = new Piece { At = new Vector2(F(m, 2), F(m, 3)), Place = new Vector2(F(m, 4), F(m, 5)), Placed = m.Groups[6].Success };
        return pieces;
    }

    // Where a new guest's first 4 x 4 game scatters its pieces (every run repeats).
    static Dictionary<string, Piece> Fresh()
    {
        // The first caller pays for one extra run. The layout cannot depend on other tests because
        // every Game_Play starts from an empty folder.
        if (s_Fresh == null)
            using (Game_Play scout = new Game_Play())
                s_Fresh = Pieces(scout.Play(Game_Play.With(Start, "show")));
        return s_Fresh;
    }

    // Where these commands leave the pieces, played on a copy of the game's data.
    internal static Dictionary<string, Piece> Scout(Game_Play game, string[] commands)
    {
        using (Game_Play scout = new Game_Play())
        {
            // The scout starts from the same saved files as the real game, while the real game's
            // folder stays untouched.
            foreach (string file in Directory.GetFiles(game.Data))
                File.Copy(file, Path.Combine(scout.Data, Path.GetFileName(file)), true);
            return Pieces(scout.Play(Game_Play.With(commands, "show")));
        }
    }

    static float Slice(Dictionary<string, Piece> pieces)
    {
        // The home x distance between columns 1 and 0: one piece's width on screen, which changes
        // with zoom.
        return pieces[T(1, 0)].Place.x - pieces[T(0, 0)].Place.x;
    }

    internal static string[] Place_All(Dictionary<string, Piece> pieces)
    {
        // One drag per piece, from where it lies to its home, in dictionary order.
        return pieces.Values.Select(p => Drag(p.At, p.Place)).ToArray();
    }

    static void Near(Vector2 expected, Vector2 actual)
    {
        // Positions count as equal within 0.1 units, allowing for rounding in the printed values.
        Assert.True(Vector2.Distance(expected, actual) < 0.1f, expected + " != " + actual);
    }

    [Fact]
    public void J9_Setup_Shows_Size_Stars_Bonus_And_Downloads_The_Image()
    {
        using (Game_Play game = new Game_Play())
        {
            // Take(8) leaves out the final wait 2, so the first show catches the image still
            // downloading: Start off and progress 0.
            string output = game.Play(Game_Play.With(To_Puzzle.Take(8).ToArray(), "show", "wait 2", "show",
                "slide Slider_Slice_Size 4", "show", "slide Slider_Slice_Size 8", "show"));
            string[] screens = Game_Play.Screens(output);
            Assert.Contains("Button Button_Start (off)", screens[0]);
            Assert.Contains("Slider DownloadProgress = 0", screens[0]);
            Assert.Contains("Button Button_Start\n", screens[1]);
            Assert.True(File.Exists(Path.Combine(game.Data, "1024_030001.jpg")));
            // 4 x 4 gives one star, a clear bonus of 8 and a first-clear bonus of 100. No
            // first-clear check mark shows on a puzzle never cleared.
            foreach (string text in new[] { "Text_SliceSize: 4 x 4 Piece", "Text_BestClear_Time: no data", "Text_ClearBonus: 8", "Text_FirstClear: 100", "Image Image_Star_0" })
                Assert.Contains(text, screens[1]);
            Assert.DoesNotContain("Image_Star_1", screens[1]);
            Assert.DoesNotContain("Obj_Check_FirstClear", screens[1]);
            // Slider value 4 gives 8 x 8 with a bonus of 32 and two stars; value 8 gives 12 x 12
            // and three stars.
            Assert.Contains("Text_SliceSize: 8 x 8 Piece", screens[2]);
            Assert.Contains("Text_ClearBonus: 32", screens[2]);
            Assert.Contains("Image Image_Star_1", screens[2]);
            Assert.DoesNotContain("Image_Star_2", screens[2]);
            Assert.Contains("Text_SliceSize: 12 x 12 Piece", screens[3]);
            Assert.Contains("Image Image_Star_2", screens[3]);
        }
    }

    // In-process: an image download that failed (the server lacked it) is asked again, and then written.
    [Fact]
    public void J9_A_Failed_Image_Download_Can_Be_Asked_Again()
    {
        string data = Game_Engine.Reset();
        // Content points at an empty folder inside the new data folder, so the first download
        // finds no image.
        string content = Path.Combine(data, "content");
        System.Environment.SetEnvironmentVariable("JIGSAW_CONTENT", content);
        Game_Engine.Make<Document>("Document");
        Manager_Downloader downloader = Game_Engine.Make<Manager_Downloader>("Manager_Downloader");
        DB_User_Puzzle_Info_Statistics puzzle = new DB_User_Puzzle_Info_Statistics();
        puzzle.Index = 4;
        Engine.Run(() => downloader.Download_Image(puzzle));
        // Two frames are enough for the download to give up, leaving IsHaveImage false.
        Game_Engine.Frames(2);
        Assert.False(puzzle.IsHaveImage);

        // The file is copied into the path layout the downloader reads, from the repository's stub
        // content.
        string file = Path.Combine(content, "images.example", "new_131", "1024", "1024_000004.jpg");
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.Copy(Path.Combine(Game_Play.Root, "stubs", "content", "images.example", "new_131", "1024", "1024_000004.jpg"), file);
        Engine.Run(() => downloader.Download_Image(puzzle));
        Game_Engine.Frames(2);
        // The content setting is cleared before the assertion, so a failure cannot carry it into
        // later tests.
        System.Environment.SetEnvironmentVariable("JIGSAW_CONTENT", null);
        Assert.True(puzzle.IsHaveImage);
    }

    [Fact]
    public void J10_Pieces_Are_Cut_Then_Dragged_Joined_And_Placed_With_Their_Group()
    {
        Dictionary<string, Piece> start = Fresh();
        float fSlice = Slice(start);
        // One slice to the right of (0,0)'s scatter position, where (1,0) joins it.
        Vector2 vJoin = start[T(0, 0)].At + new Vector2(fSlice, 0);
        Vector2 vFree = new Vector2(640, 360);
        using (Game_Play game = new Game_Play())
        {
            // (1,0) is dropped beside (0,0). Then (0,0) is moved to the centre and must bring
            // (1,0) along. Last, (0,0) is dropped 8 units off its home, close enough to snap.
            string output = game.Play(Game_Play.With(Start, "show", Drag(start[T(1, 0)].At, vJoin), "wait 1", "show",
                Drag(start[T(0, 0)].At, vFree), "wait 1", "show",
                Drag(vFree, start[T(0, 0)].Place + new Vector2(8, -8)), "wait 1", "show"));
            string[] screens = Game_Play.Screens(output);
            Assert.Equal(16, Pieces(screens[0]).Count);
            // Every scattered piece lies left of the board's first column or right of its last,
            // with half a slice of margin.
            Assert.True(start.Values.All(p => p.At.x < start[T(0, 0)].Place.x - fSlice / 2 || p.At.x > start[T(3, 0)].Place.x + fSlice / 2));

            Dictionary<string, Piece> joined = Pieces(screens[1]);
            Near(joined[T(0, 0)].At + new Vector2(fSlice, 0), joined[T(1, 0)].At);
            Dictionary<string, Piece> moved = Pieces(screens[2]);
            Near(vFree, moved[T(0, 0)].At);
            Near(vFree + new Vector2(fSlice, 0), moved[T(1, 0)].At);
            // (2,0) was not in the group, so it stays where it was.
            Near(start[T(2, 0)].At, moved[T(2, 0)].At);

            Dictionary<string, Piece> placed = Pieces(screens[3]);
            // Snapping (0,0) home places its whole group, and (1,0) sits exactly on its own home.
            Assert.Equal(new[] { T(0, 0), T(1, 0) }, placed.Where(p => p.Value.Placed).Select(p => p.Key).OrderBy(s => s));
            Near(placed[T(1, 0)].Place, placed[T(1, 0)].At);

            // pack.png: the image's 16 squares, apart in their cells
            Texture2D pack = new Texture2D(2, 2);
            pack.LoadImage(File.ReadAllBytes(Path.Combine(game.Data, "pack.png")));
            Texture2D image = new Texture2D(2, 2);
            image.LoadImage(File.ReadAllBytes(Path.Combine(game.Data, "1024_030001.jpg")));
            image = Util.ResizeTexture(image, 1024, 1024, true);
            // The pack is 2048 wide: each of the 4 x 4 cells is 512 pixels, twice a piece's
            // 256-pixel share of the 1024 image.
            Assert.Equal(2048, pack.width);
            for (int y = 0; y < 4; y++)
                for (int x = 0; x < 4; x++)
                {
                    // Each cell's centre must be opaque and match the image's square centre within
                    // 0.03 summed over red, green and blue. A point 100 pixels in from the cell's
                    // corner is transparent, cut away by the mask.
                    Color cell = pack.GetPixel(x * 512 + 256, y * 512 + 256), source = image.GetPixel(x * 256 + 128, y * 256 + 128);
                    Assert.Equal(1, cell.a);
                    Assert.True(Mathf.Abs(cell.r - source.r) + Mathf.Abs(cell.g - source.g) + Mathf.Abs(cell.b - source.b) < 0.03f);
                    Assert.Equal(0, pack.GetPixel(x * 512 + 100, y * 512 + 100).a);
                }
        }

        // on the engine stand-in, a mask with no cut: each piece is filled out to its cell's edges
        Game_Engine.Reset();
        // Manager_Game is disabled at once, so only the code called below builds the pack.
        Game_Engine.Make<Manager_Game>("Manager_Game").enabled = false;
        Game_Engine.Make<Document>("Document");
        Manager_Stage stage = Game_Engine.Make_Stage();
        stage.Progress_Loading = Game_Engine.Make<MyProgressText>("Progress_Loading");
        stage.StageInfo = new Data_StageInfo();
        stage.Texture_Source = new Texture2D(1024, 1024);
        // One grey 1024 x 256 mask for 4 slices, with no cut shape in it.
        Data_Mask_TextureInfo mask = new Data_Mask_TextureInfo { SliceCount = 4, MaskTexture = new Texture2D(1024, 256) };
        mask.MaskTexture.SetPixels(Enumerable.Repeat(Color.grey, 1024 * 256).ToArray());
        stage.List_DataMaskTextures.Add(mask);
        Manager_GameTexture texture = Game_Engine.Make<Manager_GameTexture>("Manager_GameTexture");
        texture.Init();
        // Five frames give Init time to finish before IsInit is checked.
        Game_Engine.Frames(5);
        Assert.True(texture.IsInit);
        // x = 522 is 10 pixels inside the second cell's left edge. A real cut leaves points 100
        // pixels in transparent, so opaque here shows the piece fills its cell.
        Assert.Equal(1, stage.Texture_Pack.GetPixel(512 + 10, 300).a);
    }

    [Fact]
    public void J10_Two_Fingers_Zoom_One_Pans_A_Double_Tap_Resets()
    {
        // vPlace is (0,0)'s home before any zoom.
        Vector2 vPlace = Fresh()[T(0, 0)].Place, vCenter = new Vector2(640, 360);
        using (Game_Play game = new Game_Play())
        {
            string output = game.Play(Game_Play.With(Start, "pinch 640 360 2", "wait 0.5", "show", "drag 640 700 700 650", "wait 0.5", "show",
                "tap 640 700", "tap 640 700", "wait 0.5", "show"));
            string[] screens = Game_Play.Screens(output);
            // The pinch zooms 2 x about (640, 360), so a home at p moves to centre + (p - centre)
            // * 2.
            Vector2 vZoomed = vCenter + (vPlace - vCenter) * 2;
            Near(vZoomed, Pieces(screens[0])[T(0, 0)].Place);
            // Panning by (60, -50) shifts every home by that much, and the double tap brings back
            // the unzoomed layout.
            Near(vZoomed + new Vector2(60, -50), Pieces(screens[1])[T(0, 0)].Place);
            Near(vPlace, Pieces(screens[2])[T(0, 0)].Place);
        }
    }

    [Fact]
    public void J11_Tools_Hint_Side_Pieces_Shuffle_Previews_And_Setup()
    {
        using (Game_Play game = new Game_Play())
        {
            string output = game.Play(Game_Play.With(Start, "show", "tap Button_Setting", "wait 1", "show",
                "tap Button_Hint", "wait 1", "tap Button_ShowSide", "show", "tap Button_ShowSide", "tap Button_Shuffle", "wait 1.5", "show",
                "tap Button_Preview", "show", "tap Button_Preview", "tap Button_Float_Preview", "wait 1", "show",
                "drag Floating_Preview 100 -50", "drag Button_Sizer 400 -400", "show", "drag Button_Sizer -400 400", "show",
                "drag Button_Sizer -50 -60", "show", "tap Button_Float_Close", "wait 1", "show"));
            string[] screens = Game_Play.Screens(output);
            // Button_Hint shows only once the setting panel is open.
            Assert.DoesNotContain("Button_Hint", screens[0]);
            Assert.Contains("Button Button_Hint", screens[1]);

            Dictionary<string, Piece> side = Pieces(screens[2]);
            // Names with a 0 or 3 are the 12 edge pieces of the 4 x 4. With ShowSide on, any other
            // piece is listed only if placed.
            Assert.Equal(12, side.Keys.Count(name => Regex.IsMatch(name, "[03]")));
            Assert.All(side, p => Assert.True(p.Value.Placed || Regex.IsMatch(p.Key, "[03]")));
            Dictionary<string, Piece> shuffled = Pieces(screens[3]);
            // The hint placed exactly one piece, on its home. The shuffle then moved more than ten
            // of the unplaced pieces.
            Piece hinted = shuffled.Values.Single(p => p.Placed);
            Near(hinted.Place, hinted.At);
            Dictionary<string, Piece> before = Pieces(screens[1]);
            Assert.True(shuffled.Count(p => !p.Value.Placed && p.Value.At != before[p.Key].At) > 10);

            // The full preview shows the whole 1024 x 1024 image, and the second tap hides it
            // again.
            Assert.Contains("Preview Image_Preview: 1024 x 1024", screens[4]);
            Assert.DoesNotContain("Image_Preview", screens[5]);
            // The floating preview opens at 256. After moving it by (100, -50) and dragging the
            // sizer by (400, -400) it is at 512 and at the moved spot. The next drags give 128 and
            // then 316.
            Match open = Regex.Match(screens[5], @"Preview Floating_Preview at (\S+) (\S+) size 256 256");
            Assert.True(open.Success);
            Vector2 vMoved = new Vector2(F(open, 1) + 100, F(open, 2) - 50);
            Assert.Contains(string.Format(CultureInfo.InvariantCulture, "Preview Floating_Preview at {0} {1} size 512 512", vMoved.x, vMoved.y), screens[6]);
            Assert.Contains("size 128 128", screens[7]);
            Assert.Contains("size 316 316", screens[8]);
            Assert.DoesNotContain("Floating_Preview", screens[9]);
        }
    }

    [Fact]
    public void J12_Pause_Stops_The_Play_Time_And_Resume_Restarts_It()
    {
        using (Game_Play game = new Game_Play())
        {
            // A 60-second wait while paused, Escape to resume, 20 seconds of play, then Escape and
            // the main menu. A PlayTime of 21 to 30 means the paused minute did not count.
            string output = game.Play(Game_Play.With(Start, "tap Button_Setting", "wait 1", "tap Button_Pause", "wait 1", "show", "wait 60",
                "key Escape", "wait 20", "key Escape", "wait 1", "tap Button_MainMenu", "wait 3", "show"));
            Assert.Contains("Button Button_Resume", output);
            // The menu then offers the unfinished game as the previous puzzle.
            Assert.Contains("Text Text_Title: Previous Puzzle", Game_Play.Last_Screen(output));
            float fPlayTime = (float)JObject.Parse(game.File_Text("playgame_header.json"))["PlayTime"];
            Assert.InRange(fPlayTime, 21, 30);
        }
    }

    [Fact]
    public void J13_Clear_Pays_The_Bonus_Once_And_Keeps_The_Best_Time()
    {
        using (Game_Play game = new Game_Play())
        {
            // a clear, Exit, then the same puzzle again in the same run, slower: the board at its size again, the clear bonus only, the best time stays; Escape leaves the cleared game
            string[] again = Game_Play.With(Game_Play.With(Start, Place_All(Fresh())), "wait 2", "show", "wait 10", "show",
                "tap Button_Share", "wait 1", "tap Button_Exit", "wait 3", "show",
                "tap Control_Category(Clone)#3", "wait 1", "tap Puzzle_ImageList_030001", "wait 2", "show", "tap Button_Start", "wait 16", "show");
            // The second game's pieces depend on what the first run saved, so Scout replays
            // everything on a copy of this folder before the drags are made.
            string output = game.Play(Game_Play.With(Game_Play.With(again, Place_All(Scout(game, again))), "wait 12", "show", "key Escape", "wait 3", "show"));
            string[] screens = Game_Play.Screens(output);
            // The first clear's time, kept under SL.04.R, must survive the slower second clear.
            double fFirst = (double)game.User()["GS"]["CA"]["03"]["030001"]["SL"]["04"]["R"];
            // The time prints as 00:00:ss with seconds cut, not rounded: for example, 37.6 s shows
            // 00:00:37.
            string time = string.Format("00:00:{0:00}", (int)fFirst);
            // Two seconds after the last drop, the clear screen is not showing the time yet.
            Assert.DoesNotContain("Text_PlayTime: " + time, screens[0]);
            foreach (string text in new[] { "Text_PlayTime: " + time, "Image Icon_Clear_Star_0", "Text_ClearBonus: 8", "Text_FirstClear: 100", "Button Button_Exit\n" })
                Assert.Contains(text, screens[1]);
            Assert.DoesNotContain("Icon_Clear_Star_1", screens[1]);
            // share.txt holds the piece count, the clear time and a link line, and share.png is
            // written beside it.
            Assert.Equal("[16]Piece Puzzle Clear! " + time + "\nhttps://puzzle-share.example/link", game.File_Text("share.txt"));
            Assert.True(File.Exists(Path.Combine(game.Data, "share.png")));
            // 300 coins plus 100 for the first clear plus the bonus of 8 gives 408. The second
            // clear adds only 8, giving 416.
            Assert.Contains("Text Text_HaveCoin: 408", screens[2]);

            Assert.Contains("Text_BestClear_Time: " + time, screens[3]);
            Assert.Contains("Image Obj_Check_FirstClear", screens[3]);
            // Coming back to the puzzle in the same run lays the board out at the same slice width
            // again, to 2 decimal places.
            Assert.Equal(Slice(Fresh()), Slice(Pieces(screens[4])), 2);
            Assert.Contains("Text_ClearBonus: 8", screens[5]);
            Assert.DoesNotContain("Text_FirstClear", screens[5]);
            Assert.Contains("Text Text_HaveCoin: 416", screens[6]);
            JObject user = game.User();
            Assert.Equal(416, (int)user["US"]["HC"]);
            Assert.Equal(fFirst, (double)user["GS"]["CA"]["03"]["030001"]["SL"]["04"]["R"]);
            // SL.04.C is 2 after the two clears.
            Assert.Equal(2, (int)user["GS"]["CA"]["03"]["030001"]["SL"]["04"]["C"]);
        }
    }

    [Fact]
    public void J14_Resume_Restores_Places_And_Groups_Also_After_A_Restart()
    {
        Dictionary<string, Piece> start = Fresh();
        // vJoin is one slice right of (0,0)'s scatter position; vFree is an empty spot for a later
        // drag.
        Vector2 vJoin = start[T(0, 0)].At + new Vector2(Slice(start), 0), vFree = new Vector2(640, 300);
        using (Game_Play game = new Game_Play())
        {
            // (1,0) joins (0,0) and (2,1) is dropped on its home. The game is then left and
            // resumed, and (3,3) is dragged to (700, 150) just before the run ends.
            string output = game.Play(Game_Play.With(Start, Drag(start[T(1, 0)].At, vJoin), Drag(start[T(2, 1)].At, start[T(2, 1)].Place), "wait 1", "show",
                "key Escape", "wait 1", "tap Button_MainMenu", "wait 3", "show", "tap Button_PlayPrevGame", "wait 6", "show",
                Drag(start[T(3, 3)].At, new Vector2(700, 150)), "wait 6"));
            string[] screens = Game_Play.Screens(output);
            Dictionary<string, Piece> left = Pieces(screens[0]);
            Assert.Contains("Text Text_Title: Previous Puzzle", screens[1]);
            Assert.Contains("Button Puzzle_ImageList_030001", screens[1]);
            Dictionary<string, Piece> resumed = Pieces(screens[2]);
            // Resuming in the same run restores every position and placed flag.
            foreach (string name in left.Keys)
            {
                Near(left[name].At, resumed[name].At);
                Assert.Equal(left[name].Placed, resumed[name].Placed);
            }

            // A new run: the last drag must have been saved, (2,1) must still be placed, and
            // moving (0,0) must still carry (1,0), so the group survives the restart.
            output = game.Play("wait 5", "tap 640 360", "wait 3", "tap Button_PlayPrevGame", "wait 6", "show", Drag(left[T(0, 0)].At, vFree), "wait 1", "show");
            screens = Game_Play.Screens(output);
            Dictionary<string, Piece> restarted = Pieces(screens[0]);
            Near(new Vector2(700, 150), restarted[T(3, 3)].At);
            Assert.True(restarted[T(2, 1)].Placed);
            Near(left[T(1, 0)].At, restarted[T(1, 0)].At);
            Near(vFree + new Vector2(Slice(start), 0), Pieces(screens[1])[T(1, 0)].At);

            // another game quit while it is cut: the previous game's pieces are gone with its pack, it is not offered
            game.Play("wait 5", "tap 640 360", "wait 3", "tap Control_Category(Clone)#0", "wait 1", "tap Puzzle_ImageList_000000", "wait 2",
                "slide Slider_Slice_Size 4", "tap Button_Start", "wait 2");
            // Puzzle 0 was started at slider value 4 and the run ended two seconds later. The next
            // title then shows Recommended Puzzle where Previous Puzzle stood before.
            Assert.Contains("Text Text_Title: Recommended Puzzle", game.Play("wait 5", "tap 640 360", "wait 3", "show"));
        }
    }

    [Fact]
    public void Snapping_Radius_Is_Wider_With_The_Floating_Effect()
    {
        Dictionary<string, Piece> start = Fresh();
        Piece piece = start[T(1, 1)];
        // vBetween lies 0.29 slice from (1,1)'s home and vInside 0.2 slice. Without option.json
        // the first already snaps. With the floating effect off only the second does.
        Vector2 vBetween = piece.Place + new Vector2(Slice(start) * 0.29f, 0), vInside = piece.Place + new Vector2(Slice(start) * 0.2f, 0);
        using (Game_Play game = new Game_Play())
            Assert.True(Pieces(game.Play(Game_Play.With(Start, Drag(piece.At, vBetween), "wait 1", "show")))[T(1, 1)].Placed);
        using (Game_Play game = new Game_Play())
        {
            // option.json is written before the first run, turning the floating effect off.
            File.WriteAllText(Path.Combine(game.Data, "option.json"), "{\"Volume_BGM\":1,\"Volume_Effect\":1,\"IsFloatingEffect\":false,\"LaugnageCode\":\"en\",\"EnglishName\":\"English\"}");
            // Scout finds where (1,1) lies with this option file in place instead of reusing
            // Fresh.
            piece = Scout(game, Start)[T(1, 1)];
            string output = game.Play(Game_Play.With(Start, Drag(piece.At, vBetween), "wait 1", "show", Drag(vBetween, vInside), "wait 1", "show"));
            // Cutting at the last marker keeps only the earlier screens, so Pieces reads the board
            // after the first drop.
            Assert.False(Pieces(output.Substring(0, output.LastIndexOf("--- screen")))[T(1, 1)].Placed);
            Assert.True(Pieces(output)[T(1, 1)].Placed);
        }
    }

    [Fact]
    public void Groups_Merge_When_One_Is_Dropped_By_Another_And_Are_Placed_Whole()
    {
        Dictionary<string, Piece> start = Fresh();
        float fSlice = Slice(start);
        Vector2 vRight = new Vector2(fSlice, 0), vDown = new Vector2(0, -fSlice), vFree = new Vector2(640, 360);
        using (Game_Play game = new Game_Play())
        {
            // vDrop lies one slice below (0,0)'s scatter position, offset by 5 units on each axis.
            Vector2 vB = start[T(0, 1)].At, vDrop = start[T(0, 0)].At + vDown + new Vector2(5, 5);
            // (1,0) joins (0,0) and (1,1) joins (0,1), making two pairs. Dropping the (0,1) pair
            // under (0,0) merges them into one 2 x 2 group. (1,1), found at vDrop + vRight, is
            // then dragged to vFree, and finally dropped 10 units off its home.
            string output = game.Play(Game_Play.With(Start, Drag(start[T(1, 0)].At, start[T(0, 0)].At + vRight), Drag(start[T(1, 1)].At, vB + vRight),
                Drag(vB, vDrop), "wait 1", "show", Drag(vDrop + vRight, vFree), "wait 1", "show",
                Drag(vFree, start[T(1, 1)].Place + new Vector2(10, 0)), "wait 1", "show"));
            string[] screens = Game_Play.Screens(output);
            Dictionary<string, Piece> merged = Pieces(screens[0]);
            // (0,0) sits exactly one slice above (0,1), so the pairs merged.
            Near(merged[T(0, 1)].At - vDown, merged[T(0, 0)].At);
            Dictionary<string, Piece> moved = Pieces(screens[1]);
            // All four pieces moved with (1,1), keeping their offsets in the 2 x 2 block.
            Near(vFree, moved[T(1, 1)].At);
            Near(vFree - vRight, moved[T(0, 1)].At);
            Near(vFree - vDown, moved[T(1, 0)].At);
            Near(vFree - vDown - vRight, moved[T(0, 0)].At);
            // Dropping near one home places the whole group.
            Assert.Equal(new[] { T(0, 0), T(0, 1), T(1, 0), T(1, 1) }, Pieces(screens[2]).Where(p => p.Value.Placed).Select(p => p.Key).OrderBy(n => n));
        }
    }

    [Fact]
    public void Load_Links_Pieces_Saved_Side_By_Side_Even_In_12_x_12()
    {
        // Slider value 8 gives 12 x 12.
        string[] start = Game_Play.With(To_Puzzle, "slide Slider_Slice_Size 8", "tap Button_Start", "wait 6");
        using (Game_Play game = new Game_Play())
        {
            Dictionary<string, Piece> pieces = Scout(game, start);
            float fSlice = pieces[T(1, 0)].Place.x - pieces[T(0, 0)].Place.x;
            // A piece is free when no other piece lies within one slice of it on both axes, so a
            // drag starting on it grabs that piece alone.
            System.Func<int, int, bool> isFree = (x, y) => !pieces.Values.Any(p => p != pieces[T(x, y)]
                && Mathf.Abs(p.At.x - pieces[T(x, y)].At.x) < fSlice && Mathf.Abs(p.At.y - pieces[T(x, y)].At.y) < fSlice);
            // n is the first column in row 0 where a piece and its right neighbour are both free.
            // First throws if no column from 0 to 10 qualifies.
            int n = Enumerable.Range(0, 11).First(i => isFree(i, 0) && isFree(i + 1, 0));
            Vector2 vLeft = pieces[T(n, 0)].At, vFree = new Vector2(640, 300);
            // (n+1,0) is dropped beside (n,0), and the game is left and resumed. Then (n,0) is
            // dragged to (640, 300).
            string output = game.Play(Game_Play.With(start, Drag(pieces[T(n + 1, 0)].At, vLeft + new Vector2(fSlice, 0)), "wait 6", "key Escape", "wait 1",
                "tap Button_MainMenu", "wait 3", "tap Button_PlayPrevGame", "wait 6", Drag(vLeft, vFree), "wait 1", "show"));
            // (n+1,0) follows one slice to the right, so the load linked the two pieces saved side
            // by side.
            Near(vFree + new Vector2(fSlice, 0), Pieces(output)[T(n + 1, 0)].At);
        }
    }
}
