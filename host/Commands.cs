// The host's commands, one a line, each acting as the player or the device would
// (wait, tap, touch, drag, key, call, notify, show, quit); results and errors go to the writer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public static class Commands
{
    /// <summary>
    /// Set only by the "quit" command. Program's read loop checks it before reading each line, so
    /// no line after quit is read.
    /// </summary>
    public static bool Quit;

    /// <summary>
    /// Numbers in commands are parsed with the invariant culture, and numbers in show are formatted
    /// with it, so "wait 0.5" means the same on any machine and times print with a dot.
    /// </summary>
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    /// <summary>
    /// These flags find instance members, public or not, so call can reach private handlers and
    /// Field can read private fields. Static members are not found with them.
    /// </summary>
    const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

    /// <summary>
    /// Words are split on spaces and tabs with empty entries dropped, so "tap  X" and "tap\tX" give
    /// the same two words. A missing argument (reading a[1] past the end) or a bad number throws.
    /// The catch below turns that into one "error:" line, so a single bad command never ends the
    /// session.
    /// </summary>
    public static void Execute(string line, TextWriter output)
    {
        // A null line yields no words and returns at once, so line.Trim() in the catch is never
        // reached with null.
        string[] a = (line ?? string.Empty).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0 || a[0].StartsWith("#"))
        {
            return;
        }
        try
        {
            switch (a[0])
            {
                // The word after wait is a number of seconds handed to Engine.Run; "wait 2.5"
                // passes 2.5f.
                case "wait": Engine.Run(float.Parse(a[1], Inv)); break;
                case "tap": Tap(a[1], output); break;
                case "touch": Finger(output, a[1], null); break;
                case "drag": Finger(output, a[1], a[2]); break;
                case "key":
                    // Key names are matched ignoring case, so "key escape" presses KeyCode.Escape.
                    // One frame is run after the press.
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true));
                    Engine.RunFrame();
                    break;
                case "call": Call(a, output); break;
                case "notify": Notify(a); break;
                case "show": Show(output); break;
                case "quit": Quit = true; break;
                default: output.WriteLine("error: unknown command: " + a[0]); break;
            }
        }
        catch (Exception e)
        {
            // A handler invoked through reflection in Call has its own exception wrapped in
            // TargetInvocationException. Unwrapping it reports the handler's real exception type
            // and message.
            if (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            output.WriteLine("error: " + line.Trim() + ": " + e.GetType().Name + ": " + e.Message);
        }
    }

    // A scene path: a top-level object's name, then children ("Canvas/PanelMap/ButtonMarket");
    // "DisplayGems" is the board that the game makes.
    public static GameObject Find(string path)
    {
        // The path is split at its first '/' only: "Canvas/PanelMap/ButtonMarket" gives the root
        // "Canvas" and the rest "PanelMap/ButtonMarket", which Transform.Find walks child by
        // child. "DisplayGems" is taken from Magic.Display rather than from Roots, and an unknown
        // root or child gives null.
        string[] parts = path.Split(new[] { '/' }, 2);
        Transform root = null;
        GameObject go;
        if (parts[0] == "DisplayGems")
        {
            root = Magic.Display;
        }
        else if (Scene.Roots.TryGetValue(parts[0], out go))
        {
            root = go.transform;
        }
        if (root == null)
        {
            return null;
        }
        // A bare root name, such as "Freezer", returns the root object itself.
        Transform t = parts.Length == 1 ? root : root.Find(parts[1]);
        return t != null ? t.gameObject : null;
    }

    /// <summary>
    /// The first matching component decides: a Button's onClick is invoked, else a Toggle is
    /// flipped, else an object with a BoxCollider is clicked through mouse input. A tap that acts
    /// is followed by one more frame; the error paths return before it.
    /// </summary>
    static void Tap(string path, TextWriter output)
    {
        GameObject go = Find(path);
        // activeInHierarchy is checked, so an object that is itself active but sits inside an
        // inactive panel still counts as not on screen.
        if (go == null || !go.activeInHierarchy)
        {
            output.WriteLine("error: not on screen: " + path);
            return;
        }
        Button button = go.GetComponent<Button>();
        Toggle toggle = go.GetComponent<Toggle>();
        if (button != null)
        {
            button.onClick.Invoke();
        }
        else if (toggle != null)
        {
            // A grouped toggle that is already on stays on, as in a ToggleGroup that does not
            // allow switching off; any other toggle is flipped. Tapping TogglePT while it is off
            // sets it on, and its listener from Scene.Group then switches ToggleEN off.
            if (!(toggle.isOn && Scene.Grouped.Contains(toggle)))
            {
                toggle.isOn = !toggle.isOn;
            }
        }
        else if (go.GetComponent<BoxCollider>() != null)
        {
            // A press and release of the mouse's left button over it, seen by MainEventManager.
            Input.mousePosition = Camera.main.WorldToScreenPoint(go.transform.position);
            Input.PressMouse(0);
            Engine.RunFrame();
            // The press is seen in one frame and the release in the next, because the frame at the
            // end of Tap runs after this release.
            Input.ReleaseMouse(0);
        }
        else
        {
            output.WriteLine("error: nothing to tap: " + path);
            return;
        }
        Engine.RunFrame();
    }

    // A finger put down on one gem, moved to another (for a drag) and lifted, a frame each.
    static void Finger(TextWriter output, string from, string to)
    {
        // For a touch, to is null and b equals a, so the finger lifts where it went down.
        Vector3? a = GemPoint(from);
        Vector3? b = to == null ? a : GemPoint(to);
        if (a == null || b == null)
        {
            // The start gem is checked first, so its name is the one reported when both gems are
            // missing.
            output.WriteLine("error: no gem " + (a == null ? from : to));
            return;
        }
        TouchFrame(TouchPhase.Began, a.Value);
        if (to != null)
        {
            TouchFrame(TouchPhase.Moved, b.Value);
        }
        TouchFrame(TouchPhase.Ended, b.Value);
        // A drag spans three frames and a touch two. Clearing touches before the final frame
        // leaves no finger down afterwards.
        Input.touches = new Touch[0];
        Engine.RunFrame();
    }

    /// <summary>
    /// The gem is looked up by name under the board, e.g. "r3c2" as Board prints it, and its world
    /// position is turned into screen coordinates through the main camera. The result is null when
    /// there is no board or no such child.
    /// </summary>
    static Vector3? GemPoint(string name)
    {
        Transform gem = Magic.Display != null ? Magic.Display.Find(name) : null;
        if (gem == null)
        {
            return null;
        }
        return Camera.main.WorldToScreenPoint(gem.position);
    }

    static void TouchFrame(TouchPhase phase, Vector3 point)
    {
        // Each call builds a fresh touch, so every frame sees exactly one finger, with nothing
        // carried over from the previous phase. The screen point's z is dropped.
        Touch touch = new Touch();
        touch.phase = phase;
        touch.position = new Vector2(point.x, point.y);
        Input.touches = new[] { touch };
        Engine.RunFrame();
    }

    // call PATH Component.Method [args]: what a scene event (button, animation event) would call.
    static void Call(string[] a, TextWriter output)
    {
        GameObject go = Find(a[1]);
        // "PanelMap.OnClickPlay" splits into a type name for GetComponent and a method name. A
        // word without a '.' throws at cm[1], and Execute reports it.
        string[] cm = a[2].Split('.');
        Component component = go != null ? go.GetComponent(cm[0]) : null;
        if (component == null)
        {
            output.WriteLine("error: no " + cm[0] + " at " + a[1]);
            return;
        }
        if (component is PanelMarket || component is AndroidBuy)
        {
            // Their handlers answer the store: only a purchase reaches them, never a scene event.
            output.WriteLine("error: " + cm[0] + " answers the store, not the scene");
            return;
        }
        string[] args = a.Skip(3).ToArray();
        // Methods with that name are tried in the order GetMethods returns them. Only the first
        // whose parameter count fits is invoked, followed by one frame.
        foreach (MethodInfo m in component.GetType().GetMethods(Members).Where(x => x.Name == cm[1]))
        {
            ParameterInfo[] ps = m.GetParameters();
            string[] given = args;
            // A method with a single string parameter receives all remaining words joined by
            // single spaces: the words "hello" and "there" arrive as "hello there".
            if (ps.Length == 1 && ps[0].ParameterType == typeof(string) && args.Length > 1)
            {
                given = new[] { string.Join(" ", args) };
            }
            // An overload is skipped when given more words than it has parameters, or fewer than
            // its required ones. Optional parameters after the given words take their
            // DefaultValue.
            if (given.Length > ps.Length || given.Length < ps.Count(p => !p.IsOptional))
            {
                continue;
            }
            object[] values = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                // Each word is converted with Convert.ChangeType under the invariant culture, so
                // "3" becomes 3 for an int parameter and "0.5" becomes 0.5 for a float. A word
                // that cannot convert throws, and Execute reports it.
                values[i] = i < given.Length ? Convert.ChangeType(given[i], ps[i].ParameterType, Inv) : ps[i].DefaultValue;
            }
            m.Invoke(component, values);
            Engine.RunFrame();
            return;
        }
        // Reached when no overload fits, which includes a method name the component does not have.
        output.WriteLine("error: no method " + a[2] + " taking " + args.Length + " argument(s)");
    }

    // notify MESSAGE key=value...: the push server delivers a notification the player opened.
    static void Notify(string[] a)
    {
        // Words with an '=' after their first character become data entries; all other words form
        // the message in order. "notify Gift coins=50 now" delivers "Gift now" with coins mapped
        // to the string "50". A repeated key keeps its last value, and a word starting with '='
        // stays in the message.
        Dictionary<string, object> data = new Dictionary<string, object>();
        List<string> words = new List<string>();
        foreach (string s in a.Skip(1))
        {
            int i = s.IndexOf('=');
            if (i > 0)
            {
                data[s.Substring(0, i)] = s.Substring(i + 1);
            }
            else
            {
                words.Add(s);
            }
        }
        OneSignal.Deliver(string.Join(" ", words), data, false);
        Engine.RunFrame();
    }

    // ---- show: the screen as text ----

    static void Show(TextWriter o)
    {
        // The header line prints coins, points, level, Time.time to one decimal, and
        // Lang.LANGUAGE_DEFAULT.
        o.WriteLine("coins " + UserData.Instance.coins + "  points " + Scene.Top.GetPoints() + "  level " + UserData.Instance.level
            + "  time " + Time.time.ToString("0.0", Inv) + "  " + Lang.LANGUAGE_DEFAULT);
        // Canvas children that are themselves active are listed in sibling order, which is the
        // drawing order set up in Scene.Build. A panel with no text and no buttons prints nothing.
        foreach (Transform panel in Children(Scene.Canvas.transform))
        {
            if (!panel.gameObject.activeSelf)
            {
                continue;
            }
            List<string> lines = new List<string>();
            List<string> buttons = new List<string>();
            Widgets(panel, string.Empty, lines, buttons);
            if (panel == Scene.Map.transform)
            {
                // The map also gets one line per stage, since Widgets does not descend into
                // MapStage objects.
                Stages(lines);
            }
            if (lines.Count == 0 && buttons.Count == 0)
            {
                continue;
            }
            o.WriteLine("[" + panel.name + "]");
            foreach (string line in lines)
            {
                o.WriteLine("  " + line);
            }
            if (buttons.Count > 0)
            {
                o.WriteLine("  buttons: " + string.Join(", ", buttons));
            }
        }
        if (Scene.Labels.labelText.gameObject.activeSelf && Scene.Labels.labelText.sprite != null)
        {
            o.WriteLine("label: " + Scene.Labels.labelText.sprite.name);
        }
        // The board section is printed only while the top panel is active.
        if (Scene.Top.gameObject.activeSelf)
        {
            Board(o);
        }
    }

    static IEnumerable<Transform> Children(Transform t)
    {
        for (int i = 0; i < t.childCount; i++)
        {
            yield return t.GetChild(i);
        }
    }

    /// <summary>
    /// Walks active children depth first, naming each by its path from the panel, e.g.
    /// "ButtonSettings/Label"; putting "Canvas/" and the panel name in front gives the path tap
    /// takes. An inactive child hides its whole subtree, and one child may add both a text line and
    /// a button entry.
    /// </summary>
    static void Widgets(Transform t, string path, List<string> lines, List<string> buttons)
    {
        foreach (Transform child in Children(t))
        {
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            string p = path + child.name;
            Text text = child.GetComponent<Text>();
            Image image = child.GetComponent<Image>();
            Toggle toggle = child.GetComponent<Toggle>();
            if (text != null && !string.IsNullOrEmpty(text.text))
            {
                // Rich-text tags are stripped and line breaks shown as " | ", so each text stays
                // on one output line.
                lines.Add(p + ": " + Regex.Replace(text.text, "<[^>]*>", string.Empty).Replace("\n", " | "));
            }
            if (toggle != null)
            {
                buttons.Add(p + (toggle.isOn ? "[on]" : "[off]"));
            }
            else if (child.GetComponent<Button>() != null)
            {
                buttons.Add(p);
            }
            else if (image != null && image.sprite != null && (child.name.StartsWith("Gem") || child.GetComponent<LangImage>() != null))
            {
                // An image is listed only when its object's name starts with "Gem" or it carries a
                // LangImage, and only when neither a toggle nor a button took that child.
                lines.Add(p + ": " + image.sprite.name);
            }
            if (child.GetComponent<MapStage>() == null)
            {
                Widgets(child, p + "/", lines, buttons);
            }
        }
    }

    // Each map stage: open or locked, the figure, the play button's look, the shade and its treasures.
    static void Stages(List<string> lines)
    {
        // One line per entry of Map.stages, in order. Stage 0 has no door and no treasure images,
        // so its parts come only from the figure, the play button and the shade. A stage with
        // nothing shown prints as its name and a colon.
        foreach (MapStage m in Scene.Map.stages)
        {
            List<string> parts = new List<string>();
            if (m.door != null && m.door.activeSelf)
            {
                // A door whose "lock" child is active reads "door locked".
                parts.Add(m.door.transform.Find("lock").gameObject.activeSelf ? "door locked" : "door");
            }
            if (m.doorDestroyed != null && m.doorDestroyed.activeSelf)
            {
                parts.Add("open");
            }
            if (m.guy.activeSelf)
            {
                parts.Add("figure");
            }
            if (m.play.gameObject.activeSelf)
            {
                parts.Add("play" + (m.play.transform.Find("playGlow").gameObject.activeSelf ? "(glowing)" : ""));
            }
            if (m.shadow.activeSelf)
            {
                // The shade's alpha is printed with two decimals, e.g. "shaded 0.50".
                parts.Add("shaded " + m.shadow.GetComponent<Image>().color.a.ToString("0.00", Inv));
            }
            foreach (Image gem in new[] { m.gem_1, m.gem_2, m.gem_3 })
            {
                if (gem != null && gem.sprite != null)
                {
                    parts.Add("treasure " + gem.sprite.name);
                }
            }
            lines.Add(m.name + ": " + string.Join(", ", parts));
        }
    }

    static void Board(TextWriter o)
    {
        // The freezer reads "ready" when its status is set, "freezing N" while the clock is
        // frozen, and "charging" otherwise. The tortoise percentage is 100 × (1 −
        // GetCountDownPercent()), truncated: 0.254 gives 74.6, printed "74%".
        o.WriteLine("clock " + Scene.Clock.timeCount + (Scene.Clock.isFrozen ? " frozen" : "")
            + "  mana " + Scene.Mana.mana + "/" + Scene.Mana.maxMana + (Scene.Mana.bubbleLabel.activeSelf ? " (bubble)" : "")
            + "  freezer " + (Scene.Freezer.status ? "ready" : Scene.Clock.isFrozen ? "freezing " + Scene.Freezer.timeCount : "charging")
            + (Scene.Freezer.bubbleLabel.activeSelf ? " (bubble)" : "")
            + "  tortoise " + (Scene.Tortoise.isFull ? "full" : (int)(100 * (1 - Scene.Tortoise.GetCountDownPercent())) + "%")
            + (Scene.Tortoise.bubbleLabel.activeSelf ? " (bubble)" : ""));
        // The game's private fields are read by reflection. A missing or unset field gives null
        // and its line is left out; "as Transform" also gives null for a field of another type.
        Transform ice = Field(Scene.Game, "iceFx") as Transform;
        if (ice != null)
        {
            o.WriteLine("ice effect shown");
        }
        object began = Field(Scene.Game, "gHintBegan");
        object ended = Field(Scene.Game, "gHintEnded");
        GameObject hint = Find("Game/Hint");
        // The hint line needs Game/Hint to be found and active, and both hint gems to be set.
        if (hint != null && hint.activeSelf && began != null && ended != null)
        {
            o.WriteLine("hint: " + ((GemClass)began).name + " -> " + ((GemClass)ended).name);
        }
        Transform board = Magic.Display;
        if (board == null)
        {
            return;
        }
        string faces = null;
        // Rows 1 to 13 and columns 1 to 7 are scanned. A cell whose row+col is even prints four
        // spaces and is never looked up, so row 1 shows columns 2, 4 and 6 ("r1c2" first) and row
        // 2 shows columns 1, 3, 5 and 7. Each cell is right-aligned in four characters, "." marks
        // a cell with no GemClass, and trailing spaces are trimmed.
        for (int row = 1; row <= 13; row++)
        {
            string line = string.Empty;
            for (int col = 1; col <= 7; col++)
            {
                if ((row + col) % 2 == 0)
                {
                    line += "    ";
                    continue;
                }
                Transform t = board.Find("r" + row + "c" + col);
                GemClass g = t != null ? t.GetComponent<GemClass>() : null;
                line += (g == null ? "." : Cell(g)).PadLeft(4);
                // The faces line comes from the first plain gem in row-major order; help gems and
                // cells without a gem instance are passed over.
                if (faces == null && g != null && g.IsGem() && !g.IsHelp() && g.GetGemInstance() != null)
                {
                    Texture tex = g.GetFaceOnTop().GetComponent<Renderer>().material.mainTexture;
                    faces = tex != null ? tex.name : null;
                }
            }
            o.WriteLine(line.TrimEnd());
        }
        if (faces != null)
        {
            o.WriteLine("faces: " + faces);
        }
    }

    // A gem: its number, or R rock, B bomb, M magic, T treasure, H blank help gem.
    static string Cell(GemClass g)
    {
        // The checks run in this order and the first match wins, so a gem that is both a rock and
        // a bomb prints "R". A plain gem prints its faceID.
        if (g.IsRock()) return "R";
        if (g.IsBomb()) return "B";
        if (g.IsMagic()) return "M";
        if (g.IsTreasure()) return "T";
        if (g.IsHelp()) return "H";
        return g.faceID.ToString();
    }

    static object Field(object target, string name)
    {
        // The field is looked up on the target's runtime type, not on the declared type of the
        // argument.
        FieldInfo f = target.GetType().GetField(name, Members);
        return f != null ? f.GetValue(target) : null;
    }
}
