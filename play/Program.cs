// The start: does the host's part. Sets PlayerPrefs as the main menu would, builds the GamePlay
// scene, plays it, turns typed commands into the player's presses and clicks, and prints what
// each command changed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// Main runs everything on one thread. Load builds the scene, each press runs one frame and each
/// wait runs Engine.Play, and PrintChanges after every command compares the scene against the
/// snapshot in before.
/// </summary>
public static class Program {
    // RemoveAds is left out: it records a purchase, which only the store may set.
    static readonly string[] settings = { "CurrentLevel", "coins", "healthLevel", "gunLevel", "super", "UnlockLevels" };
    static readonly string[] buttons = { "EnterCar", "ExitCar", "EnterTank", "EnterHeli" };
    /// <summary>
    /// Holds the state at the last print. Load replaces it, so a new scene's objects are not all
    /// reported as appeared.
    /// </summary>
    static Dictionary<string, string> before;

    public static void Main(string[] args) {
        foreach (string arg in args) {
            string[] pair = arg.Split('=');
            // An argument must be KEY=whole number: coins=500 sets coins to 500, while coins=5.5
            // or a=b=c is reported. The settings are written before Load, so the scene's scripts
            // can read them from their first frame.
            if (pair.Length == 2 && settings.Contains(pair[0]) && int.TryParse(pair[1], out int value)) PlayerPrefs.SetInt(pair[0], value);
            else Console.WriteLine("not a setting: " + arg + " (settings: " + string.Join(", ", settings) + ")");
        }
        // Scene loads that scripts start with LoadSceneAsync come back through Load, after the
        // engine has been emptied.
        SceneManager.loaded = Load;
        Load("GamePlay");
        // One 0.02 s frame sends OnEnable and Start, so the first printout shows what the scripts
        // set up.
        Engine.Frame(0.02f);
        PrintChanges();
        // Runs until standard input ends, when ReadLine returns null.
        for (string line; (line = Console.ReadLine()) != null;) {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            Console.WriteLine("> " + line);
            // A missing word throws IndexOutOfRangeException and a bad number throws
            // FormatException; both get the usage line. Any other exception ends the program.
            try { Do(words); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { Console.WriteLine("usage: wait S | press BUTTON | call OBJECT METHOD [NUMBER] | move OBJECT X Y Z [YAW] | drive OBJECT SPEED | show OBJECT"); }
            // Changes are printed after every command, even one that was refused.
            PrintChanges();
        }
    }

    /// <summary>
    /// Any name but GamePlay builds nothing, which leaves the engine empty after the load has
    /// cleared it.
    /// </summary>
    static void Load(string scene) {
        if (scene == "GamePlay") {
            GamePlayScene.Build();
            Console.WriteLine("GamePlay loaded, level " + PlayerPrefs.GetInt("CurrentLevel"));
        }
        else Console.WriteLine(scene + " is not in this source: nothing is loaded");
        before = Snapshot();
    }

    /// <summary>
    /// Invariant culture makes "0.5" read as one half whatever the machine's locale.
    /// </summary>
    static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

    static void Do(string[] w) {
        // Engine.Play runs round(seconds / 0.02) frames: wait 1 runs 50, and wait 0.01 rounds 0.5
        // to the even 0, so it runs none.
        if (w[0] == "wait") { Engine.Play(Number(w[1])); return; }
        // The first object built with the name wins, so of the two DoorColliderCar objects only
        // the first car's is reached.
        GameObject target = Engine.objects.FirstOrDefault(o => o.name == w[1]);
        if (target == null) { Console.WriteLine("no object named " + w[1]); return; }
        switch (w[0]) {
            case "press":
                if (!buttons.Contains(w[1])) { Console.WriteLine(w[1] + " is not an input button (" + string.Join(", ", buttons) + ")"); return; }
                if (!target.activeInHierarchy) { Console.WriteLine("the " + w[1] + " button is not shown: nothing pressed"); return; }
                // The button reads down on the next frame only, and Engine.Frame advances to
                // exactly that frame, so one press is seen during this one frame.
                CrossPlatformInputManager.SetButtonDown(w[1]);
                Engine.Frame(0.02f);
                return;
            case "call":
                foreach (Component c in target.GetComponents<Component>()) {
                    // Methods are matched on name and parameter count only, and the first
                    // component that has a match is called.
                    MethodInfo m = c.GetType().GetMethods().FirstOrDefault(x => x.Name == w[2] && x.GetParameters().Length == w.Length - 3);
                    if (m == null) continue;
                    // A method with no parameters never reads w[3]. Otherwise each parameter gets
                    // that number converted to its type, so "call GameManager StartTimer 30"
                    // passes 30f. A script's exception is unwrapped so its own type and message
                    // print.
                    try { m.Invoke(c, m.GetParameters().Select(p => Convert.ChangeType(Number(w[3]), p.ParameterType)).ToArray()); }
                    catch (TargetInvocationException e) { Console.WriteLine(e.InnerException.GetType().Name + ": " + e.InnerException.Message); }
                    return;
                }
                Console.WriteLine(w[1] + " has no public method " + w[2] + " taking " + (w.Length - 3) + " number(s)");
                return;
            case "move":
                target.transform.position = new Vector3(Number(w[2]), Number(w[3]), Number(w[4]));
                // A fifth number sets the yaw and zeroes pitch and roll.
                if (w.Length > 5) target.transform.rotation = Quaternion.Euler(0, Number(w[5]), 0);
                return;
            case "drive":
                if (target.GetComponent<Rigidbody>() == null) { Console.WriteLine(w[1] + " has no Rigidbody"); return; }
                // The speed is along the object's current facing: drive Car 10 sets it moving at
                // 10 units per second.
                target.GetComponent<Rigidbody>().velocity = target.transform.forward * Number(w[2]);
                return;
            case "show":
                Transform t = target.transform;
                Console.WriteLine($"{target.name}: position {t.position}, rotation {t.eulerAngles}, parent {Show(t.parent)}, " +
                    $"{(target.activeSelf ? "on" : "off")}{(target.activeInHierarchy ? "" : ", hidden by a parent")}, tag {target.tag}, layer {target.layer}");
                foreach (Component c in target.GetComponents<Component>().Where(c => !(c is Transform))) {
                    // Lists public fields, inherited ones included, but only properties the
                    // component's class declares itself, which leaves out transform, gameObject
                    // and name.
                    IEnumerable<string> values = c.GetType().GetFields().Select(f => f.Name + " " + Show(f.GetValue(c)))
                        .Concat(c.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Select(p => p.Name + " " + Show(p.GetValue(c))));
                    if (c is Behaviour b) values = values.Prepend(b.enabled ? "enabled" : "disabled");
                    Console.WriteLine("  " + c.GetType().Name + ": " + string.Join(", ", values));
                }
                return;
            default:
                Console.WriteLine("unknown command: " + w[0]);
                return;
        }
    }

    static string Show(object value) {
        // This test comes before the null test because a destroyed object is not null yet tests
        // false, so it shows as none.
        if (value is UnityEngine.Object o) return o ? o.name : "none";
        if (value == null) return "none";
        // Floats keep up to three decimals: 1.23456 shows as 1.235 and 100 as 100.
        if (value is float f) return f.ToString("0.###", CultureInfo.InvariantCulture);
        // Lists show item by item in brackets. Strings are excluded here because they are
        // enumerable too, and they print quoted instead.
        if (value is IEnumerable list && !(value is string)) return "[" + string.Join(", ", list.Cast<object>().Select(Show)) + "]";
        return value is string ? "\"" + value + "\"" : value.ToString();
    }

    /// <summary>What play/ watches: objects on or off, behaviours, texts, sliders, time scale, PlayerPrefs, the minimap's target and GameManager.player.</summary>
    static Dictionary<string, string> Snapshot() {
        Dictionary<string, string> state = new Dictionary<string, string>();
        Dictionary<string, int> seen = new Dictionary<string, int>();
        foreach (GameObject o in Engine.objects) {
            seen[o.name] = seen.GetValueOrDefault(o.name) + 1;
            // Repeated names are numbered in build order, so the second car's door collider is
            // DoorColliderCar#2. Removing an earlier object shifts the numbers of later ones.
            string id = seen[o.name] == 1 ? o.name : o.name + "#" + seen[o.name];
            // Uses activeSelf, not activeInHierarchy, so showing a parent changes no child's
            // entry.
            state[id] = o.activeSelf ? "on" : "off";
            foreach (Behaviour b in o.GetComponents<Behaviour>()) state[id + "." + b.GetType().Name] = b.enabled ? "enabled" : "disabled";
            if (o.GetComponent<Text>() != null) state[id + " text"] = Show(o.GetComponent<Text>().text);
            if (o.GetComponent<Slider>() != null) state[id + " value"] = Show(o.GetComponent<Slider>().value);
        }
        state["Time.timeScale"] = Show(Time.timeScale);
        foreach (var pref in PlayerPrefs.values) state["PlayerPrefs " + pref.Key] = pref.Value.ToString();
        bl_MiniMap map = Engine.objects.Select(o => o.GetComponent<bl_MiniMap>()).FirstOrDefault(m => m != null);
        if (map != null) state["minimap target"] = Show(map.m_Target);
        if (GameManager.instance) state["GameManager.player"] = Show(GameManager.instance.player);
        return state;
    }

    static void PrintChanges() {
        Dictionary<string, string> now = Snapshot();
        foreach (var item in now) {
            // New keys whose value is on or off are objects and print as appeared; other new keys
            // print their value.
            if (!before.TryGetValue(item.Key, out string old)) Console.WriteLine(item.Value == "on" || item.Value == "off" ? "appeared " + item.Key : item.Key + ": " + item.Value);
            else if (old != item.Value) Console.WriteLine(item.Key + ": " + old + " -> " + item.Value);
        }
        // Only objects are reported as gone; other keys that vanish with their object go
        // unmentioned.
        foreach (string gone in before.Keys.Where(k => !now.ContainsKey(k) && (before[k] == "on" || before[k] == "off"))) Console.WriteLine("went " + gone);
        before = now;
    }
}
