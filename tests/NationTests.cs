using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The nation panel, the nation actions and the city popup, on a scenario made in the editor.</summary>
public class NationTests
{
    // Twin Continents with nations A (capital 15,40), B (17,40), C (19,40) in a row, each bordering the next, and D (75,40);
    // A holds a city that is no one's core (14,40) and a core (15,39). The game starts paused. Tiles x,41 select A, B, C, D.
    static readonly string[] Scenario = { "wait 2", "click NewGameTab", "wait 1", "click Twin Continents", "click Play", "wait 3",
        "click Create scenario", "wait 1", "click Spawn nations", "map 15 40", "map 17 40", "map 19 40", "map 75 40", "click Spawn cities",
        "click Cores by default", "map 14 40", "click Cores by default", "map 15 39", "click Spawn cities", "click Play", "click Continue", "wait 1" };

    // The screens (each ends at its camera line) and the nations' names A, B, C, D; all output last.
    static (string[] screen, string[] n, string all) Play(HostRun run, params string[] commands)
    {
        string all = run.Run(Scenario.Concat(commands).Append("quit").ToArray());
        Assert.DoesNotContain("Exception", all);
        return (all.Split("Camera: tile"), Regex.Matches(all, "Selected nation is no (.+)").Select(m => m.Groups[1].Value.Trim()).Take(4).ToArray(), all);
    }

    static string Name(string n) => $"Nation name [button] \"{n}\"";

    [Fact]
    public void ClickingANationShowsItsPanelAndLinksSelectAndFocusOthers()
    {
        // D takes B as puppet; B attacks A; B's enemy row leads to A, B's liege link to D; water clears the selection.
        var (s, n, _) = Play(new HostRun(), "map 17 41", "screen", "click Actions", "map 75 41", "click Take as puppet", "map 17 41", "map 17 41",
            "click Attack", "map 15 41", "click Enemies", "screen", "click Nation row(Clone)", "wait 2", "screen", "map 17 41", "click Liege", "wait 2", "screen",
            "map 0 0", "screen");

        foreach (string line in new[] { Name(n[1]), "age \"0\"", "area \"4 / <color=#52B5DB>4</color>\"", "gold \"50\"", "luck \"", "revoltChance \"0 %\"", "Origin [button] \"---\"", "allies \"0\"" })
            Assert.Contains(line, s[0]);
        Assert.Contains($"Nation row(Clone) [button] \"{n[0]}\"", s[1]);
        Assert.Contains($"Liege [button] \"{n[3]}\"", s[1]);
        // Only a liege shows its hold on its puppets.
        Assert.DoesNotContain("Seize", s[1]);
        Assert.Contains("Seize [slider", s[3]);
        Assert.Contains("enemies \"1 (1)\"", s[1]);
        Assert.Contains(Name(n[0]), s[2]);
        Assert.StartsWith(" 15 40", s[3]);
        Assert.Contains(Name(n[3]), s[3]);
        Assert.StartsWith(" 75 40", s[4]);
        Assert.DoesNotContain("Nation info", s[4]);
    }

    [Fact]
    public void WarPeaceAnnexAllyDonatePuppetActOnTheClickedNation()
    {
        // A is renamed first: a generated name could repeat B's or C's.
        const string a = "West Aland";
        var (s, n, all) = Play(new HostRun(), "map 15 41", "click Actions", "click Rename", "type Input " + a, "click Submit", "click AI off",
            "map 17 41", "click Attack", "map 15 41", "click War to the death", "map 19 41", "click Enemies", "screen", "map 15 41", "screen",
            "map 17 41", "click Peace", "map 15 41", "screen", "click Annex", "map 19 41", "screen",
            // Ally with A, whose AI is off: a manual alliance ignores the AI's rules. D, with no alliance, is clicked while the alliance is renamed.
            "click Ally", "map 15 41", "click Rename alliance", "map 75 41", "type Input Twin Crowns", "click Submit", "map 17 41",
            "click Donate", "map 15 41", "screen", "click Leave alliance", "click Take as puppet", "map 15 41", "screen",
            "click Release puppet", "map 15 41", "screen");

        Assert.Contains($"[button] \"{a}\"", s[0]);
        Assert.Contains($"[button] \"{n[2]}\"", s[0]);
        Assert.Contains($"Nation row(Clone) [button] \"{n[1]}\"", s[1]);
        Assert.Contains("AI off [x]", s[1]);
        Assert.DoesNotContain($"[button] \"{a}\"", s[2]);
        Assert.Contains("enemies \"1 (2)\"", s[2]);
        Assert.Contains("area \"9 / <color=#52B5DB>9</color>\"", s[3]);
        Assert.Contains("kills \"1\"", s[3]);
        Assert.Contains($"{n[1]} | and | {a} | formed an alliance", s[4]);
        Assert.Contains($"{n[1]} | donated 10 gold to | {a}", s[4]);
        Assert.Contains("gold \"40\"", s[4]);
        Assert.Contains("alliance \"Twin Crowns\"", s[4]);
        Assert.Contains($"{a} | became a puppet of | {n[1]}", s[5]);
        Assert.Contains("Release puppet [ ] \"Release puppet\"\n", s[5]);
        Assert.Contains($"{n[1]} | released | {a}", s[6]);
        Assert.DoesNotContain("Cannot ally", all);
    }

