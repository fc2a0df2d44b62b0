/*
 * Paints a terrain image and a nations image pixel by pixel, gives them to a ScenarioGenerator
 * component and reads back the .aoc file it writes under Constants.SCENARIO_PATH. Generate fills
 * terrainMap, nationsMap and mapName through Kit.Set before it calls GenerateGameData. The first
 * test then plays that file in a separate host process.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>The ScenarioGenerator tool turns a terrain and a nations image into a custom scenario.</summary>
public class GeneratorTests
{
    static readonly Color Blue = new Color(0, 0, 1);

    static Texture2D Image(int w, int h, Func<int, int, Color> pixel)
    {
        var t = new Texture2D(w, h);
        // Pixel i goes to x = i % w, y = i / w, so row 0 is filled first; with w 60, i 125 lands
        // at (5, 2).
        t.SetPixels(Enumerable.Range(0, w * h).Select(i => pixel(i % w, i / w)).ToArray());
        return t;
    }

    static void Generate(Texture2D terrain, Texture2D nations, string name)
    {
        var g = new GameObject("Generator").AddComponent<ScenarioGenerator>();
        Kit.Set(g, "terrainMap", terrain);
        Kit.Set(g, "nationsMap", nations);
        Kit.Set(g, "mapName", name);
        g.GenerateGameData();
    }

    /// <summary>
    /// True on the two outer rows and columns of a 60 by 60 image, where x or y is 0, 1, 58 or 59.
    /// </summary>
    static bool Edge(int x, int y) => x < 2 || y < 2 || x > 57 || y > 57;

    [Fact]
    public void ImagesBecomeACustomScenarioThatPlaysFromTheScenariosTab()
    {
        // Water border, a hill row; red left, blue top right, green bottom right, a black capital in each;
        // ids go by first sight, rows scanned from the bottom: red 1, green 2, blue 3.
        Texture2D terrain = Image(60, 60, (x, y) => Edge(x, y) ? Constants.WATER_COLOR : y == 30 ? Constants.HILL_COLOR : Constants.LAND_COLOR);
        Texture2D nations = Image(60, 60, (x, y) => (x, y) is (10, 20) or (45, 40) or (45, 10) ? Color.black
            : Edge(x, y) ? Color.white : x < 30 ? Color.red : y > 25 ? Blue : Color.green);
        Generate(terrain, nations, "Three Kings");

        string file = Path.Combine(Constants.SCENARIO_PATH, "Three Kings.aoc");
        GameData data = new FileDataHandler("", Constants.SCENARIO_PATH, "").LoadFile(file);
        Assert.Equal(new[] { Color.red, Color.green, Blue }, data.nations.Select(n => n.color));
        Assert.Equal(new[] { new Vector2Int(10, 20), new Vector2Int(45, 10), new Vector2Int(45, 40) }, data.nations.Select(n => n.pos));
        // Tile index is x + 60 * y; (0, 0) lies in the water border and has owner 0.
        Assert.Equal(new[] { 1, 2, 3, 0 }, new[] { (10, 20), (45, 10), (45, 40), (0, 0) }.Select(p => data.owner[p.Item1 + 60 * p.Item2]));
        // Index 0 is (0, 0) in the border, 122 is (2, 2), the first tile inside it, and 1805 is
        // (5, 30) on the hill row.
        Assert.Equal(new[] { LandTile.Type.Water, LandTile.Type.Land, LandTile.Type.Hill }, new[] { 0, 60 * 2 + 2, 60 * 30 + 5 }.Select(i => data.terrain[i]));
        // Each capital is listed among the cities, as 3.1.1 files do: no ordinary city, not minus three.
        Assert.Equal(0, data.GetCityCount());

        var run = new HostRun();
        Directory.CreateDirectory(run.File("Custom Scenarios"));
        // The host reads custom scenarios from its own data folder, so the file is copied there.
        File.Copy(file, run.File("Custom Scenarios/Three Kings.aoc"));
        string output = run.Run("wait 2", "click ScenariosTab", "wait 1", "click Three Kings", "click Play", "wait 3", "map 10 20 left", "wait 1", "screen", "quit");

        Assert.Contains("Nations left: 3", output);
        Assert.Contains($"Nation name [button] \"{data.nations[0].name}\"", output);
        // Red's area is x 2 to 29 by y 2 to 57 inside the border: 28 * 56 = 1568, with the capital
        // and hill tiles included.
        Assert.Contains("area \"1568 / ", output);
        Assert.DoesNotContain("Exception", output);
    }

    [Fact]
    public void ImagesOfDifferentSizesThrowAndAnEmptyNameWritesNoFile()
    {
        Texture2D small = Image(50, 50, (x, y) => Color.white);
        Assert.Throws<ArgumentException>(() => Generate(small, Image(50, 51, (x, y) => Color.white), "Odd"));
        Assert.Throws<ArgumentNullException>(() => Generate(small, null, "Odd"));
        Generate(small, Image(50, 50, (x, y) => x < 25 ? Color.red : Blue), "");
        // Files named Three Kings are ignored, so this holds whether or not the other test has
        // run.
        Assert.False(Directory.Exists(Constants.SCENARIO_PATH) && Directory.GetFiles(Constants.SCENARIO_PATH).Any(f => !f.Contains("Three Kings")));
    }
}
