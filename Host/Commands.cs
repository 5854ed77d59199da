// The typed input: each line is what a user does to the running game.
//   click <Component>[#n].<Method> [args]  calls that public method on the n-th active component of that type
//                                          (what a Button wired in the scene does); property setters count,
//                                          e.g. click InputField#0.set_text Bob
//   key <KeyCode>                          the key is held for one frame
//   hold <KeyCode> / release <KeyCode>     the key is held until released
//   axis <name> <value>                    sets an input axis (Horizontal, Vertical...); MouseX and MouseY
//                                          place the mouse pointer on the screen
//   a click's args are converted to the method's parameters; x,y makes a Vector2/3 or a touch
//   (PointerEventData) at that screen point, e.g. click MobileJoystick.OnDrag 40,0
//   wait <seconds>                         the next line is read after that many seconds of frames
//   screen                                 prints the active windows, texts, fields and buttons
//   quit                                   ends the program
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public class Commands
    {
        private readonly TextWriter _out;
        private readonly List<KeyCode> _pressed = new List<KeyCode>();

        public bool QuitRequested { get; private set; }

        /// <summary>Seconds on the program's clock before which no further line is run.</summary>
        public double WaitUntil { get; private set; }

        public Commands(TextWriter output)
        {
            _out = output;
        }

        /// <summary>Runs one typed line; now is the program's clock in seconds.</summary>
        public void Run(string line, double now)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return;
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            try
            {
                switch (verb)
                {
                    case "click":
                        Click(rest);
                        break;
                    case "key":
                        Input.SetKey(Key(rest), true);
                        _pressed.Add(Key(rest));
                        break;
                    case "hold":
                        Input.SetKey(Key(rest), true);
                        break;
                    case "release":
                        Input.SetKey(Key(rest), false);
                        break;
                    case "axis":
                        var parts = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        float value = float.Parse(parts[1], CultureInfo.InvariantCulture);
                        // MouseX and MouseY place the mouse pointer on the screen.
                        if (parts[0] == "MouseX") Input.SetMousePosition(new Vector3(value, Input.mousePosition.y));
                        else if (parts[0] == "MouseY") Input.SetMousePosition(new Vector3(Input.mousePosition.x, value));
                        else Input.SetAxis(parts[0], value);
                        break;
                    case "wait":
                        WaitUntil = now + double.Parse(rest, CultureInfo.InvariantCulture);
                        break;
                    case "screen":
                        _out.Write(Screen());
                        break;
                    case "quit":
                        QuitRequested = true;
                        break;
                    default:
                        _out.WriteLine("Unknown command: " + verb + " (click, key, hold, release, axis, wait, screen, quit)");
                        break;
                }
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                _out.WriteLine(verb + ": " + e.GetType().Name + ": " + e.Message);
            }
        }

        /// <summary>Keys pressed with `key` are let go after the frame that saw them.</summary>
        public void AfterFrame()
        {
            foreach (var k in _pressed) Input.SetKey(k, false);
            _pressed.Clear();
        }

        private static KeyCode Key(string name)
        {
            return (KeyCode)Enum.Parse(typeof(KeyCode), name.Trim(), true);
        }

        // ----- click -----

        private void Click(string rest)
        {
            int space = rest.IndexOf(' ');
            string target = space < 0 ? rest : rest.Substring(0, space);
            string argText = space < 0 ? string.Empty : rest.Substring(space + 1).Trim();
            int dot = target.LastIndexOf('.');
            if (dot < 0) throw new ArgumentException("expected <Component>[#n].<Method>");
            string typeName = target.Substring(0, dot);
            string methodName = target.Substring(dot + 1);
            int index = 0;
            int hash = typeName.IndexOf('#');
            if (hash >= 0)
            {
                index = int.Parse(typeName.Substring(hash + 1));
                typeName = typeName.Substring(0, hash);
            }

            Type type = FindType(typeName);
            var active = Targets(type);
            if (index >= active.Count)
                throw new ArgumentException("no active " + typeName + "#" + index + " (" + active.Count + " active)");
            Component target0 = active[index];

            var methods = type.GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .Where(m => m.Name == methodName).OrderBy(m => m.GetParameters().Length).ToList();
            if (methods.Count == 0) throw new ArgumentException(typeName + " has no public method " + methodName);

            // One string parameter takes the rest of the line as it is typed; else the words are the args.
            MethodInfo method = methods.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(string));
            object[] args;
            if (method != null && (methods.Count == 1 || argText.Length > 0))
            {
                args = new object[] { Unquote(argText) };
            }
            else
            {
                var words = Words(argText);
                method = methods.FirstOrDefault(m => m.GetParameters().Length >= words.Count) ?? methods.Last();
                var ps = method.GetParameters();
                args = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++)
                {
                    args[i] = i < words.Count ? Convert(words[i], ps[i].ParameterType)
                        : ps[i].HasDefaultValue ? ps[i].DefaultValue
                        : ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
                }
            }
            object result = method.Invoke(target0, args);
            if (method.ReturnType != typeof(void)) _out.WriteLine("=> " + result);
        }

        /// <summary>
        /// The components that `click` picks from: the active ones of that type; when none is active, those of
        /// the scene's closed windows (as a Button wired in the scene reaches a closed window).
        /// </summary>
        private static List<Component> Targets(Type type)
        {
            var active = Engine.ActiveComponents(type);
            if (active.Count > 0) return active;
            return Build.Made.Where(c => c != null && type.IsInstanceOfType(c) && !Build.Prefabs.Contains(c.transform.root.gameObject)).ToList();
        }

        /// <summary>A component type by its name (or full name) in the game's and the stand-ins' assemblies.</summary>
        private static Type FindType(string name)
        {
            var candidates = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .Where(t => typeof(Component).IsAssignableFrom(t) && (t.Name == name || t.FullName == name))
                .ToList();
            if (candidates.Count == 0) throw new ArgumentException("no component type " + name);
            return candidates.FirstOrDefault(t => t.Assembly.GetName().Name == "Game") ?? candidates[0];
        }

        private static List<string> Words(string text)
        {
            var words = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char ch in text)
            {
                if (ch == '"') { quoted = !quoted; any = true; continue; }
                if (char.IsWhiteSpace(ch) && !quoted)
                {
                    if (any) words.Add(sb.ToString());
                    sb.Clear();
                    any = false;
                    continue;
                }
                sb.Append(ch);
                any = true;
            }
            if (any) words.Add(sb.ToString());
            return words;
        }

        private static string Unquote(string text)
        {
            return text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"' ? text.Substring(1, text.Length - 2) : text;
        }

        private static object Convert(string word, Type type)
        {
            if (type == typeof(string)) return word;
            if (type.IsEnum)
            {
                int n;
                return int.TryParse(word, out n) ? Enum.ToObject(type, n) : Enum.Parse(type, word, true);
            }
            if (type == typeof(bool)) return word == "1" || word.Equals("true", StringComparison.OrdinalIgnoreCase);
            if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(UnityEngine.EventSystems.PointerEventData))
            {
                // x,y: a point, or a touch at that screen point whose drag is the same x,y.
                var v = word.Split(',').Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
                var point = new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0);
                if (type == typeof(Vector2)) return (Vector2)point;
                if (type == typeof(Vector3)) return point;
                return new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { position = point, delta = point };
            }
            return System.Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
        }

        // ----- screen -----

        /// <summary>
        /// The stand-in for looking at the screen: the scene, the active windows (objects under the canvases
        /// that carry one of the game's components, or sit right under a canvas or a window), the texts, the
        /// input fields and the buttons with the command that clicks them.
        /// </summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            sb.AppendLine("== scene " + SceneManager.GetActiveScene().buildIndex + " " + SceneManager.GetActiveScene().name + " ==");
            sb.AppendLine("windows:");
            foreach (var go in Engine.ActiveObjects())
            {
                if (!IsWindow(go)) continue;
                var game = go.GetComponents<MonoBehaviour>().Where(IsGame).Select(c => c.GetType().Name).ToArray();
                sb.AppendLine("  " + PathOf(go.transform) + (game.Length > 0 ? " [" + string.Join(", ", game) + "]" : string.Empty));
            }
            sb.AppendLine("texts and pictures:");
            foreach (Text t in Engine.ActiveComponents(typeof(Text)))
            {
                if (string.IsNullOrEmpty(t.text) || t.GetComponentInParent<Button>() != null) continue;
                sb.AppendLine("  " + PathOf(t.transform) + ": " + t.text);
            }
            foreach (Image i in Engine.ActiveComponents(typeof(Image)))
            {
                if (i.sprite == null || string.IsNullOrEmpty(i.sprite.name)) continue;
                sb.AppendLine("  " + PathOf(i.transform) + ": sprite " + i.sprite.name);
            }
            var fields = Engine.ActiveComponents(typeof(InputField));
            if (fields.Count > 0) sb.AppendLine("fields:");
            for (int i = 0; i < fields.Count; i++)
            {
                sb.AppendLine("  " + PathOf(fields[i].transform) + ": \"" + ((InputField)fields[i]).text + "\"  (click InputField#" + i + ".set_text <text>)");
            }
            sb.AppendLine("buttons:");
            foreach (Button b in Engine.ActiveComponents(typeof(Button)))
            {
                var label = b.GetComponentInChildren<Text>();
                sb.AppendLine("  [" + (label != null ? label.text : b.name) + "] " + ClickCommand(b));
            }
            return sb.ToString();
        }

        private static bool IsGame(Component c)
        {
            return c != null && c.GetType().Assembly.GetName().Name == "Game";
        }

        private static bool IsWindow(GameObject go)
        {
            if (go.GetComponentInParent<Canvas>() == null) return false;
            if (go.GetComponent<Canvas>() != null && (go.transform.parent == null || go.transform.parent.GetComponentInParent<Canvas>() == null)) return true;
            if (go.GetComponents<MonoBehaviour>().Any(IsGame)) return true;
            var parent = go.transform.parent;
            if (parent == null || go.GetComponent<Graphic>() != null || go.GetComponent<Selectable>() != null) return false;
            return parent.GetComponent<Canvas>() != null || parent.GetComponents<MonoBehaviour>().Any(IsGame);
        }

        /// <summary>
        /// The click line for a button wired by the scene builders: its listener's component and method; for
        /// another button (an alert's), the button's own press.
        /// </summary>
        private static string ClickCommand(Button b)
        {
            var click = b.GetComponent<Build.Click>();
            if (click == null) return "click Button#" + Engine.ActiveComponents(typeof(Button)).IndexOf(b) + ".OnPointerClick";
            if (click.Target == null) return string.Empty;
            var same = Targets(click.Target.GetType());
            int n = same.IndexOf(click.Target);
            return "click " + click.Target.GetType().Name + (n > 0 ? "#" + n : string.Empty) + "." + click.Method
                + (string.IsNullOrEmpty(click.Args) ? string.Empty : " " + click.Args);
        }

        private static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }
    }
}
