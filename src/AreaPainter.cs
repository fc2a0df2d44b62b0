using UnityEngine;

/// <summary>
/// Scene-wide brush that edits territory or terrain and spawns nations or cities on click.
/// </summary>
public class AreaPainter : MySingleton<AreaPainter>
{
    // type of the click, whether it will create nation, city, change terrain, or flip states
    public enum PaintType { None, Nation, City, Terrain, Territory }

    // current paint type
    PaintType _paintType;
    public PaintType paintType 
    {
        get => _paintType;
        // Every assignment raises PaintTypeChanged, even if the value is unchanged.
        private set
        {
          _paintType = value;
          ActionService.PaintTypeChanged(value);
        }
    }
    // is erasing territoy checkbox on
    public bool territoryEraseOn = false;

    // clicks doesn't owverride other countries territory
    public bool dontPaintOverExisting = false;
    // if new nation is spawned, spawn city on capital 
    public bool spawnCitiesAsCores = true;

    // gameobject that follows mouse cursor and serves as a brush size preview
    [SerializeField] Transform brush;
    // size of the brush, odd numbers are most accurate
    int brushSize = 5;
    // terrain type currently brushed
    public LandTile.Type selectedTerrain = LandTile.Type.Land;

    // mouse input control
    InputControls.MapClickingActions inputs;


    public override void Awake()
    {
        base.Awake();
        inputs = new InputControls().MapClicking;
    }

    private void OnEnable()
    {
        inputs.Enable();
    }

    private void OnDisable()
    {
        inputs.Disable();
    }

    void Start()
    {
        // hide brush gameobject until painting starts
        brush.gameObject.SetActive(false);
    }

    // constantly move brush object where the mouse currently is
    void Update()
    {
        brush.position = Utils.GetMouseWorldPosition();
    }
    /// <summary>
    /// Manage click when currently using AreaPainter (editting map)
    /// </summary>
    /// <param name="t">Tile to manipulate</param>
    public void PerformClick(LandTile t)
    {
        switch (paintType)
        {
            case (PaintType.Nation):
                // spawn a nation
                if (t.isOwnableLand() && !t.isTheCapital())
                {
                    DoManualSpawn(t);
                }
                break;
            case (PaintType.City):
                // spawn a city
                if (t.isOwnableLand() && t.city == null)
                {
                    // Owner id 0 is passed when the tile is unowned or cores are turned off.
                    Events.Instance.SpawnCity(t, (t.owner != null && spawnCitiesAsCores) ? t.owner.id : 0);
                    GameSounds.Instance.PlaySpawnSound();
                }
                break;
        }
    }

    /// <summary>
    /// Returns true if currently editting the UI(either painting or spawning)
    /// Used to supress other inputs like zoom, misclicks, etc.
    /// </summary>
    /// <returns></returns>
    public bool IsPainting()
    {
        // Only brush modes count; nation and city spawning are single clicks.
        return IsPaintingTerrain() || IsPaintingTerritory();
    }

    public bool IsPaintingTerritory()
    {
        return paintType == PaintType.Territory;
    }

    public bool IsPaintingTerrain()
    {
        return paintType == PaintType.Terrain;
    }

      public bool IsSpawningNations()
    {
            return paintType == PaintType.Nation;
    }

      public bool IsSpawningCities()
    {
            return paintType == PaintType.City;
    }

  /// <summary>
  /// Returns true if currently using Areapainter
  /// </summary>
  /// <returns></returns>
  public bool IsActive()
  {
      return paintType != PaintType.None;
  }

    /// <summary>
    /// Creates a new nation at the tile, and selects it
    /// </summary>
    /// <param name="location">Tile to spawn the nation at</param>
    void DoManualSpawn(LandTile location)
    {
        // CreateNewNation may return null, in which case nothing is selected and no sound plays.
        Nation spawn = Events.Instance.CreateNewNation(location.x, location.y);
        if (spawn != null){
            GameSounds.Instance.PlaySpawnSound();
            Session.Instance.SetSelectedNation(spawn);
      }
    }

