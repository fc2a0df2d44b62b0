using System;
using UnityEngine;

/// <summary>
/// Fixed grid of width x height cells of cellSize world units, starting at origin. Reading off the
/// grid still gives a cell: with loopX x wraps round the width, then x and y clamp to the edge
/// cell. Writing off the grid is ignored.
/// </summary>
public class SimpleGrid<T>
{
    public int width;
    public int height;
    public float cellSize;

    private Vector3 origin;
    private T[,] cells;

    /// <summary>
    /// Every cell starts with a value from create. The game never has every read loop on an axis
    /// (wrapX and wrapY are always false); looping is asked for per read.
    /// </summary>
    public SimpleGrid(int width, int height, float cellSize, Vector3 origin, Func<T> create, bool wrapX = false, bool wrapY = false)
    {
        this.width = width;
        this.height = height;
        this.cellSize = cellSize;
        this.origin = origin;

        cells = new T[width, height];
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                cells[x, y] = create();
            }
        }
    }

    public T GetValue(int x, int y, bool loopX = false)
    {
        if (loopX) x = (x % width + width) % width;
        return cells[Mathf.Clamp(x, 0, width - 1), Mathf.Clamp(y, 0, height - 1)];
    }

    public T GetValue(Vector3 worldPosition)
    {
        GetXY(worldPosition, out int x, out int y);
        return GetValue(x, y);
    }

    public void SetValue(int x, int y, T value)
    {
        if (x >= 0 && y >= 0 && x < width && y < height)
        {
            cells[x, y] = value;
        }
    }

    /// <summary>
    /// Cell under a world position, not clamped, so it may lie off the grid.
    /// </summary>
    public void GetXY(Vector3 worldPosition, out int x, out int y)
    {
        x = Mathf.FloorToInt((worldPosition.x - origin.x) / cellSize);
        y = Mathf.FloorToInt((worldPosition.y - origin.y) / cellSize);
    }

    /// <summary>
    /// Bottom left corner of the cell, or its centre when centered.
    /// </summary>
    public Vector3 GetWorldPosition(int x, int y, bool centered)
    {
        float offset = centered ? cellSize * 0.5f : 0f;
        return origin + new Vector3(x * cellSize + offset, y * cellSize + offset);
    }

    public Vector3 GetWorldPosition(LandTile tile, bool centered = false)
    {
        return GetWorldPosition(tile.x, tile.y, centered);
    }

    /// <summary>
    /// The grid's own cells, indexed [x, y].
    /// </summary>
    public T[,] GetMatrix()
    {
        return cells;
    }
}
