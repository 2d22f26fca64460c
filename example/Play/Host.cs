// The host's commands: input for a frame, pointer and value events on named objects, waiting and looking.
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Static command interpreter: Program calls Begin once, then passes each input line to Do;
/// Portrait and Settle are shared settings read by those calls.
/// </summary>
public static class Host
{
    /// <summary>
    /// Read only in Begin, so it has to be set before Begin runs; when true the screen becomes 1080
    /// by 1920.
    /// </summary>
    public static bool Portrait;
    /// <summary>Game time each command runs after its input, so its effect shows.</summary>
    public static float Settle = 1f;

    /// <summary>Starts the engine and the scene, then shows the first second.</summary>
    public static void Begin(int seed)
    {
        // Seeding before the scene is built lets the same seed give the same sequence of Random
        // draws.
        UnityEngine.Random.InitState(seed);
        if (Portrait) Engine.SetScreen(1080, 1920);
        SceneBuilder.Start();
        Engine.Run(Settle);
    }

    /// <summary>
    /// Echoes each command, performs it, then runs Settle of game time. The wait, look, quit and
    /// unknown-command cases return early and skip that run. Missing arguments raise
    /// IndexOutOfRangeException and bad numbers FormatException, which Program reports before
    /// carrying on.
    /// </summary>
    public static void Do(string line)
    {
        var p = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # are dropped before the echo, so they print
        // nothing.
        if (p.Length == 0 || p[0].StartsWith("#")) return;
        Engine.Print("> " + line.Trim());
        switch (p[0])
        {
            case "key":
                // Case-insensitive, so "key space" finds KeyCode.Space; an unknown name throws
                // ArgumentException.
                Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), p[1], true));
                break;
            case "move":
                Engine.SetMouse(Point(p, 1));
                Engine.Frame();
                break;
            case "click":
                Engine.SetMouse(Point(p, 1));
                // The button is held for one frame; the release is processed by the Settle run
                // after the switch.
                Engine.MouseButton(0, true);
                Engine.Frame();
                Engine.MouseButton(0, false);
                break;
            // "drag 100 200 300 400" presses at (100,200), moves to (300,400) while held, and
            // releases there.
            case "drag":
                Engine.SetMouse(Point(p, 1));
                Engine.MouseButton(0, true);
                Engine.Frame();
                Engine.SetMouse(Point(p, 3));
                Engine.Frame();
                Engine.MouseButton(0, false);
                break;
            case "press": HostEvents.Click(Find(p)); break;
            case "hover": HostEvents.Enter(Find(p)); break;
            case "leave": HostEvents.Exit(Find(p)); break;
            // Only the command and name go to Find, so set always targets the last active object
            // of that name; p[2] is the value.
            case "set": SetValue(Find(p[..2]), p[2]); break;
            case "wait": Engine.Run(float.Parse(p[1], CultureInfo.InvariantCulture)); return;
            case "look": Look(); return;
            case "quit": Application.Quit(); return;
            default: Engine.Print("unknown command: " + p[0]); return;
        }
        Engine.Run(Settle);
    }

    /// <summary>
    /// Invariant culture keeps "12.5" parsing the same on any locale; z is 0.
    /// </summary>
    static Vector3 Point(string[] p, int i) =>
        new Vector3(float.Parse(p[i], CultureInfo.InvariantCulture), float.Parse(p[i + 1], CultureInfo.InvariantCulture), 0);

    /// <summary>The active object of that name ("NAME N": the Nth of that name, in the order they were made).</summary>
    static GameObject Find(string[] p)
    {
        var found = Engine.AllGameObjects.Where(g => g.activeInHierarchy && g.name == p[1]).ToList();
        // The index is 1-based and defaults to the last match. With three "Button" objects, "press
        // Button 2" returns found[1] and "press Button" returns found[2]. When nothing is found, n
        // is 0 and the throw below fires.
        int n = p.Length > 2 ? int.Parse(p[2]) : found.Count;
        if (n < 1 || n > found.Count) throw new ArgumentException("no active object named " + p[1]);
        return found[n - 1];
    }

    static void SetValue(GameObject go, string value)
    {
        // Checked in the order slider, toggle, dropdown; the first component present takes the
        // value.
        var slider = go.GetComponent<Slider>();
        var toggle = go.GetComponent<Toggle>();
        var dropdown = go.GetComponent<TMP_Dropdown>();
        if (slider != null) slider.value = float.Parse(value, CultureInfo.InvariantCulture);
        else if (toggle != null) toggle.isOn = bool.Parse(value);
        else if (dropdown != null) dropdown.value = int.Parse(value);
        else throw new ArgumentException(go.name + " holds no slider, toggle or dropdown");
    }

    /// <summary>Prints every active object with its position, sprite and text, as a screenshot shows it.</summary>
    public static void Look()
    {
        foreach (var go in Engine.AllGameObjects.Where(g => g.activeInHierarchy))
        {
            var pos = go.transform.position;
            var line = $"{go.name} ({pos.x:0},{pos.y:0})";
            var image = go.GetComponent<Image>();
            if (image != null && image.enabled && image.sprite != null) line += " [" + image.sprite.name + "]";
            var text = (IShownText)go.GetComponent<TMP_Text>() ?? go.GetComponent<Text>();
            // Newlines become spaces so each object stays on a single printed line.
            if (text != null && ((Behaviour)text).enabled && !string.IsNullOrEmpty(text.ShownText)) line += " \"" + text.ShownText.Replace("\n", " ") + "\"";
            Engine.Print(line);
        }
    }
}
