// Helpers for the scene builders: objects, components, texts, images and wired buttons, as a Unity scene
// file would hold them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    public static class Build
    {
        /// <summary>
        /// What a wired button calls: a public method of a scene component, with its typed args. It sits on
        /// the button, so that a copy of a template presses the copy's target.
        /// </summary>
        public class Click : MonoBehaviour
        {
            public Component Target;
            public string Method;
            public string Args;

            public void Press()
            {
                var m = Target.GetType().GetMethod(Method, BindingFlags.Instance | BindingFlags.Public);
                var ps = m.GetParameters();
                var words = string.IsNullOrEmpty(Args) ? new string[0] : Args.Split(' ');
                var args = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++)
                    args[i] = i < words.Length ? Convert.ChangeType(words[i], ps[i].ParameterType, System.Globalization.CultureInfo.InvariantCulture) : null;
                m.Invoke(Target, args);
            }
        }

        /// <summary>The components that the builders made, for `click` on a closed window's component.</summary>
        public static readonly List<Component> Made = new List<Component>();

        public static GameObject Obj(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            if (!active) go.SetActive(false);
            return go;
        }

        public static GameObject Obj(string name, Component parent, bool active = true)
        {
            return Obj(name, parent.transform, active);
        }

        /// <summary>
        /// An object outside the scene for the game to Instantiate (a prefab), with its parts built under it.
        /// </summary>
        public static GameObject Prefab(string name)
        {
            var prefab = Engine.Prefab(name);
            Prefabs.Add(prefab);
            return prefab;
        }

        /// <summary>The prefabs that the builders made; their components are not the scene's.</summary>
        public static readonly List<GameObject> Prefabs = new List<GameObject>();

        /// <summary>
        /// Adds a component. As Unity's serializer does, its serialized array, list and UnityEvent fields start
        /// empty, not null; the builder sets those the code indexes.
        /// </summary>
        public static T Add<T>(GameObject go) where T : Component
        {
            var c = go.AddComponent<T>();
            Made.Add(c);
            for (var t = typeof(T); t != null && t.Assembly.GetName().Name == "Game"; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.GetValue(c) != null) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (f.FieldType.IsArray)
                        f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                    else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                        f.SetValue(c, Activator.CreateInstance(f.FieldType));
                    else if (typeof(UnityEvent).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
                        f.SetValue(c, Activator.CreateInstance(f.FieldType));
                }
            }
            return c;
        }

        /// <summary>A child object carrying a new component of that type.</summary>
        public static T Child<T>(Component parent, string name, bool active = true) where T : Component
        {
            return Add<T>(Obj(name, parent.transform, active));
        }

        public static Text Label(Component parent, string name, string text)
        {
            var t = Child<Text>(parent, name);
            t.text = text;
            return t;
        }

        public static Image Img(Component parent, string name)
        {
            return Child<Image>(parent, name);
        }

        /// <summary>A button with a text label whose click calls target.method (a public method of the game).</summary>
        public static Button Btn(Component parent, string name, string label, Component target, string method, string args = "", bool active = true)
        {
            var b = Child<Button>(parent, name, active);
            b.gameObject.AddComponent<Image>();
            Label(b, "Text", label);
            var click = b.gameObject.AddComponent<Click>();
            click.Target = target;
            click.Method = method;
            click.Args = args;
            b.onClick.AddListener(click.Press);
            return b;
        }
    }
}
