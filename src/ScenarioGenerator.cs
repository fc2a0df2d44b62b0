/*
 * Turns a terrain texture and a nations texture of the same size into a saved GameData. Pixels are
 * read row by row, y outer and x inner, so a tile's list index is y * width + x. In the nations
 * map, white is unowned (owner 0), and black marks a capital of the nation coloured on the pixel
 * to its left. Any other colour is a nation matched by exact colour and created the first time it
 * is seen. nations and idCounter are reset on each call.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class ScenarioGenerator : MonoBehaviour
{
    [Header("Scenario Generator")]
    public Texture2D terrainMap;
    public Texture2D nationsMap;
    public string mapName;
    private List<NationBase> nations;
    private int idCounter = 0;

    public void GenerateGameData()
    {
        if (terrainMap == null || nationsMap == null) {
            throw new System.ArgumentNullException();
        }
        // Both maps must be the same size, since one index addresses a tile in both.
        if (terrainMap.width != nationsMap.width ||
            terrainMap.height != nationsMap.height) {
            throw new System.ArgumentException();
        }

        FileDataHandler dataHandler = new(Constants.SAVE_PATH, Constants.SCENARIO_PATH, Constants.MAP_PATH);
        GameData gameData = new();
        gameData.version = Application.version;
        gameData.width = terrainMap.width;
        gameData.height = terrainMap.height;
        gameData.filename = mapName;
        gameData.terrain = new();
        gameData.owner = new();
        gameData.cities = new();
        nations = new();
        idCounter = 0;
        Debug.Log(terrainMap.GetPixels32().Distinct().Count());
        Debug.Log(nationsMap.GetPixels32().Distinct().Count());
        for (int y = 0; y < terrainMap.height; y++) {
            for (int x = 0; x < terrainMap.width; x++) {
                LandTile.Type type = MapUtils.GetLandType(terrainMap.GetPixel(x, y));
                gameData.terrain.Add(type);
                Color color = nationsMap.GetPixel(x, y);
                if (color == Color.black) {
                    // x rises within a row, so the pixel to the left has already been read and its
                    // nation exists if that pixel held a nation colour.
                    NationBase n = GetNationForCapital(x, y);
                    if (n == null) {
                        Debug.Log($"{x} {y} {nations.Count}");
                    }
                    n.pos = new(x, y);
                    // Files of 3.1.1 on list each capital among the cities (GameData.GetCityCount).
                    gameData.cities.Add(new SaveCity(x, y, n.id, ""));
                    gameData.owner.Add(n.id);
                } else if (color != Color.white) {
                    GetOrCreateNation(color, out NationBase nation);
                    // Crossing tiles are owned but not counted in maxArea, and capital tiles are
                    // not counted either.
                    if (type != LandTile.Type.Crossing) {
                        nation.maxArea++;
                    }
                    gameData.owner.Add(nation.id);
                } else {
                    gameData.owner.Add(0);
                }
            }
        }
        gameData.nations = nations;
        dataHandler.Save(gameData, true);
    }

    private NationBase GetNationForCapital(int x, int y)
    {
        Color leftColor = nationsMap.GetPixel(x - 1, y);
        return nations
            .Find(nation => nation.color == leftColor);
    }

    private void GetOrCreateNation(Color color, out NationBase nation)
    {
        nation = nations
            .Find(a => a.color == color);
        if (nation == null) {
            // Ids start at 1, leaving 0 for unowned tiles; the third distinct colour seen gets id
            // 3.
            idCounter++;
            nation = new();
            nation.id = idCounter;
            nation.color = color;
            nation.gold = 50;
            // The name is "nation" followed by a random number from 100 to 998, since the integer
            // Range excludes 999.
            nation.name = "nation" + UnityEngine.Random.Range(100, 999);
            nations.Add(nation);
        }
    }

    private bool ColorsAreSimilarEnough(Color a, Color b)
    {
        // Channels are compared on the 0-255 scale and each must differ by less than 10, so
        // (200,100,50) and (209,91,59) match.
        return Mathf.Abs(a.r * 255 - b.r * 255) < 10 &&
            Mathf.Abs(a.g * 255 - b.g * 255) < 10 &&
            Mathf.Abs(a.b * 255 - b.b * 255) < 10;
    }
}
