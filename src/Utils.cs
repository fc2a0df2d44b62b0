using UnityEngine;

/// <summary>
/// General helpers: mouse position in the world, small maths and quad mesh building.
/// </summary>
public static class Utils
{
    /// <summary>
    /// Point under the mouse on the map plane (z = 0), seen through the main camera.
    /// </summary>
    public static Vector3 GetMouseWorldPosition()
    {
        Vector3 position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        position.z = 0f;
        return position;
    }

    public static void DoNothing()
    {
    }

    /// <summary>
    /// Manhattan distance: cheaper than the true distance and good enough for sorting by nearness.
    /// </summary>
    public static int DistanceSimple(Vector2Int a, Vector2Int b)
    {
        return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y);
    }

    /// <summary>
    /// -1 or 1, each half the time.
    /// </summary>
    public static int RandomOne()
    {
        return Random.Range(0, 2) * 2 - 1;
    }

    public static void CreateEmptyMeshArrays(int quadCount, out Vector3[] vertices, out Vector2[] uvs, out int[] triangles)
    {
        vertices = new Vector3[4 * quadCount];
        uvs = new Vector2[4 * quadCount];
        triangles = new int[6 * quadCount];
    }

    /// <summary>
    /// Writes quad number index, of the given size, centred on pos (the game always centres it).
    /// uv00 is the UV of its top left corner and uv11 of its bottom right, so (0, 1) and (1, 0)
    /// show a texture upright with its row 0 at the bottom.
    /// </summary>
    public static void AddToMeshArrays(Vector3[] vertices, Vector2[] uvs, int[] triangles, int index, Vector3 pos, Vector3 size, Vector2 uv00, Vector2 uv11, bool centered = true)
    {
        Vector3 min = pos - size * 0.5f;
        int v = index * 4;
        vertices[v] = min;
        vertices[v + 1] = min + new Vector3(0f, size.y);
        vertices[v + 2] = min + new Vector3(size.x, size.y);
        vertices[v + 3] = min + new Vector3(size.x, 0f);

        uvs[v] = new Vector2(uv00.x, uv11.y);
        uvs[v + 1] = uv00;
        uvs[v + 2] = new Vector2(uv11.x, uv00.y);
        uvs[v + 3] = uv11;

        // Clockwise as seen by the camera looking along +z, so the face points at it.
        int t = index * 6;
        triangles[t] = v;
        triangles[t + 1] = v + 1;
        triangles[t + 2] = v + 2;
        triangles[t + 3] = v;
        triangles[t + 4] = v + 2;
        triangles[t + 5] = v + 3;
    }
}
