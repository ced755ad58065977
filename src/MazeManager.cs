/*
 * Starts maze generation and, once it completes, spawns the world, picks start and end points,
 * draws the route and calls FadeManager.i.Show, in that order. The points must be chosen after the
 * grid has been inverted, because they must fall on false (walkable) cells. The pair is redrawn
 * until its path has at least minDistance points.
 */
using System.Collections;
using UnityEngine;

public class MazeManager : MonoBehaviour
{
    public static MazeManager i;
    
    public MazeGenerator mazeGenerator;
    public WorldSpawner worldSpawner;
    public Vector2 startPoint;
    public Vector2 endPoint;

    public int minDistance = 20;
    public GameObject winPoint;

    void Awake()
    {
        i = this;
    }

    void Start()
    {
        mazeGenerator.GenerateMaze(() =>
        {
            worldSpawner.SpawnWorld(mazeGenerator.grid);
            GetStartAndEndPoint();
            GPSPathfinder.i.FindStartEndPath();
            FadeManager.i.Show();
        });
    }

    private void GetStartAndEndPoint()
    {
        bool tryAgain = true;
        int repeats = 0;

        while (tryAgain)
        {
            tryAgain = false;
            startPoint = Vector2.zero;

            int x, y;
            do
            {
                // The start is drawn from the lower-left quarter: with sizeX 21, x runs from 0 to
                // 10 after truncation.
                x = (int)Random.Range(0, mazeGenerator.sizeX * 0.5f);
                y = (int)Random.Range(0, mazeGenerator.sizeY * 0.5f);
                startPoint = WorldSpawner.GridToWorld(new Int2(x, y));
                repeats++;
            } while (mazeGenerator.grid[WorldSpawner.WorldToGrid(startPoint).x, WorldSpawner.WorldToGrid(startPoint).y] == true);

            // The player is placed on each candidate start, so the final start is where the player
            // begins.
            PlayerMovement.i.transform.position = startPoint;

            endPoint = Vector2.zero;
            do
            {
                // The end is drawn from the upper-right quarter, keeping it apart from the start.
                int x2 = (int)Random.Range(mazeGenerator.sizeX * 0.5f, mazeGenerator.sizeX);
                int y2 = (int)Random.Range(mazeGenerator.sizeY * 0.5f, mazeGenerator.sizeY);
                endPoint = WorldSpawner.GridToWorld(new Int2(x2, y2));
                repeats++;
            } while (mazeGenerator.grid[WorldSpawner.WorldToGrid(endPoint).x, WorldSpawner.WorldToGrid(endPoint).y] == true);
            // Runs the search to its end here, so its answer is known before the loop tests tryAgain.
            IEnumerator search = GPSPathfinder.i.AStar(startPoint, (points) =>
            {
                // A path with fewer than minDistance points triggers another draw. If no path is
                // found the callback never runs, and the current pair is kept.
                if(points.Count < minDistance)
                {
                    tryAgain = true;
                    repeats++;
                }
            }, endPoint);
            while (search.MoveNext()) { }
        }

        // Places the win marker only after the final end point is known.
        Instantiate(winPoint, endPoint, winPoint.transform.rotation);
        Debug.Log("I did it and it took " + repeats + " repeats!");
    }
}
