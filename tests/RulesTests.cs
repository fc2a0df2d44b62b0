/*
 * Exercises game code directly, without the host: a save written by FileDataHandler and read back,
 * SimpleGrid's handling of coordinates off the grid, and MapUtils' mapping between terrain types
 * and colours.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's own rules the other tests rest on: saves read back, the grid's edges, terrain colours.
/// </summary>
public class RulesTests
{
    [Fact]
    public void SavedGameLoadsBackWithTerrainOwnersNationsAndCities()
    {
        // A random folder under the system temp path keeps test runs from sharing save files.
        string root = Path.Combine(Path.GetTempPath(), "rules-" + Path.GetRandomFileName());
        // The three folders are for saves, scenarios and maps, in that order.
        var handler = new FileDataHandler(Path.Combine(root, "Saves"), Path.Combine(root, "Scenarios"), Path.Combine(root, "Maps"));
        // A 2x2 world, so terrain and owner each hold four entries. Owner 1 on two tiles matches
        // the one nation's id.
        var data = new GameData
        {
            filename = "Round trip", version = "3.1.1", width = 2, height = 2, startingYear = 1444, currentGameTime = 37.5f,
            nations = new List<NationBase> { new NationBase { id = 1, name = "Red", pos = new Vector2Int(1, 0), color = Color.red, gold = 12 } },
            cities = new List<SaveCity> { new SaveCity(1, 0, 1, "Capital") },
            alliances = new List<Alliance>(), wars = new List<War>(),
            terrain = new List<LandTile.Type> { LandTile.Type.Water, LandTile.Type.Land, LandTile.Type.Hill, LandTile.Type.Mountain },
            owner = new List<int> { 0, 1, 1, 0 },
        };

        Assert.True(handler.Save(data, false));
        // The path read back shows where Save puts the file: Saves, then the filename, then
        // Save.aoc.
        GameData loaded = handler.LoadFile(Path.Combine(root, "Saves", "Round trip", "Save.aoc"));

        Assert.Equal(data.terrain, loaded.terrain);
        Assert.Equal(data.owner, loaded.owner);
        Assert.Equal(37.5f, loaded.currentGameTime);
        Assert.Equal(("Red", 1, new Vector2Int(1, 0), 12), (loaded.nations[0].name, loaded.nations[0].id, loaded.nations[0].pos, loaded.nations[0].gold));
        Assert.Equal(Color.red, loaded.nations[0].color);
        Assert.Equal(("Capital", 1, 0, 1), (loaded.cities[0].n, loaded.cities[0].x, loaded.cities[0].y, loaded.cities[0].r));
        // A path with no file gives null rather than an exception.
        Assert.Null(handler.LoadFile(Path.Combine(root, "Saves", "missing", "Save.aoc")));
    }

    [Fact]
    public void GridGivesTheEdgeCellOffTheMapAndWrapsWithLoopX()
    {
        int n = 0;
        // The factory hands out 0, 1, 2 and so on, so each of the 12 cells holds a distinct value,
        // and equal values mean the same cell.
        var grid = new SimpleGrid<int>(4, 3, 1f, Vector3.zero, () => n++);

        // Off the grid, coordinates clamp to the edge: -5 becomes 0 and 7 becomes 2 on this 4x3
        // grid.
        Assert.Equal(grid.GetValue(0, 2), grid.GetValue(-5, 7));
        Assert.Equal(grid.GetValue(3, 0), grid.GetValue(9, -1));
        // With the flag set, x wraps instead: -1 becomes 3 and 5 becomes 1.
        Assert.Equal(grid.GetValue(3, 1), grid.GetValue(-1, 1, true));
        Assert.Equal(grid.GetValue(1, 1), grid.GetValue(5, 1, true));
        grid.SetValue(-1, 0, 99);
        // No cell holds 99, so a write off the grid without wrapping is not clamped onto an edge
        // cell.
        Assert.DoesNotContain(99, grid.GetMatrix().Cast<int>());
    }

    [Fact]
    public void TerrainColoursReadBackAsTheSameTerrainWithinTheThreshold()
    {
        foreach (LandTile.Type type in System.Enum.GetValues(typeof(LandTile.Type)))
        {
            Color c = MapUtils.GetTerrainColor(type);
            Assert.Equal(type, MapUtils.GetLandType(c));
            // The red channel is nudged 0.05 toward the middle so it stays within 0 to 1, and the
            // colour must still read as the same type.
            Assert.Equal(type, MapUtils.GetLandType(new Color(c.r + 0.05f * (c.r > 0.5f ? -1 : 1), c.g, c.b)));
        }
        // A colour that matches no terrain falls back to Water.
        Assert.Equal(LandTile.Type.Water, MapUtils.GetLandType(Color.red));
    }
}
