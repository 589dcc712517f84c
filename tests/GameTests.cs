/*
 * Xunit tests drive the example host's scenes through Host.Run, one typed command at a time, and
 * check the state left in Engine.live and in the ball's movement fields. Each test starts from a
 * fresh flip scene built by the constructor, and every command must be understood. Engine, Input,
 * Time and AudioListener are static and shared by all tests, so parallel runs are turned off and
 * the constructor resets several of the values tests change.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The example host's scenes, driven with its typed commands: keys, clicks, triggers and frames.
public class GameTests
{
    static readonly string[] items = { "RedCol", "BlueCol", "YellowCol" };
    static readonly string[] spawned = items.Append("Obstacle").Append("Health").ToArray();

    /// <summary>
    /// Scene builders must be registered before LoadScene, and the frame that follows gives each
    /// behaviour its Start call.
    /// </summary>
    public GameTests()
    {
        Host.Register();
        Engine.quit = false;
        Input.horizontal = 0;
        AudioListener.volume = 1;
        SceneManager.LoadScene("flip");
        Do("frames 1");
    }

    static void Do(params string[] lines)
    {
        // Host.Run returns that prefix only for a line it could not act on, so a bad command fails
        // the test at once.
        foreach (var line in lines) Assert.DoesNotContain("not understood", Host.Run(line));
    }

    static movement Ball => Engine.live.Select(g => g.GetComponent<movement>()).First(m => m != null);
    static int Count(params string[] tags) => Engine.live.Count(g => tags.Any(g.CompareTag));
    static string Panels => string.Join(" ", Engine.live.Where(g => g.activeSelf && g.name.EndsWith("Panel")).Select(g => g.name));
    static string ActiveCamera => Engine.live.Single(g => g.activeSelf && g.GetComponent<Camera>() != null).name;
    /// <summary>
    /// The floor prefab carries the Player tag, so this lists the z position of each live floor.
    /// </summary>
    static float[] Floors => Engine.live.Where(g => g.CompareTag("Player")).Select(g => g.transform.position.z).ToArray();

    /// <summary>
    /// Reads the sources in the order Status uses: the second is menu music and the third is
    /// gameplay music.
    /// </summary>
    static string Music
    {
        get
        {
            var a = Ball.GetComponents<AudioSource>();
            return (a[1].isPlaying ? "menu" : "") + (a[2].isPlaying ? "gameplay" : "");
        }
    }

    static (float x, float y, float z) Moved(string line)
    {
        var p = Ball.transform.position;
        Do(line);
        var q = Ball.transform.position;
        return (q.x - p.x, q.y - p.y, q.z - p.z);
    }

    /// <summary>
    /// After checking, it clears the flags and the material, so a later null material shows that no
    /// colour has been picked since.
    /// </summary>
    static void AssertOneColour()
    {
        var b = Ball;
        Assert.Equal(1, new[] { b.redB, b.yellowB, b.blueB }.Count(set => set));
        Assert.Same(b.redB ? b.red : b.yellowB ? b.yellow : b.blue, b.GetComponent<Renderer>().material);
        b.redB = b.yellowB = b.blueB = false;
        b.GetComponent<Renderer>().material = null;
    }

    [Fact]
    public void MenuSceneSwapsPanelsQuitsAndLoadsFlip()
    {
        SceneManager.LoadScene("menu");
        Do("click Options");
        Assert.Equal("OptionsPanel", Panels);
        Do("click MainMenu");
        Assert.Equal("MainMenuPanel", Panels);
        Do("click QuitLevel");
        Assert.True(Engine.quit);
        Do("click LoadLevel");
        Assert.Equal("flip", Engine.scene);
        Assert.Equal(0, Ball.score);
    }

    [Fact]
    public void FlipStartsStoppedWithTheTrackLaidAndStartGameRunsIt()
    {
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("menu", Music);
        Assert.Equal(new[] { 0f }, Floors);
        // These are twice the prefab arrays the host hands over: 15 collectibles, 5 obstacles and
        // 3 health points.
        Assert.Equal(30, Count(items));
        Assert.Equal(10, Count("Obstacle"));
        Assert.Equal(6, Count("Health"));
        var heights = Engine.live.Where(g => g.tag != "Untagged" && g.tag != "Player").Select(g => g.transform.position.y).ToList();
        // The 46 tagged items split evenly, 23 at height 0.6 and 23 at height 4.4.
        Assert.Equal(23, heights.Count(y => y == 0.6f));
        Assert.Equal(23, heights.Count(y => y == 4.4f));
        Do("click StartGame");
        Assert.Equal("", Panels);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal("gameplay", Music);
    }

    [Fact]
    public void GameMenusShowAndHideTheirPanels()
    {
        Do("click Options");
        Assert.Equal("OptionsPanel", Panels);
        Do("click Howto");
        Assert.Equal("HowtoPanel", Panels);
        Do("click backToOptions", "click Credits");
        Assert.Equal("CreditsPanel", Panels);
        Do("click backToOptions");
        Assert.Equal("OptionsPanel", Panels);
        Do("click MainMenu");
        Assert.Equal("MainMenuPanel", Panels);
    }

    [Fact]
    public void MuteAndUnmuteSetTheVolumeAndTheButtonText()
    {
        Do("click Mute");
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal("Unmute", Ball.MuteText.text);
        Do("click Mute");
        Assert.Equal(1, AudioListener.volume);
        Assert.Equal("Mute", Ball.MuteText.text);
    }

    [Fact]
    public void TheBallRunsFasterEachFiftyPointsAndSteersWithTheAxis()
    {
        Do("click StartGame");
        // Sixty frames of 1/60 s make one second of game time: 10 units forward, then 12 once five
        // Q presses have added 50 points.
        Assert.Equal(10, Moved("frames 60").z, 2);
        Do("key Q", "key Q", "key Q", "key Q", "key Q");
        Assert.Equal(12, Moved("frames 60").z, 2);
        Do("axis 1");
        Assert.Equal(7, Moved("frames 60").x, 2);
    }

    [Fact]
    public void SpaceFlipsToTheCeilingTurnedAndBackDown()
    {
        Do("key Space");
        Assert.False(Ball.down);
        Assert.Equal(4.6, Ball.transform.position.y, 2);
        Do("click StartGame", "axis 1");
        // On the ceiling the same axis value steers the other way: −7 instead of 7.
        Assert.Equal(-7, Moved("frames 60").x, 2);
        Do("axis 0", "key Space");
        Assert.True(Ball.down);
        Assert.Equal(0.5, Ball.transform.position.y, 2);
    }

    [Fact]
    public void TheColourChangesASecondAfterTheStartThenEveryFifteenSecondsAndOnR()
    {
        // Counting the frame the click runs, 56 frames is under one second and 66 is past it; 946
        // frames, about 15.77 s, comes before the change at 16 s, and 966 frames comes after it.
        Do("click StartGame", "frames 55");
        Assert.Null(Ball.GetComponent<Renderer>().material);
        Do("frames 10");
        AssertOneColour();
        Do("frames 880");
        Assert.Null(Ball.GetComponent<Renderer>().material);
        Do("frames 20");
        AssertOneColour();
        Do("key R");
        AssertOneColour();
    }

    [Fact]
    public void CollectingScoresByColourNeverBelowZeroAndTheRuleTurnsOnTheCeiling()
    {
        Do("click StartGame", "key R");
        var b = Ball;
        string own = b.redB ? "RedCol" : b.yellowB ? "YellowCol" : "BlueCol";
        // This picks the other colour with the most items left, so that three entries each find
        // one.
        string other = items.Where(t => t != own).OrderByDescending(t => Count(t)).First();
        int left = Count(own);
        Do($"enter Sphere {own}");
        Assert.Equal(10, b.score);
        Assert.Equal(left - 1, Count(own));
        // The score goes 10, 5, 0 and stays 0 on the third wrong colour; on the ceiling the rule
        // reverses, giving +10 for another colour and −5 for its own.
        Do($"enter Sphere {other}", $"enter Sphere {other}", $"enter Sphere {other}");
        Assert.Equal(0, b.score);
        Do("key Space", $"enter Sphere {other}");
        Assert.Equal(10, b.score);
        Do($"enter Sphere {own}");
        Assert.Equal(5, b.score);
    }

    [Fact]
    public void HealthPointsAndEAddHealthUpToThree()
    {
        // Health goes 3, 2, 1, then 2; the health item taken is removed, leaving 5 of 6.
        Do("enter Sphere Obstacle", "enter Sphere Obstacle", "enter Sphere Health");
        Assert.Equal(2, Ball.health);
        Assert.Equal(5, Count("Health"));
        Do("key E");
        Assert.Equal(3, Ball.health);
        Do("key E", "enter Sphere Health");
        Assert.Equal(3, Ball.health);
    }

    [Fact]
    public void ObstaclesTakeHealthUntilGameOverAndLoadLevelRestarts()
    {
        Do("click StartGame", "key Q", "enter Sphere Obstacle", "enter Sphere Obstacle", "enter Sphere Obstacle");
        Assert.Equal(0, Ball.health);
        Assert.Equal("", Panels);
        Do("enter Sphere Obstacle", "frames 1");
        // The four obstacles hit are gone, 10 − 4 = 6, and the game over panel shows only after a
        // frame.
        Assert.Equal(6, Count("Obstacle"));
        Assert.Equal("GameOverPanel", Panels);
        Assert.Equal(0, Time.timeScale);
        Do("click LoadLevel");
        Assert.Equal((0, 3), (Ball.score, Ball.health));
        Assert.Equal("MainMenuPanel", Panels);
        Do("click QuitLevel");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void QAddsTenPoints()
    {
        Do("key Q", "key Q");
        Assert.Equal(20, Ball.score);
    }

    [Fact]
    public void EscapeAndThePauseButtonsPauseAndResume()
    {
        Do("click StartGame", "key Escape", "frames 1");
        Assert.Equal(("PausePanel", 0f, "menu"), (Panels, Time.timeScale, Music));
        Do("key Escape", "frames 1");
        Assert.Equal(("", 1f, "gameplay"), (Panels, Time.timeScale, Music));
        Do("click Pause");
        Assert.Equal(("PausePanel", 0f, "menu"), (Panels, Time.timeScale, Music));
        Do("click Unpause");
        Assert.Equal(("", 1f, "gameplay"), (Panels, Time.timeScale, Music));
        // A second Pause click resumes the game, just as Unpause does.
        Do("click Pause", "click Pause");
        Assert.Equal(("", 1f, "gameplay"), (Panels, Time.timeScale, Music));
    }

    [Fact]
    public void CSwapsTheCameras()
    {
        Do("key C");
        Assert.Equal("cam2", ActiveCamera);
        Do("key C");
        Assert.Equal("cam1", ActiveCamera);
    }

    [Fact]
    public void TheTrackIsLaidAheadAndItsItemsExpire()
    {
        Do("click StartGame", "enter Sphere Player");
        // Entering the floor lays a second one 100 ahead, and leaving it adds a second set of
        // items, doubling 30, 10 and 6.
        Assert.Equal(new[] { 0f, 100f }, Floors);
        Do("exit Sphere Player");
        Assert.Equal((60, 20, 12), (Count(items), Count("Obstacle"), Count("Health")));
        Do("frames 115");
        // 115 frames is about 1.92 s and 125 frames about 2.08 s after leaving, so the first floor
        // goes somewhere between them.
        Assert.Equal(2, Floors.Length);
        Do("frames 10");
        Assert.Equal(new[] { 100f }, Floors);
        Do("frames 700");
        // Both sets, 46 items each, are still live 825 frames after leaving, and all are gone 30
        // frames later.
        Assert.Equal(92, Count(spawned));
        Do("frames 30");
        Assert.Equal(0, Count(spawned));
    }

    [Fact]
    public void TheDestroyerRemovesWhatItTouchesAndNothingElse()
    {
        // Each spawned tag in turn loses exactly one object, and the score and health checked
        // afterwards show the ball was left untouched.
        foreach (var tag in spawned)
        {
            int left = Count(tag);
            Do($"enter Destroyer {tag}");
            Assert.Equal(left - 1, Count(tag));
        }
        Assert.Equal((0, 3), (Ball.score, Ball.health));
    }
}
