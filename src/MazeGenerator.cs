/*
 * Builds a maze on a bool grid in three chained coroutines. First a recursive backtracker starts
 * from cell (0,0), visits nodes spaced stepSize apart and marks the corridor cells between them
 * true. Then a number of random plus-shaped crossings are added to create loops. Finally every
 * cell is inverted, so corridors end up false and walls true, and onDone is called. With debug on,
 * each step waits a frame and places marker objects so the build can be watched.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MazeGenerator : MonoBehaviour
{
    public static MazeGenerator i;

    public int sizeX;
    public int sizeY;
    public int stepSize;
    public int intersectionCount;
    public bool debug;
    
    public GameObject debugPrefab1;
    public GameObject debugPrefab2;

    public bool[,] grid;
    GameObject debugRoot;

    public System.Action onDone;

    private enum Dir
    {
        Up, Down, Left, Right
    }

    void Awake()
    {
        i = this;
    }

    void Update()
    {
        
    }

    public void GenerateMaze(System.Action onDone)
    {
        if (debug)
            debugRoot = new GameObject();

        this.onDone = onDone;
        grid = new bool[sizeX, sizeY];
        // The first call starts at (0,0); coming from Down only clears cells below, and only (0,0)
        // of those is inside the grid.
        StartCoroutine(GenerateMazeCells(0, 0, Dir.Down, true));
    }

    IEnumerator GenerateMazeCells(int x, int y, Dir commingFrom, bool first)
    {
        if (debug)
            yield return new WaitForEndOfFrame();

        // Clears stepSize cells from the node back toward the node it came from. With stepSize 3,
        // a move right from x=0 lands on x=3 and clears 3, 2 and 1, joining the existing node at
        // 0.
        for(int i = 0; i < stepSize; i++)
        {
            int changeX = 0;
            if(commingFrom == Dir.Left)
            {
                changeX = -i;
            }
            if (commingFrom == Dir.Right)
            {
                changeX = i;
            }
            int changeY = 0;
            if (commingFrom == Dir.Up)
            {
                changeY = i;
            }
            if (commingFrom == Dir.Down)
            {
                changeY = -i;
            }

            if(Safe(x + changeX, y + changeY))
            {
                if (debug)
                    Instantiate(debugPrefab1, new Vector3(x + changeX, y + changeY), Quaternion.identity, debugRoot.transform);

                grid[x + changeX, y + changeY] = true;
            }
        }


        List<Dir> dirs = new List<Dir>();
        dirs.Add(Dir.Down);
        dirs.Add(Dir.Left);
        dirs.Add(Dir.Right);
        dirs.Add(Dir.Up);

        while(dirs.Count > 0)
        {
            int newX = x;
            int newY = y;
            Dir newCommingFrom = Dir.Down;
            // Tries the four directions in random order and skips any node that is out of bounds
            // or already cleared.
            Dir currentDir = dirs[Random.Range(0, dirs.Count)];
            dirs.Remove(currentDir);
            switch (currentDir)
            {
                case Dir.Up:
                    newY += stepSize;
                    newCommingFrom = Dir.Down;
                    break;
                case Dir.Down:
                    newY -= stepSize;
                    newCommingFrom = Dir.Up;
                    break;
                case Dir.Right:
                    newX += stepSize;
                    newCommingFrom = Dir.Left;
                    break;
                case Dir.Left:
                    newX -= stepSize;
                    newCommingFrom = Dir.Right;
                    break;
            }
            if(Safe(newX, newY) && grid[newX, newY] == false)
            {
                // Waiting on the child coroutine makes this a depth-first walk that backtracks
                // only after each branch finishes.
                yield return StartCoroutine(GenerateMazeCells(newX, newY, newCommingFrom, false));
            }
        }

        // Only the outermost call continues the chain, and it does so after the whole walk has
        // finished.
        if(first)
        {
            StartCoroutine(MakeIntersection());
        }
    }

    IEnumerator MakeIntersection()
    {
        bool[,] grid = new bool[sizeX, sizeY];
		for (int x = 0; x < sizeX; x++)
		{
			for (int y = 0; y < sizeY; y++)
			{
                grid[x, y] = this.grid[x, y];
			}
		}


        for (int i = 0; i < intersectionCount; i++)
        {
            if (debug)
                yield return new WaitForEndOfFrame();
            // Picks a node away from the lower and left edges. With sizeX 21 and stepSize 4 the
            // bound is 4, the random value is 1 to 3, and x becomes 4, 8 or 12.
            int x = Random.Range(1, (sizeX - stepSize) / stepSize);
            int y = Random.Range(1, (sizeY - stepSize) / stepSize);
            x *= stepSize;
            y *= stepSize;

            // Clears up to stepSize-1 cells in each of the four directions, which joins the chosen
            // node to its neighbouring nodes.
            for (int a = 0; a < stepSize; a++)
            {
                if (Safe(x + a, y))
                {
                    this.grid[x + a, y] = true;
                    if (debug)
                        Instantiate(debugPrefab2, new Vector3(x + a, y), Quaternion.identity, debugRoot.transform);
                }
                if (Safe(x - a, y))
                {
                    this.grid[x - a, y] = true;
                    if (debug)
                        Instantiate(debugPrefab2, new Vector3(x - a, y), Quaternion.identity, debugRoot.transform);
                }
                if (Safe(x, y + a))
                {
                    this.grid[x, y + a] = true;
                    if (debug)
                        Instantiate(debugPrefab2, new Vector3(x, y + a), Quaternion.identity, debugRoot.transform);
                }
                if (Safe(x, y - a))
                {
                    this.grid[x, y - a] = true;
                    if (debug)
                        Instantiate(debugPrefab2, new Vector3(x, y - a), Quaternion.identity, debugRoot.transform);
                }
            }
        }
        for (int x = 0; x < sizeX; x++)
        {
            for (int y = 0; y < sizeY; y++)
            {
				if (grid[x, y])
				{
					this.grid[x, y] = grid[x, y];
				}
            }
        }

        if (debug)
        {
            Destroy(debugRoot);
            debugRoot = new GameObject();
			for (int x = 0; x < sizeX; x++)
			{
				for (int y = 0; y < sizeY; y++)
				{
					if (this.grid[x, y])
					{
						Instantiate(debugPrefab1, new Vector3(x, y), Quaternion.identity, debugRoot.transform);
					}
				}
			}
		}

        StartCoroutine(Flip());
    }

    IEnumerator Flip()
    {
        for (int x = 0; x < sizeX; x++)
        {
            for (int y = 0; y < sizeY; y++)
            {
                if (debug)
                    yield return new WaitForEndOfFrame();
                // After inversion, false means walkable, which is what the pathfinder's neighbour
                // test expects.
                this.grid[x, y] = !this.grid[x, y];
            }
        }
        onDone();
    }

    private bool Safe(int x, int y)
    {
        // Bounds check used before every grid write.
        return x >= 0 && y >= 0 && x < sizeX && y < sizeY;
    }
}
