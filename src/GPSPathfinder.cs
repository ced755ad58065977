/*
 * Finds grid paths with an A* search that runs as a coroutine. One search links the maze start to
 * the end and draws the result as the main line. Every 0.2 seconds a second search runs from the
 * player to the nearest cell of that main road and redraws the return line. A searched cell is
 * walkable when mazeGenerator.grid holds false there, and world positions go through
 * WorldSpawner's grid conversions. The results reach the lines only through callbacks.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class GPSPathfinder : MonoBehaviour
{
    public static GPSPathfinder i;

    public MazeGenerator mazeGenerator;
    public LineRenderer mainRoadLineRenderer;
    public LineRenderer returnRoadLineRenderer;
    public GameObject startPoint;
    public GameObject endPoint;

    public List<Vector2> mainRoad;
    public List<Vector2> returnRoad;

    /// <summary>
    /// Cleared while a return search is running and set again in its callback, so only one return
    /// search runs at a time.
    /// </summary>
    public bool findReturnPath = true;
    public float nextReturnRoadUpdateTime;

    void Awake()
    {
        i = this;
    }

    void Update()
    {
        if (findReturnPath && mainRoad != null && mainRoad.Count > 0 && Time.timeSinceLevelLoad > nextReturnRoadUpdateTime)
        {
            nextReturnRoadUpdateTime = Time.timeSinceLevelLoad + 0.2f;
            findReturnPath = false;
            // Passing every main-road point as a goal makes the search stop at whichever road cell
            // it reaches first.
            StartCoroutine(AStar(PlayerMovement.i.transform.position, (points) =>
            {
                returnRoad = new List<Vector2>();

                for (int i = 0; i < points.Count; i++)
                {
                    // The return line gets z -0.2 and the main line gets -0.1, which keeps the two
                    // lines at different depths.
                    points[i] = new Vector3(points[i].x, points[i].y, -0.2f);
                    returnRoad.Add(points[i]);
                }
                returnRoadLineRenderer.positionCount = points.Count;
                returnRoadLineRenderer.SetPositions(points.ToArray());
                findReturnPath = true;
            }, mainRoad.ToArray()));
        }
    }

    public void FindStartEndPath()
    {  
        startPoint.transform.position = MazeManager.i.startPoint;
        endPoint.transform.position = MazeManager.i.endPoint;

        StartCoroutine(AStar(MazeManager.i.startPoint, (points) =>
        {
            mainRoad = new List<Vector2>();
            for (int i = 0; i < points.Count; i++)
            {
                points[i] = new Vector3(points[i].x, points[i].y, -0.1f);
                mainRoad.Add(points[i]);
            }
            mainRoadLineRenderer.positionCount = points.Count;
            mainRoadLineRenderer.SetPositions(points.ToArray());

        }, MazeManager.i.endPoint));
    }

    /// <summary>
    /// Walks the predecessor links back from the goal and inserts each cell at the front, so the
    /// list runs from start to goal. The loop ends at the start because the start never receives a
    /// predecessor.
    /// </summary>
    List<Vector3> ReconstructPath(Dictionary<Int2, Int2> cameFromMap, Int2 last)
    {
        List<Vector3> tmpPath = new List<Vector3>();
        tmpPath.Add(WorldSpawner.GridToWorld(last));
        while (cameFromMap.ContainsKey(last))
        {
            last = cameFromMap[last];
            tmpPath.Insert(0, WorldSpawner.GridToWorld(last));
        }
        return tmpPath;
    }



    /// <summary>
    /// If the open set runs out before any goal is reached, the coroutine ends without ever
    /// invoking the callback.
    /// </summary>
    public IEnumerator AStar(Vector2 fromWorld, Action<List<Vector3>> callback, params Vector2[] worldGoals)
    {
        Int2 start = WorldSpawner.WorldToGrid(fromWorld);
        Int2[] goals = worldGoals.Select(g => WorldSpawner.WorldToGrid(g)).ToArray();


        List<Int2> openSet = new List<Int2>() { start };
        List<Int2> closedSet = new List<Int2>();
        Dictionary<Int2, Int2> cameFrom = new Dictionary<Int2, Int2>();
        Dictionary<Int2, float> gScore = new Dictionary<Int2, float>(); gScore.Add(start, 0);
        Dictionary<Int2, float> fScore = new Dictionary<Int2, float>(); fScore.Add(start, AStarHeuristic(start, goals));

        while (openSet.Count > 0)
        { 
            // Waits for the end of the frame whenever the open-set size is a multiple of 10, which
            // spreads a long search over several frames. A caller that drives the enumerator with
            // MoveNext runs it in one go instead.
            if (openSet.Count % 10 == 0)
            {
                yield return new WaitForEndOfFrame();
            }
            // Takes the open cell with the lowest fScore by sorting the whole open list on every
            // step.
            Int2 current = openSet.OrderBy(n => fScore[n]).First();
            if (goals.Any(g => g == current)) // We found the end
            {
                callback(ReconstructPath(cameFrom, current));
                yield break;
            }

            openSet.Remove(current);
            closedSet.Add(current);

            foreach (var neighbour in GetNeighbours(current))
            {
                if (closedSet.Contains(neighbour)) continue;

                if (!gScore.ContainsKey(neighbour))
                {
                    // An unseen cell starts at infinity, so the first route to it always counts as
                    // an improvement.
                    gScore.Add(neighbour, float.PositiveInfinity);
                    fScore.Add(neighbour, float.PositiveInfinity);
                }

                // Neighbours are always one cell apart orthogonally, so this adds exactly 1.
                float tentativeGScore = gScore[current] + Int2.Distance(neighbour, current);
                if (tentativeGScore < gScore[neighbour])
                {
                    if (!cameFrom.ContainsKey(neighbour))
                    {
                        cameFrom.Add(neighbour, current);
                    }
                    cameFrom[neighbour] = current;
                    gScore[neighbour] = tentativeGScore;
                    fScore[neighbour] = gScore[neighbour] + AStarHeuristic(neighbour, goals);
                    if (!openSet.Contains(neighbour)) openSet.Add(neighbour);
                }
            }
        }

    }


	private List<Int2> GetNeighbours(Int2 point)
	{
       
		List<Int2> list = new List<Int2>();
		list.Add(point.Add(-1, 0));
		list.Add(point.Add(1, 0));
		list.Add(point.Add(0, -1));
		list.Add(point.Add(0, 1));
        // Keeps only the orthogonal neighbours that lie inside the grid and are walkable (false).
        return list.Where(f => f.x >= 0 && f.y >= 0 
            && f.x < mazeGenerator.grid.GetLength(0) && f.y < mazeGenerator.grid.GetLength(1) 
            && mazeGenerator.grid[f.x, f.y] == false).ToList();       
	}

    private float AStarHeuristic(Int2 point, Int2[] goals)
    {
        // The straight-line distance to the closest goal, which lets a single search aim at
        // several targets.
        return goals.Select(g => Int2.Distance(point, g)).Min();
    }
}