    [Fact]
    public void RenameRecolourRevoltKillAiGoldLuckAndRevoltChance()
    {
        DateTime start = DateTime.UtcNow;
        // C is clicked while B is renamed, and D while A waits for the kill's confirm.
        var (s, n, _) = Play(new HostRun(), "map 17 41", "click Actions", "click Rename", "type Input", "click Submit", "screen", "map 19 41",
            "type Input Northmark", "click Submit", "map 17 41", "click Add gold", "hold LeftShift", "click Add gold", "release LeftShift", "click Remove gold",
            "click Add luck", "click Raise revolt chance", "click Raise revolt chance", "click Lower revolt chance", "click AI off", "click AI off",
            "click Edit gold", "type Gold input 12x", "screen", "click Edit gold", "type Gold input 777", "screen",
            "click Colour", "type Hue 0", "type Saturation 1", "type Brightness 1", "click Colour", "map 0 0", "key F12",
            "map 15 41", "click Revolt", "click Random revolt", "click Kill", "screen", "map 75 41", "click Continue", "wait 1",
            "map 75 41", "hold LeftShift", "click Kill", "release LeftShift", "screen");

        Assert.Contains("Title \"Rename nation\"", s[0]);
        foreach (string line in new[] { Name("Northmark"), "gold \"1,050\"", "luck \"5\"", "revoltChance \"25 %\"", "AI off [ ]" })
            Assert.Contains(line, s[1]);
        Assert.Contains("gold \"777\"", s[2]);
        // F12 writes the map texture into Screenshots beside the game.
        string shot = new DirectoryInfo(Path.Combine(AppContext.BaseDirectory, "Screenshots")).GetFiles("*.png")
            .Where(f => f.LastWriteTimeUtc >= start).OrderBy(f => f.LastWriteTimeUtc).Last().FullName;
        var map = new Texture2D(2, 2);
        map.LoadImage(File.ReadAllBytes(shot));
        Assert.Equal(Color.red, map.GetPixel(17, 40));
        Assert.Contains($" | revolted against | {n[0]}", s[3]);
        Assert.Contains($"Title \"Kill {n[0]}?\"", s[3]);
        Assert.Contains($"{n[0]} | fell", s[4]);
        Assert.Contains($"{n[3]} | fell", s[4]);
        Assert.DoesNotContain("Title \"Kill", s[4]);
    }

    [Fact]
    public void CityPopupRenamesMakesCoreRevoltsMovesTheCapitalAndDeletes()
    {
        var (s, n, all) = Play(new HostRun(), "map 15 41", "click Nation name", "wait 1", "map 14 40 city", "click Give name", "type Input", "click Submit",
            "wait 1", "screen", "click Give name", "type Input Port Royal", "click Submit", "wait 1", "click Make core", "screen",
            "click Revert core", "click Start revolt", "wait 1", "screen", "map 15 39 city", "click Make capital", "map 15 40 city", "screen",
            "click Delete city", "map 15 40 city");

        Assert.Contains("Give name [button]", s[0]);
        foreach (string line in new[] { "City label \"Port Royal\"", "Rename city [button]", "Make core [button] \"Make core\" (disabled)",
            "Revert core [button] \"Revert core\"\n", $"Rightful owner [button] \"{n[0]}\"", "Start revolt [button] \"Start revolt\" (disabled)" })
            Assert.Contains(line, s[1]);
        Assert.Contains($"Port Royal | revolted against | {n[0]}", s[2]);
        Assert.Contains("Nation label \"Port Royal\"", s[2]);
        Assert.Contains("Delete city [button]", s[3]);
        Assert.Contains("no city to click at 15 40", all);
    }
}
