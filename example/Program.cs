// The host's part, in place of the Unity player: starts a scene, runs frames and plays the typed
// commands that README.md lists, one a line, until the input ends or the game quits.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Plays commands until the input ends or a script calls Application.Quit. The quit test runs
    /// first, so no line is read after quitting. The first argument names the start scene.
    /// </summary>
    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : "MainMenu");
        string line;
        while (!Application.quitting && (line = Console.ReadLine()) != null) Run(line);
    }

    /// <summary>
    /// Reset has to come before Register because Reset clears the scene list. The single Frame
    /// after loading runs each script's Start and first Update before any command is read.
    /// </summary>
    public static void Start(string scene)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset();
        Scenes.Register();
        SceneManager.LoadScene(scene);
        Engine.Frame();
    }

    public static void Run(string line)
    {
        // Words split on spaces, so an object whose name holds a space, such as Main Camera, can't
        // be named in a command.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        switch (w[0])
        {
            // Runs round(seconds / 0.02) frames: wait 1.5 runs 75, while wait 0.005 gives 0.25 and
            // runs none. Game time moves by that amount times Time.timeScale, and a quit stops the
            // loop early.
            case "wait" when w.Length == 2 && Number(w[1], out float seconds):
                for (int n = (int)Math.Round(seconds / Time.fixedDeltaTime); n > 0 && !Application.quitting; n--) Engine.Frame();
                return;
            // The axis keeps this value until it is set again, since only keys and buttons are
            // cleared each frame.
            case "axis" when w.Length == 3 && Number(w[2], out float v):
                Input.SetAxis(w[1], v);
                return;
            case "mouse" when w.Length == 3 && Number(w[1], out float x) && Number(w[2], out float y):
                Input.mousePosition = new Vector3(x, y, 0f);
                return;
            // A press is cleared at the end of the next frame, so a frame runs at once for scripts
            // to see it.
            case "click" when w.Length == 1:
                Input.PressMouseButton(0);
                Engine.Frame();
                return;
            case "key" when w.Length == 2 && Enum.TryParse(w[1], true, out KeyCode key):
                Input.PressKey(key);
                Engine.Frame();
                return;
            case "slide" when w.Length == 3 && Number(w[2], out float value):
                Slider slider = Find(w[1])?.GetComponent<Slider>();
                // Setting value clamps it to the slider's range and calls its listeners; no frame
                // runs.
                if (slider && slider.interactable) slider.value = value;
                else Console.WriteLine($"No slider to drag on {w[1]}");
                return;
            case "press" when w.Length == 3 || w.Length == 4:
                // An int is tried before a float, so press X M 1 sends an int and press X M 1.0 a
                // float; anything else goes as a string.
                object arg = w.Length < 4 ? null : int.TryParse(w[3], out int i) ? i : Number(w[3], out float f) ? f : (object)w[3];
                Find(w[1])?.SendMessage(w[2], arg);
                Engine.Frame();
                return;
            case "show" when w.Length == 1:
                Show();
                return;
        }
        // A guard that fails, such as a wrong word count or a number that won't parse, also lands
        // here.
        Console.WriteLine($"Unknown command: {line}");
    }

    static bool Number(string s, out float v) => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v);

    static GameObject Find(string name)
    {
        GameObject g = GameObject.Find(name);
        if (g == null) Console.WriteLine($"No active object {name}");
        return g;
    }

    static void Show()
    {
        Console.WriteLine($"time {Time.time:F2}  scene {Engine.sceneName}  volume {AudioListener.volume:0.##}");
        // Prefabs were taken out of Engine.Objects, so only scene objects are listed, and inactive
        // ones are skipped.
        foreach (GameObject g in Engine.Objects.Where(o => o.activeInHierarchy))
        {
            var parts = new List<string> { g.name, ((Vector2)g.transform.position).ToString() };
            Slider slider = g.GetComponent<Slider>();
            if (slider) parts.Add($"slider {slider.value:0.##} of {slider.minValue:0.##}..{slider.maxValue:0.##}");
            TMP_Text text = g.GetComponent<TMP_Text>();
            if (text) parts.Add($"text \"{text.text}\"");
            CanvasGroup group = g.GetComponent<CanvasGroup>();
            if (group) parts.Add($"alpha {group.alpha:0.##}");
            Image image = g.GetComponent<Image>();
            if (image && image.sprite) parts.Add($"image {image.sprite.name}");
            AudioSource audio = g.GetComponent<AudioSource>();
            if (audio && audio.playing.Any()) parts.Add("playing " + string.Join(",", audio.playing.Select(c => c.name)));
            Console.WriteLine("  " + string.Join("  ", parts));
        }
    }
}
