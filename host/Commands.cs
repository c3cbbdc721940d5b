// The typed commands of the start (see README): wait, frames, click, press, move, release, drag,
// key, type, show, scene and quit. Each feeds the engine stand-in's input and runs frames; `show`
// prints the active hierarchy, the screen's stand-in.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Turns one typed line into host input plus engine frames and writes what it finds to the
    /// given writer. It keeps no state but that writer, so one instance can serve a whole session.
    /// </summary>
    public sealed class Commands
    {
        readonly TextWriter _out;
        public Commands(TextWriter output) { _out = output; }

        /// <summary>
        /// Parses with the invariant culture, so "0.5" reads the same under any locale. A malformed
        /// number throws FormatException, which Run reports as a bad command.
        /// </summary>
        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>Runs one command line; false on quit.</summary>
        public bool Run(string line)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped and keep the session going.
            if (line.Length == 0 || line.StartsWith("#")) return true;
            var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // The line is trimmed, so it starts with parts[0]. What follows keeps its inner
            // spacing, so "click Play Button" gives rest "Play Button" and names with spaces can
            // be found.
            string rest = line.Substring(parts[0].Length).Trim();
            try
            {
                switch (parts[0])
                {
                    case "quit": return false;
                    // A missing argument makes parts[1] throw IndexOutOfRangeException, which the
                    // catch below turns into "bad command".
                    case "wait": EngineLoop.Seconds(F(parts[1])); break;
                    case "frames": EngineLoop.Frames(int.Parse(parts[1])); break;
                    case "scene":
                        _out.WriteLine("scene: " + SceneManager.GetActiveScene().name);
                        break;
                    case "click":
                        {
                            var go = FindActive(rest);
                            if (go == null) { _out.WriteLine("click: no active object " + rest); break; }
                            if (!UIClick.Click(go)) _out.WriteLine("click: nothing on " + rest + " takes a click");
                            // The frame runs even when nothing took the click, so the command
                            // always advances time by one frame.
                            EngineLoop.Frame();
                            break;
                        }
                    // Each pointer change gets its own frame, so the input module sees every state
                    // in turn.
                    case "press": HostInput.MouseDown(F(parts[1]), F(parts[2])); EngineLoop.Frame(); break;
                    case "move": HostInput.MoveMouse(F(parts[1]), F(parts[2])); EngineLoop.Frame(); break;
                    case "release": HostInput.MouseUp(F(parts[1]), F(parts[2])); EngineLoop.Frame(); break;
                    case "drag":
                        {
                            float x1 = F(parts[1]), y1 = F(parts[2]), x2 = F(parts[3]), y2 = F(parts[4]);
                            HostInput.MouseDown(x1, y1); EngineLoop.Frame();
                            const int steps = 10;
                            // Ten evenly spaced moves follow the down, then comes the up. From 0,0
                            // to 100,50 the pointer goes to (10,5), (20,10) … (100,50), and the
                            // drag runs 12 frames in all.
                            for (int i = 1; i <= steps; i++) { HostInput.MoveMouse(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps); EngineLoop.Frame(); }
                            HostInput.MouseUp(x2, y2); EngineLoop.Frame();
                            break;
                        }
                    case "key":
                        {
                            // The name is matched ignoring case. An unknown key name throws
                            // ArgumentException and is reported as a bad command.
                            var key = (KeyCode)Enum.Parse(typeof(KeyCode), parts[1], true);
                            HostInput.KeyDown(key); EngineLoop.Frame();
                            // Down and up run in separate frames, so the key is seen held for one
                            // frame.
                            HostInput.KeyUp(key); EngineLoop.Frame();
                            break;
                        }
                    case "type":
                        {
                            var go = FindActive(parts[1]);
                            // The field name is the single word parts[1], and everything after it
                            // is the text. "type Name hello world" types "hello world" into Name.
                            string text = rest.Substring(parts[1].Length).TrimStart();
                            var field = go == null ? null : go.GetComponent<TMP_InputField>();
                            // A TMP_InputField is used when present; the legacy InputField is the
                            // fallback.
                            var uiField = go == null ? null : go.GetComponent<InputField>();
                            if (field != null) { field.text = ""; field.HostType(text); } // the field's old text is replaced, as after select-all
                            else if (uiField != null) { uiField.ActivateInputField(); uiField.text = text; uiField.DeactivateInputField(); }
                            else _out.WriteLine("type: no active input field " + parts[1]);
                            EngineLoop.Frame();
                            break;
                        }
                    case "show":
                        // With no argument, every active root is printed with its whole visible
                        // subtree.
                        if (rest.Length == 0) foreach (var root in Roots()) Print(root, 0);
                        else
                        {
                            var go = FindActive(rest);
                            if (go == null) _out.WriteLine("show: no active object " + rest);
                            else Print(go, 0);
                        }
                        break;
                    default: _out.WriteLine("unknown command: " + parts[0]); break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
            {
                // Only parse and argument errors land here; any other exception leaves Run.
                _out.WriteLine("bad command: " + line);
            }
            // Run also returns false when the engine asked to quit during the command, not only on
            // quit.
            return !EngineLoop.QuitRequested;
        }

        static GameObject[] Roots() => EngineLoop.RootObjects().Where(g => g.activeInHierarchy).ToArray();

        /// <summary>The first active object of that name (depth first), or the one at that path.</summary>
        public static GameObject FindActive(string nameOrPath)
        {
            // A name containing "/" is resolved by GameObject.Find as a path. A plain name is
            // searched depth first through the active roots in order, and the first match wins.
            if (nameOrPath.Contains("/")) return GameObject.Find(nameOrPath);
            foreach (var root in Roots())
            {
                var found = Find(root, nameOrPath);
                if (found != null) return found;
            }
            return null;
        }

        static GameObject Find(GameObject go, string name)
        {
            // An inactive object cuts off its whole subtree from the search.
            if (!go.activeInHierarchy) return null;
            if (go.name == name) return go;
            foreach (Transform child in go.transform)
            {
                var found = Find(child.gameObject, name);
                if (found != null) return found;
            }
            return null;
        }

        void Print(GameObject go, int depth)
        {
            if (!go.activeInHierarchy) return;
            var group = go.GetComponent<CanvasGroup>();
            // An object that is inactive or faded to alpha ≤ 0.001 is skipped together with all
            // its children.
            if (group != null && group.alpha <= 0.001f) return; // faded out: not on the screen
            var p = UIQuery.ScreenPosition(go);
            // Positions are rounded to whole units by Math.Round, which rounds halves to even, so
            // 2.5 prints as 2. Children are indented two spaces per level.
            _out.WriteLine(new string(' ', depth * 2) + go.name + " (" + Math.Round(p.x) + "," + Math.Round(p.y) + ")" + Shows(go));
            foreach (Transform child in go.transform) Print(child.gameObject, depth + 1);
        }

        /// <summary>What an object shows: text, sprite, toggle/slider value, whether a button is interactable.</summary>
        static string Shows(GameObject go)
        {
            // Each matching component appends its own tag in this fixed order, so an object
            // carrying several components gets several tags.
            var s = "";
            var tmp = go.GetComponent<TMP_Text>();
            if (tmp != null && tmp.enabled) s += " text=\"" + tmp.text + "\"";
            var text = go.GetComponent<Text>();
            if (text != null && text.enabled) s += " text=\"" + text.text + "\"";
            var input = go.GetComponent<TMP_InputField>();
            if (input != null) s += " input=\"" + input.text + "\"";
            var graphic = go.GetComponent<Graphic>();
            // The colour's alpha is multiplied by the renderer's alpha, so a colour alpha of 0.5
            // on a renderer at alpha 0 counts as transparent.
            if (graphic != null && graphic.enabled && graphic.color.a * graphic.canvasRenderer.GetAlpha() <= 0.001f) s += " [transparent]";
            var image = go.GetComponent<Image>();
            if (image != null && image.enabled && image.sprite != null) s += " sprite=" + image.sprite.name;
            var sr = go.GetComponent<SpriteRenderer>();
            if (sr != null && sr.enabled && sr.sprite != null) s += " sprite=" + sr.sprite.name;
            var toggle = go.GetComponent<Toggle>();
            if (toggle != null) s += " toggle=" + (toggle.isOn ? "on" : "off");
            var slider = go.GetComponent<Slider>();
            // The "0.##" format keeps at most two decimals, so 0.456 prints as 0.46 and 1 prints
            // as 1.
            if (slider != null) s += " slider=" + slider.value.ToString("0.##", CultureInfo.InvariantCulture);
            var bar = go.GetComponent<Scrollbar>();
            if (bar != null) s += " scrollbar=" + bar.value.ToString("0.##", CultureInfo.InvariantCulture);
            var button = go.GetComponent<Button>();
            if (button != null) s += button.interactable ? " [button]" : " [button disabled]";
            return s;
        }
    }
}
