// Starts the game the way Unity's player would: loads Frist, then runs frames at a fixed 1/30 s as
// standard input asks. Lines: "KEYS N" (letters of wasd, - for none) holds the keys for N frames,
// "click NAME" clicks a button, "show" prints the view.
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public static class Program
{
    /// <summary>
    /// Each Host.Frame advances Time by this step, so a command such as "w 30" holds W for one
    /// second of game time.
    /// </summary>
    const float FrameTime = 1f / 30;

    public static void Main(string[] args)
    {
        // Every Console.WriteLine after this passes through the repeat filter, including Debug.Log
        // and the audio and gizmo lines.
        Console.SetOut(new RepeatFilter(Console.Out));
        if (args.Length > 0)
        {
            // A seed argument makes Random give the same sequence on every run with that seed; a
            // non-numeric argument makes int.Parse throw before anything starts.
            Random.InitState(int.Parse(args[0]));
        }
        Start();
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Run(line);
        }
    }

    /// Loads the start-up scene, as the player does on launch.
    public static void Start()
    {
        Scenes.Register();
        SceneManager.LoadScene("Frist");
        // LoadScene only records the name, and this frame builds Frist at its end and wakes its
        // objects, so the scene exists once Start returns.
        Host.Frame(FrameTime);
    }

    /// Carries out one line of input.
    public static void Run(string line)
    {
        // Empty entries are dropped, so extra spaces don't matter and a blank line does nothing.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        if (words.Length == 1 && words[0] == "show")
        {
            Console.WriteLine(View());
            foreach (CameraFollow camera in Object.FindObjectsOfType<CameraFollow>())
            {
                // Runs OnDrawGizmos on each active CameraFollow's object if it has one, so its
                // debug drawing is printed after the view.
                camera.gameObject.SendMessage("OnDrawGizmos");
            }
            return;
        }
        if (words.Length == 2 && words[0] == "click")
        {
            // Only active buttons are found, by exact name; if several share the name, the first
            // one found is clicked.
            Button button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.name == words[1]);
            if (button == null)
            {
                Console.WriteLine("No button named " + words[1]);
                return;
            }
            // The click runs between frames, so a scene it loads appears at the end of the next
            // frame.
            button.onClick.Invoke();
            return;
        }
        // Anything else needs two words with an integer count, as in "wd 15"; a zero or negative
        // count still replaces the held keys but runs no frames.
        if (words.Length != 2 || !int.TryParse(words[1], out int frames))
        {
            Console.WriteLine("Unknown command: " + string.Join(" ", words));
            return;
        }
        // Clearing first means keys are held only for this command; "- 10" releases every key for
        // ten frames.
        Host.keys.Clear();
        foreach (char key in words[0].Where(k => k != '-'))
        {
            // The test is case-sensitive, so "W" is reported unknown while the valid letters
            // beside it still apply.
            if ("wasd".Contains(key))
            {
                Host.keys.Add(Enum.Parse<KeyCode>(key.ToString().ToUpper()));
            }
            else
            {
                Console.WriteLine("Unknown key: " + key);
            }
        }
        for (int i = 0; i < frames; i++)
        {
            Host.Frame(FrameTime);
        }
    }

    /// The maze (# wall, . road, o main route, + return route, S start, E end, c car, P player)
    /// and a status line.
    static string View()
    {
        StringBuilder text = new StringBuilder();
        GameManager game = GameManager.I;
        // The maze is drawn only in the Game scene once its grid exists; elsewhere only the status
        // line is returned.
        if (Host.scene == "Game" && MazeGenerator.i.grid != null)
        {
            bool[,] grid = MazeGenerator.i.grid;
            char[,] view = new char[grid.GetLength(0), grid.GetLength(1)];
            for (int x = 0; x < grid.GetLength(0); x++)
            {
                for (int y = 0; y < grid.GetLength(1); y++)
                {
                    view[x, y] = grid[x, y] ? '#' : '.';
                }
            }
            // Later marks overwrite earlier ones in the same cell, so the player shows over a car,
            // a car over E or S, and those over the routes.
            Mark(view, GPSPathfinder.i.mainRoad, 'o');
            Mark(view, GPSPathfinder.i.returnRoad, '+');
            Mark(view, new[] { MazeManager.i.startPoint }, 'S');
            Mark(view, new[] { MazeManager.i.endPoint }, 'E');
            Mark(view, Object.FindObjectsOfType<Car>().Select(c => (Vector2)c.transform.position), 'c');
            Mark(view, new[] { (Vector2)PlayerMovement.i.transform.position }, 'P');
            // Rows go from the highest y down, so up in the world is up in the printout.
            for (int y = grid.GetLength(1) - 1; y >= 0; y--)
            {
                for (int x = 0; x < grid.GetLength(0); x++)
                {
                    text.Append(view[x, y]);
                }
                text.AppendLine();
            }
            PlayerMovement player = PlayerMovement.i;
            // Indexing [0] takes the first one found and needs at least one active
            // AppIconBehaviour, as the camera lookup below needs an active CameraFollow.
            GameObject window = Object.FindObjectsOfType<AppIconBehaviour>()[0].appWindow;
            text.Append("player " + player.transform.position + " velocity " + player.GetComponent<Rigidbody2D>().velocity
                + " sprite " + player.spriteRenderer.sprite?.name + " camera " + Object.FindObjectsOfType<CameraFollow>()[0].transform.position
                + " clock " + game.HourString + ":" + game.MinuteString + ":" + game.SecondString + " time left " + game.TimeLeft.ToString("F1")
                + " window " + window.activeSelf + " " + window.GetComponent<RectTransform>().anchoredPosition + " ");
        }
        return text.Append("scene " + Host.scene + " fade " + FadeManager.i.alpha.ToString("F2")).ToString();
    }

    /// <summary>
    /// Each point is turned into its cell by WorldSpawner.WorldToGrid; cells outside the view are
    /// skipped and a null list marks nothing.
    /// </summary>
    static void Mark(char[,] view, System.Collections.Generic.IEnumerable<Vector2> points, char mark)
    {
        // Mathf.RoundToInt here uses Math.Round, which rounds halves to even, so (2.5, 3.5) lands
        // in cell (2, 4) and (3.4, 7.6) in (3, 8).
        foreach (Int2 cell in (points ?? new Vector2[0]).Select(WorldSpawner.WorldToGrid))
        {
            if (cell.x >= 0 && cell.y >= 0 && cell.x < view.GetLength(0) && cell.y < view.GetLength(1))
            {
                view[cell.x, cell.y] = mark;
            }
        }
    }
}

/// Keeps the output readable: a line that repeats one of the two lines before it is counted, not printed.
class RepeatFilter : TextWriter
{
    TextWriter output;
    /// <summary>
    /// lastLine and lineBefore hold the last two lines actually printed; repeats counts the lines
    /// held back since then.
    /// </summary>
    string lastLine;
    string lineBefore;
    int repeats;

    public RepeatFilter(TextWriter output)
    {
        this.output = output;
    }

    public override Encoding Encoding { get { return output.Encoding; } }

    public override void WriteLine(string line)
    {
        // For the lines A B A B C, A and B are printed, the second A and B are counted, and C
        // follows "(2 more of the lines above)".
        if (line == lastLine || line == lineBefore)
        {
            repeats++;
            return;
        }
        if (repeats > 0)
        {
            // The count is written only when a different line arrives, just before that line.
            output.WriteLine("  (" + repeats + " more of the lines above)");
        }
        output.WriteLine(line);
        lineBefore = lastLine;
        lastLine = line;
        repeats = 0;
    }
}
