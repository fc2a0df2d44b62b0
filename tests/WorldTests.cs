/*
 * Checks new worlds on the premade map through scripted runs of the host. Setup reaches the game
 * scene's setup dialog, and Random extends it with a randomized world. Run starts a fresh host
 * from that prefix, and Dates pulls every printed date label in order, so tests can compare time
 * across screens. Saves are read back with FileDataHandler to compare state directly.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// A new world on the premade map: the setup dialog, a random world, the running simulation, the pause menu,
/// saving and loading back.
/// </summary>
public class WorldTests
{
    static readonly string[] Setup = { "wait 2", "click NewGameTab", "wait 1", "click Twin Continents", "click Play", "wait 3" };
    /// <summary>
    /// Ends with a random world ready, so the next step is usually Play or a setting change.
    /// </summary>
    static readonly string[] Random = Setup.Concat(new[] { "click Randomize world", "wait 1" }).ToArray();

    static string Run(params string[] commands) => new HostRun().Run(Random.Concat(commands).ToArray());

    /// <summary>
    /// Each screen dump prints one date label, so the array index follows the order of the screen
    /// commands.
    /// </summary>
    static string[] Dates(string output) => Regex.Matches(output, "Date \"([^\"]+)\"").Select(m => m.Groups[1].Value).ToArray();

    [Fact]
    public void SetupDialogOffersThreeWaysAndQuitGoesBackToTheMenu()
    {
        // Quits from the setup dialog back to the menu, then comes in again. Random.Skip(1) drops
        // the opening wait on this second visit.
        string output = new HostRun().Run(Setup.Concat(new[] { "screen", "click Quit", "wait 3", "screen" }).Concat(Random.Skip(1))
            .Concat(new[] { "type Cities 0", "screen", "click Play", "wait 1", "quit" }).ToArray());

        int menu = output.IndexOf("NewGameTab");
        // Each string must first appear at a position from 0 up to the first NewGameTab; a missing
        // one gives -1, which is outside that range.
        Assert.All(new[] { "Create scenario", "Randomize world", "Alternate [button] \"Quit\"" }, s => Assert.InRange(output.IndexOf(s), 0, menu));
        Assert.DoesNotContain("Exception", output);
        // Only the game scene of the second visit starts the game, and a world of capitals only can be made.
        Assert.Contains("Cities [slider 0]", output);
        Assert.Contains("stat map_default_plays=1", output);
        Assert.DoesNotContain("map_default_plays=2", output);
    }

    [Fact]
    public void RandomWorldSpawnsTheChosenNationsWithCapitalsAndCities()
    {
        var run = new HostRun();
        // Cities 5 comes on top of the capitals: 12 nations give 12 + 5 = 17 cities in the save.
        string output = run.Run(Random.Concat(new[] { "type Nations 12", "type Cities 5", "click Play", "frames 30", "screen",
            "key Escape", "click Save game", "wait 1", "type Input Twelve", "click Submit", "wait 1", "quit" }).ToArray());

        Assert.Contains("Nations left: 12", output);
        Assert.Equal(12, Regex.Matches(output, "Capital gold").Count);
        GameData data = new FileDataHandler(run.File("Saves"), "", "").LoadFile(run.File("Saves/Twelve/Save.aoc"));
        Assert.Equal(12, data.nations.Count);
        Assert.Equal(17, data.cities.Count);
        // Each nation owns some tile, and every owner id above 0 belongs to a saved nation.
        Assert.Equal(data.nations.Select(n => n.id).OrderBy(i => i), data.owner.Where(o => o > 0).Distinct().OrderBy(i => i));
    }

    [Fact]
    public void SimulationRunsPopsUpAsToggledPausesWithSpaceAndChangesSpeed()
    {
        // Five frames-and-screen pairs, flattened into ten commands.
        string[] watch = Enumerable.Repeat(new[] { "frames 600", "screen" }, 5).SelectMany(c => c).ToArray();
        string output = Run(new[] { "click Play", "frames 600", "screen", "click Text popups", "click War popups", "click Text popups" }.Concat(watch)
            .Concat(new[] { "key Space", "screen", "wait 2", "screen", "key Space", "click Faster", "click Faster", "click Faster", "click Faster",
                "frames 600", "screen", "quit" }).ToArray());

        // The dates come from nine screens: the first after Play, five while watching, two around
        // the pause, and one after speeding up. Equal dates at 6 and 7 mean the pause held through
        // the wait.
        string[] dates = Dates(output);
        // The year is the last word, as in "January, Year 1500".
        int[] years = dates.Select(d => int.Parse(d.Split(' ').Last())).ToArray();
        Assert.True(dates.Length == 9 && dates[0] != "January, Year 0" && dates[6] == dates[7], string.Join(", ", dates));
        // At top speed, 600 frames must move the year forward by at least four.
        Assert.True(years[5] > years[1] && years[8] - years[7] >= 4, string.Join(", ", dates));
        // Text before the first date dump, where no war may be reported yet.
        string first = output.Substring(0, output.IndexOf("Date \""));
        Assert.DoesNotContain("declared war on", first);
        Assert.Contains("declared war on", output);
        Assert.Matches("formed an alliance|joined", output);
        Assert.Contains("Speed value \"5x\"", output);
        Assert.Contains("Faster [button] \"Faster\" (disabled)", output);
        // Only the part after the final date dump is checked.
        Assert.DoesNotContain("Nations left: 20", output.Substring(output.LastIndexOf("Date \"")));
    }

    [Fact]
    public void PauseMenuSavesAsksToReplaceRestartsAndTheSaveLoadsBack()
    {
        var run = new HostRun();
        string output = run.Run(Random.Concat(new[] { "click Play", "frames 900", "key Escape", "wait 1",
            "click Save game", "wait 1", "type Input", "click Submit", "wait 1", "screen",
            "type Input My world", "click Submit", "wait 1", "click Save game", "wait 1", "type Input My world", "click Submit", "wait 1", "screen",
            "click Continue", "wait 1", "click Settings", "wait 1", "screen", "click Close", "click Controls", "wait 1", "screen", "click OK",
            "click Resume", "wait 5", "screen", "key Escape", "click Restart", "wait 1", "click Continue", "wait 3", "screen", "key Escape", "click Quit to menu", "wait 1", "click Continue", "wait 3",
            "click LoadGameTab", "wait 2", "click Play", "wait 3", "screen", "key Escape", "click Save game", "wait 1", "type Input Loaded", "click Submit",
            "wait 1", "quit" }).ToArray());

        // Skip(1) drops the text before the first canvas dump.
        string[] screens = output.Split("Canvas:").Skip(1).ToArray();
        Assert.Contains("Input [input] \"\"", screens[0]);
        Assert.Contains("A save called 'My world' already exists. Replace it?", screens[1]);
        Assert.Contains("Music volume [slider 30]", screens[2]);
        Assert.Contains("Space: pause", screens[3]);
        Assert.Contains("Press Space to start", output);
        // Only Resume lets time pass; Restart reloads the save.
        string[] dates = Dates(output);
        // Seven dates: the empty-name prompt, the replace prompt, settings, controls, after
        // Resume, after Restart and after loading. Only the one after Resume, index 4, may differ.
        Assert.True(dates.Length == 7 && dates[4] != dates[0] && dates.Where((d, i) => i != 4).All(d => d == dates[0]), string.Join(", ", dates));

        var handler = new FileDataHandler(run.File("Saves"), "", "");
        // One save is made before quitting, the other after loading it back, so matching fields
        // show nothing changed in the round trip.
        GameData saved = handler.LoadFile(run.File("Saves/My world/Save.aoc")), loaded = handler.LoadFile(run.File("Saves/Loaded/Save.aoc"));
        Assert.Equal(saved.owner, loaded.owner);
        Assert.Equal(saved.nations.Select(n => (n.name, n.destroyed, n.gold)), loaded.nations.Select(n => (n.name, n.destroyed, n.gold)));
        Assert.Equal(saved.currentGameTime, loaded.currentGameTime);
    }
}