    /// <summary>
    /// Paints a individual tile, essentially acting like a brush
    /// </summary>
    /// <param name="worldPosition">Position in Game World to be painted on</param>
    public void Paint(Vector3 worldPosition)
    {
        // fetch the tiles from the rids and modify them
        Map.grid.GetXY(worldPosition, out int x, out int y);

        // Covers exactly brushSize cells: size 5 gives -2..2, size 4 gives -2..1, which matches
        // the outline shift in UpdateBrushMesh.
        for (int i = -Mathf.FloorToInt(brushSize / 2f); i <= Mathf.CeilToInt(brushSize / 2f) - 1; i++)
        {
            for (int k = -Mathf.FloorToInt(brushSize / 2f); k <= Mathf.CeilToInt(brushSize / 2f) - 1; k++)
            {
                // GetValue is used without a null check, so the brush relies on it for cells off
                // the map edge.
                var tile = Map.grid.GetValue(x + i, y + k);

                // if selected set selectedNation tile
                if (paintType == PaintType.Territory && (Session.Instance.selectedNation == null || !Session.Instance.selectedNation.destroyed))
                {
                    // Capitals are never repainted, so a nation keeps its capital tile.
                    if (tile.isOwnable && !tile.isTheCapital())
                    {
                        if (territoryEraseOn)
                        {
                            tile.PaintTile(null);
                        } else if (tile.owner == null || !dontPaintOverExisting || Session.Instance.activeStateOn)
                        {
                            tile.PaintTile(Session.Instance.selectedNation);
                        }
                    }

                }

                // if terrain -> selectedTile
                if (paintType == PaintType.Terrain)
                {
                    // Crossings can only be placed on plain land tiles, and terrain types only on land
                    // tiles. An owned city is left untouched by unclaimable terrain.
                    if ((selectedTerrain != LandTile.Type.Crossing || tile.type == LandTile.Type.Land)
                    && (!Constants.LANDTYPES_TERRAIN.Contains(selectedTerrain) || tile.isLand)
                    && !(tile.owner != null && tile.city != null && Constants.LANDTYPES_UNCLAIMABLE.Contains(selectedTerrain)))
                    {
                        // Keeps Map.landArea in step: it moves only when a tile crosses between
                        // land and non-land.
                        if (Constants.LANDTYPES_NON_LAND.Contains(selectedTerrain) && !Constants.LANDTYPES_NON_LAND.Contains(tile.type))
                        {
                            Map.Instance.landArea--;
                        } else if (Constants.LANDTYPES_NON_LAND.Contains(tile.type) && !Constants.LANDTYPES_NON_LAND.Contains(selectedTerrain))
                        {
                            Map.Instance.landArea++;
                        }

                        if (tile.owner != null)
                        {
                            // Unclaimable terrain removes ownership first.
                            if (Constants.LANDTYPES_UNCLAIMABLE.Contains(selectedTerrain)) {
                                tile.PaintTile(null);
                                tile.SetType(selectedTerrain);
                            }
                            else
                            {
                                // The owner's landValue is recomputed around SetType, since the
                                // tile's value depends on its type.
                                tile.owner.landValue -= tile.landValue;
                                // Turning a crossing into another type adds one to the owner's
                                // area; the reverse change does not subtract.
                                if (tile.type == LandTile.Type.Crossing && selectedTerrain != LandTile.Type.Crossing) {
                                    tile.owner.area++;
                                }
                                tile.SetType(selectedTerrain);
                                tile.owner.landValue += tile.landValue;
                            }

                        } else
                        {
                            tile.SetType(selectedTerrain);
                        }
                      // The tile is queued for redraw only if it passed the terrain checks above.
                      Map.Instance.AddToUpdateTiles(tile);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The float brushSize is truncated to int; for non-brush modes it is ignored.
    /// </summary>
    public void SetPaintType(PaintType paintType, float brushSize = 0)
    {
        this.paintType = paintType;
        Map.Instance.UpdateWholeMap();

        // show brush gameobject if currently editting
        if (paintType == PaintType.Terrain || paintType == PaintType.Territory)
        {
            brush.gameObject.SetActive(true);
            UpdateBrushMesh((int)brushSize);
        } else
        {
            brush.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Update brush gameobject based on current brushsize
    /// </summary>
    /// <param name="size">size of brush</param>
    public void UpdateBrushMesh(int size)
    {
        brushSize = size;
        // Outline points are in cell units and scaled here to world size.
        brush.localScale = Constants.MAP_CELL_SIZE * Vector3.one;

        // update square brush outline positions and scale
        Vector3[] positions = new Vector3[] { new Vector3(-1,-1), new Vector3(-1, 1), new Vector3(1, 1), new Vector3(1, -1) };

        for (int i = 0; i < positions.Length; i++)
        {
            // Size 5 puts the corners at ±2.5, the outer edge of the cells painted around the
            // centre.
            positions[i] *= size / 2f;
        }

        // even brush sizes looked offcentered if i didn't do this
        if (size % 2 == 0)
        {
            for (int i = 0; i < positions.Length; i++)
            {
                // Even sizes paint one more cell on the negative side, so the outline moves half a
                // cell to match.
                positions[i] += new Vector3(-0.5f, -0.5f);
            }

            brush.GetChild(0).localPosition = new Vector3(-0.5f, -0.5f);
        } else
        {
            brush.GetChild(0).localPosition = Vector3.zero;
        }

        brush.GetComponent<LineRenderer>().SetPositions(positions);

        // update checkered pattern
        brush.GetChild(0).localScale = Vector3.one * size;
    }

  }
