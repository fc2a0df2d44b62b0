/*
 * Serializable world snapshot: map size, start year, game time, nations, cities, alliances, wars,
 * and per-tile terrain and owner lists. Data source and filename stay out of serialization.
 * DeepCopy builds an independent copy through each element's own DeepCopy. The dotted version
 * string is packed into one integer, so counting cities can depend on the data's version.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Debug = UnityEngine.Debug;

[Serializable]
public class GameData
{
    [NonSerialized]
    public DataSource dataSource;
    [NonSerialized]
    public string filename;
    public string version;
    public int width, height, startingYear;
    public float currentGameTime;

    public List<NationBase> nations;
    public List<SaveCity> cities;
	public List<Alliance> alliances;
	public List<War> wars;
	public List<LandTile.Type> terrain;
	public List<int> owner;
	

	public GameData DeepCopy()
    {
        var gameData = new GameData()
        {
            dataSource = dataSource,
            filename = filename,
            version = version,
            width = width,
            height = height,
            startingYear = startingYear,
            currentGameTime = currentGameTime,
        };
        // A null list stays null through ?.; otherwise every element is copied with its own
        // DeepCopy, so edits to the copy never reach this instance.
        gameData.nations = nations?.Select(nation => nation.DeepCopy()).ToList();
        gameData.cities = cities?.Select(city => city.DeepCopy()).ToList();
        gameData.alliances = alliances?.Select(alliance => alliance.DeepCopy()).ToList();
        gameData.wars = wars?.Select(war => war.DeepCopy()).ToList();
        gameData.terrain = new List<LandTile.Type>(terrain);
        gameData.owner = new List<int>(owner);
        return gameData;
    }

    internal void ApplyDifferencesFromOlderVersions()
    {
        // Turns a null or empty city name into an empty string, so every city ends up with a
        // non-null name.
        foreach(SaveCity city in cities)
        {
            //v3.1
            if (string.IsNullOrEmpty(city.n))
                city.n = "";
        }
    }

    public int GetCityCount()
    {
        // At version 3.1.1 or newer, one city per nation that is not destroyed is left out of the
        // count; lower versions count every city.
        if (IsVersionOrNewerThan("3.1.1"))
            return this.cities.Count - this.nations.Where(n => !n.destroyed).Count();
        else
            return this.cities.Count;
    }

    public int GetNationCount()
    {
        return this.nations.Where(n => !n.destroyed).Count();
    }

    public bool IsVersionOrNewerThan(string _version)
    {
        return VersionToInt(this.version) >= VersionToInt(_version);
    }

    public int VersionToInt(string version)
    {
        // Expects at least three dot-separated integer parts, or indexing or int.Parse throws;
        // "3.1.1" gives 1 + 1*100 + 3*10000 = 30101.
        var split = version.Split(".");
        var majorVersion = int.Parse(split[0]);
        var minorVersion = int.Parse(split[1]);
        var patchVersion = int.Parse(split[2]);
        return patchVersion + (minorVersion * 100) + (majorVersion * 10000);
    }

    public enum DataSource
    {
        Premade, Custom, Workshop
    }
}

#region Nested types

[Serializable]
public class SaveCity
{
    /// <summary>
    /// r receives the value passed as rightfulOwnerId, and n the name.
    /// </summary>
    public int x, y, r;
    public string n = "";

    public SaveCity(int x, int y, int rightfulOwnerId, string name)
    {
        this.x = x;
        this.y = y;
        this.r = rightfulOwnerId;
        this.n = name;
    }

    internal SaveCity DeepCopy()
    {
        return new SaveCity(x, y, r, n);
    }
}

#endregion Nested types
