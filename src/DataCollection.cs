/*
 * Describes one map, save or scenario entry: its type, source, file path, and either a map texture
 * and name or a GameData. The three constructors cover a full entry, a map file and a game-data
 * file. None of them sets lastEdited.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;

[System.Serializable]
public class DataCollection
{
    public enum DataType { Map, Save, Scenario }

    public DataType dataType;
    public GameData.DataSource dataSource;
    public DateTime lastEdited;
    public string filePath;
    [Space]public Texture2D mapTexture;
    public string mapName;
    [Space]public GameData gameData;

    public DataCollection(DataType dataType, GameData.DataSource dataSource, Texture2D mapTexture, string mapName, GameData gameData)
    {
        this.dataType = dataType;
        this.dataSource = dataSource;
        this.mapTexture = mapTexture;
        this.mapName = mapName;
        this.gameData = gameData;
    }

    /// <summary>
    /// Leaves gameData null, so name lookups rely on mapName.
    /// </summary>
    public DataCollection(Texture2D mapTexture, string mapName, GameData.DataSource dataSource, string filePath)
    {
        this.dataType = DataType.Map;
        this.dataSource = dataSource;
        this.mapTexture = mapTexture;
        this.mapName = mapName;
        this.filePath = filePath;
    }

    /// <summary>
    /// Leaves mapTexture and mapName null; GetDataName reads gameData.filename for these.
    /// </summary>
    public DataCollection(GameData gameData, DataType dataType, GameData.DataSource dataSource, string filePath)
    {
        this.dataType = dataType;
        this.dataSource = dataSource;
        this.gameData = gameData;
        this.filePath = filePath;
    }

    /// <summary>
    /// Only premade entries are treated as localization keys; user entries show their stored name.
    /// </summary>
    public string GetDataNameLocalized()
    {
        return dataSource == GameData.DataSource.Premade ? LocalizationSystem.Localize(GetDataName()) : GetDataName();
    }

    /// <summary>
    /// Any non-map entry needs gameData set, since its filename is read here.
    /// </summary>
    public string GetDataName()
    {
        return dataType == DataType.Map ? mapName : gameData.filename;
    }

    /// <summary>
    /// Changes names in place. For saves and scenarios the filename is always localized. With
    /// use_key_names, a nation name that Localize returns unchanged becomes key form, so
    /// "Saint-Denis" gives "saint_denis", while translatable names stay as stored. Without the
    /// flag, each name is replaced by its localization.
    /// </summary>
    public void ApplyLocalizationToDataCollection(bool use_key_names)
    {
        if(dataType == DataType.Map)
        {
            mapName = LocalizationSystem.Localize(mapName);
        }
        else
        {
            gameData.filename = LocalizationSystem.Localize(gameData.filename);
            foreach (NationBase nation in gameData.nations)
            {
                if (use_key_names)
                {
                    if (LocalizationSystem.Localize(nation.name) == nation.name)
                    {
                        nation.name = nation.name.ToLower().Replace(" ", "_").Replace("-", "_");
                    }
                }
                else nation.name = LocalizationSystem.Localize(nation.name);
            }
        }
    }
}
