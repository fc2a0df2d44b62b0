/*
 * Runs an in-scene terrain map editor: a grid of land types is shown as a point-filtered texture
 * on one quad, and brush and paint-bucket tools change the grid. Either EditExistingMap or
 * CreateEmptyMap builds the grid and a matching colour buffer, then InitializeMapMeshAndTexture
 * sets up the camera, the mesh, the texture and the border. Painting methods write the grid and
 * the colour buffer together and set a dirty flag, so LateUpdate uploads the texture once per
 * frame at most. LandCount is kept up to date as cells move between water and non-water types, and
 * the last bucket fill can be undone.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;

public class TerrainEditor : MySingleton<TerrainEditor>
{

    /// <summary>
    /// Shared grid of terrain types; every cell change must also be written to colorMap at the same
    /// index, or the texture and the data drift apart.
    /// </summary>
    public static SimpleGrid<LandTile.Type> grid;
    public static Vector3 mapCenter;
    [SerializeField] private GameObject map, mapBorber;
    [HideInInspector] public Texture2D drawTexture;
    /// <summary>
    /// Dirty flag. Any number of edits in one frame lead to a single SetPixels and Apply in
    /// LateUpdate.
    /// </summary>
    private static bool updateNeeded;

    // Paint Elements
    [Header("Paint")]
    public RectTransform toolsWindow;
    public Toggle landTgl, desertTgl, hillsTgl, mountainsTgl, crossingTgl, waterTgl, brushTgl, maskTgl, bucketTgl;
    public Button revertButton;
    public Toggle moveCameraTgl;
    private LandTile.Type chosenTerrain = LandTile.Type.Land;
    public Slider brushSlider;
    public Transform brush;
    private int brushSize;
    /// <summary>
    /// Undo data for the last bucket fill: the terrain that was replaced and every cell it was
    /// replaced on.
    /// </summary>
    private LandTile.Type bucketedTerrain;
    private List<Vector2Int> recentlyBucketedPixels;
    /// <summary>
    /// One colour per cell, stored row by row from the bottom row up (index y * width + x), which
    /// is the layout Texture2D.SetPixels expects.
    /// </summary>
    private Color[] colorMap;
    public int LandCount;

    private void Start()
    {
        brushTgl.onValueChanged.AddListener(UseBrush);
        brushSlider.onValueChanged.AddListener(SetBrushSize);
        bucketTgl.onValueChanged.AddListener(UseBucket);
        revertButton.onClick.AddListener(RevertBucket);
        revertButton.interactable = false;
        moveCameraTgl.transform.parent.gameObject.SetActive(false);

        landTgl.onValueChanged.AddListener((bool isOn) => {
            UseColor(isOn, LandTile.Type.Land);
        });
        // Each terrain toggle's first child image shows the colour that terrain paints with.
        landTgl.transform.GetChild(0).GetComponent<Image>().color = Constants.LAND_COLOR;
        waterTgl.onValueChanged.AddListener((bool isOn) => {
            UseColor(isOn, LandTile.Type.Water);
        });
        waterTgl.transform.GetChild(0).GetComponent<Image>().color = Constants.WATER_COLOR;
        desertTgl.onValueChanged.AddListener((bool isOn) => {
            UseColor(isOn, LandTile.Type.Desert);
        });
        desertTgl.transform.GetChild(0).GetComponent<Image>().color = Constants.DESERT_COLOR;
        hillsTgl.onValueChanged.AddListener((bool isOn) => {
            UseColor(isOn, LandTile.Type.Hill);
        });
        hillsTgl.transform.GetChild(0).GetComponent<Image>().color = Constants.HILL_COLOR;
        mountainsTgl.onValueChanged.AddListener((bool isOn) => {
            UseColor(isOn, LandTile.Type.Mountain);
        });
        mountainsTgl.transform.GetChild(0).GetComponent<Image>().color = Constants.MOUNTAIN_COLOR;
        crossingTgl.onValueChanged.AddListener((bool isOn) => {
            UseColor(isOn, LandTile.Type.Crossing);
        });
        crossingTgl.transform.GetChild(0).GetComponent<Image>().color = Constants.CROSSING_COLOR;
    }

    /// <summary>
    /// Only the toggle that turns on acts. SetIsOnWithoutNotify switches the brush toggle without
    /// firing its listener, and UseBrush is then called directly so the outline redraws once.
    /// </summary>
    private void UseColor(bool isOn, LandTile.Type type)
    {
        if (!isOn) return;
        chosenTerrain = type;
        brushTgl.SetIsOnWithoutNotify(true);
        UseBrush(true);
    }

    public void EditExistingMap()
    {
        maskTgl.isOn = true;
        brush.gameObject.SetActive(true);
        Texture2D mapTexture = Settings.dataToLoadInGame.mapTexture;

        // The grid takes the texture's size at MAP_CELL_SIZE world units per cell, with origin at
        // zero and Water in every cell by default. Each pixel is then mapped back to a terrain
        // type.
        grid = new SimpleGrid<LandTile.Type>(mapTexture.width, mapTexture.height, Constants.MAP_CELL_SIZE, new Vector3(), () => LandTile.Type.Water, false, false);
        colorMap = new Color[grid.width * grid.height];

        for (int x = 0; x < mapTexture.width; x++)
        {
            for (int y = 0; y < mapTexture.height; y++)
            {
                LandTile.Type landType = MapUtils.GetLandType(mapTexture.GetPixel(x, y));
                // LandCount is incremented from its current value here, once for each non-water
                // pixel.
                if (!Constants.LANDTYPES_WATER.Contains(landType)) LandCount++;
                grid.SetValue(x, y, landType);
                colorMap[y * grid.width + x] = MapUtils.GetTerrainColor(landType);
            }
        }

        InitializeMapMeshAndTexture(mapTexture.width, mapTexture.height);
    }


    public void CreateEmptyMap(int width, int height)
    {
        brush.gameObject.SetActive(true);
        grid = new SimpleGrid<LandTile.Type>(width, height, Constants.MAP_CELL_SIZE, new Vector3(), () => LandTile.Type.Water, false, false);
        colorMap = new Color[grid.width * grid.height];
        for (int y = 0; y < grid.height; y++)
        {
            for (int x = 0; x < grid.width; x++)
            {
                // Every cell still holds the default Water, so the buffer is filled with the water
                // colour and LandCount is left as it is.
                colorMap[y * grid.width + x] = MapUtils.GetTerrainColor(grid.GetValue(x, y));
            }
        }
        InitializeMapMeshAndTexture(width, height);
    }

    /// <summary>
    /// Needs grid and colorMap to be built already. It reads grid.cellSize, and the first
    /// LateUpdate uploads colorMap.
    /// </summary>
    private void InitializeMapMeshAndTexture(int _width, int _height)
    {
        // Centre in world units. For example, 100×60 cells at cell size 1 gives (50, 30).
        mapCenter = new Vector3(_width / 2f * grid.cellSize, _height / 2f * grid.cellSize);

        // Camera
        Inputs.Instance.InitializeCamera(grid.width, grid.height, mapCenter, grid.cellSize);
        Inputs.Instance.EnableInputs();

        // Mesh
        Utils.CreateEmptyMeshArrays(1, out Vector3[] vertices, out Vector2[] uv, out int[] triangles);
        // One quad of width × height cells, centred on mapCenter.
        Utils.AddToMeshArrays(vertices, uv, triangles, 0, mapCenter, new Vector3(_width, _height) * grid.cellSize, new Vector2(0f, 1f), new Vector2(1f, 0f), true);

        // Assign mesh
        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        map.GetComponent<MeshFilter>().mesh = mesh;

        // Texture
        drawTexture = new Texture2D(_width, _height);
        // Point filtering keeps each cell a sharp square instead of blending into its neighbours.
        drawTexture.filterMode = FilterMode.Point;
        map.GetComponent<MeshRenderer>().material.mainTexture = drawTexture;
        map.AddComponent<BoxCollider2D>();

        // Set borders
        mapBorber.transform.position = mapCenter;
        // The border sprite is 4 units larger than the map in each dimension, which leaves a
        // margin of 2 units on every side.
        mapBorber.GetComponent<SpriteRenderer>().size = new Vector3(grid.width * grid.cellSize, grid.height * grid.cellSize) + new Vector3(4f, 4f);
        // Starts with a 5-cell brush and draws its outline.
        SetBrushSize(5);

        updateNeeded = true;
    }

    private void LateUpdate()
    {
        if (updateNeeded)
            UpdateMapTexture();
    }

    private void UpdateMapTexture()
    {
        updateNeeded = false;
        drawTexture.SetPixels(colorMap);
        drawTexture.Apply();
    }

    private void Update()
    {
        brush.position = Utils.GetMouseWorldPosition();
    }

    /// <summary>
    /// Editing is active unless the move-camera toggle is on. Start hides that toggle's parent.
    /// </summary>
    public bool IsActive() => !moveCameraTgl.isOn;

    public void PaintBrush(Vector3 worldPosition)
    {
        if (!brushTgl.isOn) return;
        // Check which location the mouse is hovering over
        grid.GetXY(worldPosition, out int x, out int y);

        // Any brush stroke disables undo. RevertBucket reads the current terrain from the first
        // filled cell, so it only works while the filled cells are untouched.
        revertButton.interactable = false;

        // Paint on the grid inside the brush
        for (int i = -Mathf.FloorToInt(brushSize / 2f); i <= Mathf.CeilToInt(brushSize / 2f) - 1; i++)
        {
            for (int j = -Mathf.FloorToInt(brushSize / 2f); j <= Mathf.CeilToInt(brushSize / 2f) - 1; j++)
            {
                // Only cells inside the grid are painted and counted: off the map a read gives the edge
                // cell, and the buffer index would wrap to another row or leave the array.
                if (!(((y + j) > -1) && ((y + j) < grid.height) && ((x + i) > -1) && ((x + i) < grid.width))) continue;
                // Crossings can only be placed on plain Land cells.
                if (chosenTerrain == LandTile.Type.Crossing && grid.GetValue(x + i, y + j) != LandTile.Type.Land) continue;
                // With the mask on, a terrain type painted over water cells is skipped, so land
                // types only recolour existing land.
                if (maskTgl.isOn && Constants.LANDTYPES_TERRAIN.Contains(chosenTerrain) && Constants.LANDTYPES_WATER.Contains(grid.GetValue(x + i, y + j))) continue;

                // Landcount
                LandTile.Type value = grid.GetValue(x + i, y + j);
                // The count changes only when a cell moves between water and non-water types. For
                // example, water to land adds 1, and hill to desert changes nothing.
                if (Constants.LANDTYPES_WATER.Contains(chosenTerrain) && !Constants.LANDTYPES_WATER.Contains(value)) LandCount--;
                else if (!Constants.LANDTYPES_WATER.Contains(chosenTerrain) && Constants.LANDTYPES_WATER.Contains(value)) LandCount++;

                // Draw
                grid.SetValue(x + i, y + j, chosenTerrain);
                int index = (y + j) * grid.width + (x + i);
                colorMap[index] = MapUtils.GetTerrainColor(chosenTerrain);
            }
        }
        updateNeeded = true;
    }

    public void Paintbucket(Vector3 worldPosition)
    {
        if (!bucketTgl.isOn) return;

        // Get the pixel data from the mouse world position
        grid.GetXY(worldPosition, out int x, out int y);
        LandTile.Type clickedTerrain = grid.GetValue(x, y);
        // This guard also ends the loop. Each filled cell becomes chosenTerrain and fails the
        // match test when it is queued again, which would not happen if the two types were equal.
        if (clickedTerrain == chosenTerrain) return;

        // Breadth-first fill. The list works as a queue, taking items from the front, and
        // neighbours are added before they are checked.
        List<Vector2Int> toFloodIterate = new List<Vector2Int> { new Vector2Int(x, y) };
        recentlyBucketedPixels = new List<Vector2Int>();
        bucketedTerrain = clickedTerrain;

        while (toFloodIterate.Count > 0)
        {
            // Get the pixel to color
            Vector2Int currentPixel = toFloodIterate[0];
            int x2 = currentPixel.x;
            int y2 = currentPixel.y;
            toFloodIterate.RemoveAt(0);
            
            // Color all connected pixels of the same color
            if (grid.GetValue(currentPixel.x, currentPixel.y) == clickedTerrain)
            {
                // Log pixel
                recentlyBucketedPixels.Add(currentPixel);

                // Landcount
                grid.SetValue(x2, y2, chosenTerrain);
                if (Constants.LANDTYPES_WATER.Contains(clickedTerrain) && !Constants.LANDTYPES_WATER.Contains(chosenTerrain)) LandCount++;
                else if (!Constants.LANDTYPES_WATER.Contains(clickedTerrain) && Constants.LANDTYPES_WATER.Contains(chosenTerrain)) LandCount--;

                // Paint
                colorMap[y2 * grid.width + x2] = MapUtils.GetTerrainColor(chosenTerrain);

                // Four-way connectivity: diagonal neighbours are not filled.
                toFloodIterate.Add(new Vector2Int(x2 - 1, y2));
                toFloodIterate.Add(new Vector2Int(x2 + 1, y2));
                toFloodIterate.Add(new Vector2Int(x2, y2 - 1));
                toFloodIterate.Add(new Vector2Int(x2, y2 + 1));
            }
        }
        revertButton.interactable = true;
        updateNeeded = true;
    }

    private void RevertBucket()
    {
        // Landcount
        LandTile.Type currentTerrain = grid.GetValue(recentlyBucketedPixels[0].x, recentlyBucketedPixels[0].y);
        // All filled cells hold the same terrain, so LandCount is corrected by the whole count at
        // once. For example, reverting 30 cells from land back to water subtracts 30.
        if (Constants.LANDTYPES_WATER.Contains(currentTerrain) && !Constants.LANDTYPES_WATER.Contains(bucketedTerrain)) LandCount += recentlyBucketedPixels.Count;
        else if (!Constants.LANDTYPES_WATER.Contains(currentTerrain) && Constants.LANDTYPES_WATER.Contains(bucketedTerrain)) LandCount -= recentlyBucketedPixels.Count;
        
        Vector2Int pixel;
        for (int i = 0; i < recentlyBucketedPixels.Count; i++)
        {
            pixel = recentlyBucketedPixels[i];
            grid.SetValue(pixel.x, pixel.y, bucketedTerrain);
            colorMap[pixel.y * grid.width + pixel.x] = MapUtils.GetTerrainColor(bucketedTerrain);
        }
        updateNeeded = true;
        revertButton.interactable = false;
    }

    public void SetBrushSize(float size)
    {
        brushSlider.value = size;
        // The cast drops any fraction, so the painted area uses the whole-number size.
        brushSize = (int)size;
        UpdateBrushMesh(size);
    }

    private void UpdateBrushMesh(float size)
    {
        brush.gameObject.SetActive(true);
        // The brush is scaled by cellSize, so the corner offsets below are measured in cells.
        brush.localScale = grid.cellSize * Vector3.one;

        Vector3[] corners = new Vector3[] {
            new Vector3(-1, -1),//bot-left
            new Vector3(-1,  1),//top-left
            new Vector3( 1,  1),//top-right
            new Vector3( 1, -1),//bot-right
        };

        for (int i = 0; i < corners.Length; i++)
            corners[i] *= (size / 2);

        // Even sized brushes need offset
        if (size % 2 == 0)
        {
            for (int i = 0; i < corners.Length; i++)
                corners[i] += new Vector3(-.5f, -.5f);

            brush.GetChild(0).localPosition = new Vector3(-.5f, -.5f);
        }
        else
            brush.GetChild(0).localPosition = Vector3.zero;

        brush.GetComponent<LineRenderer>().SetPositions(corners);
        // The child is scaled to the full brush width in cells and shifted by the same offset as
        // the outline.
        brush.GetChild(0).localScale = Vector3.one * size;
    }

    void UseBrush(bool use)
    {
        if (use) UpdateBrushMesh(brushSize);
    }

    void UseBucket(bool use)
    {
        // The bucket acts on a single clicked cell, so the outline is drawn one cell wide.
        if (use) UpdateBrushMesh(1);
    }

    /// <summary>
    /// Scans every cell and counts those not in LANDTYPES_NON_LAND. It does not read or update the
    /// running LandCount field.
    /// </summary>
    public int GetLandCount()
                {
        int count = 0;
        for(int x = 0; x < grid.width; x++)
            for(int y = 0; y < grid.height; y++)
                if(!Constants.LANDTYPES_NON_LAND.Contains(grid.GetValue(x, y)))
                    count++;
        return count;
    }

}
