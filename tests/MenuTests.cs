/*
 * Drives the main menu through HostRun, with one host process per Run call, and checks the printed
 * screens. Tests that need state call Run more than once on the same HostRun, so the maps, saves,
 * scenarios and settings written by one process are read by the next. Parts splits the output at
 * each mark command; the host reports mark as unknown, so each piece holds what was printed
 * between two marks that were reached.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

/// <summary>The main menu (scene 0) and its tabs; "mark" is an unknown command that splits the output.</summary>
public class MenuTests
{
    /// <summary>
    /// The result has one more piece than the marks printed; six marks give seven pieces.
    /// </summary>
    static string[] Parts(string output) => output.Split("unknown command: mark");

    /// <summary>
    /// Land fills the left half and water the right half, whatever the size.
    /// </summary>
    static void Png(HostRun run, string name, int w, int h) => run.CustomMap(name, w, h, (x, y) => x < w / 2);

    // Each tab opens its panel, a language re-localizes the labels, Quit asks and yes ends the program.
    [Fact]
    public void TabsOpenTheirPanelsLanguageRelocalizesAndQuitAsks()
    {
        // The mark after Confirm never prints because yes ends the program. Seven pieces therefore
        // show that Quit closed it, and the last piece holds the Quit prompt, still in German.
        string[] s = Parts(new HostRun().Run("wait 2", "click NewGameTab", "wait 1", "screen", "mark", "click ScenariosTab", "wait 1", "screen", "mark",
            "click SettingsTab", "wait 1", "screen", "mark", "click CreditsTab", "wait 1", "screen", "mark", "click Language", "click Deutsch", "screen", "mark",
            "click Quit", "click Decline", "mark", "click Quit", "screen", "click Confirm", "wait 3", "mark"));
        Assert.Equal(7, s.Length);
        Assert.Contains("Header \"Maps\"", s[0]);
        Assert.Contains("Header \"Scenarios\"", s[1]);
        Assert.DoesNotContain("Header \"Maps\"", s[1]);
        Assert.Contains("Scroll sensitivity [slider", s[2]);
        Assert.Contains("Thank you for playing", s[3]);
        Assert.DoesNotContain("Scroll sensitivity", s[3]);
        // Deutsch re-localizes the tab labels and the titles on the same screen.
        Assert.Contains("NewGameTab [ ] \"Neues Spiel\"", s[4]);
        Assert.Contains("Title \"Mitwirkende\"", s[4]);
        Assert.Contains("Title \"Spiel beenden\"", s[6]);
    }

    // Premade and custom maps listed (a too small one left out), search selects the first match, size in the info pane, Play opens it.
    [Fact]
    public void NewGameListsCustomMapsSearchesAndPlaysTheSelectedOne()
    {
        var run = new HostRun();
        Png(run, "Alpha Isles", 80, 60);
        Png(run, "Beta Land", 100, 50);
        Png(run, "Tiny", 20, 20);
        // The pieces are the full list, search zzz, search cleared, search bet, and the played
        // map.
        string[] s = Parts(run.Run("wait 2", "click NewGameTab", "wait 1", "screen", "mark", "type Search zzz", "screen", "mark", "type Search",
            "screen", "mark", "type Search bet", "screen", "mark", "click Play", "wait 3", "screen"));
        Assert.True(new[] { "Twin Continents", "Alpha Isles", "Beta Land" }.All(m => s[0].Contains("[ ] \"" + m) || s[0].Contains("[x] \"" + m)));
        // Tiny, at 20 by 20, is left out as too small.
        Assert.DoesNotContain("Tiny", s[0]);
        // No row matches zzz.
        Assert.DoesNotContain("List row", s[1]);
        Assert.Contains("Alpha Isles", s[2]);
        // Typing bet selects Beta Land, the first match, and the info pane shows its 100 by 50
        // size.
        Assert.Contains("[x] \"Beta Land", s[3]);
        Assert.Contains("Details \"Custom map / Size: 100x50\"", s[3]);
        // Grid size 5000 is 100 * 50, so Play opened Beta Land.
        Assert.Contains("Grid size is 5000", s[4]);
        Assert.Contains("Randomize world", s[4]);
    }

    // Delete asks; no keeps the map, yes removes the file and its row.
    [Fact]
    public void DeletingACustomMapAsksThenRemovesFileAndRow()
    {
        var run = new HostRun();
        Png(run, "Alpha Isles", 80, 60);
        Png(run, "Beta Land", 100, 50);
        // Decline leaves Alpha Isles selected, so the second Delete and Confirm remove it.
        string[] s = Parts(run.Run("wait 2", "click NewGameTab", "wait 1", "click Alpha Isles", "click Delete", "screen", "click Decline", "mark",
            "click Delete", "click Confirm", "wait 1", "screen"));
        Assert.Contains("Title \"Delete map\"", s[0]);
        Assert.DoesNotContain("Alpha Isles", s[1]);
        Assert.Contains("Beta Land", s[1]);
        Assert.False(File.Exists(run.File("Custom Maps/Alpha Isles.png")));
        Assert.True(File.Exists(run.File("Custom Maps/Beta Land.png")));
    }

    // Saves made in a game are listed newest first (a broken one left out), shown, played paused, deleted; then the New game tab opens.
    [Fact]
    public void LoadGameListsShowsPlaysAndDeletesSaves()
    {
        var run = new HostRun();
        // A first run plays the default map and saves twice, Older world before Newer world, each
        // save in its own folder under Saves.
        run.Run("wait 2", "click NewGameTab", "wait 1", "click Play", "wait 3", "click Randomize world", "wait 1", "click Play", "frames 300",
            "key Space", "key Escape", "wait 1", "click Save game", "wait 1", "type Input Older world", "click Submit", "wait 1",
            "click Save game", "wait 1", "type Input Newer world", "click Submit", "wait 1", "quit");
        // A save folder holding unparsable JSON, which the list must skip.
        Directory.CreateDirectory(run.File("Saves/Broken"));
        File.WriteAllText(run.File("Saves/Broken/Save.aoc"), "{not json");

        string[] s = Parts(run.Run("wait 2", "click LoadGameTab", "wait 1", "click Older world", "screen", "mark", "click Play", "wait 3", "screen", "mark",
            "wait 3", "screen"));
        // Newest first: Newer world is listed above Older world.
        Assert.True(s[0].IndexOf("\"Newer world") < s[0].IndexOf("\"Older world"));
        Assert.DoesNotContain("Broken", s[0]);
        Assert.Contains("Name \"Older world\"", s[0]);
        // \d+ and \w+ match the counts and date of the save.
        Assert.Matches("Details \"Size: 120x75 / Nations: \\d+ / Cities: \\d+ / Date: \\w+ \\d+ / Version: 3\\.1\\.1\"", s[0]);
        // The in-game date after loading is unchanged 3 seconds later, so the loaded game waits
        // paused.
        string date = s[1].Split("Date \"")[1].Split('"')[0];
        Assert.Contains("Press Space to start", s[1]);
        Assert.Contains("Date \"" + date + "\"", s[2]);

        // The two Delete and Confirm pairs remove both saves. With none left, the menu shows the
        // New game tab and disables Load game.
        string[] d = Parts(run.Run("wait 2", "click LoadGameTab", "wait 1", "click Delete", "screen", "click Confirm", "wait 1", "mark",
            "click Delete", "click Confirm", "wait 1", "screen"));
        Assert.Contains("Title \"Delete save\"", d[0]);
        Assert.False(Directory.Exists(run.File("Saves/Newer world")) || Directory.Exists(run.File("Saves/Older world")));
        Assert.Contains("NewGameTab [x]", d[1]);
        Assert.Contains("LoadGameTab [ ] \"Load game\" (disabled)", d[1]);
    }

    // Scenarios made in the editor are listed with the premade ones; Delete, Create new, Play and Edit.
    [Fact]
    public void ScenariosAreListedPlayedEditedAndDeleted()
    {
        var run = new HostRun();
        run.Run("wait 2", "click NewGameTab", "wait 1", "click Play", "wait 3", "click Create scenario", "wait 1", "click Spawn nations",
            "map 50 40", "map 70 40", "click Save scenario", "type Input My scenario", "click Submit", "wait 1",
            "click Save scenario", "type Input Second scenario", "click Submit", "wait 1", "quit");
        // Counts the premade scenarios from the scenarios array of the order asset in the host's
        // Resources folder.
        int premade = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Scenarios/PC Scenario Order.asset")))
            .RootElement.GetProperty("scenarios").GetArrayLength();

        string[] s = Parts(run.Run("wait 2", "click ScenariosTab", "wait 1", "click My scenario", "screen", "mark", "click Second scenario", "click Delete", "click Confirm",
            "wait 1", "screen", "mark", "click Create new", "wait 1", "screen", "mark", "click ScenariosTab", "wait 1", "click My scenario", "click Play", "wait 3", "screen"));
        // Counting List row occurrences gives the premade scenarios plus the two saved ones.
        Assert.Equal(premade + 2, s[0].Split("List row").Length - 1);
        Assert.Contains("Custom scenario / Size: 120x75 / Nations: 2", s[0]);
        Assert.DoesNotContain("] \"Second scenario", s[1]);
        Assert.False(File.Exists(run.File("Custom Scenarios/Second scenario.aoc")));
        // Create new leads to the New game tab.
        Assert.Contains("NewGameTab [x]", s[2]);
        // The played scenario keeps the two nations spawned at 50 40 and 70 40.
        Assert.Contains("Nations left: 2", s[3]);

        string edit = run.Run("wait 2", "click ScenariosTab", "wait 1", "click My scenario", "click Edit", "wait 3", "screen");
        // Edit reopens the scenario editor with both nations.
        Assert.Contains("Nations count \"2\"", edit);
        Assert.Contains("Save scenario [button]", edit);
    }

    // Every setting changed is kept after a restart, and the kept volumes and rich presence are in force from the start.
    [Fact]
    public void SettingsAreKeptAcrossARestart()
    {
        var run = new HostRun();
        // One run changes every setting; the next run only opens the tab.
        run.Run("wait 2", "click SettingsTab", "wait 1", "type Scroll sensitivity 2.5", "type Resolution 1600 x 900", "type UI size 1.5",
            "click Fullscreen", "click Pixel font", "type Game volume 20", "type UI volume 10", "type Music volume 0", "click Rich presence", "wait 1", "quit");
        string s = run.Run("wait 2", "click SettingsTab", "wait 1", "screen");
        // Music volume 0 appears as -80 in the Music Volume line, and rich presence off appears as
        // the cleared Discord activity.
        foreach (string line in new[] { "Scroll sensitivity [slider 2.5]", "Resolution [dropdown] \"1600 x 900\"", "UI size [slider 1.5]", "Fullscreen [ ]",
            "Pixel font [x]", "Game volume [slider 20]", "UI volume [slider 10]", "Music volume [slider 0]", "Rich presence [ ]", "Music Volume -80", "[Discord] activity cleared" })
            Assert.Contains(line, s);
        // With rich presence off, no main-menu activity is set.
        Assert.DoesNotContain("At the Main Menu", s);
    }

    // The info bubble copies the data folder path and shows it in its tooltip.
    [Fact]
    public void InfoBubbleCopiesAndShowsTheDataFolder()
    {
        var run = new HostRun();
        string s = run.Run("wait 2", "click NewGameTab", "wait 1", "click Info bubble", "screen");
        // The trailing newline shows that the copied text is the path alone.
        Assert.Contains("[Clipboard] " + run.DataPath + "\n", s);
        Assert.Contains("Content \"Your maps, saves and scenarios are kept in: / " + run.DataPath, s);
    }
}
