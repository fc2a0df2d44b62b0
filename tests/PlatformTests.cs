/*
 * Drives the game through scripted command lists and checks both the text it prints and the files
 * it writes under the run's folder. WithMap gives each test a fresh run with a 70x60 custom map
 * named Green Isle. GreenIsle and TwoNations are command fragments that are joined in order: first
 * open that map, then build a two-nation scenario on it. Item reads back a published item's JSON.
 * Each test calls Run several times on the same run, so later sessions see the items, settings,
 * saves and stats left by earlier ones.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The Steam and Discord stand-ins: Workshop publishing and subscribed items, rich presence and play counts.</summary>
public class PlatformTests
{
    /// <summary>
    /// Ends with the map selected in the New game tab, so the command that follows acts on Green
    /// Isle.
    /// </summary>
    static readonly string[] GreenIsle = { "wait 2", "click NewGameTab", "wait 1", "click Green Isle" };
    /// <summary>
    /// Must come after a map is selected. The year typed here is the one later checked as
    /// currentYear=1444, and both capitals at 20,20 and 40,40 fall inside WithMap's box.
    /// </summary>
    static readonly string[] TwoNations = { "click Play", "wait 3", "click Create scenario", "wait 1", "type Start year 1444",
        "click Spawn nations", "map 20 20", "map 40 40" };

    static HostRun WithMap()
    {
        var run = new HostRun();
        // The predicate holds for x 5 to 64 and y 5 to 54, a 60x50 block inside a 5-tile border.
        // The listed details report the full size, 70x60.
        run.CustomMap("Green Isle", 70, 60, (x, y) => x is > 4 and < 65 && y is > 4 and < 55);
        return run;
    }

    /// <summary>
    /// Items live in folders named by their id. A missing item makes File.ReadAllText throw, so
    /// calling this is itself an existence check.
    /// </summary>
    static string Item(HostRun run, int id) => File.ReadAllText(run.File($"SteamStandIn/items/{id}/item.json"));

    // Rules accepted once, short title refused, path characters kept out of it, a map and a scenario published as new items, one updated;
    // subscribed items listed as workshop content and played.
    [Fact]
    public void WorkshopPublishesUpdatesAndListsSubscribedItems()
    {
        var run = WithMap();
        // First session: the rules dialog is accepted, then "ab" is refused as too short. The
        // title is retyped with a trailing slash and published with the Historical tag. Afterwards
        // a two-nation scenario is saved as Island Wars for the next session.
        string map = run.Run(GreenIsle.Concat(new[] { "click Open Workshop page", "wait 1", "screen", "click Accept", "wait 1",
            "type Title ab", "click Publish", "wait 1", "screen", "wait 3", "type Title Green Isle Deluxe/", "type Description Small",
            "click Historical", "click Publish", "click Continue", "wait 2" }).Concat(TwoNations)
            .Concat(new[] { "click Save scenario", "wait 1", "type Input Island Wars", "click Submit", "wait 1" }).ToArray());
        Assert.Contains("Title \"Workshop rules\"", map);
        Assert.Contains("Title \"Title too short\"", map);
        // No items of the player's own yet: nothing to update.
        Assert.DoesNotContain("Update [button]", map);
        // The slash typed at the end of the title reaches neither the stored title nor the content
        // file's name.
        Assert.Contains("\"title\": \"Green Isle Deluxe\"", Item(run, 1));
        // The description gets the map size appended after a blank line; the \\n is the JSON
        // escape of a newline.
        Assert.Contains("Small\\n\\nSize: 70x60", Item(run, 1));
        Assert.Contains("Maps - Historical", Item(run, 1));
        Assert.True(File.Exists(run.File("SteamStandIn/items/1/content/Green Isle Deluxe.png")));
        Assert.True(File.Exists(run.File("SteamStandIn/items/1/preview.png")));

        // Second session: the Island Wars scenario is published as a new item. Update then picks
        // entry 0 of Created items and replaces its description, which the asserts below show
        // lands on item 2.
        string scenario = run.Run("wait 2", "click ScenariosTab", "wait 2", "click Island Wars", "click Open Workshop page", "wait 1",
            "type Title Isle War", "click Fantasy", "click Publish", "click Continue", "wait 2",
            "click Open Workshop page", "click Update", "type Created items 0", "type Description Second", "click Publish", "click Continue", "wait 2");
        // The acceptance from the first session carries over, so the rules are not asked again.
        Assert.DoesNotContain("Workshop rules", scenario);
        Assert.Contains("\"description\": \"Second\"", Item(run, 2));
        Assert.Contains("Scenarios - Fantasy", Item(run, 2));
        Assert.True(File.Exists(run.File("SteamStandIn/items/2/content/Isle War.aoc")));
        Assert.True(File.Exists(run.File("SteamStandIn/items/2/preview.jpg")));
        // The update rewrites an existing item instead of making a third one.
        Assert.False(Directory.Exists(run.File("SteamStandIn/items/3")));

        // Copies each item's content into subscribed folders 7 and 8, so the game finds them as
        // subscribed items under ids that differ from the published ones.
        foreach (int id in new[] { 1, 2 })
        {
            Directory.CreateDirectory(run.File($"SteamStandIn/subscribed/{id + 6}"));
            foreach (string f in Directory.GetFiles(run.File($"SteamStandIn/items/{id}/content")))
                File.Copy(f, run.File($"SteamStandIn/subscribed/{id + 6}/{Path.GetFileName(f)}"));
        }
        // Third session: both subscribed items are listed with workshop details, and the scenario
        // is played.
        string subscribed = run.Run("wait 2", "click NewGameTab", "wait 1", "click Green Isle Deluxe", "screen", "click ScenariosTab", "wait 2",
            "click Isle War", "screen", "click Scenarios/Showcase/Page/Play", "wait 3");
        Assert.Contains("Details \"Workshop map / Size: 70x60\"", subscribed);
        Assert.Contains("Details \"Workshop scenario / Size: 70x60 / Nations: 2", subscribed);
        // Playing a subscribed scenario counts as a workshop play.
        Assert.Contains("[Steam] stat sce_workshop_plays=1", subscribed);
    }

    // Presence and Discord activity for menu, map painting, scenario editing and the simulated year; play counts
    // by mode and source; with Rich Presence off (kept across a restart) both are cleared but plays still count.
    [Fact]
    public void RichPresenceAndPlayCountsFollowThePlayer()
    {
        var run = WithMap();
        // Create new map and Back pass through the painting state. GreenIsle.Skip(1) drops its
        // opening wait, since this session is already past the start. Space starts the simulated
        // year.
        string on = run.Run(new[] { "wait 2", "click NewGameTab", "wait 1", "click Create new map", "wait 3", "click Back", "wait 3" }
            .Concat(GreenIsle.Skip(1)).Concat(TwoNations).Concat(new[] { "click Scenario panel/Play", "wait 1", "click Continue", "wait 1", "key Space", "wait 1" }).ToArray());
        string[] expected = { "steam_display=#Status_AtMainMenu", "details=\"At the Main Menu\"", "steam_display=#Status_PaintingMap", "details=\"Painting a Map\"",
            "steam_display=#Status_EditingScenario", "details=\"Editing a Scenario\"", "stat map_custom_plays=1", "currentYear=1444",
            "steam_display=#Status_SimulatingWorldInTheYearX", "details=\"Simulating a World in 1444\"" };
        // at carries each match's position into the next search, so the expected strings must
        // appear in this order. The message argument names the first one that is missing.
        int at = 0;
        foreach (string e in expected)
            Assert.True((at = on.IndexOf(e, at)) >= 0, e);

        // Second session: Rich presence is toggled in Settings, then a randomized default map is
        // played and saved for the third session.
        string off = run.Run("wait 2", "click SettingsTab", "wait 1", "click Rich presence", "wait 1", "click NewGameTab", "wait 1",
            "click Twin Continents", "click Play", "wait 3", "click Randomize world", "wait 1", "click Play", "wait 1", "key Escape", "wait 1",
            "click Save game", "wait 1", "type Input Saved world", "click Submit", "wait 1");
        // Keeps the output from the first main-menu details line onward. If that line is missing,
        // IndexOf gives -1 and Substring throws.
        string afterToggle = off.Substring(off.IndexOf("details=\"At the Main Menu\""));
        Assert.Contains("stat map_default_plays=1", afterToggle);
        // Carriage returns are stripped so the empty display value followed by a newline also
        // matches on CRLF output.
        Assert.Contains("[Steam] rich presence steam_display=\n", afterToggle.Replace("\r", ""));
        Assert.Contains("[Discord] activity cleared", afterToggle);
        Assert.DoesNotContain("steam_display=#", afterToggle);
        Assert.DoesNotContain("[Discord] activity:", afterToggle);

        // Third session: loading the save counts as a save play, and the toggle still holds after
        // the restart.
        string save = run.Run("wait 2", "click LoadGameTab", "wait 2", "click Saved world", "click LoadGame/Showcase/Page/Play", "wait 3");
        Assert.Contains("stat save_plays=1", save);
        Assert.DoesNotContain("steam_display=#", save);
        // The count from the first session is also persisted to stats.json.
        Assert.Contains("\"map_custom_plays\": 1", File.ReadAllText(run.File("SteamStandIn/stats.json")));
    }
}
