using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.IO;

public static class Constants
{
    //Map generation
    public static readonly float MAP_CELL_SIZE = 0.2f;

    //UI
    public static readonly Color UI_TRANSPARENT_BLACK_1 = new Color32(0, 0, 0, 50);
    public static readonly Color UI_TRANSPARENT_BLACK_2 = new Color32(0, 0, 0, 100);

    //Gameplay
    public static readonly int DEFAULT_ALLIANCE_SIZE = 4;
    public static readonly float GAMETIME_MULTIPLIER = 2;

    //IAP
#if UNITY_IOS
    public static readonly string FULL_VERSION_PRODUCT_ID = "full_version";
#else
    public static readonly string FULL_VERSION_PRODUCT_ID = "full_version";
#endif

    //Mod
    public static readonly string PATH_CHARS = "\\/:*?\"<>|";
    public static readonly string NUMBER_CHARS = "0123456789";

    public static readonly string WORKSHOPITEM_SIZE_TEXT = "\n\nSize: {0}x{1} ({2}px)";
    public static readonly string WORKSHOPITEM_SCENARIO_TEXT = "\nNations: {0}";

    public static readonly int MIN_LAND_COUNT_IN_MAP = 2500;

    public static readonly Vector2 UI_REFERENCE_RESOLUTION = new Vector2(640, 360);

    public static readonly string SAVE_PATH = Path.Combine(Application.persistentDataPath, "Saves");
    public static readonly string SCENARIO_PATH = Path.Combine(Application.persistentDataPath, "Custom Scenarios");
    public static readonly string MAP_PATH = Path.Combine(Application.persistentDataPath, "Custom Maps");
    public static readonly string WORKSHOP_DELIVERY_PATH = Path.Combine(Application.persistentDataPath, "_workshop_delivery_");
    public static readonly string WORKSHOP_DELIVERY_PATH_OLD = Path.Combine(Application.persistentDataPath, "_workshop_deliver_donotdelete_");

    //Colors
    public static readonly int BASE_LAND_VALUE = 10;
    public static readonly int HILL_LAND_VALUE = 3;
    public static readonly int DESERT_LAND_VALUE = 1;

    public static readonly Color MAP_LAND_COLOR = Color.white;
    public static readonly Color MAP_WATER_COLOR = new Color32(55, 108, 210, 255);
    public static readonly Color MAP_WATER_COLOR_2 = new Color32(25, 53, 135, 255);
    public static readonly Color GOLD_TEXT_COLOR = new Color32(254, 179, 54, 255);
    public static readonly float COLOR_THRESHOLD = 0.09803922f;

    public static readonly Color WATER_COLOR = Color.white;
    public static readonly Color LAND_COLOR = Color.black;
    public static readonly Color HILL_COLOR = new Color32(51, 51, 51, 255);
    public static readonly Color DESERT_COLOR = new Color32(102, 102, 102, 255);
    public static readonly Color MOUNTAIN_COLOR = new Color32(153, 153, 153, 255);
    public static readonly Color CROSSING_COLOR = new Color32(204, 204, 204, 255);
    public static readonly Color HOME_C = new Color32(45, 113, 31, 255);
    public static readonly Color HOME_B = new Color32(23, 67, 14, 255);
    public static readonly Color ALLY_C = new Color32(94, 193, 99, 255);
    public static readonly Color ALLY_B = new Color32(56, 142, 60, 255);
    public static readonly Color FRIEND_C = new Color32(117, 187, 223, 255);
    public static readonly Color FRIEND_B = new Color32(55, 75, 163, 255);
    public static readonly Color ENEMY_C = new Color32(220, 82, 82, 255);
    public static readonly Color ENEMY_B = new Color32(159, 52, 52, 255);
    public static readonly Color NEUTRAL_C = new Color32(190, 190, 190, 255);
    public static readonly Color NEUTRAL_B = new Color32(127, 127, 127, 255);
    public static readonly Color REVOLT_C = new Color32(230, 175, 115, 255);
    public static readonly Color REVOLT_B = new Color32(186, 129, 67, 255);
    public static readonly Color ORIGIN_C = new Color32(161, 102, 39, 255);
    public static readonly Color ORIGIN_B = new Color32(115, 72, 26, 255);
    public static readonly Color LIEGE_C = new Color32(128, 66, 154, 255);
    public static readonly Color LIEGE_B = new Color32(79, 37, 97, 255);
    public static readonly Color PUPPET_C = new Color32(204, 144, 230, 255);
    public static readonly Color PUPPET_B = new Color32(127, 74, 150, 255);

    public static readonly List<LandTile.Type> LANDTYPES_TERRAIN = new List<LandTile.Type>() { LandTile.Type.Hill, LandTile.Type.Mountain, LandTile.Type.Desert };
    public static readonly List<LandTile.Type> LANDTYPES_WATER = new List<LandTile.Type>() { LandTile.Type.Water, LandTile.Type.Crossing };
    public static readonly List<LandTile.Type> LANDTYPES_NON_LAND = new List<LandTile.Type>() { LandTile.Type.Water, LandTile.Type.Crossing, LandTile.Type.Mountain };
    public static readonly List<LandTile.Type> LANDTYPES_UNCLAIMABLE = new List<LandTile.Type>() { LandTile.Type.Water, LandTile.Type.Mountain };

    public static Dictionary<string, string[]> compatibleGameVersionsForSave = new Dictionary<string, string[]>() {
        {"0.9.0", new string[]{ "0.9.0" }}
    };
}
