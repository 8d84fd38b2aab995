using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

// The engine's state is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the GamePlay scene as play/ does, and gives its input: taps, calls and moves.</summary>
public abstract class Scene {
    protected static GameManager Game => GameManager.instance;
    protected static UIManager1 UI => Game.UIRef;
    protected static string loadedScene;

    protected static void Start(int level, params (string key, int value)[] prefs) {
        Engine.Clear();
        PlayerPrefs.values.Clear();
        Debug.lines.Clear();
        Time.timeScale = 1;
        UnityEngine.Advertisements.Advertisement.ready = true;
        PlayerPrefs.SetInt("CurrentLevel", level);
        foreach (var (key, value) in prefs) PlayerPrefs.SetInt(key, value);
        SceneManager.loaded = name => { loadedScene = name; if (name == "GamePlay") GamePlayScene.Build(); };
        GamePlayScene.Build();
        Engine.Frame(0.02f);
    }

    /// <summary>Starts the level and closes its mission dialog, as a player would first.</summary>
    protected static void Play(int level, params (string key, int value)[] prefs) {
        Start(level, prefs);
        Game.DeActiveMissionDailog();
    }

    protected static GameObject O(string name) { return Engine.objects.First(o => o.name == name); }
    protected static T C<T>(string name) { return O(name).GetComponent<T>(); }
    protected static bool On(string name) { return O(name).activeInHierarchy; }
    protected static int Count(string name) { return Engine.objects.Count(o => o.name == name); }
    protected static int Logged(string line) { return Debug.lines.Count(l => l == line); }
    protected static void Wait(float seconds) { Engine.Play(seconds); }

    protected static void Move(string name, float x, float y, float z, float yaw = 0) {
        O(name).transform.position = new Vector3(x, y, z);
        O(name).transform.rotation = Quaternion.Euler(0, yaw, 0);
    }

    protected static void Drive(string name, float speed) {
        C<Rigidbody>(name).velocity = O(name).transform.forward * speed;
    }

    /// <summary>Taps an on-screen button, which must be shown, and plays a frame.</summary>
    protected static void Press(string button) {
        Assert.True(On(button), button + " is not shown");
        CrossPlatformInputManager.SetButtonDown(button);
        Engine.Frame(0.02f);
    }

    /// <summary>Level 3: walks up to the tank and boards it.</summary>
    protected static void BoardTank() {
        Play(3);
        Move("Player", 7, 0, 0, 90);
        Wait(0.02f);
        Press("EnterTank");
    }

    protected static void Near(float expected, float actual) { Assert.InRange(actual, expected - 0.05f, expected + 0.05f); }
    protected static void Near(Vector3 expected, Vector3 actual) { Near(expected.x, actual.x); Near(expected.y, actual.y); Near(expected.z, actual.z); }
}
