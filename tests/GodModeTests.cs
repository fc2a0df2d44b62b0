/*
 * Each test drives one host run on Twin Continents through Screens and reads the printed screens
 * and the map PNGs that F12 saves. Screens splits the output at "Camera: tile ", and each screen
 * dump ends with its camera line. Piece i therefore holds screen i's text, while screen i's camera
 * x, y and size open piece i + 1, which is why camera values are read from s.Skip(1). Shots keeps
 * only the files written since the test started, oldest first, because the Screenshots folder
 * beside the host is shared by every run.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// God mode, statistics, bottom bar and camera on the premade map, with
/// nations spawned at known tiles in the scenario editor.
/// </summary>
public class GodModeTests
{
    // Scenario editor on Twin Continents: spawns a nation on each tile, runs the editor commands, plays (paused), then the game commands.
    static string[] Screens(HostRun run, string tiles, string[] editor, params string[] game) => run.Run(new[] { "wait 2", "click NewGameTab",
        "wait 1", "click Twin Continents", "click Play", "wait 3", "click Create scenario", "wait 1", "click Spawn nations" }
        .Concat(tiles.Split(',').Select(t => "map " + t)).Concat(editor).Concat(new[] { "click Play", "click Continue", "wait 1" })
        .Concat(game).Append("quit").ToArray()).Split("Camera: tile ");

    /// <summary>
    /// Takes the number in brackets at the end of each ranking row and drops thousands commas:
    /// "Beta (14)" gives 14 and "X (1,250)" gives 1250.
    /// </summary>
    static int[] Ranks(string screen) => Regex.Matches(screen, @"Ranking row\(Clone\) \[button\] "".* \(([\d,]+)\)""").Select(m => int.Parse(m.Groups[1].Value.Replace(",", ""))).ToArray();

    // The camera line a screen ends with: x y tile, size.
    static float[] Cam(string next) => Regex.Match(next, @"^(\d+) (\d+), size ([\d.]+)").Groups.Values.Skip(1).Select(g => float.Parse(g.Value, CultureInfo.InvariantCulture)).ToArray();

    // The PNGs Map.SaveScreenshot wrote since `since`: Application.dataPath (the host's folder)/Screenshots, oldest first.
    static Texture2D[] Shots(DateTime since) => Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "Screenshots")).GetFiles("*.png")
        .Where(f => f.LastWriteTimeUtc >= since).OrderBy(f => f.LastWriteTimeUtc).Select(f => Png(f.FullName)).ToArray();

    static Texture2D Png(string path)
    {
        var t = new Texture2D(2, 2);
        t.LoadImage(File.ReadAllBytes(path));
        return t;
    }

    static (byte, byte, byte, byte) Px(Texture2D t, int x, int y)
    {
        // The implicit Color to Color32 conversion clamps each channel and rounds it to a byte, so
        // pixels compare as exact 0 to 255 values.
        Color32 c = t.GetPixel(x, y);
        return (c.r, c.g, c.b, c.a);
    }

    [Fact]
    public void GodModeRulesSteerTheWorldAndItsToolsSpawnAndPaint()
    {
        DateTime start = DateTime.UtcNow;
        // Four nations are spawned around 12 40 to 20 48. The first screen comes after 2400 frames
        // that follow the God mode clicks on Start wars and Create alliances. Start wars is then
        // clicked again before two spans of 600 frames.
        string[] s = Screens(new HostRun(), "12 40,20 40,20 48,12 48", new string[0], "key Space", "click Text popups", "click War popups",
            "click God mode", "click Start wars", "click Create alliances", "frames 2400", "screen", "click Start wars", "frames 600", "screen", "frames 600", "screen",
            "click Spawn nations", "map 60 40", "screen", "map 104 50", "screen", "click Edit territory", "type Territory brush size 3", "map 104 46 hold",
            "map 104 46 up", "type Territory brush size 1", "map 108 50 hold", "map 108 50 up", "screen", "click Spawn cities", "map 104 51",
            "click Spawn cities", "map 104 51 city", "screen", "click Edit terrain", "type Terrain brush size 2", "click Terrain types/Water",
            "map 100 60 hold", "map 100 60 up", "key F12");
        // Parses the count from the Nations left label of one screen.
        Func<string, int> left = x => int.Parse(Regex.Match(x, @"Nations left: (\d+)").Groups[1].Value);

        Assert.Equal(4, left(s[0]));
        Assert.DoesNotContain("declared war on", s[0]);
        Assert.DoesNotContain("formed an alliance", s[0]);
        Assert.Contains("declared war on", s[1] + s[2]);
        // Spawning at 104 50 adds exactly one nation to those left after the spawn at 60 40.
        Assert.Equal(left(s[3]) + 1, left(s[4]));
        Assert.Contains("area \"5 /", s[4]);
        // The new nation starts with 5 tiles, and the size 3 and size 1 territory strokes bring it
        // to 15, which is 10 more.
        Assert.Contains("area \"15 /", s[5]);
        // The name of the nation spawned at 104 50, so that the city panel can be checked against
        // it.
        string name = Regex.Match(s[4], @"Nation name \[button\] ""(.*)""").Groups[1].Value;
        // The city placed at 104 51 lies in that nation's land, and its panel names that nation as
        // rightful owner.
        Assert.Contains($"Rightful owner [button] \"{name}\"", s[6]);
        Texture2D shot = Shots(start).Last();
        // Water is transparent in the saved map. The size 2 water stroke at 100 60 turned (99, 59)
        // and (100, 60) to alpha 0, while (98, 60) and (101, 59) keep alpha 255.
        Assert.All(new[] { Px(shot, 99, 59), Px(shot, 100, 60) }, p => Assert.Equal(0, p.Item4));
        Assert.All(new[] { Px(shot, 98, 60), Px(shot, 101, 59) }, p => Assert.Equal(255, p.Item4));
    }

    [Fact]
    public void StatisticsRankNationsAndAlliancesAndARowFocusesItsNation()
    {
        // The territory stroke at 104 46 and the rename go to the nation at 104 50, which becomes
        // Beta; the camera moves to 104 50 when its row is clicked.
        string[] s = Screens(new HostRun(), "12 40,20 48,96 60,104 50", new[] { "click Paint territory", "type Territory brush size 3", "map 104 46 hold",
            "map 104 46 up", "click Rename", "type Input Beta", "click Submit" }, "click Statistics", "screen", "click Beta (14)", "wait 3", "screen",
            "click Actions", "click Ally", "map 12 40", "map 20 48", "click Ally", "map 96 60", "click Alliances", "screen", "key Space", "frames 900",
            "click God mode", "click Spawn nations", "map 107 45", "click Age", "screen", "click Gold", "screen", "click Area", "screen", "click Max area", "screen");

        // Each spawned nation starts with 5 tiles. Beta's 14 is its 5 plus the 9 painted by the
        // size 3 stroke.
        Assert.Equal(new[] { 14, 5, 5, 5 }, Ranks(s[0]));
        Assert.Contains("Ranking row(Clone) [button] \"Beta (14)\"", s[0]);
        Assert.Contains("Nation name [button] \"Beta\"", s[1]);
        // Screen 1's camera is read from piece 2. Clicking Beta's row centres the camera on Beta
        // at 104 50.
        Assert.Equal(new[] { 104f, 50f }, Cam(s[2]).Take(2));
        // Alliance totals: 19 is Beta's 14 plus 5 for the nation at 96 60, and 10 is 5 + 5 for the
        // pair at 12 40 and 20 48.
        Assert.Equal(new[] { 19, 10 }, Ranks(s[2]));
        // Under Age, the nation just spawned at 107 45 comes last, with 0.
        Assert.Equal(0, Ranks(s[3]).Last());
        // Age, Gold, Area and Max area each list their values in descending order.
        Assert.All(s.Skip(3).Take(4), x => Assert.Equal(Ranks(x).OrderByDescending(r => r), Ranks(x)));
        // After 900 frames, more than two rows are listed under Age and gold differs between
        // nations.
        Assert.True(Ranks(s[3]).Length > 2 && Ranks(s[4]).Distinct().Count() > 1);
    }

    [Fact]
    public void BottomBarTogglesChangeTheMapAndLabelsAndPopupFiltersOutliveARestart()
    {
        DateTime start = DateTime.UtcNow;
        var run = new HostRun();
        string[] s = Screens(run, "104 50,20 58,12 40,20 48", new string[0], "map 12 40", "click Actions", "click Take as puppet", "map 20 48",
            "map 104 50", "click Ally", "map 20 58", "click Display options", "click Map popups", "click Donate", "map 20 58", "screen", "click Map popups",
            "click Donate", "map 20 58", "screen", "key F12", "click Diplomacy view", "click Crossings", "key F12", "click Terrain", "click Puppet colours",
            "key F12", "click Alliance view", "key F12", "map 12 40", "click Remove gold", "screen", "click Nation names", "click Gold", "click Icons", "screen",
            "click Text popups", "click All popups", "click Donation popups", "click Auto-hide", "map 60 30 move", "wait 1", "screen");

        // After the first Map popups click, the donation to 20 58 shows no Coin sprite while both
        // alliance sprites remain; the second click brings the Coin back for the next donation.
        Assert.Equal(2, Regex.Matches(s[0], "Map sprite Ally").Count);
        Assert.DoesNotContain("Coin", s[0]);
        Assert.Contains("Map sprite Coin", s[1]);
        // Remove gold makes the liege at 12 40 broke. Turning off Nation names, Gold and Icons
        // then removes the label, the capital gold and the Broke text.
        Assert.All(new[] { "Nation label", "Capital gold", "Broke \"Broke\"" }, l => Assert.Contains(l, s[2]));
        Assert.All(new[] { "Nation label", "Capital gold", "Broke" }, l => Assert.DoesNotContain(l, s[3]));
        Assert.Contains("Bottom bar", s[3]);
        // With Auto-hide on, the bar is gone once the pointer moves to 60 30.
        Assert.DoesNotContain("Bottom bar", s[4]);
        // S, H, L, P: the selected nation, its ally on hills, the liege and its puppet.
        Texture2D[] m = Shots(start);
        Func<int, int, int, (byte, byte, byte, byte)> p = (i, x, y) => Px(m[i], x, y);
        Color32 home = Constants.HOME_B, neutral = Constants.NEUTRAL_B;
        // In the normal view the selected nation's tile has exactly the HOME_B colour; the
        // diplomacy view changes it.
        Assert.Equal((home.r, home.g, home.b, home.a), p(0, 104, 50));
        Assert.NotEqual(p(0, 104, 50), p(1, 104, 50));
        // Tile 45, 12 is partly transparent in shot 0 and fully transparent in shot 1.
        Assert.Equal((102, 0), ((int)p(0, 45, 12).Item4, (int)p(1, 45, 12).Item4));
        // On the ally's hill tile, red in shot 1 is shot 2's times 0.9, within 1; for example, 200
        // in shot 2 matches 180 in shot 1. Terrain was toggled between these two shots.
        Assert.Equal(p(1, 20, 58).Item1, Math.Round(p(2, 20, 58).Item1 * 0.9), 1.0);
        // The puppet at 20 48 changes colour with the Puppet colours toggle.
        Assert.NotEqual(p(1, 20, 48), p(2, 20, 48));
        // Alliance view gives the selected nation and its ally one colour, and gives the liege,
        // which is outside that alliance, NEUTRAL_B.
        Assert.Equal(p(3, 104, 50), p(3, 20, 58));
        Assert.Equal((neutral.r, neutral.g, neutral.b, neutral.a), p(3, 12, 40));

        // A new process on the same data folder reads back the popup and display choices made in
        // the first run.
        string after = run.Run("wait 2", "click NewGameTab", "wait 1", "click Twin Continents", "click Play", "wait 3", "click Randomize world", "wait 1",
            "click Play", "click Display options", "click Text popups", "screen", "quit");
        Assert.All(new[] { "War popups [x]", "Donation popups [ ]", "Puppet colours [x]", "Alliance popups [x]" }, l => Assert.Contains(l, after));
    }

    [Fact]
    public void CameraMovesDragsAndZoomsWithinLimitsFocusesTheNationAndF12SavesTheMap()
    {
        DateTime start = DateTime.UtcNow;
        // Free desert, hill and mountain tiles are painted beside 110,50 for the map's terrain colours.
        string[] s = Screens(new HostRun(), "104 50,20 40", new[] { "click Paint terrain", "type Terrain brush size 1", "click Desert", "map 110 46",
            "click Hill", "map 110 47", "click Mountain", "map 110 48" }, "map 104 50", "screen", "hold W", "frames 10", "release W", "wait 2", "screen",
            "hold D", "wait 3", "release D", "hold UpArrow", "wait 3", "release UpArrow", "wait 2", "screen", "map 60 37 move", "scroll 2", "wait 3", "screen",
            "scroll 20", "wait 5", "screen", "scroll -50", "wait 5", "screen", "map 40 30 move", "hold Mouse2", "map 60 30 move", "wait 2", "release Mouse2",
            "click Actions", "click Rename", "hold D", "key F", "frames 30", "release D", "wait 2", "screen", "click Cancel", "key F", "wait 4", "screen", "key F12", "key F12");
        // c[i] is screen i's camera as x, y and size, parsed with the invariant culture so that
        // "." is the decimal point; "104 50, size 8.5" gives 104, 50, 8.5.
        float[][] c = s.Skip(1).Select(Cam).ToArray();

        Assert.Contains("Nations left: 2", s[0]);
        // A short W press moves only y, and by more than 10 tiles.
        Assert.Equal(c[0][0], c[1][0]);
        Assert.True(c[1][1] > c[0][1] + 10);
        // Holding D and then the up arrow for 3 seconds each leaves the camera at the limit 120,
        // 75.
        Assert.Equal(new[] { 120f, 75f }, c[2].Take(2));
        // Two scroll steps in shrink the size by 4.
        Assert.Equal(c[2][2] - 4, c[3][2], 0.1);
        // Zoom is bounded: 20 steps in stop at size 3, and 50 steps out stop at 15.
        Assert.Equal(3, c[4][2], 0.01);
        Assert.Equal(15, c[5][2], 0.01);
        // A middle-button drag from 40 30 to 60 30 moves the camera 20 tiles the other way. The D
        // and F presses made while the Rename prompt is open leave it there.
        Assert.Equal(c[5][0] - 20, c[6][0], 1.0);
        // With the prompt closed, F centres the camera on the selected nation at 104 50.
        Assert.Equal(new[] { 104f, 50f }, c[7].Take(2));
        // Two F12 presses write two new files.
        Assert.Equal(2, Shots(start).Length);
        Texture2D shot = Shots(start).Last(), map = Png(Path.Combine(AppContext.BaseDirectory, "Resources", "Maps", "twin_continents.png"));
        // Each pixel that is white in the map image is transparent in the shot, and each other
        // pixel is opaque.
        for (int x = 0; x < map.width; x++)
            for (int y = 0; y < map.height; y++)
                Assert.Equal(map.GetPixel(x, y) == Color.white, shot.GetPixel(x, y).a == 0);
        // The owned tile at 104 50 is coloured, and free land at 110 50 stays white. The tiles
        // painted beside it show the desert, hill and mountain colours.
        Assert.NotEqual(Color.white, shot.GetPixel(104, 50));
        Assert.Equal(Color.white, shot.GetPixel(110, 50));
        Assert.Equal(new[] { Constants.DESERT_COLOR, Constants.HILL_COLOR, Constants.MOUNTAIN_COLOR }, new[] { 46, 47, 48 }.Select(y => shot.GetPixel(110, y)));
    }

    // The Classic revolt shape: the revolt takes the diamond around its city up to the nearest other city of the nation it leaves.
    [Fact]
    public void ClassicRevoltTakesTheDiamondUpToTheNearestOtherCity()
    {
        // Two nations are spawned. The one at 15 40 gets a size 5 strip from 17 40 to 27 40 and a
        // core city at 27 40, 12 tiles from 15 40.
        string[] s = Screens(new HostRun(), "15 40,75 40", new[] { "click Paint territory", "type Territory brush size 5", "map 15 40 right",
            "map 17 40 hold", "map 27 40 hold", "map 27 40 up", "click Spawn cities", "click Cores by default", "map 27 40" },
            "click God mode", "type Revolt shape Classic", "map 27 40 city", "click Start revolt", "wait 1", "map 15 41", "screen");

        Assert.Contains(" | revolted against | ", s[0]);
        // The nation left behind, clicked at 15 41, shows 12 as the first number of its area
        // label.
        Assert.Contains("area \"12 / <color=#52B5DB>40</color>\"", s[0]);
    }
}
