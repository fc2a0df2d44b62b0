/*
 * Runs the scenario editor through scripted commands and checks the printed screens, the saved
 * files and the scenario JSON. Open is the shared prefix: it opens a premade map's game scene,
 * starts a scenario, and leaves the editor in nation-spawning mode. Each test starts from a fresh
 * HostRun.
 */
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

/// <summary>The scenario editor of the game scene's setup dialog, and the premade scenario.</summary>
public class ScenarioTests
{
    /// <summary>
    /// Ends in Spawn nations mode, so the next map clicks place capitals.
    /// </summary>
    static readonly string[] Open = { "wait 2", "click NewGameTab", "wait 1", "click Twin Continents", "click Play", "wait 3", "click Create scenario", "wait 1", "click Spawn nations" };

    [Fact]
    public void EditorMakesSavesPlaysAndReopensAScenario()
    {
        HostRun run = new HostRun();
        // Capitals go at 20,40, 45,30, 90,30 and 100,50; the owner counts below treat them as ids
        // 1 to 4. Right-clicking a capital selects its nation, and the one at 100,50 is deleted.
        string output = run.Run(Open.Concat(new[] {
            "map 20 40", "map 45 30", "map 90 30", "map 100 50",
            // Nation 1 paints a 9x5 stroke with brush 5, a 2x2 with brush 2, then erases a 2x2 of the stroke.
            "click Paint territory", "map 20 40 right", "map 14 44 hold", "map 18 44 hold", "map 18 44 up",
            "type Territory brush size 2", "map 14 38 hold", "map 14 38 up",
            "click Erase", "map 18 44 hold", "map 18 44 up", "click Erase",
            "click Spawn cities", "map 20 45", "map 60 10", "click Paint terrain", "click Mountain", "map 40 15",
            "type Start year 1500", "map 45 30 right", "click Rename", "map 90 30 right", "type Input Northreach", "click Submit", "wait 1", "map 45 30 right", "type Hue 0.3", "type Saturation 1", "type Brightness 1",
            "map 100 50 right", "click Delete",
            "click Save scenario", "type Input", "click Submit", "screen", "type Input My scenario", "click Submit", "wait 1",
            "click Save scenario", "click Submit", "wait 1", "screen", "click Continue", "wait 1",
            "click Save map", "type Input Edited map", "click Submit", "wait 1",
            "click Play", "wait 2", "screen", "key Escape", "wait 1", "click Quit to menu", "click Continue", "wait 3",
            "click ScenariosTab", "wait 1", "click My scenario", "click Edit", "wait 3", "screen", "quit" }).ToArray());

        // After an empty name is submitted, the input is still shown, empty.
        Assert.Contains("Input [input] \"\"", output);
        // Saving again under an existing name asks before replacing.
        Assert.Contains("Replace scenario", output);
        // Splitting gives one more piece than there are matches, so this counts two saves.
        Assert.Equal(2, output.Split("I/O: File saved to").Length - 1);
        Assert.True(File.Exists(run.File("Custom Maps/Edited map.png")));
        // Piece 1 is the text after the first time the game waits for Space.
        string[] played = output.Split("Press Space to start");
        Assert.Contains("Date \"January, Year 1500\"", played[1]);
        Assert.Contains("Nations left: 3", played[1]);
        // Keeps only the text after the scenario was reopened in the editor.
        string edited = output.Split("selected Scenarios My scenario").Last();
        Assert.Contains("Nation label \"Northreach\"", edited);
        Assert.Contains("Start year [input] \"1500\"", edited);
        Assert.Contains("Cores count \"1\"", edited);

        JsonElement data = JsonDocument.Parse(File.ReadAllText(run.File("Custom Scenarios/My scenario.aoc"))).RootElement;
        JsonElement[] nations = data.GetProperty("nations").EnumerateArray().ToArray();
        Assert.Equal(3, nations.Length);
        // The nation at 45,30 is renamed, though 90,30 was clicked while its dialog was open.
        Assert.Equal("Northreach", nations[1].GetProperty("name").GetString());
        JsonElement color = nations[1].GetProperty("color");
        // Hue 0.3 at full saturation and brightness gives roughly r 0.2, g 1, b 0 (1.8 falls in
        // the second of six hue sectors), so green clearly exceeds red.
        Assert.True(color.GetProperty("g").GetSingle() > color.GetProperty("r").GetSingle() + 0.2f);
        int[] owner = data.GetProperty("owner").EnumerateArray().Select(e => e.GetInt32()).ToArray();
        // Spawn cross 5 + stroke 45 + brush-2 square 4 - erased 4.
        Assert.Equal(50, owner.Count(o => o == 1));
        // The deleted nation, id 4, owns no tiles.
        Assert.Equal(0, owner.Count(o => o == 4));
        // Reads row 15, column 38, taking 120 tiles per row: two tiles left of the terrain click
        // at 40,15, so the brush reaches that far.
        Assert.Equal(5, data.GetProperty("terrain")[15 * 120 + 38].GetInt32());
        string cities = data.GetProperty("cities").ToString();
        // The city at 20,45, which lies in painted territory, is stored with r 1; the one at 60,10
        // is stored with r 0.
        Assert.Contains("{\"x\":20,\"y\":45,\"r\":1", cities);
        Assert.Contains("{\"x\":60,\"y\":10,\"r\":0", cities);
    }

