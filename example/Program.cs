// The example host: it plays Unity's part for the scripts in src/ on the stand-in engine in stubs/.
// It builds the scenes "menu" and "flip", then reads typed commands, one a line, and prints one status line after each.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Indexes 1 to 3 are the three collectible tags that Register deals out by i / 5, and Status
    /// prints a count for each tag in this order.
    /// </summary>
    static readonly string[] tags = { "Player", "RedCol", "BlueCol", "YellowCol", "Obstacle", "Health" };

    public static void Main()
    {
        // Register must come first, because LoadScene runs the builder stored under the scene's
        // name and Engine.Load indexes the dictionary directly, so an unregistered name throws.
        Register();
        SceneManager.LoadScene("menu");
        Console.WriteLine(Status());
        // Reading stops at end of input, on a line that is exactly quit, or once a command has
        // reached Application.Quit and set Engine.quit.
        for (string line; !Engine.quit && (line = Console.ReadLine()) != null && line != "quit";)
            Console.WriteLine(Run(line));
    }

    public static void Register()
    {
        Engine.scenes["menu"] = () =>
        {
            var menu = new GameObject("Menu").AddComponent<mainmenuscript>();
            menu.MainMenuPanel = Panel("MainMenuPanel", true);
            menu.OptionsPanel = Panel("OptionsPanel", false);
        };
        Engine.scenes["flip"] = () =>
        {
            var ball = new GameObject("Sphere");
            ball.transform.position = new Vector3(0, 0.5f, 0);
            var m = ball.AddComponent<movement>();
            ball.AddComponent<Renderer>();
            ball.AddComponent<Collider>();
            // Order matters: Status and the tests read the second source as menu music and the
            // third as gameplay music.
            for (int i = 0; i < 3; i++) ball.AddComponent<AudioSource>();
            m.floor = Prefab("Floor", "Player");
            // i / 5 deals the 15 collectibles in blocks of five: 0 to 4 get tags[1], RedCol; 5 to
            // 9 get BlueCol; 10 to 14 get YellowCol.
            m.collectibles = Enumerable.Range(0, 15).Select(i => Prefab("Collectible", tags[1 + i / 5])).ToArray();
            m.obstacles = Enumerable.Range(0, 5).Select(i => Prefab("Obstacle", "Obstacle")).ToArray();
            m.healthpoints = Enumerable.Range(0, 3).Select(i => Prefab("HealthPoint", "Health")).ToArray();
            m.MainMenuPanel = Panel("MainMenuPanel", true);
            m.OptionsPanel = Panel("OptionsPanel", false);
            m.PausePanel = Panel("PausePanel", false);
            m.GameOverPanel = Panel("GameOverPanel", false);
            m.HowtoPanel = Panel("HowtoPanel", false);
            m.CreditsPanel = Panel("CreditsPanel", false);
            m.ScoreText = new GameObject("ScoreText").AddComponent<Text>();
            m.HealthText = new GameObject("HealthText").AddComponent<Text>();
            m.MuteText = new GameObject("MuteText").AddComponent<Text>();
            m.MuteText.text = "Mute";
            m.cam1 = new GameObject("cam1").AddComponent<Camera>();
            m.cam2 = new GameObject("cam2").AddComponent<Camera>();
            // Only cam1 starts active, so the camera part of Status names a single camera.
            m.cam2.gameObject.SetActive(false);
            m.red = new Material { name = "red" };
            m.yellow = new Material { name = "yellow" };
            m.blue = new Material { name = "blue" };
            // Each public AudioClip field of movement gets a clip named after that field, so none
            // of them is left null.
            foreach (var f in typeof(movement).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
                f.SetValue(m, new AudioClip { name = f.Name });
            var destroyer = new GameObject("Destroyer");
            destroyer.AddComponent<Collider>();
            destroyer.AddComponent<DestroyScript>().Sphere = ball;
            destroyer.AddComponent<moveWithSphere>();
        };
    }

    static GameObject Panel(string name, bool active)
    {
        var g = new GameObject(name);
        g.SetActive(active);
        return g;
    }

    // A prefab is an asset: it is not live in the scene.
    static GameObject Prefab(string name, string tag)
    {
        var g = new GameObject(name) { tag = tag };
        g.AddComponent<Collider>();
        Engine.live.Remove(g);
        return g;
    }

    /// <summary>
    /// One sixtieth of a second per frame; Step scales it by Time.timeScale, so frames add no game
    /// time and bring no timer closer while timeScale is 0.
    /// </summary>
    static void Frame() => Engine.Step(1 / 60f);

    public static string Run(string line)
    {
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string cmd = w.Length > 0 ? w[0] : "", arg = w.Length > 1 ? w[1] : "";
        // Worked out before the command is known: the first live behaviour whose own type declares
        // a public, parameterless instance method named by the second word; inherited methods do
        // not count.
        var click = Engine.live.SelectMany(g => g.GetComponents<MonoBehaviour>())
            .Select(b => (b, m: b.GetType().GetMethod(arg, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly, Type.EmptyTypes)))
            .FirstOrDefault(c => c.m != null);
        var target = Engine.live.FirstOrDefault(g => g.name == arg);
        // Only a three-word line names a tag, and the first live object carrying it is what
        // touches the target.
        var other = w.Length == 3 ? Engine.live.FirstOrDefault(g => g.CompareTag(w[2])) : null;
        // A count of zero or less steps nothing yet still counts as understood.
        if (w.Length == 2 && cmd == "frames" && int.TryParse(arg, out int n))
            for (int i = 0; i < n; i++) Frame();
        else if (w.Length == 2 && cmd == "key" && Enum.TryParse(arg, out KeyCode key) && Enum.IsDefined(key))
        {
            // Step clears keysDown at the end of the frame, so the key reads as pressed for
            // exactly this one frame; IsDefined turns away numbers such as 9 that TryParse would
            // accept.
            Input.keysDown.Add(key);
            Frame();
        }
        else if (w.Length == 2 && cmd == "axis" && float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float x))
            Input.horizontal = x;
        else if (w.Length == 2 && cmd == "click" && click.m != null)
        {
            click.m.Invoke(click.b, null);
            Frame();
        }
        else if ((cmd == "enter" || cmd == "exit") && target != null && other != null)
        {
            target.SendMessage(cmd == "enter" ? "OnTriggerEnter" : "OnTriggerExit", other.GetComponent<Collider>());
            Frame();
        }
        else return "not understood, or no such object: " + line;
        return Status();
    }

    public static string Status()
    {
        var live = Engine.live;
        var s = Engine.scene + string.Concat(live.SelectMany(g => g.GetComponents<Text>()).Select(t => " | " + t.text))
            + " | panels:" + string.Concat(live.Where(g => g.activeSelf && g.name.EndsWith("Panel")).Select(g => " " + g.name))
            + " | camera:" + string.Concat(live.Where(g => g.activeSelf && g.GetComponent<Camera>() != null).Select(g => " " + g.name))
            + FormattableString.Invariant($" | time {Time.timeScale}");
        var ball = live.FirstOrDefault(g => g.GetComponent<movement>() != null);
        if (ball != null)
        {
            var a = ball.GetComponents<AudioSource>();
            var p = ball.transform.position;
            // The indexes assume the three sources the flip scene adds; a null material prints
            // nothing after the ball's direction.
            s += " | music:" + (a[1].isPlaying ? " menu" : "") + (a[2].isPlaying ? " gameplay" : "")
                + FormattableString.Invariant($" | ball {p.x:F2} {p.y:F2} {p.z:F2} ")
                + (ball.GetComponent<movement>().down ? "down " : "up ") + ball.GetComponent<Renderer>().material?.name
                + " |" + string.Concat(tags.Select(t => $" {t} {live.Count(g => g.CompareTag(t))}"));
        }
        return s;
    }
}
