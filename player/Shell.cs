// The host's part: the console commands (show, click, type, key, wait) and the frame clock,
// usable in-process by tests as well as by Program's console loop.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Shell
{
    /// <summary>Game time of one frame: 60 frames a second.</summary>
    public const float frameTime = 1f / 60;

    /// <summary>When set, each frame waits for its turn on the wall clock.</summary>
    public static bool realTime;

    static readonly Stopwatch clock = Stopwatch.StartNew();
    static double nextFrame;

    /// <summary>Sets the data folder and the seed, registers the scenes and loads the menu.</summary>
    public static void start(string dataDir, int? seed)
    {
        Application.persistentDataPath = dataDir;
        if (seed.HasValue)
            UnityEngine.Random.InitState(seed.Value);
        Scenes.register();
        SceneManager.LoadScene(0);
        frame();        // the load happens at the end of this frame
        frame();        // the menu's first frame: Start hides the panels
    }

    public static void frame()
    {
        if (realTime)
        {
            double now = clock.Elapsed.TotalSeconds;
            if (nextFrame > now)
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(nextFrame - now));
            else
                nextFrame = now;        // late (a long command): no burst to catch up
            nextFrame += frameTime;
        }
        Host.frame(frameTime);
    }

    /// <summary>Runs frames until that much game time has passed.</summary>
    public static void wait(float seconds)
    {
        int frames = (int)Math.Ceiling(seconds / frameTime - 0.001);
        for (int i = 0; i < frames; i++)
            frame();
    }

    static IEnumerable<GameObject> active()
    {
        return Host.sceneObjects().Where(go => go != null && go.activeInHierarchy);
    }

    /// <summary>The screen stand-in: one line per active card holder, text, button and input field.</summary>
    public static string show()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "== scena {0}, t {1:0.00} s ==",
                                    SceneManager.GetActiveScene().buildIndex, Time.time));
        foreach (GameObject go in active())
        {
            if (go.GetComponent<Hand>() != null || go.GetComponent<Deck>() != null)
                sb.AppendLine(go.name + ": " + cards(go));

            Button b = go.GetComponent<Button>();
            if (b != null)
            {
                Text label = go.GetComponentInChildren<Text>();
                string l = label != null && label.gameObject != go && label.enabled && label.text != "" ? " " + label.text : "";
                sb.AppendLine("[" + go.name + "]" + l + (b.interactable ? "" : " (off)"));
            }

            Text t = go.GetComponent<Text>();
            Transform parent = go.transform.parent;
            bool isLabel = parent != null && parent.GetComponent<Button>() != null;
            if (t != null && t.enabled && !string.IsNullOrEmpty(t.text) && !isLabel && b == null)
                sb.AppendLine(go.name + ": " + oneLine(t.text));

            TextMeshProUGUI tmp = go.GetComponent<TextMeshProUGUI>();
            if (tmp != null && tmp.enabled && !string.IsNullOrEmpty(tmp.text))
                sb.AppendLine(go.name + ": " + oneLine(tmp.text));

            InputField f = go.GetComponent<InputField>();
            if (f != null)
                sb.AppendLine(go.name + " (campo): " + f.text);
        }
        return sb.ToString();
    }

    static string oneLine(string s)
    {
        return s.Replace("\r", "").Replace("\n", " / ");
    }

    // Face-up cards by name in hierarchy order, then how many lie face down.
    static string cards(GameObject holder)
    {
        List<string> up = new List<string>();
        int down = 0;
        foreach (Transform t in holder.transform)
        {
            Card c = t.GetComponent<Card>();
            if (c == null)
                continue;
            if (c.isFlipped)
                down++;
            else
                up.Add(c.name);
        }
        if (down > 0)
            up.Add(down + " coperte");
        return up.Count == 0 ? "vuoto" : string.Join(", ", up);
    }

    static GameObject find(string name)
    {
        List<GameObject> found = active().Where(go => go.name == name).ToList();
        return found.FirstOrDefault(go => go.GetComponent<Button>() != null)
            ?? found.FirstOrDefault(go => go.GetComponent<InputField>() != null)
            ?? found.FirstOrDefault();
    }

    /// <summary>
    /// Presses the active button of that name (if interactable); any other object (a card) gets
    /// the mouse held at its screen position for one frame. Returns a message when nothing
    /// happened, else an empty string.
    /// </summary>
    public static string click(string name)
    {
        GameObject go = find(name);
        if (go == null)
            return "? nessun oggetto attivo di nome " + name;
        Button b = go.GetComponent<Button>();
        if (b != null)
        {
            if (!b.interactable)
                return "? " + name + " non è attivo";
            b.onClick.Invoke();
            return "";
        }
        Host.mousePosition = Camera.main.WorldToScreenPoint(go.transform.position);
        Host.mouseHeld = true;
        try
        {
            frame();
        }
        finally
        {
            Host.mouseHeld = false;
        }
        return "";
    }

    public static string type(string name, string value)
    {
        GameObject go = find(name);
        InputField f = go == null ? null : go.GetComponent<InputField>();
        if (f == null)
            return "? nessun campo attivo di nome " + name;
        f.text = value;
        return "";
    }

    public static string key(string name)
    {
        if (name.ToLowerInvariant() != "escape")
            return "? tasto sconosciuto " + name + " (solo escape)";
        Host.releaseKey(KeyCode.Escape);
        return "";
    }

    /// <summary>
    /// Runs one command line; returns what it prints (possibly empty). quit sets quit.
    /// </summary>
    public static string execute(string line, out bool quit)
    {
        quit = false;
        line = line.Trim();
        if (line == "" || line.StartsWith("#"))
            return "";
        string[] parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0].ToLowerInvariant())
        {
            case "show":
                return show();
            case "click":
                return click(arg);
            case "type":
            {
                string[] p = arg.Split(' ', 2);
                return type(p[0], p.Length > 1 ? p[1] : "");
            }
            case "key":
                return key(arg);
            case "wait":
                if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float s) || s < 0)
                    return "? wait vuole i secondi, per esempio wait 2.5";
                wait(s);
                return "";
            case "quit":
                quit = true;
                return "";
            default:
                return "? comando sconosciuto: " + parts[0] + " (show, click NOME, type NOME TESTO, key escape, wait SECONDI, quit)";
        }
    }
}
