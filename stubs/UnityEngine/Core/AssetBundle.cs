// Stand-in for Unity's AssetBundle: a bundle is a plain text file under StreamingAssets/<Platform>/ listing its assets.
//
// BUNDLE FILE FORMAT (one asset a line; blank lines and lines starting with '#' are skipped):
//   sprite <name>              a blank Sprite named <name>
//   audio <name>               a blank AudioClip named <name>
//   text <name> <file>         a TextAsset whose text is <file>, read from the bundle's folder
//   prefab <name>              a GameObject (a prefab: not in the scene until instantiated); the lines
//                              indented under it describe it, each level indented deeper than its owner.
//
// Inside a prefab, an object (the prefab itself, or a child) takes these lines:
//   position x,y[,z]           local position            rotation z | x,y,z   local euler angles
//   scale x,y[,z]              local scale               active true|false    active self
//   layer <name|number>        layer (LayerMask names)   tag <tag>
//   component <Type>           adds a component; <Type> is a class name (simple or full) from any loaded
//                              assembly: the game's classes (MapSettings) or the stand-in's (BoxCollider2D).
//                              The lines indented under it set its fields or properties:
//       <member> = <value>
//   child <name>               a child object; the lines indented under it describe it (same lines).
//
// Values are read by the member's type:
//   int, float, bool, enum name, string (rest of the line; surrounding quotes are dropped)
//   Vector2 / Vector3          x,y  or  x,y,z
//   a class with a (float, float) constructor, e.g. the game's Vector: x,y
//   array or List<T>           items separated by ';' (an empty value is an empty array/list)
//   @path                      a reference to an object of this prefab: '@' alone is the prefab root,
//                              '@A/B' the child B of its child A. For a GameObject member it is that object,
//                              for Transform its transform, for a component type that object's component.
// Example:
//   prefab map1
//     component MapSettings
//       Id = 1
//       RespawnPoints = -5,0; 5,0
//       RedTeamRespawnPoint = @Red
//       waypoints = @Ways/W1; @Ways/W2
//     child Red
//       position -10,2
//     child Ways
//       child W1
//         component BoxCollider2D
//           offset = 1,0
//           size = 2,2
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly List<Object> _assets = new List<Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return Parse(File.ReadAllText(path), Path.GetDirectoryName(path), Path.GetFileName(path));
        }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public Object LoadAsset(string name, Type type)
        {
            if (_destroyed) return null;
            string shortName = name.Substring(name.LastIndexOf('/') + 1);
            foreach (var a in _assets)
            {
                if (!string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(a.name, shortName, StringComparison.OrdinalIgnoreCase)) continue;
                var r = AsType(a, type);
                if (r != null) return r;
            }
            return null;
        }
        public T[] LoadAllAssets<T>() where T : Object
        {
            if (_destroyed) return new T[0];
            return _assets.Select(a => AsType(a, typeof(T))).Where(a => a != null).Cast<T>().ToArray();
        }

        static Object AsType(Object a, Type type)
        {
            if (type.IsInstanceOfType(a)) return a;
            var go = a as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        /// <summary>Unloads the bundle (it then equals null); with true its loaded assets are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            _destroyed = true;
            if (unloadAllLoadedObjects) foreach (var a in _assets) Engine.DestroyNow(a);
        }

        // ================= parsing =================

        internal static AssetBundle Parse(string content, string folder, string bundleName)
        {
            var bundle = new AssetBundle();
            bundle.name = bundleName;
            var lines = content.Replace("\r", "").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                if (IsBlank(line)) continue;
                string[] parts = line.Trim().Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
                int end = BlockEnd(lines, i);
                try
                {
                    switch (parts[0])
                    {
                        case "sprite": bundle._assets.Add(new Sprite { name = parts[1] }); break;
                        case "audio": bundle._assets.Add(new AudioClip { name = parts[1] }); break;
                        case "text":
                            bundle._assets.Add(new TextAsset(File.ReadAllText(Path.Combine(folder, parts[2].Trim()))) { name = parts[1] });
                            break;
                        case "prefab": bundle._assets.Add(PrefabBuilder.Build(parts[1], lines, i + 1, end)); break;
                        default: Debug.LogError(bundleName + ":" + (i + 1) + ": unknown asset kind '" + parts[0] + "'"); break;
                    }
                }
                catch (Exception e) { Debug.LogError(bundleName + ":" + (i + 1) + ": " + e.Message); }
                i = end - 1;
            }
            return bundle;
        }

        internal static bool IsBlank(string line) { var t = line.Trim(); return t.Length == 0 || t.StartsWith("#"); }
        internal static int Indent(string line) { return line.Length - line.TrimStart(' ', '\t').Length; }

        /// <summary>The index after the last line indented deeper than lines[start].</summary>
        internal static int BlockEnd(string[] lines, int start)
        {
            int indent = Indent(lines[start]);
            int i = start + 1;
            for (; i < lines.Length; i++)
                if (!IsBlank(lines[i]) && Indent(lines[i]) <= indent) break;
            return i;
        }

        /// <summary>Builds a prefab from its indented lines (see the format at the top of this file).</summary>
        static class PrefabBuilder
        {
            static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

            public static GameObject Build(string name, string[] lines, int from, int to)
            {
                GameObject root = Engine.Prefab(name);
                var refs = new List<Action>();
                Engine._makingAssets = true;
                try { Describe(root, root, lines, from, to, refs); }
                finally { Engine._makingAssets = false; }
                foreach (var r in refs) r();
                return root;
            }

            static void Describe(GameObject root, GameObject go, string[] lines, int from, int to, List<Action> refs)
            {
                for (int i = from; i < to; i++)
                {
                    if (IsBlank(lines[i])) continue;
                    int end = BlockEnd(lines, i);
                    string[] p = lines[i].Trim().Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
                    string arg = p.Length > 1 ? p[1].Trim() : "";
                    var t = go.transform;
                    switch (p[0])
                    {
                        case "position": t.localPosition = (Vector3)ParseValue(arg, typeof(Vector3)); break;
                        case "scale": t.localScale = (Vector3)ParseValue(arg, typeof(Vector3)); break;
                        case "rotation":
                            var v = (Vector3)ParseValue(arg, typeof(Vector3));
                            t.localEulerAngles = arg.Contains(",") ? v : new Vector3(0, 0, v.x);
                            break;
                        case "active": go.SetActive(bool.Parse(arg)); break;
                        case "tag": go.tag = arg; break;
                        case "layer":
                            int layer;
                            go.layer = int.TryParse(arg, out layer) ? layer : LayerMask.NameToLayer(arg);
                            break;
                        case "child":
                            var child = new GameObject(arg);
                            child.transform.SetParent(t, false);
                            Describe(root, child, lines, i + 1, end, refs);
                            break;
                        case "component":
                            var type = FindType(arg);
                            if (type == null) throw new Exception("unknown component type '" + arg + "'");
                            var c = go.AddComponent(type);
                            for (int j = i + 1; j < end; j++)
                                if (!IsBlank(lines[j])) SetMember(root, c, lines[j].Trim(), refs);
                            break;
                        default: throw new Exception("unknown prefab line '" + lines[i].Trim() + "'");
                    }
                    i = end - 1;
                }
            }

            static Type FindType(string name)
            {
                Type t;
                if (_types.TryGetValue(name, out t) && t != null) return t;
                t = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                    .Where(x => typeof(Component).IsAssignableFrom(x) && (x.FullName == name || x.Name == name))
                    .OrderBy(x => x.FullName == name ? 0 : 1).FirstOrDefault();
                _types[name] = t;
                return t;
            }

            static void SetMember(GameObject root, Component c, string line, List<Action> refs)
            {
                int eq = line.IndexOf('=');
                if (eq < 0) throw new Exception("expected '<member> = <value>': " + line);
                string member = line.Substring(0, eq).Trim(), text = line.Substring(eq + 1).Trim();
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                FieldInfo f = null; PropertyInfo p = null;
                for (var t = c.GetType(); t != null && f == null && p == null; t = t.BaseType)
                {
                    f = t.GetField(member, flags | BindingFlags.DeclaredOnly);
                    if (f == null) p = t.GetProperty(member, flags | BindingFlags.DeclaredOnly);
                }
                if (f == null && (p == null || !p.CanWrite)) throw new Exception(c.GetType().Name + " has no member '" + member + "'");
                Type type = f != null ? f.FieldType : p.PropertyType;
                Action<object> set = value => { if (f != null) f.SetValue(c, value); else p.SetValue(c, value); };
                if (text.Contains("@"))
                    refs.Add(() => set(ParseRefs(root, text, type)));   // children may come after the component
                else
                    set(ParseValue(text, type));
            }

            static object ParseRefs(GameObject root, string text, Type type)
            {
                Type item = ItemType(type);
                if (item == null) return Resolve(root, text, type);
                var items = text.Split(';').Select(s => s.Trim()).Where(s => s.Length > 0).Select(s => Resolve(root, s, item)).ToList();
                return MakeCollection(type, item, items);
            }

            static object Resolve(GameObject root, string text, Type type)
            {
                string path = text.TrimStart('@').Trim();
                Transform t = path.Length == 0 ? root.transform : root.transform.Find(path);
                if (t == null) throw new Exception("no child '" + path + "' in prefab " + root.name);
                if (type == typeof(GameObject)) return t.gameObject;
                if (typeof(Component).IsAssignableFrom(type)) return t.gameObject.GetComponent(type);
                throw new Exception("a reference can't go in a " + type.Name);
            }

            static Type ItemType(Type type)
            {
                if (type.IsArray) return type.GetElementType();
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return type.GetGenericArguments()[0];
                return null;
            }

            static object MakeCollection(Type type, Type item, List<object> items)
            {
                if (type.IsArray)
                {
                    var arr = Array.CreateInstance(item, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    return arr;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var x in items) list.Add(x);
                return list;
            }

            static float F(string s) { return float.Parse(s.Trim(), CultureInfo.InvariantCulture); }

            internal static object ParseValue(string text, Type type)
            {
                Type item = ItemType(type);
                if (item != null)
                {
                    var items = text.Split(';').Select(s => s.Trim()).Where(s => s.Length > 0).Select(s => ParseValue(s, item)).ToList();
                    return MakeCollection(type, item, items);
                }
                if (type == typeof(string))
                    return text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"' ? text.Substring(1, text.Length - 2) : text;
                if (type == typeof(int)) return int.Parse(text, CultureInfo.InvariantCulture);
                if (type == typeof(float)) return F(text);
                if (type == typeof(double)) return double.Parse(text, CultureInfo.InvariantCulture);
                if (type == typeof(bool)) return bool.Parse(text);
                if (type.IsEnum) return Enum.Parse(type, text, true);
                string[] n = text.Split(',');
                if (type == typeof(Vector2)) return new Vector2(F(n[0]), F(n[1]));
                if (type == typeof(Vector3)) return new Vector3(F(n[0]), n.Length > 1 ? F(n[1]) : 0, n.Length > 2 ? F(n[2]) : 0);
                var ctor = type.GetConstructor(new[] { typeof(float), typeof(float) });
                if (ctor != null && n.Length == 2) return ctor.Invoke(new object[] { F(n[0]), F(n[1]) });
                throw new Exception("can't read '" + text + "' as " + type.Name);
            }
        }
    }
}
