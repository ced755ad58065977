// The host's part of the scenes: each built in code from the project's components and the inspector
// values that the Unity scene files would hold. Prefabs sit under an inactive root, so only their
// copies run.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Die and TimeDie share one builder, so both scenes hold the same objects; Host runs a builder
    /// when a LoadScene takes effect at the end of a frame.
    /// </summary>
    public static void Register()
    {
        Host.scenes["Frist"] = FristScene;
        Host.scenes["Menu"] = MenuScene;
        Host.scenes["Game"] = GameScene;
        Host.scenes["Die"] = DieScene;
        Host.scenes["TimeDie"] = DieScene;
    }

    /// <summary>
    /// Root objects wake after the build in creation order, so the FadeManager sets FadeManager.i
    /// and keeps its object across loads before Frist's behaviour wakes.
    /// </summary>
    static void FristScene()
    {
        new GameObject("Fade").AddComponent<FadeManager>();
        GameObject sound = new GameObject("Sound");
        sound.AddComponent<AudioSource>();
        sound.AddComponent<GiveMeSomeFuckingSound>();
        new GameObject("Frist").AddComponent<Frist>();
    }

    static void MenuScene()
    {
        new GameObject("Menu").AddComponent<Menu>();
        NewButton("Play").onClick.AddListener(() => SceneManager.LoadScene("Game"));
    }

    static void DieScene()
    {
        new GameObject("FadeIn").AddComponent<FadeInOnAwake>();
    }

    static void GameScene()
    {
        // No object wakes while a builder runs, and afterwards the inactive Prefabs root and its
        // children are skipped; a copy is active because Clone takes the prefab's own activeSelf,
        // which stays true, and Instantiate reparents it under World.
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);

        GameObject road = Child("Road", prefabs);
        road.AddComponent<Cell>();
        // Each edge child sits 0.45 from the centre of its one-unit tile, toward the side its flag
        // names.
        Edge(road, "Up", new Vector2(0, 0.45f)).isUp = true;
        Edge(road, "Left", new Vector2(-0.45f, 0)).isLeft = true;
        Edge(road, "Right", new Vector2(0.45f, 0)).isRight = true;
        Edge(road, "Down", new Vector2(0, -0.45f)).isDown = true;
        // The car is a child of the road prefab, so every road copy brings its own car copy.
        GameObject car = Child("Car", road);
        Car carScript = car.AddComponent<Car>();
        carScript.flip = true;
        carScript.changeSprite = new Sprite { name = "car-back" };
        carScript.direction = new Vector2(1.5f, 0);
        car.AddComponent<Rigidbody2D>();
        car.AddComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.4f);
        car.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "car" };
        // destroyChance is private, so it is set by reflection as a scene file's serialized value
        // would be.
        SetPrivate(car.AddComponent<DestroyMyselfRandomly>(), "destroyChance", 0.7f);
        GameObject wall = Child("Wall", prefabs);
        // The wall keeps the default 1 by 1 box, filling its cell.
        wall.AddComponent<BoxCollider2D>();

        MazeGenerator maze = new GameObject("Maze").AddComponent<MazeGenerator>();
        maze.sizeX = 41;
        maze.sizeY = 41;
        maze.stepSize = 4;
        maze.intersectionCount = 6;
        maze.debugPrefab1 = Child("Debug1", prefabs);
        maze.debugPrefab2 = Child("Debug2", prefabs);

        WorldSpawner spawner = new GameObject("World").AddComponent<WorldSpawner>();
        // roadTile is the prefab's own Cell, because SpawnWorld edits its flags before each copy.
        spawner.roadTile = road.GetComponent<Cell>();
        spawner.wallTile = wall;

        MazeManager level = new GameObject("Level").AddComponent<MazeManager>();
        level.mazeGenerator = maze;
        level.worldSpawner = spawner;
        level.minDistance = 20;
        level.winPoint = Child("WinPoint", prefabs);

        GPSPathfinder gps = new GameObject("GPS").AddComponent<GPSPathfinder>();
        gps.mazeGenerator = maze;
        gps.mainRoadLineRenderer = Child("MainRoad", gps.gameObject).AddComponent<LineRenderer>();
        gps.returnRoadLineRenderer = Child("ReturnRoad", gps.gameObject).AddComponent<LineRenderer>();
        // Start and End are roots rather than under Prefabs, so they are active from the start.
        gps.startPoint = new GameObject("Start");
        gps.endPoint = new GameObject("End");

        GameObject player = new GameObject("Player") { tag = "Player" };
        // The Rigidbody2D lets Host's physics move the player by its velocity; walls have only a
        // collider, so they never move but still block.
        player.AddComponent<Rigidbody2D>();
        // Boxes overlap when centres are closer than half their summed sizes: against a wall at x
        // = 2 this 0.5 box is blocked once its centre would pass x = 1.25, 0.75 away.
        player.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
        PlayerMovement movement = player.AddComponent<PlayerMovement>();
        movement.maxVelocity = 4;
        movement.acceleration = 8;
        movement.deceleration = 8;
        movement.interval = 0.15f;
        // The same SpriteRenderer is added to the player and handed to PlayerMovement.
        movement.spriteRenderer = player.AddComponent<SpriteRenderer>();
        // Each direction gets four frames, named like up0 to up3.
        movement.up = Sprites("up");
        movement.down = Sprites("down");
        movement.left = Sprites("left");
        movement.right = Sprites("right");

        GameObject camera = new GameObject("Camera");
        camera.transform.position = new Vector3(0, 0, -10);
        CameraFollow follow = camera.AddComponent<CameraFollow>();
        follow.deadZone = new Vector2(4, 3);
        follow.debug = true;

        GameManager game = new GameObject("GameManager").AddComponent<GameManager>();
        game.currentHours = 18;
        game.currentMinutes = 59;
        // Each Notification gets its private icon, app name and message through SetPrivate.
        game.AllNotifications = new[] { Note("Messages", "Where are you?"), Note("Bank", "Payment declined"), Note("Pizza", "Your order is late") };

        GameObject window = new GameObject("AppWindow");
        window.AddComponent<RectTransform>().anchoredPosition = new Vector2(0, -566);
        // Deactivated during the build, the window and the Close button under it stay asleep until
        // SetActive(true) is called on the window.
        window.SetActive(false);
        Button icon = NewButton("AppIcon");
        AppIconBehaviour opener = icon.gameObject.AddComponent<AppIconBehaviour>();
        opener.appWindow = window;
        icon.onClick.AddListener(opener.OpenWindow);
        icon.gameObject.AddComponent<PlayMeAFuckingSoundWhenIClick>().fuckingSound = "click";
        Button close = NewButton("Close");
        // Parented under the inactive window, Close is not found by "click Close" until the window
        // is active.
        close.transform.parent = window.transform;
        AppCloseBehaviour closer = close.gameObject.AddComponent<AppCloseBehaviour>();
        closer.appWindow = window;
        close.onClick.AddListener(closer.CloseWindow);
        Button music = NewButton("Music");
        MusicManager musicManager = music.gameObject.AddComponent<MusicManager>();
        musicManager.audioSource = music.gameObject.AddComponent<AudioSource>();
        music.onClick.AddListener(musicManager.Toogle);
        // GameManager.I is read at click time, so the lambda uses whichever manager is current
        // then.
        NewButton("Phone").onClick.AddListener(() => GameManager.I.TurnedOn = !GameManager.I.TurnedOn);
    }

    /// <summary>
    /// A child of an inactive parent is inactive in the hierarchy too, which is how every prefab
    /// part stays asleep.
    /// </summary>
    static GameObject Child(string name, GameObject parent)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    static BlockToggler Edge(GameObject road, string side, Vector2 offset)
    {
        GameObject edge = Child("Edge" + side, road);
        // Set after parenting, so the offset is relative to the road tile.
        edge.transform.localPosition = offset;
        return edge.AddComponent<BlockToggler>();
    }

    static Button NewButton(string name)
    {
        return new GameObject(name).AddComponent<Button>();
    }

    static Sprite[] Sprites(string name)
    {
        return Enumerable.Range(0, 4).Select(frame => new Sprite { name = name + frame }).ToArray();
    }

    static Notification Note(string appName, string message)
    {
        Notification note = new Notification();
        SetPrivate(note, "icon", new Sprite { name = appName });
        SetPrivate(note, "appName", appName);
        SetPrivate(note, "message", message);
        return note;
    }

    /// Sets a private [SerializeField] the way Unity's loader does.
    static void SetPrivate(object target, string field, object value)
    {
        // GetField finds only private instance fields declared on the target's own runtime type; a
        // wrong name gives null and SetValue then throws a NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
