using UnityEngine;

public class WorldSpawner : MonoBehaviour
{
    public Cell roadTile;
    public GameObject wallTile;

    /// <summary>
    /// One world unit per cell: cell (x, y) stands at world (x, y).
    /// </summary>
    public static Vector2 GridToWorld(Int2 cell)
    {
        return cell.Vector2;
    }

    /// <summary>
    /// Rounds to the nearest cell, so anywhere on a tile is on that cell.
    /// </summary>
    public static Int2 WorldToGrid(Vector2 world)
    {
        return new Int2(Mathf.RoundToInt(world.x), Mathf.RoundToInt(world.y));
    }

    /// <summary>
    /// Takes the grid after Flip (true is wall). The road tile's flags are set on the prefab before
    /// each copy, so they are in place when the copy's BlockTogglers wake.
    /// </summary>
    public void SpawnWorld(bool[,] grid)
    {
        for (int x = 0; x < grid.GetLength(0); x++)
        {
            for (int y = 0; y < grid.GetLength(1); y++)
            {
                Vector2 position = GridToWorld(new Int2(x, y));
                if (grid[x, y])
                {
                    Instantiate(wallTile, position, Quaternion.identity, transform);
                    continue;
                }
                roadTile.upIsWall = IsWall(grid, x, y + 1);
                roadTile.leftIsWall = IsWall(grid, x - 1, y);
                roadTile.rightIsWall = IsWall(grid, x + 1, y);
                roadTile.downIsWall = IsWall(grid, x, y - 1);
                Instantiate(roadTile.gameObject, position, Quaternion.identity, transform);
            }
        }
    }

    /// <summary>
    /// Outside the grid counts as wall.
    /// </summary>
    private bool IsWall(bool[,] grid, int x, int y)
    {
        return x < 0 || y < 0 || x >= grid.GetLength(0) || y >= grid.GetLength(1) || grid[x, y];
    }
}