    [Fact]
    public void TerritoryNeedsANationSaveAndPlayTwoAndPlayAsksWhenUnsaved()
    {
        // Events.allNations holds a placeholder at index 0: "Count > 1" is one nation, "Count > 2" two.
        // Isle has 2510 land tiles, 10 more than Save map needs; water held on a capital leaves the tile and the count.
        HostRun run = new HostRun();
        // Columns 0 to 49 over 50 rows plus ten tiles of column 50 give 50 × 50 + 10 = 2510 tiles.
        run.CustomMap("Isle", 60, 50, (x, y) => x < 50 || x == 50 && y < 10);
        // Split on the panel's dump header: piece 1 has no nation, piece 2 has one, piece 3 has
        // two plus the water painting, and piece 4 follows Play.
        string[] screens = run.Run(Open.Select(c => c.Replace("Twin Continents", "Isle")).Concat(new[] { "screen", "map 20 40", "screen", "map 45 30",
            "click Paint terrain", "click Water", "type Terrain brush size 1", "map 20 40 hold", "frames 30", "map 20 40 up", "type Start year -300", "screen",
            "click Play", "wait 1", "screen", "click Continue", "wait 2", "screen", "quit" }).ToArray()).Split("Scenario panel:");

        Assert.Contains("Paint territory [ ] \"Paint territory\" (disabled)", screens[1]);
        Assert.DoesNotContain("Paint territory [ ] \"Paint territory\" (disabled)", screens[2]);
        Assert.Contains("Save scenario [button] \"Save scenario\" (disabled)", screens[2]);
        Assert.Contains("Play [button] \"Play\" (disabled)", screens[2]);
        Assert.DoesNotContain("(disabled)", screens[3]);
        Assert.Contains("Start year [input] \"-300\"", screens[3]);
        Assert.Contains("Scenario not saved", screens[4]);
        Assert.Contains("Nations left: 2", screens[4].Split("Press Space to start")[1]);
        Assert.Contains("Year -300", screens[4]);
        // Playing an unsaved scenario writes nothing into the scenarios folder.
        Assert.Empty(Directory.GetFiles(run.File("Custom Scenarios")));
    }

    [Fact]
    public void PremadeScenarioIsListedAndPlays()
    {
        // Lists and plays the premade scenario in a fresh run, with no editing.
        string output = new HostRun().Run("wait 2", "click ScenariosTab", "wait 1", "click Four Crowns", "screen", "click Play", "wait 3", "screen", "quit");

        Assert.Contains("Premade scenario / Size: 120x75 / Nations: 4 / Cities: 5 / Date: January 1200", output);
        Assert.Contains("Nation label \"Westmark\"", output);
        Assert.Contains("Date \"January, Year 1200\"", output);
        Assert.Contains("Nations left: 4", output);
        Assert.DoesNotContain("Exception", output);
    }
}
