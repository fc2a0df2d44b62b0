using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// Map helpers: what the pointer is over, the terrain colour code of map images (each terrain one
/// grey, matched within Constants.COLOR_THRESHOLD), land values and save previews.
/// </summary>
public static class MapUtils
{
    public enum ClickTarget { None, Map, UI }

    /// <summary>
    /// UI when the pointer is over an interface element, Map when it is over the grid of the
    /// scene (the terrain editor's in the map editor), otherwise None, also before a grid exists.
    /// </summary>
    public static ClickTarget GetClickTarget(out Vector3 mouseWorldPos)
    {
        mouseWorldPos = Utils.GetMouseWorldPosition();
        if (EventSystem.current.IsPointerOverGameObject())
        {
            return ClickTarget.UI;
        }
        bool onGrid = SceneManager.GetActiveScene().buildIndex > 1 ? IsOnGrid(TerrainEditor.grid, mouseWorldPos) : IsOnGrid(Map.grid, mouseWorldPos);
        return onGrid ? ClickTarget.Map : ClickTarget.None;
    }

    static bool IsOnGrid<T>(SimpleGrid<T> grid, Vector3 worldPosition)
    {
        if (grid == null)
        {
            return false;
        }
        grid.GetXY(worldPosition, out int x, out int y);
        return x >= 0 && y >= 0 && x < grid.width && y < grid.height;
    }

    /// <summary>
    /// A colour matching no terrain within the threshold counts as water.
    /// </summary>
    public static LandTile.Type GetLandType(Color color)
    {
        foreach (LandTile.Type type in System.Enum.GetValues(typeof(LandTile.Type)))
        {
            Color terrain = GetTerrainColor(type);
            if (Mathf.Abs(color.r - terrain.r) < Constants.COLOR_THRESHOLD &&
                Mathf.Abs(color.g - terrain.g) < Constants.COLOR_THRESHOLD &&
                Mathf.Abs(color.b - terrain.b) < Constants.COLOR_THRESHOLD)
            {
                return type;
            }
        }
        return LandTile.Type.Water;
    }

    public static Color GetTerrainColor(LandTile.Type type)
    {
        switch (type)
        {
            case LandTile.Type.Land:
                return Constants.LAND_COLOR;
            case LandTile.Type.Hill:
                return Constants.HILL_COLOR;
            case LandTile.Type.Desert:
                return Constants.DESERT_COLOR;
            case LandTile.Type.Mountain:
                return Constants.MOUNTAIN_COLOR;
            case LandTile.Type.Crossing:
                return Constants.CROSSING_COLOR;
            default:
                return Constants.WATER_COLOR;
        }
    }

    public static int GetLandValue(LandTile.Type type)
    {
        switch (type)
        {
            case LandTile.Type.Land:
                return Constants.BASE_LAND_VALUE;
            case LandTile.Type.Hill:
                return Constants.HILL_LAND_VALUE;
            case LandTile.Type.Desert:
                return Constants.DESERT_LAND_VALUE;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Fairly bright and saturated, so nations stand apart from the white land and each other.
    /// </summary>
    public static Color GetRandomColor()
    {
        return Color.HSVToRGB(Random.Range(0f, 1f), Random.Range(0.35f, 0.9f), Random.Range(0.5f, 1f));
    }

    /// <summary>
    /// Preview of a save or scenario, one pixel a tile: owned tiles in their nation's colour, free
    /// land white, water blue and other terrain in its grey. height is the image height.
    /// </summary>
    public static Texture2D CreatePreviewTexture(GameData data, out int height)
    {
        height = data.height;
        Color[] pixels = new Color[data.width * data.height];
        for (int i = 0; i < pixels.Length; i++)
        {
            LandTile.Type type = data.terrain[i];
            Color color;
            if (data.owner[i] > 0)
            {
                // Saves leave out the placeholder nation 0, so nation id n is at index n - 1.
                color = data.nations[data.owner[i] - 1].color;
                color.a = 1f;
            }
            else if (Constants.LANDTYPES_WATER.Contains(type))
            {
                color = Constants.MAP_WATER_COLOR;
            }
            else
            {
                color = type == LandTile.Type.Land ? Constants.MAP_LAND_COLOR : GetTerrainColor(type);
            }
            pixels[i] = color;
        }

        Texture2D texture = new Texture2D(data.width, data.height);
        texture.SetPixels(pixels);
        texture.Apply();
        return texture;
    }
}
