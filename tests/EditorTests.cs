using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The map editor (scene 2), opened from the New game tab.</summary>
public class EditorTests
{
    static readonly string[] NewMap = { "wait 2", "click NewGameTab", "wait 1", "click Create new map", "wait 2" };

    // Create new map opens the size setup; Edit opens a custom map as it is on disk.
    [Fact]
    public void CreateNewMapAndEditOpenTheEditor()
    {
        var run = new HostRun();
        run.CustomMap("Isle", 60, 50, (x, y) => y * 60 + x < 2600);

        string setup = run.Run(NewMap.Append("screen").ToArray());
        Assert.Contains("Start [button]", setup);
        Assert.DoesNotContain("Land count", setup);

        string edit = run.Run("wait 2", "click NewGameTab", "wait 1", "click Isle", "click Edit", "wait 2", "screen");
        Assert.Contains("Land count \"Land tiles: 2600\"", edit);
        Assert.DoesNotContain("Start [button]", edit);
    }

    // Size, brush strokes, bucket and undo, land count, name prompt, save, overwrite, quit, then play the map.
    [Fact]
    public void NewMapIsPaintedSavedEditedAndPlayed()
    {
        var run = new HostRun();
        string paint = run.Run(NewMap.Concat(new[] {
            "type Width 60", "type Height 50", "click Start", "wait 1", "type Brush size 20",
            "map 10 10 hold", "map 40 10 hold", "map 40 40 hold", "map 10 40 up", "click Save map", "wait 1", "screen",
            "click Fill", "map 30 25", "screen", "click Undo", "screen", "map 30 25",
            "click Water", "click Brush", "type Brush size 3", "map 30 25", "click Save map", "wait 1",
            "type Input", "click Submit", "wait 1", "screen", "type Input Green Isle", "click Submit", "wait 2", "quit" }).ToArray());
        string[] s = paint.Split("Editor canvas:");
        Assert.DoesNotContain("Name your map", s[0]);
        Assert.Contains("Land tiles: 1600\"\n    Save map [button] \"Save map\" (disabled)", s[1]);
        Assert.Contains("Land tiles: 3000\"\n    Save map [button] \"Save map\"\n", s[2]);
        Assert.Contains("Land tiles: 1600", s[3]);
        Assert.Contains("Name your map / At least 3 characters.\"\n  Input [input] \"\"", s[3]);
        Assert.True(File.Exists(run.File("Custom Maps/Green Isle.png")));

        string edit = run.Run("wait 2", "click NewGameTab", "wait 1", "click Green Isle", "click Edit", "wait 2",
            "click Save map", "wait 1", "click Submit", "wait 1", "screen", "click Continue", "wait 2",
            "click NewGameTab", "wait 1", "click Green Isle", "click Play", "wait 3", "quit");
        Assert.Contains("Land tiles: 2991", edit);
        Assert.Contains("A map with this name already exists", edit);
        Assert.Contains("Land area is 2991", edit);

        string quit = run.Run(NewMap.Concat(new[] { "click Start", "wait 1", "click Quit", "wait 1", "click Continue", "wait 2", "screen" }).ToArray());
        Assert.Contains("NewGameTab", quit);
        Assert.DoesNotContain("Land count", quit);
    }

    // The brush counts only the tiles it paints: at the map's edge most of a 5-wide brush lies off the map.
    [Fact]
    public void BrushAtTheEdgeCountsOnlyTilesOnTheMap()
    {
        string output = new HostRun().Run(NewMap.Concat(new[] {
            "type Width 60", "type Height 50", "click Start", "wait 1", "map 0 0", "map 59 49", "map 0 49", "map 30 0", "screen" }).ToArray());
        Assert.Contains("Land tiles: 42\"", output);
    }
}
