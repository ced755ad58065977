/*
 * Drives the game end to end through Program.Start and Program.Run input lines, reading the
 * current scene and coroutines from Host and checking the level through its singletons such as
 * MazeManager.i, GPSPathfinder.i and GameManager.I. The constructor redirects Console into a fresh
 * StringWriter for each test, so logged lines and the "[gizmo]" and "[audio]" traces of one test
 * can be searched or counted. Random starts from seed 7, so layouts repeat from run to run.
 * Console, Random and Host.scenes are shared static state, which is why parallel test runs are
 * turned off below.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// The jobs of JOBS.md, played through the example's scenes and input lines, then the rules they rest on.
public class JobTests
{
    /// <summary>
    /// Collects everything written to Console during one test. Count and Assert.Contains search it,
    /// so text from earlier tests never leaks in.
    /// </summary>
    StringWriter output = new StringWriter();

    public JobTests()
    {
        Console.SetOut(output);
        // Tests that need a different layout reseed afterwards, as Maze and the seed-10 level test
        // do.
        Random.InitState(7);
    }

    /// Launches, clicks Play in the menu and waits for the level's main route.
    static void StartGame(int minDistance = 20)
    {
        // Wraps the registered Game scene builder so the requested minDistance is written into the
        // first MazeManager as soon as the scene's objects exist, before later frames build the
        // level from it.
        Program.Start();
        Action game = Host.scenes["Game"];
        Host.scenes["Game"] = () =>
        {
            game();
            Object.FindObjectsOfType<MazeManager>()[0].minDistance = minDistance;
        };
        // The first step leaves the "Frist" scene for "Menu", where the Play button exists.
        Program.Run("- 1");
        Program.Run("click Play");
        // Capped at 300 steps so a level that never gets a main route cannot hang the run; the
        // later asserts then fail instead.
        for (int frame = 0; frame < 300 && (Host.scene != "Game" || GPSPathfinder.i.mainRoad == null); frame++)
        {
            Program.Run("- 1");
        }
    }

    /// An empty scene for the rules tried on objects of their own.
    static void Empty()
    {
        Host.scenes["Empty"] = () => { };
        // The extra frame lets the load take effect before the test creates its own objects, just
        // as a scene change in the game only shows up after a step.
        SceneManager.LoadScene("Empty");
        Host.Frame(0.1f);
    }

    static bool IsWall(Int2 cell)
    {
        // A true entry is a wall. Cells outside the grid also count as walls, so neighbours of
        // edge cells need no bounds check: in a 5×1 grid, (5,0) and (-1,0) are walls.
        bool[,] grid = MazeGenerator.i.grid;
        return cell.x < 0 || cell.y < 0 || cell.x >= grid.GetLength(0) || cell.y >= grid.GetLength(1) || grid[cell.x, cell.y];
    }

    static bool IsRoad(Vector2 world) { return !IsWall(WorldSpawner.WorldToGrid(world)); }

    /// <summary>
    /// Splitting gives one more piece than there are matches: "a[x]b[x]" split on "[x]" gives 3
    /// pieces, so 2 matches.
    /// </summary>
    static int Count(string text, string part) { return text.Split(part).Length - 1; }

    /// <summary>
    /// The menu starts fully faded (alpha 1) and clears in 20 steps. The same FadeManager survives
    /// the load into Game and starts that scene nearly opaque again.
    /// </summary>
    [Fact]
    public void StartUpFadesInTheMenuAndPlayLoadsTheGame()
    {
        Program.Start();
        FadeManager fade = FadeManager.i;
        Assert.Equal("Frist", Host.scene);
        Program.Run("- 1");
        Assert.Equal("Menu", Host.scene);
        Assert.Equal(1, fade.alpha);
        Program.Run("- 20");
        Assert.Equal(0, fade.alpha);
        Program.Run("click Play");
        Program.Run("- 1");
        Assert.Equal("Game", Host.scene);
        Assert.Same(fade, FadeManager.i);
        Program.Run("- 1");
        Assert.True(fade.alpha > 0.9f);
    }

    static MazeGenerator Maze(int seed, bool debug, Action onDone)
    {
        Random.InitState(seed);
        MazeGenerator maze = new GameObject().AddComponent<MazeGenerator>();
        maze.sizeX = maze.sizeY = 17;
        maze.stepSize = 4;
        maze.intersectionCount = 2;
        maze.debug = debug;
        // Both prefabs are one object named "Marker", so every copy is named "Marker(Clone)" and
        // can be counted by name.
        maze.debugPrefab1 = maze.debugPrefab2 = new GameObject("Marker");
        // Without debug, onDone runs before GenerateMaze returns; with debug, it runs only after
        // later frames.
        maze.GenerateMaze(onDone);
        return maze;
    }

    [Fact]
    public void MazeIsOneConnectedRoadNetworkThatDiffersBySeed()
    {
        Empty();
        int done = 0;
        bool[,] grid = Maze(1, false, () => done++).grid;
        Assert.Equal(1, done);
        // Breadth-first flood fill from cell (0,0), which must be road. reached.Add inside the
        // Where both marks a cell visited and drops cells already seen, so no cell is queued
        // twice.
        HashSet<Int2> reached = new HashSet<Int2> { new Int2(0, 0) };
        for (Queue<Int2> next = new Queue<Int2>(reached); next.Count > 0;)
        {
            Int2 cell = next.Dequeue();
            foreach (Int2 n in new[] { cell.Add(1, 0), cell.Add(-1, 0), cell.Add(0, 1), cell.Add(0, -1) }.Where(n => !IsWall(n) && reached.Add(n)))
            {
                next.Enqueue(n);
            }
        }
        // The fill reaching every road cell proves the roads form one network with no cut-off
        // pockets.
        Assert.Equal(grid.Cast<bool>().Count(wall => !wall), reached.Count);
        Assert.NotEqual(grid.Cast<bool>(), Maze(2, false, () => { }).grid.Cast<bool>());
    }

    [Fact]
    public void DebugMazeSpansFramesPlacesMarkersAndEndsTheSame()
    {
        Empty();
        int done = 0;
        bool[,] grid = Maze(1, true, () => done++).grid;
        Assert.Equal(0, done);
        // At most 2000 frames of 0.1 s. The extra frame after the loop checks that onDone is not
        // called a second time.
        for (int frame = 0; frame < 2000 && done == 0; frame++)
        {
            Host.Frame(0.1f);
        }
        Host.Frame(0.1f);
        Assert.Equal(1, done);
        // One marker per road cell. Rebuilding seed 1 without debug must give the identical grid,
        // so the debug mode uses the same random draws.
        Assert.Equal(grid.Cast<bool>().Count(wall => !wall), Object.FindObjectsOfType<Transform>().Count(t => t.gameObject.name == "Marker(Clone)"));
        Assert.Equal(Maze(1, false, () => { }).grid.Cast<bool>(), grid.Cast<bool>());
    }

    [Fact]
    public void LevelPutsPlayerAtStartAndWinPointAtEndOfALongEnoughRoute()
    {
        // Seed 10 with minDistance 60 gives a level whose start lies at x,y ≤ 20 and whose end
        // lies at x,y ≥ 20. The main route must be at least 60 points long.
        Random.InitState(10);
        StartGame(60);
        MazeManager level = MazeManager.i;
        Assert.True(IsRoad(level.startPoint) && IsRoad(level.endPoint));
        Assert.True(level.startPoint.x <= 20 && level.startPoint.y <= 20 && level.endPoint.x >= 20 && level.endPoint.y >= 20);
        Assert.Equal(level.startPoint, (Vector2)PlayerMovement.i.transform.position);
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.gameObject.name == "WinPoint(Clone)" && (Vector2)t.position == level.endPoint);
        Assert.Contains("I did it and it took", output.ToString());
        Assert.True(GPSPathfinder.i.mainRoad.Count >= level.minDistance);
        Program.Run("- 20");
        Assert.Equal(0, FadeManager.i.alpha);
    }

    static List<Vector3> Route(LineRenderer line, float z)
    {
        // A distance of exactly 1 between neighbours means each point moves one cell straight: a
        // diagonal step would measure about 1.414 and fail. Every point must also sit on road at
        // the line's own z depth.
        List<Vector3> points = Enumerable.Range(0, line.positionCount).Select(line.GetPosition).ToList();
        Assert.All(points, p => Assert.True(p.z == z && IsRoad(p)));
        for (int i = 1; i < points.Count; i++)
        {
            Assert.Equal(1, Vector2.Distance(points[i - 1], points[i]), 3);
        }
        return points;
    }

    [Fact]
    public void GpsDrawsTheMainRouteAndAReturnRouteFromThePlayer()
    {
        StartGame();
        GPSPathfinder gps = GPSPathfinder.i;
        // The main route is drawn at z -0.1 and the return route at -0.2, so the two lines keep
        // separate depths.
        List<Vector3> main = Route(gps.mainRoadLineRenderer, -0.1f);
        Assert.Equal(MazeManager.i.startPoint, (Vector2)main[0]);
        Assert.Equal(MazeManager.i.endPoint, (Vector2)main.Last());
        Assert.Equal(MazeManager.i.endPoint, (Vector2)gps.endPoint.transform.position);

        // Moves the player onto the first road tile off the main route, then waits up to 60 steps
        // for a return route starting there. It must end on some point of the main route.
        Vector2 away = Object.FindObjectsOfType<Cell>().Select(c => (Vector2)c.transform.position).First(p => !gps.mainRoad.Contains(p));
        PlayerMovement.i.transform.position = away;
        for (int frame = 0; frame < 60 && (gps.returnRoad == null || gps.returnRoad[0] != away); frame++)
        {
            Program.Run("- 1");
        }
        List<Vector3> back = Route(gps.returnRoadLineRenderer, -0.2f);
        Assert.Equal(away, (Vector2)back[0]);
        Assert.Contains((Vector2)back.Last(), gps.mainRoad);
    }

    [Fact]
    public void RoadTilesShowEdgeBlocksOnlyOnWalledSidesAndLoseSomeCars()
    {
        StartGame();
        Cell[] cells = Object.FindObjectsOfType<Cell>();
        // Every grid cell becomes either a road Cell or a "Wall(Clone)": with 800 road cells,
        // 41×41 − 800 = 881 walls.
        Assert.Equal(MazeGenerator.i.grid.Cast<bool>().Count(wall => !wall), cells.Length);
        Assert.Equal(41 * 41 - cells.Length, Object.FindObjectsOfType<Transform>().Count(t => t.gameObject.name == "Wall(Clone)"));
        // The order up, left, right, down matches the flag array below, so the index of the true
        // flag is the side a toggler stands for.
        Int2[] sides = { new Int2(0, 1), new Int2(-1, 0), new Int2(1, 0), new Int2(0, -1) };
        Func<Component, int, bool> walled = (tile, side) => IsWall(WorldSpawner.WorldToGrid((Vector2)tile.transform.position + sides[side].Vector2));
        BlockToggler[] shown = Object.FindObjectsOfType<BlockToggler>();
        // FindObjectsOfType returns only togglers on active objects. Each shown block must face a
        // wall, and their number must equal all walled sides of all cells. With 800 cells, between
        // 80 and 400 cars must remain.
        Assert.All(shown, b => Assert.True(walled(b.GetComponentInParent<Cell>(), Array.IndexOf(new[] { b.isUp, b.isLeft, b.isRight, b.isDown }, true))));
        Assert.Equal(cells.Sum(c => Enumerable.Range(0, 4).Count(side => walled(c, side))), shown.Length);
        Assert.InRange(Object.FindObjectsOfType<Car>().Length, cells.Length / 10, cells.Length / 2);
    }

    [Fact]
    public void KeysDriveThePlayerAndWallsStopIt()
    {
        StartGame();
        // Cars are removed so that none can push the player during the key checks.
        foreach (Car car in Object.FindObjectsOfType<Car>())
        {
            Object.Destroy(car.gameObject);
        }
        PlayerMovement player = PlayerMovement.i;
        Vector2 start = player.transform.position;
        var sides = new[] { ("w", Vector2.up, "up"), ("a", Vector2.left, "left"), ("s", Vector2.down, "down"), ("d", Vector2.right, "right") };
        // The start cell needs at least one open and one walled side, or First throws.
        var open = sides.First(s => IsRoad(start + s.Item2));
        // Holding the key toward the wall for 30 steps must leave the player in the same grid
        // cell.
        Program.Run(sides.First(s => !IsRoad(start + s.Item2)).Item1 + " 30");
        Assert.Equal(WorldSpawner.WorldToGrid(start), WorldSpawner.WorldToGrid(player.transform.position));
        Vector2 before = player.transform.position;
        Program.Run(open.Item1 + " 10");
        Vector2 moved = (Vector2)player.transform.position - before;
        Assert.True(moved.magnitude > 0.5f && (moved.normalized - open.Item2).magnitude < 0.01f);
        Assert.True((player.GetComponent<Rigidbody2D>().velocity.normalized - open.Item2).magnitude < 0.01f);
        // While driving, the sprite name starts with the direction; after 30 idle steps it rests
        // on that direction's frame "1".
        Assert.StartsWith(open.Item3, player.spriteRenderer.sprite.name);
        Program.Run("- 30");
        Assert.Equal(open.Item3 + "1", player.spriteRenderer.sprite.name);
    }

    [Fact]
    public void CameraMovesOnlyByTheExcessAndDrawsItsDeadZone()
    {
        StartGame();
        Transform camera = Object.FindObjectsOfType<CameraFollow>()[0].transform;
        Vector3 before = camera.position;
        // The player is put 3 left and 0.5 above the camera. The camera moves left by exactly 1
        // and not at all vertically, so the dead zone reaches 2 sideways and at least 0.5 up.
        PlayerMovement.i.transform.position = (Vector2)before + new Vector2(-3, 0.5f);
        Program.Run("- 1");
        Assert.Equal(new Vector2(before.x - 1, before.y), (Vector2)camera.position);
        Program.Run("show");
        // "show" draws the dead zone as four lines plus one sphere.
        Assert.Equal(4, Count(output.ToString(), "[gizmo] line"));
        Assert.Equal(1, Count(output.ToString(), "[gizmo] sphere"));
    }

    [Fact]
    public void CarsTurnBackAtWalls()
    {
        StartGame();
        Program.Run("- 30");
        // After 30 steps at least one car must be heading left, shown flipped with the "car-back"
        // sprite.
        Assert.Contains(Object.FindObjectsOfType<Car>(), car => car.direction.x < 0
            && car.GetComponent<SpriteRenderer>().flipX && car.GetComponent<SpriteRenderer>().sprite.name == "car-back");
    }

    [Fact]
    public void CarReversesAtMostEveryQuarterSecondAndRarelyForThePlayer()
    {
        Empty();
        GameObject body = new GameObject();
        body.AddComponent<Rigidbody2D>();
        body.AddComponent<SpriteRenderer>();
        Car car = body.AddComponent<Car>();
        car.direction = Vector2.right;
        Collision2D wall = new Collision2D { collider = new GameObject().AddComponent<BoxCollider2D>() };
        Collision2D player = new Collision2D { collider = new GameObject { tag = "Player" }.AddComponent<BoxCollider2D>() };
        // Two wall hits in the same frame reverse the car only once, so it ends heading left
        // rather than right again.
        body.SendMessage("OnCollisionStay2D", wall);
        body.SendMessage("OnCollisionStay2D", wall);
        Assert.Equal(Vector2.left, car.direction);
        int reversals = 0;
        for (int i = 0; i < 100; i++)
        {
            // Each 0.3 s frame exceeds the quarter-second wait, so only the player rule limits
            // reversals here: at most 5 of 100 player contacts. A wall hit after a fresh frame
            // must always reverse.
            Host.Frame(0.3f);
            Vector2 direction = car.direction;
            body.SendMessage("OnCollisionStay2D", player);
            reversals += car.direction == direction ? 0 : 1;
        }
        Assert.InRange(reversals, 0, 5);
        Host.Frame(0.3f);
        Vector2 last = car.direction;
        body.SendMessage("OnCollisionStay2D", wall);
        Assert.Equal(-last, car.direction);
    }

    [Fact]
    public void PhoneOnCountsDownAndLoadsDieAfterTheFade()
    {
        StartGame();
        GameManager game = GameManager.I;
        Assert.Matches(@"^18:59:0\d$", game.HourString + ":" + game.MinuteString + ":" + game.SecondString);
        Program.Run("click Phone");
        float waited = 0;
        float alphaBeforeLoad = 0;
        int loseCoroutines = 0;
        // Steps in 0.25 s frames for at most 50 s. alphaBeforeLoad keeps the alpha of the last
        // frame still in Game, which must be fully opaque. No more than one coroutine owned by the
        // manager may run at once.
        for (int frame = 0; frame < 200 && Host.scene == "Game"; frame++)
        {
            alphaBeforeLoad = FadeManager.i.alpha;
            loseCoroutines = Math.Max(loseCoroutines, Host.coroutines.Count(c => c.owner == game));
            Host.Frame(0.25f);
            waited += 0.25f;
        }
        Assert.Equal("Die", Host.scene);
        Assert.InRange(waited, 30.9f, 31.3f);
        Assert.Equal(1, alphaBeforeLoad);
        Assert.Equal(1, loseCoroutines);
        Program.Run("- 20");
        Assert.Equal(0, FadeManager.i.alpha);
    }

    [Fact]
    public void PausedClockPadsRoundsUpAndEndsTheDayAt19()
    {
        StartGame();
        GameManager game = GameManager.I;
        Assert.Contains("Time is paused", output.ToString());
        game.currentHours = 7;
        game.currentMinutes = 5;
        game.currentSeconds = 8.2f;
        // Fields are padded to two digits and seconds round up: 8.2 shows as "09" and 9.5 as "10".
        Assert.Equal("07:05:09", game.HourString + ":" + game.MinuteString + ":" + game.SecondString);
        game.currentSeconds = 9.5f;
        Assert.Equal("10", game.SecondString);
        game.currentHours = 18;
        game.currentMinutes = 59;
        // Starting 1.5 s before 19:00, the day ends and "TimeDie" loads within 60 steps. Partway
        // through, exactly one coroutine of the manager is running.
        game.currentSeconds = 58.5f;
        Program.Run("- 20");
        Assert.Single(Host.coroutines, c => c.owner == game);
        Program.Run("- 40");
        Assert.Equal("TimeDie", Host.scene);
        Assert.Equal(30, game.TimeLeft);
    }

    [Fact]
    public void NotificationsAllComeOnceBeforeAnyRepeats()
    {
        StartGame();
        GameManager game = GameManager.I;
        // Three draws give each notification once. The fourth comes from the full set again and
        // leaves 2 of the refilled 3 available.
        List<Notification> drawn = Enumerable.Range(0, 3).Select(i => game.GetNewNotification()).ToList();
        Assert.Equal(game.AllNotifications.OrderBy(n => n.AppName), drawn.OrderBy(n => n.AppName));
        Assert.Contains(game.GetNewNotification(), game.AllNotifications);
        Assert.Equal(2, game.AvailableNotifications.Count);
        Assert.All(drawn, n => Assert.True(n.Icon != null && n.Message.Length > 0));
    }

    [Fact]
    public void AppWindowSlidesOpenWithTheClickSoundOfTheSoundPlayerFromFristAndSlidesShut()
    {
        StartGame();
        GameObject window = Object.FindObjectsOfType<AppIconBehaviour>()[0].appWindow;
        RectTransform rect = window.GetComponent<RectTransform>();
        // The window opens at y -566 with the click sound at volume 1 and reaches zero after 13
        // steps. Exact equality holds because the tween's last update sends its target value.
        // Closing slides it back and deactivates it.
        Program.Run("click AppIcon");
        Assert.True(window.activeSelf);
        Assert.Equal(new Vector2(0, -566), rect.anchoredPosition);
        Assert.Contains("[audio] click at volume 1", output.ToString());
        Program.Run("- 6");
        Assert.InRange(rect.anchoredPosition.y, -500, -50);
        Program.Run("- 7");
        Assert.Equal(Vector2.zero, rect.anchoredPosition);
        Program.Run("click Close");
        Program.Run("- 13");
        Assert.Equal(new Vector2(0, -566), rect.anchoredPosition);
        Assert.False(window.activeSelf);
    }

    [Fact]
    public void MusicButtonPlaysAndPauses()
    {
        StartGame();
        AudioSource music = Object.FindObjectsOfType<MusicManager>()[0].audioSource;
        Program.Run("click Music");
        Assert.True(music.isPlaying);
        Program.Run("click Music");
        Assert.False(music.isPlaying);
    }

    static void Drain(IEnumerator search)
    {
        // Runs a search to its end without frames, so its callback fires inside MoveNext before
        // Drain returns.
        while (search.MoveNext())
        {
        }
    }

    [Fact]
    public void AStarReachesTheNearestGoalAndNeverAnUnreachableOne()
    {
        Empty();
        MazeGenerator maze = new GameObject().AddComponent<MazeGenerator>();
        // A 5×1 corridor with a wall at x 3. Positions map straight onto its cells.
        maze.grid = new bool[5, 1];
        maze.grid[3, 0] = true;
        GPSPathfinder gps = new GameObject().AddComponent<GPSPathfinder>();
        gps.mazeGenerator = maze;
        List<Vector3> path = null;
        Drain(gps.AStar(Vector2.zero, p => path = p, Vector2.zero));
        Assert.Equal(new[] { new Vector3(0, 0) }, path);
        // Of two goals, the nearer one at (1,0) is reached, giving a two-point path.
        Drain(gps.AStar(Vector2.zero, p => path = p, new Vector2(2, 0), new Vector2(1, 0)));
        Assert.Equal(new[] { new Vector3(0, 0), new Vector3(1, 0) }, path);
        // Reset, so only a new callback could make the unreachable goal at (4,0), behind the wall,
        // pass as found.
        path = null;
        Drain(gps.AStar(Vector2.zero, p => path = p, new Vector2(4, 0)));
        Assert.Null(path);
    }
}
