// What the scene and prefab files give the game's components in Unity, given here in code: every still-empty
// serialized reference gets an object (a blank widget child, a prefab, the scene's own instance of that type, or a
// data asset from Resources/), and every public On...Click() of a view gets a button that calls it, as the prefabs'
// buttons do through their inspector-set onClick.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa.Host
{
    public static class Wiring
    {
        private static readonly Assembly game = typeof(GamebookManager).Assembly;
        private static GameObject prefabs;
        private static readonly Dictionary<Type, Component> prefabCache = new Dictionary<Type, Component>();
        private static readonly HashSet<Type> building = new HashSet<Type>();

        /// <summary>How many elements an array of widgets gets where a builder doesn't say (tabs, selectors...).</summary>
        public const int ArrayLength = 4;

        /// <summary>Data assets by "Type.field" (or by field type name), as the inspector would point them.</summary>
        public static readonly Dictionary<string, string> Assets = new Dictionary<string, string>();

        /// <summary>What a prefab of this type holds besides its script (its other components, its settings).</summary>
        public static readonly Dictionary<Type, Action<Component>> Compose = new Dictionary<Type, Action<Component>>();

        /// <summary>What a prefab of this type holds that refers to its wired parts (lists of its buttons...).</summary>
        public static readonly Dictionary<Type, Action<Component>> After = new Dictionary<Type, Action<Component>>();

        /// <summary>Forgets the prefabs and what the scenes registered, for a fresh start.</summary>
        public static void Reset()
        {
            prefabs = null;
            prefabCache.Clear();
            Assets.Clear();
            Compose.Clear();
            After.Clear();
        }

        /// <summary>A prefab asset: kept under an inactive holder that survives scene loads.</summary>
        public static Component Prefab(Type type)
        {
            if (prefabCache.TryGetValue(type, out Component cached) && cached)
            {
                return cached;
            }
            if (!prefabs)
            {
                prefabs = new GameObject("Prefabs");
                prefabs.SetActive(false);
                UnityEngine.Object.DontDestroyOnLoad(prefabs);
            }
            GameObject go = new GameObject(type.Name);
            go.transform.SetParent(prefabs.transform, false);
            Component c = Add(go, type);
            prefabCache[type] = c;
            // the cache above already ends a loop through this type, so a prefab made while a component of its type is
            // being wired is wired too
            bool wiring = building.Remove(type);
            Wire(c);
            if (wiring)
            {
                building.Add(type);
            }
            return c;
        }

        public static T Prefab<T>() where T : Component
        {
            return (T)Prefab(typeof(T));
        }

        /// <summary>A scene object with the game's component, composed and wired.</summary>
        public static T Create<T>(string name, Transform parent = null) where T : Component
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            T c = (T)Add(go, typeof(T));
            Wire(c);
            return c;
        }

        public static Component Add(GameObject go, Type type)
        {
            Component c = go.GetComponent(type) ?? go.AddComponent(type);
            foreach (KeyValuePair<Type, Action<Component>> compose in Compose.Where(kv => kv.Key.IsAssignableFrom(type)).ToList())
            {
                compose.Value(c);
            }
            return c;
        }

        /// <summary>Gives each still-empty serialized reference of the component an object, as its scene or prefab would.</summary>
        public static void Wire(Component c)
        {
            if (!building.Add(c.GetType()))
            {
                return;
            }
            try
            {
                foreach (FieldInfo f in Fields(c.GetType()))
                {
                    object value = f.GetValue(c);
                    if (value is UnityEngine.Object o ? o : value != null && !(value is Array a && a.Length == 0))
                    {
                        continue;
                    }
                    object made = f.IsDefined(typeof(HideInInspector)) ? null : Make(c, f);
                    if (made != null)
                    {
                        f.SetValue(c, made);
                    }
                    else if (value == null)
                    {
                        f.SetValue(c, Deserialized(f.FieldType));
                    }
                }
                AddClickButtons(c);
                foreach (KeyValuePair<Type, Action<Component>> after in After.Where(kv => kv.Key.IsAssignableFrom(c.GetType())).ToList())
                {
                    after.Value(c);
                }
            }
            finally
            {
                building.Remove(c.GetType());
            }
        }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t.Assembly == game; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        && (f.Attributes & FieldAttributes.NotSerialized) == 0 && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        yield return f;
                    }
                }
            }
        }

        /// <summary>What Unity's deserialization leaves in a serialized field that the file gives no value: never null but for
        /// object references and for classes nested deeper than Unity's serialization depth limit (10).</summary>
        private static object Deserialized(Type type, int depth = 0)
        {
            if (type == typeof(string))
            {
                return "";
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (depth < 10 && type.IsClass && !typeof(UnityEngine.Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false)
                && type.GetConstructor(Type.EmptyTypes) != null)
            {
                // its own fields are deserialized the same way (a ShipList's ships: an empty list)
                object made = Activator.CreateInstance(type);
                foreach (FieldInfo f in Fields(type).Where(f => f.GetValue(made) == null))
                {
                    f.SetValue(made, Deserialized(f.FieldType, depth + 1));
                }
                return made;
            }
            return null;
        }

        private static object Make(Component owner, FieldInfo f)
        {
            Type type = f.FieldType;
            bool prefab = f.Name.ToLowerInvariant().Contains("prefab") || f.Name.ToLowerInvariant().Contains("prafab");
            if (type.IsArray && (typeof(Component).IsAssignableFrom(type.GetElementType()) || type.GetElementType() == typeof(GameObject)) && prefab)
            {
                Array array = Array.CreateInstance(type.GetElementType(), 2);
                object element = MakeObject(owner, f.Name, type.GetElementType(), true);
                array.SetValue(element, 0);
                array.SetValue(element, 1);
                return array;
            }
            if (type.IsArray && (typeof(Component).IsAssignableFrom(type.GetElementType()) || type.GetElementType() == typeof(GameObject)))
            {
                Array array = Array.CreateInstance(type.GetElementType(), ArrayLength);
                for (int i = 0; i < ArrayLength; i++)
                {
                    array.SetValue(MakeObject(owner, f.Name + i, type.GetElementType(), false), i);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(TextAsset))
            {
                string path;
                if (Assets.TryGetValue(f.DeclaringType.Name + "." + f.Name, out path) || Assets.TryGetValue(type.Name, out path))
                {
                    return Resources.Load(path, type);
                }
                return Resources.Load("Data/" + type.Name, type);
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                return MakeObject(owner, f.Name, type, prefab);
            }
            return null;
        }

        private static object MakeObject(Component owner, string name, Type type, bool prefab)
        {
            if (type == typeof(GameObject))
            {
                GameObject child = new GameObject(name, typeof(CanvasGroup));
                child.transform.SetParent(prefab ? Prefab(typeof(Transform)).transform : owner.transform, false);
                return child;
            }
            if (type.IsAbstract || type.IsInterface)
            {
                return null;
            }
            if (type.Assembly == game)
            {
                if (prefab)
                {
                    return Prefab(type);
                }
                UnityEngine.Object existing = UnityEngine.Object.FindObjectOfType(type);
                if (existing)
                {
                    return existing;
                }
                if (building.Contains(type))
                {
                    return null;
                }
            }
            Transform parent = prefab ? Prefab(typeof(Transform)).transform : owner.transform;
            if (type == typeof(Transform) || type == typeof(RectTransform))
            {
                GameObject holder = new GameObject(name);
                holder.transform.SetParent(parent, false);
                return holder.transform;
            }
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            Component c = Add(go, type);
            if (type.Assembly == game)
            {
                Wire(c);
            }
            else if (c is Button)
            {
                new GameObject("Text", typeof(Text)).transform.SetParent(go.transform, false);
            }
            else if (c is InputField input)
            {
                GameObject placeholder = new GameObject("Placeholder", typeof(Text));
                placeholder.transform.SetParent(go.transform, false);
                input.placeholder = placeholder.GetComponent<Text>();
            }
            return c;
        }

        /// <summary>A button for each public On...Click() of a game view, calling it as the prefab's button does.</summary>
        private static void AddClickButtons(Component c)
        {
            if (c.GetType().Assembly != game || c is UIController)
            {
                return;
            }
            Dictionary<string, Button> fields = Fields(c.GetType()).Where(f => f.FieldType == typeof(Button))
                .Select(f => (Button)f.GetValue(c)).Where(b => b).GroupBy(b => Normalize(b.name)).ToDictionary(g => g.Key, g => g.First());
            foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (!m.Name.StartsWith("On") || !m.Name.EndsWith("Click") || m.GetParameters().Length > 0 || m.DeclaringType.Assembly != game)
                {
                    continue;
                }
                string label = ButtonName(m.Name);
                if (!fields.TryGetValue(Normalize(label), out Button button))
                {
                    if (c.transform.Find(label) != null)
                    {
                        continue;
                    }
                    GameObject go = new GameObject(label);
                    go.transform.SetParent(c.transform, false);
                    button = go.AddComponent<Button>();
                }
                button.onClick.AddPersistentListener(c, m.Name);
            }
            MethodInfo tabClick = c.GetType().GetMethod("OnTabButtonClick", new[] { typeof(GameObject) });
            FieldInfo tabs = c.GetType().GetField("tabs");
            if (tabClick != null && tabs != null && tabs.GetValue(c) is Toggle[] toggles)
            {
                foreach (Toggle tab in toggles)
                {
                    tab.onValueChanged.AddPersistentListener(c, tabClick.Name, tab.gameObject);
                }
            }
        }

        private static string Normalize(string name)
        {
            name = name.ToLowerInvariant();
            foreach (string end in new[] { "button", "btn" })
            {
                if (name.EndsWith(end))
                {
                    name = name.Substring(0, name.Length - end.Length);
                }
            }
            return name;
        }

        public static string ButtonName(string method)
        {
            string name = method.Substring(2);
            foreach (string end in new[] { "ButtonClick", "BtnClick", "Click" })
            {
                if (name.EndsWith(end))
                {
                    return name.Substring(0, name.Length - end.Length);
                }
            }
            return name;
        }
    }
}
