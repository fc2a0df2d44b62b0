// Host program: plays Unity's part; runs the frames at a fixed 1/60 s step, driven by typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Runner.Start();
            TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
            string line;
            while ((line = input.ReadLine()) != null && Runner.Run(line))
            {
            }
            if (!Engine.QuitRequested)
                Application.Quit();
        }
    }

    // Executes the host's commands (one a line); tests drive it the same way.
    public static class Runner
    {
        public static void Start()
        {
            Engine.SceneBuilder = Scenes.Build;
            Engine.LoadFirstScene(0);
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n && !Engine.QuitRequested; i++)
            {
                Engine.Step(1 / 60f);
                // While the game waits on background work (lists loading), a frame takes its real 1/60 s, as in the game.
                if (Volatile.Read(ref ExtensionMethods.running) > 0)
                    Thread.Sleep(16);
            }
        }

        // Runs one command and then one frame; false once the game has quit.
        public static bool Run(string line)
        {
            line = line.Trim();
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || line.StartsWith("#"))
                return !Engine.QuitRequested;
            string rest = line.Substring(words[0].Length).Trim();
            try
            {
                switch (words[0])
                {
                    case "frames":
                        Frames(int.Parse(rest));
                        return !Engine.QuitRequested;
                    case "wait":
                        Frames(Mathf.RoundToInt(float.Parse(rest, CultureInfo.InvariantCulture) * 60));
                        return !Engine.QuitRequested;
                    case "click":
                        EventSystem.HostClick(Find(rest));
                        break;
                    case "type":
                        // NAME may hold spaces: the most leading words that name an input.
                        int n = words.Length;
                        while (n > 2 && !Exists(string.Join(" ", words[1..n])))
                            n--;
                        Type(Find(string.Join(" ", words[1..n]), true), string.Join(" ", words[n..]));
                        break;
                    case "key":
                        Key(words[1], true);
                        Frames(1);
                        Key(words[1], false);
                        break;
                    case "hold":
                    case "release":
                        Key(words[1], words[0] == "hold");
                        break;
                    case "map":
                        int x = int.Parse(words[1]), y = int.Parse(words[2]);
                        int scene = SceneManager.GetActiveScene().buildIndex;
                        if (scene == 0 || scene > 1 && TerrainEditor.grid == null)
                            throw new KeyNotFoundException("no map shown");
                        Vector3 p = Camera.main.WorldToScreenPoint(scene > 1 ? TerrainEditor.grid.GetWorldPosition(x, y, true) : Map.grid.GetWorldPosition(x, y, true));
                        HostInput.SetMousePosition(new Vector2(p.x, p.y));
                        EventSystem.HostPointerTarget = null;
                        // The pointer rests on the tile for a frame before the press, as a player's hand does.
                        Frames(1);
                        string mode = words.Length > 3 ? words[3] : "left";
                        // "move" only moves the pointer (e.g. while a held middle button drags the map).
                        if (mode == "move")
                            break;
                        // "city" clicks the city marker on the tile: its dot lies over the map and takes the pointer, as in Unity.
                        if (mode == "city")
                        {
                            EventSystem.HostClick(CityDot(x, y));
                            break;
                        }
                        int button = mode == "right" ? 1 : 0;
                        HostInput.SetMouseButton(button, mode != "up");
                        if (mode != "hold" && mode != "up")
                        {
                            Frames(1);
                            HostInput.SetMouseButton(button, false);
                        }
                        break;
                    case "screen":
                        foreach (GameObject g in Engine.SceneObjects(false).Where(g => g.transform.parent == null).ToList())
                            foreach (string s in Lines(g.transform))
                                Console.WriteLine(s);
                        // Sprites put on the map at run time (swords, coins, ...).
                        foreach (GameObject g in Engine.SceneObjects(false).Where(g => g.transform.parent == null && g.activeInHierarchy && g.name.EndsWith("(Clone)") && g.GetComponentInChildren<SpriteRenderer>() != null))
                            Console.WriteLine("Map sprite " + g.name);
                        // What part of the map the camera shows: the tile corner nearest the screen centre and the orthographic size.
                        if (SceneManager.GetActiveScene().buildIndex > 0 && Camera.main is Camera cam)
                            Console.WriteLine(FormattableString.Invariant($"Camera: tile {Mathf.RoundToInt(cam.transform.position.x / Constants.MAP_CELL_SIZE)} {Mathf.RoundToInt(cam.transform.position.y / Constants.MAP_CELL_SIZE)}, size {cam.orthographicSize:0.##}"));
                        break;
                    case "scroll":
                        // N mouse wheel notches for one frame; positive zooms in.
                        HostInput.Scroll(new Vector2(0, float.Parse(rest, CultureInfo.InvariantCulture)));
                        break;
                    case "quit":
                        Application.Quit();
                        return false;
                    default:
                        Console.WriteLine("unknown command: " + line);
                        break;
                }
            }
            catch (KeyNotFoundException e)
            {
                Console.WriteLine(e.Message);
            }
            catch (Exception e)
            {
                Console.WriteLine("error in '" + line + "': " + e);
            }
            Frames(1);
            return !Engine.QuitRequested;
        }

        // The dot of the city marker on tile x, y, while it takes clicks (the area painter turns that off).
        static GameObject CityDot(int x, int y) => Engine.SceneObjects(false).Select(g => g.GetComponent<CityLogic>())
            .Where(c => c != null && c.city.tile.x == x && c.city.tile.y == y).Select(c => Kit.Get<Image>(c, "dot"))
            .FirstOrDefault(d => d.raycastTarget && d.gameObject.activeInHierarchy)?.gameObject ?? throw new KeyNotFoundException($"no city to click at {x} {y}");

        // KEYCODE is a KeyCode name; Mouse0..Mouse2 are the mouse buttons.
        static void Key(string key, bool down) => HostInput.SetKey(Enum.Parse<KeyCode>(key, true), down);

        // Types text in an input field (focus, characters or, for no text, Backspace, Enter), or sets a slider or a dropdown (index or option text).
        static void Type(GameObject go, string text)
        {
            if (go.GetComponent<TMP_InputField>() != null)
            {
                EventSystem.HostClick(go);
                EventSystem.HostType((text.Length == 0 ? "\b" : text) + "\n");
            }
            else if (go.GetComponent<Slider>() is Slider sl)
                sl.value = float.Parse(text, CultureInfo.InvariantCulture);
            else if (go.GetComponent<TMP_Dropdown>() is TMP_Dropdown d)
                d.value = int.TryParse(text, out int i) ? i : d.options.FindIndex(o => o.text == text);
            else
                throw new KeyNotFoundException("not an input: " + Path(go));
        }

        public static string Path(GameObject go) => go.transform.parent == null ? go.name : Path(go.transform.parent.gameObject) + "/" + go.name;

        // NAME: a scene path, a unique path suffix, or the text an object shows (controls first); on-screen objects win.
        // With inputs, only input fields, sliders and dropdowns count.
        public static GameObject Find(string name, bool inputs = false)
        {
            Func<GameObject, bool> fits = g => !inputs || g.GetComponent<Selectable>() is TMP_InputField or Slider or TMP_Dropdown;
            List<GameObject> all = Engine.SceneObjects(false).Where(g => g.activeInHierarchy).ToList();
            List<GameObject> hits = all.Where(g => Path(g) == name && fits(g)).ToList();
            if (hits.Count == 0)
                hits = all.Where(g => Path(g).EndsWith("/" + name) && fits(g)).ToList();
            if (hits.Count == 0)
            {
                List<GameObject> texts = all.Where(g => g.GetComponent<TMP_Text>() is TMP_Text t && string.Equals(t.text.Trim(), name, StringComparison.OrdinalIgnoreCase)).ToList();
                List<GameObject> controls = texts.Select(Control).Where(g => g != null).Distinct().ToList();
                hits = (controls.Count > 0 ? controls : texts).Where(fits).ToList();
            }
            if (hits.Count > 1 && hits.Any(g => OnScreen(g.transform)))
                hits = hits.Where(g => OnScreen(g.transform)).ToList();
            if (hits.Count != 1)
                throw new KeyNotFoundException((hits.Count == 0 ? "not found: " : "ambiguous: ") + name + string.Concat(hits.Select(g => " " + Path(g))));
            return hits[0];
        }

        static bool Exists(string name)
        {
            try
            {
                return Find(name, true) != null;
            }
            catch (KeyNotFoundException)
            {
                return false;
            }
        }

        static GameObject Control(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (t.GetComponent<Selectable>() != null)
                    return t.gameObject;
            return null;
        }

        // The object's rect in screen units (Unity's anchor/pivot layout; a root fills the screen), or null when scaled to 0
        // or on a disabled canvas (not drawn).
        static float[] Box(Transform t)
        {
            float[] p = t.parent == null ? new float[] { 0, 0, Screen.width, Screen.height } : Box(t.parent);
            if (p == null || t.localScale.x == 0 || t.localScale.y == 0 || t.GetComponent<Canvas>() is Canvas c && !c.enabled)
                return null;
            RectTransform r = t.GetComponent<RectTransform>();
            if (t.parent == null || r == null)
                return p;
            float[] b = new float[4], aMin = { r.anchorMin.x, r.anchorMin.y }, aMax = { r.anchorMax.x, r.anchorMax.y }, pv = { r.pivot.x, r.pivot.y },
                sd = { r.sizeDelta.x, r.sizeDelta.y }, pos = { r.anchoredPosition.x, r.anchoredPosition.y };
            for (int i = 0; i < 2; i++)
            {
                float w = p[i + 2] - p[i], size = w * (aMax[i] - aMin[i]) + sd[i];
                b[i] = p[i] + w * (aMin[i] + (aMax[i] - aMin[i]) * pv[i]) + pos[i] - size * pv[i];
                b[i + 2] = b[i] + size;
            }
            return b;
        }

        static bool OnScreen(Transform t) => Box(t) is float[] b && b[0] < Screen.width && b[2] > 0 && b[1] < Screen.height && b[3] > 0;

        // What `screen` prints: one line per visible text or control, indented under the objects that group several.
        static List<string> Lines(Transform t)
        {
            List<string> res = new List<string>();
            if (!t.gameObject.activeInHierarchy || !OnScreen(t) || t.GetComponent<CanvasGroup>() is CanvasGroup g && g.alpha == 0)
                return res;
            Selectable s = t.GetComponent<Selectable>();
            string line = s != null ? Describe(s) : t.GetComponent<TMP_Text>() is TMP_Text tx && tx.text.Trim() != "" ? t.name + " \"" + tx.text.Trim().Replace("\n", " / ") + "\"" : null;
            if (s == null)
                for (int i = 0; i < t.childCount; i++)
                    res.AddRange(Lines(t.GetChild(i)));
            if (line == null && res.Count(l => l[0] != ' ') > 1)
                line = t.name + ":";
            if (line != null)
                res = res.Select(l => "  " + l).Prepend(line).ToList();
            return res;
        }

        static string Describe(Selectable s)
        {
            string text = string.Join(" | ", s.GetComponentsInChildren<TMP_Text>().Where(x => x.gameObject.activeInHierarchy && x.text.Trim() != "").Select(x => x.text.Trim()));
            string kind = s switch
            {
                Toggle t => t.isOn ? "[x]" : "[ ]",
                Slider sl => "[slider " + sl.value.ToString(CultureInfo.InvariantCulture) + "]",
                TMP_InputField => "[input]",
                TMP_Dropdown => "[dropdown]",
                _ => "[button]"
            };
            if (s is TMP_InputField fi)
                text = fi.text;
            return s.name + " " + kind + " \"" + text.Replace("\n", " / ") + "\"" + (s.interactable ? "" : " (disabled)");
        }
    }
}
