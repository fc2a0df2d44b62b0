/*
 * Builds the game map as a static grid of LandTile objects, either from saved GameData or from the
 * pixels of a map texture, and draws it as one quad whose texture holds one pixel per tile.
 * Loading runs in a fixed order: tiles, nations, wars and alliances, owners and neighbour links,
 * tile delegates, cities, and then the mesh and the first render. After that, callers either flag
 * the whole map or queue tiles, and LateUpdateMap recolors those pixels through GetColor, which
 * picks each color from the owner, the terrain and the active view.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public class Map : MySingleton<Map>, IDataPersistence
{
    /// <summary>
    /// Static, so other code reaches tiles through Map.grid; each Create method replaces it with a
    /// grid sized to the loaded data or texture.
    /// </summary>
    public static SimpleGrid<LandTile> grid;
    /// <summary>
    /// The camera, quad, water and border are all placed around this world-space middle of the
    /// grid.
    /// </summary>
    public static Vector3 mapCenter;

    [SerializeField]
    private Texture2D defaultTexture;

    [SerializeField]
    private GameObject mapBorber;

    [SerializeField]
    private GameObject water;

    private Mesh mesh;
    private Texture2D mainTexture;
    /// <summary>
    /// Holds one color per tile at index y * width + x, the bottom-up row order that
    /// Texture2D.SetPixels expects; at width 100, tile (3, 2) is at 203.
    /// </summary>
    private Color[] mainColorMap;

    /// <summary>
    /// Set by UpdateWholeMap and SetupMeshAndTexture; UpdateMapTexture then recolors every tile and
    /// clears the flag.
    /// </summary>
    private bool updateWholeMap;
    private bool drawDiplomaticMap;

    /// <summary>
    /// Tiles waiting for the next partial redraw. A tile queued twice is simply recolored twice,
    /// and the list is emptied after each redraw.
    /// </summary>
    private List<LandTile> tilesToUpdate;


    /// <summary>
    /// Counts ownable land tiles while the grid is filled; SetupRanks reads it.
    /// </summary>
    public int landArea;


    public override void Awake()
    {
        base.Awake();
        tilesToUpdate = new List<LandTile>();
    }

    /// <summary>
    /// Writes the tiles row by row with x fastest, so tile (x, h) goes to index x + width * h, the
    /// layout CreateMapFromGameData reads back. Unowned tiles store 0, which the loader skips.
    /// </summary>
    public void SaveData(GameData data, bool scenario)
    {
        data.version = Application.version;
        data.height = grid.height;
        data.width = grid.width;

        data.terrain = new();
        data.owner = new();
        for (int h = 0; h < grid.height; h++)
        {
            for (int w = 0; w < grid.width; w++)
            {
                LandTile tile = grid.GetValue(w, h);
                data.terrain.Add(tile.type);
                data.owner.Add(tile.owner != null ? tile.owner.id : 0);
            }
        }
    }

    public void CreateMapFromGameData()
    {
        System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
        watch.Start();

        GameData data = DataPersistenceManager.Instance.GetLoadedData().DeepCopy();
        if (data == null)
        {
            Logger.Error("Tried to create map but no data found", Logger.Category.General);
            return;
        }
        if (string.IsNullOrWhiteSpace(data.filename))
        {
            Logger.Warning("No filename given, is this a premade scenario?", Logger.Category.General);
        }

        // create grid
        grid = new SimpleGrid<LandTile>(data.width, data.height, Constants.MAP_CELL_SIZE, new Vector3(), () => { return null; });

        // set camera position
        mapCenter = new Vector3(grid.width / 2f * grid.cellSize, grid.height / 2f * grid.cellSize);
        // Camera bounds come from the grid size and center; a 200 x 100 grid with cell size 1 is
        // centered at (100, 50).
        Inputs.Instance.InitializeCamera(grid.width, grid.height, mapCenter, grid.cellSize);

        watch.Stop();
        Logger.Log("creating grid took " + watch.ElapsedMilliseconds.ToString() + " ms", Logger.Category.Timer);
        // Start resumes the stopwatch without resetting it, so each timer log below reports the
        // time since loading began, not the length of that one step.
        watch.Start();

        // setup terrain and landarea
        for (int y = 0; y < grid.height; y++)
        {
            for (int x = 0; x < grid.width; x++)
            {
                // The grid's factory yields null cells, so every tile must be created here before
                // anything reads the grid.
                LandTile tile = new LandTile(x, y);
                // Terrain is stored row-major; with width 4, tile (1, 2) reads index 1 + 4 * 2 =
                // 9.
                tile.SetType(data.terrain[x + grid.width * y]);

                if (tile.isOwnableLand())
                {
                    landArea++;
                }
                grid.SetValue(x, y, tile);
            }
        }
        Logger.Log("Grid size is " + (grid.width * grid.height).ToString() + ". Land area is " + landArea.ToString(), Logger.Category.General);
        watch.Stop();
        Logger.Log("setting terrain took " + watch.ElapsedMilliseconds.ToString() + " ms", Logger.Category.Timer);
        watch.Start();

        // setup nations, wars, alliances
        for (int i = 0; i < data.nations.Count; i++)
        {
            // Nations are added in saved order, destroyed ones too, because later steps index
            // allNations by the ids stored in the data. Only surviving nations become active and
            // are spawned with a capital.
            Nation nation = new Nation(data.nations[i]);
            Events.allNations.Add(nation);
            if (!nation.destroyed)
            {
                Events.activeNations.Add(nation);
                Events.Instance.SpawnNationAndCapital(nation, true);
            }
        }
        // This is a second pass, run once every saved nation is in allNations.
        foreach (Nation nation in Events.allNations)
        {
            nation.UpdatePuppetColor();
        }
        watch.Stop();
        Logger.Log("creating nations took " + watch.ElapsedMilliseconds.ToString() + " ms", Logger.Category.Timer);
        watch.Start();

        // Each war is added to the wars list of every remaining attacker and defender, found by
        // id, and to the global active list.
        foreach (War war in data.wars)
        {
            foreach (int id in war.attackersLeft)
            {
                Events.allNations[id].wars.Add(war);
            }
            foreach (int id in war.defendersLeft)
            {
                Events.allNations[id].wars.Add(war);
            }
            Events.activeWars.Add(war);
        }
        watch.Stop();
        Logger.Log("wars took " + watch.ElapsedMilliseconds.ToString() + " ms", Logger.Category.Timer);
        watch.Start();

        foreach (Alliance alliance in data.alliances)
        {
            foreach (int id in alliance.ids)
            {
                if (Events.allNations[id] != null)
                {
                    Events.allNations[id].alliance = alliance;
                }
            }
            Events.alliances.Add(alliance);
        }
        watch.Stop();
        Logger.Log("alliances took " + watch.ElapsedMilliseconds.ToString() + " ms", Logger.Category.Timer);
        watch.Start();

        // set owners and neighbours
        for (int y = 0; y < grid.height; y++)
        {
            for (int x = 0; x < grid.width; x++)
            {
                LandTile tile = grid.GetValue(x, y);
                // At the edges these lookups ask for cells outside the grid, such as x - 1 = -1 in
                // the first column, so what they get there depends on SimpleGrid.GetValue.
                tile.pleft = grid.GetValue(x - 1, y, true);
                tile.pdown = grid.GetValue(x, y - 1);
                tile.pright = grid.GetValue(x + 1, y, true);
                tile.pup = grid.GetValue(x, y + 1);

                // Owner 0 means unowned. A positive id is used directly as the index into
                // allNations, and only ownable tiles take an owner.
                if (tile.isOwnable && data.owner[x + grid.width * y] > 0)
                {
                    tile.SetupTile(Events.allNations[data.owner[x + grid.width * y]]);
                }
            }
        }
        watch.Stop();

        Logger.Log("setting neighbours and owner took " + watch.ElapsedMilliseconds.ToString() + " ms", Logger.Category.Timer);
        watch.Start();

        // now create delegates where needed
        for (int y = 0; y < grid.height; y++)
        {
            for (int x = 0; x < grid.width; x++)
            {
                // Delegates are set up in a separate pass, after every tile has its neighbours and
                // owner.
                grid.GetValue(x, y).SetupInitialDelegates();
            }
        }
        watch.Stop();

        
        Logger.Log("testing safety took " + watch.ElapsedMilliseconds.ToString() + " ms", Logger.Category.Timer);
        watch.Start();


        // set year
        Events.Instance.gameStartTime = data.startingYear.YearsToMonths();
        Events.Instance.inGameTime = data.currentGameTime;

        // set cities
        for (int i = 0; i < data.cities.Count; i++)
        {
            LandTile tile = grid.GetValue(data.cities[i].x, data.cities[i].y);

            // A capital tile keeps its existing city and only takes the saved name; every other
            // saved city is spawned through SpawnCity.
            if (tile.isTheCapital())
            {
                // set custom name for the capital
                tile.city.name = data.cities[i].n;

                // SetRightfulOwner runs only for a saved value above 0 and below allNations.Count;
                // with 5 nations, values 1 to 4 pass and 5 is skipped.
                if (data.cities[i].r > 0 && Events.allNations.Count > data.cities[i].r)
                {
                    tile.city.SetRightfulOwner(Events.allNations[data.cities[i].r]);
                }
            }
            else
            {
                Events.Instance.SpawnCity(tile, data.cities[i].r, data.cities[i].n);
            }
        }

        // create terrain
        SetupMeshAndTexture();

        // set water & border
        SetupWaterAndBorder();

        watch.Stop();

        Logger.Log("spawning cities and first render " + watch.ElapsedMilliseconds.ToString() + " ms", Logger.Category.Timer);
    }

    public void CreateEmptyMap()
    {
        // setup a default empty map
        if (Settings.dataToLoadInGame == null)
        {
            // With no chosen data, the default texture becomes the source, so the grid always has
            // a texture to take its size from.
            Settings.dataToLoadInGame = new DataCollection(DataCollection.DataType.Map,GameData.DataSource.Custom, defaultTexture, "Default Name", null);
        }

        grid = new SimpleGrid<LandTile>(Settings.dataToLoadInGame.mapTexture.width, Settings.dataToLoadInGame.mapTexture.height, Constants.MAP_CELL_SIZE, new Vector3(), () => { return null; });

        // set camera position
        mapCenter = new Vector3(grid.width / 2f * grid.cellSize, grid.height / 2f * grid.cellSize);
        Inputs.Instance.InitializeCamera(grid.width, grid.height, mapCenter, grid.cellSize);


        // fill the grid with land tiles
        for (int y = 0; y < grid.height; y++)
        {
            for (int x = 0; x < grid.width; x++)
            {
                LandTile tile = new LandTile(x, y);
                // Each pixel's color sets the tile's terrain. This map gets no owners, nations,
                // cities or delegate setup.
                tile.SetType(Settings.dataToLoadInGame.mapTexture.GetPixel(x, y));
                if (tile.isOwnableLand())
                {
                    landArea++;
                }
                grid.SetValue(x, y, tile);
            }
        }
        Logger.Log("Grid size is " + (grid.width * grid.height).ToString() + ". Land area is " + landArea.ToString(), Logger.Category.General);

        // set neighbours
        for (int y = 0; y < grid.height; y++)
        {
            for (int x = 0; x < grid.width; x++)
            {
                LandTile tile = grid.GetValue(x, y);
                tile.pleft = grid.GetValue(x - 1, y, true);
                tile.pdown = grid.GetValue(x, y - 1);
                tile.pright = grid.GetValue(x + 1, y, true);
                tile.pup = grid.GetValue(x, y + 1);
            }
        }

        // create mesh
        SetupMeshAndTexture();

        // set water & border
        SetupWaterAndBorder();
    }

    private void SetupMeshAndTexture()
    {
        mesh = new Mesh { indexFormat = UnityEngine.Rendering.IndexFormat.UInt32 };
        GetComponent<MeshFilter>().mesh = mesh;

        // setup texture
        mainTexture = new Texture2D(grid.width, grid.height)
        {
            filterMode = FilterMode.Point,
            wrapMode = TextureWrapMode.Clamp
        };
        // The Point filter set above draws each tile as a hard-edged block instead of blending it
        // with its neighbours, and Clamp keeps edge pixels from sampling the opposite edge.
        GetComponent<MeshRenderer>().material.mainTexture = mainTexture;

        mainColorMap = new Color[grid.width * grid.height];

        CreateMesh();
        // Forces the first UpdateMapTexture to fill every pixel, since the new color map holds no
        // tile colors yet.
        updateWholeMap = true;
        UpdateMapTexture();

        gameObject.AddComponent<BoxCollider2D>();
    }

    private void SetupWaterAndBorder()
    {
        water.transform.position = mapCenter;
        water.GetComponent<SpriteRenderer>().size = new Vector3(grid.width * grid.cellSize, grid.height * grid.cellSize);
        water.GetComponent<SpriteRenderer>().color = Constants.MAP_WATER_COLOR_2;

        mapBorber.transform.position = mapCenter;
        SpriteRenderer borderSr = mapBorber.GetComponent<SpriteRenderer>();
        // The border sprite grows by twice its left border in world units; a 16-pixel border at
        // 100 pixels per unit adds 0.32 to each dimension.
        borderSr.size = new Vector2(grid.width * grid.cellSize, grid.height * grid.cellSize) + Vector2.one * (2f * borderSr.sprite.border.x / borderSr.sprite.pixelsPerUnit);
    }

    public void SetupRanks()
    {
        // Ranks scale with land, at 3% and 10% of landArea, rounded; 5000 land tiles give 150 and
        // 500.
        Session.Instance.kingdomRank = Mathf.RoundToInt(landArea * 0.03f);
        Session.Instance.empireRank = Mathf.RoundToInt(landArea * 0.1f);
    }

    public void UpdateWholeMap()
    {
        updateWholeMap = true;
    }

    public void AddToUpdateTiles(LandTile tile)
    {
        tilesToUpdate.Add(tile);
    }

    public void UpdateNationTilesOnMap(Nation n)
    {
        // Appends all of the nation's tiles to the queue; Concat with ToList builds a new list
        // instead of extending the old one.
        tilesToUpdate = tilesToUpdate.Concat(n.tiles).ToList();
    }

    public void LateUpdateMap()
    {
        UpdateMapTexture();
    }

    private void CreateMesh()
    {
        Vector3[] verts;
        Vector2[] uv;
        int[] tri;

        Utils.CreateEmptyMeshArrays(1, out verts, out uv, out tri);
        // Fills slot 0 of the one-quad arrays with a quad at mapCenter that spans width x height
        // cells, so a single quad carries the whole texture.
        Utils.AddToMeshArrays(verts, uv, tri, 0, mapCenter, new Vector3(grid.width, grid.height) * grid.cellSize, new Vector2(0, 1), new Vector2(1, 0));

        mesh.vertices = verts;
        mesh.triangles = tri;
        mesh.uv = uv;
    }

    private void UpdateMapTexture()
    {
        // May be null; GetColor only uses it in the diplomatic branch, which DrawDiploMap enables
        // only when a nation is selected.
        Nation n = Session.Instance.selectedNation;
        drawDiplomaticMap = DrawDiploMap();
        if (updateWholeMap)
        {
            LandTile[,] tiles = grid.GetMatrix();
            int lastX = tiles.GetUpperBound(0);
            int lastY = tiles.GetUpperBound(1);
            for (int i = tiles.GetLowerBound(0); i <= lastX; i++)
            {
                for (int j = tiles.GetLowerBound(1); j <= lastY; j++)
                {
                    LandTile tile = tiles[i, j];
                    // The pixel index comes from the tile's own x and y, not from the loop
                    // indices.
                    mainColorMap[tile.y * grid.width + tile.x] = GetColor(tile, n);
                }
            }
        }
        else
        {
            if (tilesToUpdate.Count > 0)
            {
                foreach (LandTile tile in tilesToUpdate)
                {
                    mainColorMap[tile.y * grid.width + tile.x] = GetColor(tile, n);
                }
            }
            else
            {
                // Nothing changed, so the texture upload is skipped.
                return;
            }
        }

        // Either path then empties the queue, uploads the whole array and clears the full-redraw
        // flag; a partial redraw still uploads every pixel.
        tilesToUpdate.Clear();
        mainTexture.SetPixels(mainColorMap);
        mainTexture.Apply();
        updateWholeMap = false;
    }

    /// <summary>
    /// Unowned tiles get terrain colors or transparency. Owned tiles are colored by the diplomatic,
    /// alliance or normal view, each mostly using a _C color for safe tiles and a _B color
    /// otherwise.
    /// </summary>
    public Color GetColor(LandTile t, Nation selectedNation)
    {
        Nation n = t.owner;
        if (n == null)
        {
            switch (t.type)
            {
                case LandTile.Type.Land:
                    return Constants.MAP_LAND_COLOR;
                case LandTile.Type.Desert:
                    return Constants.DESERT_COLOR;
                case LandTile.Type.Hill:
                    return Constants.HILL_COLOR;
                case LandTile.Type.Mountain:
                    return Constants.MOUNTAIN_COLOR;
                default:
                    {
                        // Other unowned types are fully transparent, except crossings, which show
                        // as 40% white while crossings are displayed.
                        if (Session.Instance.DisplayCrossings() && t.type == LandTile.Type.Crossing) { return new Color(1f, 1f, 1f, 0.4f); }
                        else { return new Color(0f, 0f, 0f, 0f); }
                    }
            }
        }

        Color c;

        // The first matching relation wins, so a tile owned by an alliance partner is never
        // checked for war, liege or puppet ties.
        if (drawDiplomaticMap)
        {
            if (n == selectedNation)
            {
                c = t.safe ? Constants.HOME_C : Constants.HOME_B;
            }
            else if (selectedNation.alliance != null && n.alliance == selectedNation.alliance)
            {
                if (n.IsAlliedAndInWarWith(selectedNation))
                {
                    c = t.safe ? Constants.ALLY_C : Constants.ALLY_B;
                }
                else
                {
                    c = t.safe ? Constants.FRIEND_C : Constants.FRIEND_B;
                }
            }
            else if (selectedNation.wars.Count > 0 && n.IsWarEnemyOf(selectedNation))
            {
                c = t.safe ? Constants.ENEMY_C : Constants.ENEMY_B;
            }
            else if (selectedNation.liegeId == n.id)
            {
                c = t.safe ? Constants.LIEGE_C : Constants.LIEGE_B;
            }
            else if (selectedNation.id == n.liegeId)
            {
                c = t.safe ? Constants.PUPPET_C : Constants.PUPPET_B;
            }
            else if (selectedNation.liegeId > 0 && selectedNation.liegeId == n.liegeId)
            {
                c = t.safe ? Constants.PUPPET_C : Constants.LIEGE_B;
            }
            else if (n.liegeId > 0 && selectedNation.alliance != null && selectedNation.alliance.ids.Contains(n.liegeId))
            {
                // Unsafe tiles get FRIEND_B. Safe tiles are striped, with FRIEND_C on every fourth
                // diagonal and NEUTRAL_C between them.
                c = !t.safe ? Constants.FRIEND_B : HasStripe(t) ? Constants.FRIEND_C : Constants.NEUTRAL_C;
            }
            else if (selectedNation.liegeId > 0 && n.alliance != null && n.alliance.ids.Contains(selectedNation.liegeId))
            {
                c = !t.safe ? Constants.LIEGE_B : HasStripe(t) ? Constants.LIEGE_C : Constants.NEUTRAL_C;
            }
            else if (selectedNation.liegeId > 0 && n.liegeId > 0 && Events.allNations[selectedNation.liegeId].alliance != null && Events.allNations[selectedNation.liegeId].alliance.ids.Contains(n.liegeId))
            {
                c = !t.safe ? Constants.NEUTRAL_B : HasStripe(t) ? Constants.PUPPET_C : Constants.NEUTRAL_C;
            }
            else if (selectedNation.id == n.originId)
            {
                c = t.safe ? Constants.REVOLT_C : Constants.REVOLT_B;
            }
            else if (selectedNation.originId == n.id)
            {
                c = t.safe ? Constants.ORIGIN_C : Constants.ORIGIN_B;
            }
            else
            {
                c = t.safe ? Constants.NEUTRAL_C : Constants.NEUTRAL_B;
            }
        }
        else if (Session.Instance.allianceView && !AreaPainter.Instance.IsActive() && !Session.Instance.isChangingColor)
        {
            if (n.alliance != null)
            {
                c = n.alliance.GetColor();
                if (!t.safe)
                {
                    // Cubing each channel darkens unsafe tiles: 0.8 becomes 0.512, while 0 and 1
                    // stay as they are.
                    c = new Color(Mathf.Pow(c.r, 3),Mathf.Pow(c.g, 3), Mathf.Pow(c.b, 3));
                }
            }
            else if (n.liegeId > 0 && Events.allNations[n.liegeId].alliance != null)
            {
                // A puppet whose liege has an alliance shows that alliance's color, darkened on
                // unsafe tiles and striped on safe ones.
                if (!t.safe)
                {
                    c = Events.allNations[n.liegeId].alliance.GetColor();
                    c = new Color(Mathf.Pow(c.r, 3), Mathf.Pow(c.g, 3), Mathf.Pow(c.b, 3));
                } else if (HasStripe(t))
                {
                    c = Events.allNations[n.liegeId].alliance.GetColor();
                }
                else
                {
                    c = Constants.NEUTRAL_C;
                }
            }
            else
            {
                c = Constants.NEUTRAL_C;
                if (!t.safe) { c = Constants.NEUTRAL_B;  }
            }
        }
        else
        {
            // Darkens an unsafe tile only outside territory painting, and only if the owner is at
            // war or is a puppet while puppet colors are hidden.
            if (!t.safe && !AreaPainter.Instance.IsPaintingTerritory() && (n.wars.Count > 0 || (n.liegeId > 0 && !Settings.displayPuppetColors)))
            {
                if (!Settings.displayPuppetColors && n.liegeId > 0)
                {
                    // With puppet colors hidden, a puppet takes its liege's color, darkened only
                    // when the puppet itself is at war.
                    c = Events.allNations[n.liegeId].color;
                    if (n.wars.Count>0) { c = new Color(Mathf.Pow(c.r,3), Mathf.Pow(c.g, 3), Mathf.Pow(c.b, 3)); }
                }
                else
                {
                    c = n.DisplayColor;
                    c = new Color(Mathf.Pow(c.r, 3), Mathf.Pow(c.g, 3), Mathf.Pow(c.b, 3));
                }
            }
            else
            {
                // Land, crossings, or terrain display switched off give the plain owner color.
                // With terrain shown, desert is 10% brighter and hills are 10% darker; the scaling
                // also changes alpha, which the last step overwrites.
                if (t.type == LandTile.Type.Land || t.type == LandTile.Type.Crossing || !Session.Instance.DisplayTerrain())
                {
                    c = n.DisplayColor;
                }
                else if (t.type == LandTile.Type.Desert)
                {
                    c = n.DisplayColor * 1.1f;
                }
                else if (t.type == LandTile.Type.Hill)
                {
                    c = n.DisplayColor * 0.9f;
                }
                else
                {
                    c = n.DisplayColor;
                    Debug.LogWarning("Weird color problem");
                }
            }

            if (AreaPainter.Instance.IsPaintingTerritory() && selectedNation != n)
            {
                float H, S, V;
                Color.RGBToHSV(c, out H, out S, out V);
                // While territory is being painted, every nation except the selected one drops to
                // 40% saturation; S 0.5 becomes 0.2.
                c = Color.HSVToRGB(H, S * 0.4f, V);
            }


        }
        // Alpha is set last for every owned tile: opaque on land, and otherwise 0.4 or 0 depending
        // on the crossings display.
        c.a = t.isLand ? 1f : Session.Instance.DisplayCrossings() ? 0.4f : 0f;
        return c;
    }

    private bool HasStripe(LandTile t)
    {
        // True on every fourth diagonal. The C# remainder keeps its sign, but -4 % 4 is still 0,
        // so (5, 1) and (1, 5) are striped, while (2, 5) gives -3 and is not.
        return (t.x - t.y) % 4 == 0;
    }

    private static bool DrawDiploMap()
    {
        // Also off while the area painter is active or a color is being changed.
        return Settings.diploView && Session.Instance.activeStateOn && !Session.Instance.isChangingColor && Session.Instance.selectedNation != null && !AreaPainter.Instance.IsActive();
    }

    public static List<LandTile> GetOwnableLandTiles()
    {
        List<LandTile> tiles = new List<LandTile>();
        for (int h = 0; h < grid.height; h++)
        {
            for (int w = 0; w < grid.width; w++)
            {
                if (grid.GetValue(w, h).isOwnableLand())
                {
                    tiles.Add(grid.GetValue(w, h));
                }
            }
        }
        return tiles;
    }

    public static Texture2D GetMapTerrainTexture()
    {
        // Builds a terrain-only picture, without owners, in the same bottom-up row order as the
        // main texture.
        Texture2D tex = new Texture2D(grid.width, grid.height);
        List<Color> colors = new List<Color>();
        for (int h = 0; h < grid.height; h++)
        {
            for (int w = 0; w < grid.width; w++)
            {
                colors.Add(MapUtils.GetTerrainColor(grid.GetValue(w, h).type));
            }
        }
        tex.SetPixels(colors.ToArray());
        return tex;
    }

    internal void SaveScreenshot()
    {
        // Saves the current map texture, one pixel per tile, as a PNG in a Screenshots folder
        // under the data path, creating the folder if needed.
        byte[] bytes = mainTexture.EncodeToPNG();
        if (!Directory.Exists(Path.Combine(Application.dataPath, "Screenshots")))
        {
            Directory.CreateDirectory(Path.Combine(Application.dataPath, "Screenshots"));
        }
        // Each screenshot takes the first free number, so none overwrites an earlier one.
        int number = 0;
        // With 0.png and 1.png already present, the loop stops at 2.
        while (File.Exists(Path.Combine(Application.dataPath, "Screenshots", number + ".png")))
        {
            number++;
        }
        File.WriteAllBytes(Path.Combine(Application.dataPath, "Screenshots", number + ".png"), bytes);
    }
}
