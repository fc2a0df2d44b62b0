using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Starts the host example in its own process, as a player would, on a data folder of the test's
/// own, with the typed input given, and returns all it printed.
/// </summary>
public class HostRun
{
    public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-run-" + Path.GetRandomFileName());

    public string File(string relative) => Path.Combine(DataPath, relative);

    /// <summary>Puts a custom map in Custom Maps: land (black) where land(x, y) holds, else water (white).</summary>
    public void CustomMap(string name, int width, int height, Func<int, int, bool> land)
    {
        var texture = new Texture2D(width, height);
        texture.SetPixels(Enumerable.Range(0, width * height).Select(i => land(i % width, i / width) ? Color.black : Color.white).ToArray());
        Directory.CreateDirectory(File("Custom Maps"));
        System.IO.File.WriteAllBytes(File($"Custom Maps/{name}.png"), texture.EncodeToPNG());
    }

    public string Run(params string[] commands)
    {
        Directory.CreateDirectory(DataPath);
        string input = Path.Combine(DataPath, "input.txt");
        System.IO.File.WriteAllLines(input, commands);
        var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Host.dll")}\" \"{input}\"")
        {
            RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
        };
        start.Environment["PERSISTENT_DATA_PATH"] = DataPath;
        start.Environment.Remove("STEAM_STANDIN_PATH");
        using var process = Process.Start(start);
        var error = process.StandardError.ReadToEndAsync();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output + error.Result;
    }
}
