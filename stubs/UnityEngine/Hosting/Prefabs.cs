// Stand-in for what Unity's scenes and prefabs hold: a table (scene name -> root objects and the
// component types they carry; prefab path -> component types), the inspector references that the
// editor would have wired, and Instantiate's copy of an object tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine.Hosting
{
    public static class Prefabs
    {
        /// <summary>How deep blank objects are made for empty inspector references.</summary>
        public const int WireDepth = 3;

        private static readonly Dictionary<string, List<RootObject>> Scenes = new Dictionary<string, List<RootObject>>();
        private static readonly Dictionary<string, List<string>> PrefabTable = new Dictionary<string, List<string>>();
        private static readonly Dictionary<string, List<string>> ListTable = new Dictionary<string, List<string>>();
        private static readonly Dictionary<string, List<string>> ObjectTable = new Dictionary<string, List<string>>();
        private static readonly Dictionary<string, Type> TypeCache = new Dictionary<string, Type>();
        private static readonly List<Component> SharedComponents = new List<Component>();

        public sealed class RootObject
        {
            public string Name { get; set; }
            public List<string> Components { get; set; } = new List<string>();

            /// <summary>The scene's other objects reference this root's components instead of blank ones.</summary>
            public bool Shared { get; set; }

            /// <summary>A button's persistent onClick call, "Object.Method" or "Object.Method(argument)": a message to the scene's object.</summary>
            public string OnClick { get; set; }
        }

        private sealed class Table
        {
            public Dictionary<string, List<RootObject>> Scenes { get; set; }
            public Dictionary<string, List<string>> Prefabs { get; set; }

            /// <summary>Lists the editor filled: "Type.field" -> the names of the children it holds.</summary>
            public Dictionary<string, List<string>> Lists { get; set; }

            /// <summary>GameObject references the editor wired to an object with components: "Type.field" -> component types.</summary>
            public Dictionary<string, List<string>> Objects { get; set; }
        }

        /// <summary>Reads a scene table file: {"Scenes": {name: [{"Name", "Components"}]}, "Prefabs": {path: [types]}, "Lists"/"Objects": {"Type.field": [names/types]}}.</summary>
        public static void LoadTable(string path)
        {
            var table = JsonSerializer.Deserialize<Table>(File.ReadAllText(path),
                                                          new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip });
            foreach (var scene in table.Scenes ?? new Dictionary<string, List<RootObject>>()) Scenes[scene.Key] = scene.Value;
            foreach (var prefab in table.Prefabs ?? new Dictionary<string, List<string>>()) PrefabTable[prefab.Key] = prefab.Value;
            foreach (var list in table.Lists ?? new Dictionary<string, List<string>>()) ListTable[list.Key] = list.Value;
            foreach (var entry in table.Objects ?? new Dictionary<string, List<string>>()) ObjectTable[entry.Key] = entry.Value;
        }

        public static bool HasScene(string name) => Scenes.ContainsKey(name);

        internal static IEnumerable<RootObject> SceneRoots(string name) => Scenes[name];

        /// <summary>Empty references of this object's component types are wired to it from now on.</summary>
        internal static void Share(GameObject root)
        {
            SharedComponents.RemoveAll(c => c == null);
            SharedComponents.AddRange(root.GetComponents<Component>().Where(c => !(c is Transform)));
        }

        /// <summary>Wires the button's onClick as the editor's persistent call would: the message, with its string argument, to the named object.</summary>
        internal static void AddPersistentCall(GameObject button, string call)
        {
            var open = call.IndexOf('(');
            var target = call.Substring(0, call.LastIndexOf('.', open < 0 ? call.Length - 1 : open));
            var method = call.Substring(target.Length + 1, (open < 0 ? call.Length : open) - target.Length - 1);
            var argument = open < 0 ? null : call.Substring(open + 1, call.Length - open - 2);
            button.GetComponent<UI.Button>().onClick.AddListener(() => GameObject.Find(target).SendMessage(method, argument));
        }

        /// <summary>A type by full name, else by short name, from the loaded assemblies.</summary>
        public static Type FindType(string name)
        {
            if (TypeCache.TryGetValue(name, out var cached)) return cached;
            var types = AppDomain.CurrentDomain.GetAssemblies()
                                 .Where(a => !a.IsDynamic)
                                 .SelectMany(a =>
                                 {
                                     try { return a.GetTypes(); }
                                     catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
                                 })
                                 .Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition)
                                 .ToList();
            var found = types.FirstOrDefault(t => t.FullName == name) ?? types.FirstOrDefault(t => t.Name == name);
            TypeCache[name] = found;
            return found;
        }

        /// <summary>Builds an object carrying the named components, its references wired, then wakes it.</summary>
        public static GameObject Build(string name, IEnumerable<string> componentNames, bool asset, bool activate = true)
        {
            var wasCreatingAssets = PlayerLoop.CreatingAssets;
            PlayerLoop.CreatingAssets = asset;
            try
            {
                var go = new GameObject(name, asset);
                go.SetActive(false);
                foreach (var componentName in componentNames)
                {
                    var type = FindType(componentName);
                    if (type == null)
                    {
                        Debug.LogError($"The referenced script ({componentName}) on this Behaviour is missing!");
                        continue;
                    }
                    if (go.GetComponent(type) == null) PlayerLoop.AddComponent(go, type, 0);
                }
                if (activate) go.SetActive(true);
                return go;
            }
            finally
            {
                PlayerLoop.CreatingAssets = wasCreatingAssets;
            }
        }

        /// <summary>
        /// A prefab for a Resources path: the table's entry, else the script named like the path's
        /// last part, else a blank object of that name.
        /// </summary>
        internal static GameObject BuildPrefab(string path)
        {
            var last = path.Split('/').Last();
            if (PrefabTable.TryGetValue(path, out var components)) return Build(last, components, true);
            return Build(last, FindType(last) != null ? new[] { last } : new string[0], true);
        }

        private static bool IsSerialized(FieldInfo f)
            => !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized
               && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null);

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) yield return f;
        }

        /// <summary>How many placeholders stand for a list of art (sprites, textures, clips) the editor would have filled.</summary>
        public const int ArtCount = 8;

        private static bool IsArt(Type type) => typeof(Object).IsAssignableFrom(type) && type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type) && !type.IsAbstract;

        /// <summary>Fills a list of art with blank placeholders named after the field, so art picked by index is there.</summary>
        private static IList Art(string name, Type element, IList list)
        {
            if (!IsArt(element)) return list;
            for (var i = 0; i < ArtCount; i++)
            {
                var placeholder = (Object)Activator.CreateInstance(element, true);
                placeholder.name = name + i;
                if (list.IsFixedSize) list[i] = placeholder; else list.Add(placeholder);
            }
            return list;
        }

        /// <summary>
        /// Fills the empty inspector references of a component made by the engine: a blank child
        /// named after the field, carrying the referenced component; lists and arrays empty, but
        /// lists of art hold a few placeholders.
        /// </summary>
        internal static void Wire(Component component, int depth)
        {
            foreach (var field in SerializedFields(component.GetType()))
            {
                var type = field.FieldType;
                var value = field.GetValue(component);
                if (value is Object o ? o != null : value != null) continue;
                if (type == typeof(string)) field.SetValue(component, string.Empty);
                else if (type.IsArray) field.SetValue(component, Art(field.Name, type.GetElementType(), Array.CreateInstance(type.GetElementType(), IsArt(type.GetElementType()) ? ArtCount : 0)));
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && depth < WireDepth
                         && ListTable.TryGetValue(field.DeclaringType.FullName + "." + field.Name, out var names))
                    field.SetValue(component, Children(component, type.GetGenericArguments()[0], names, depth, (IList)Activator.CreateInstance(type)));
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) field.SetValue(component, Art(field.Name, type.GetGenericArguments()[0], (IList)Activator.CreateInstance(type)));
                else if (!typeof(Transform).IsAssignableFrom(type) && typeof(Component).IsAssignableFrom(type) && component.GetComponent(type) is Component own && own != component)
                    field.SetValue(component, own); // the table put that component on the object itself
                else if (SharedComponents.FirstOrDefault(c => c != null && type.IsInstanceOfType(c)) is Component shared) field.SetValue(component, shared);
                else if (depth >= WireDepth) continue;
                else if (type == typeof(GameObject))
                {
                    var child = CreateChild(component, field.Name);
                    if (ObjectTable.TryGetValue(field.DeclaringType.FullName + "." + field.Name, out var types))
                        foreach (var t in types.Select(FindType).Where(t => t != null)) PlayerLoop.AddComponent(child, t, depth + 1);
                    field.SetValue(component, child);
                }
                else if (typeof(Component).IsAssignableFrom(type))
                {
                    var concrete = Concrete(type);
                    if (concrete == null) continue;
                    var child = CreateChild(component, field.Name);
                    field.SetValue(component, typeof(Transform).IsAssignableFrom(concrete)
                                                  ? child.transform
                                                  : PlayerLoop.AddComponent(child, concrete, depth + 1));
                    if (concrete == typeof(UI.Button)) Label(child);
                }
            }
        }

        /// <summary>A list the editor filled with child objects: one child a name, carrying the element component.</summary>
        private static IList Children(Component owner, Type element, List<string> names, int depth, IList list)
        {
            foreach (var name in names)
            {
                var child = CreateChild(owner, name);
                if (element == typeof(GameObject)) list.Add(child);
                else if (Concrete(element) is Type concrete)
                {
                    list.Add(PlayerLoop.AddComponent(child, concrete, depth + 1));
                    if (concrete == typeof(UI.Button)) Label(child);
                }
            }
            return list;
        }

        /// <summary>The label a button made in the editor carries: a child "Text (TMP)" with a TextMeshPro text.</summary>
        private static void Label(GameObject button)
        {
            var label = new GameObject("Text (TMP)", button.IsAsset);
            label.transform.SetParent(button.transform, false);
            PlayerLoop.AddComponent(label, FindType("TMPro.TextMeshProUGUI") ?? typeof(UI.Text), WireDepth);
        }

        /// <summary>The component the editor would have put there; an abstract graphic is an Image.</summary>
        private static Type Concrete(Type type)
        {
            if (type == typeof(UI.Graphic) || type == typeof(UI.MaskableGraphic)) return typeof(UI.Image);
            if (!type.IsAbstract && !type.IsInterface && !type.ContainsGenericParameters) return type;
            return null;
        }

        private static GameObject CreateChild(Component owner, string fieldName)
        {
            var child = new GameObject(fieldName.StartsWith("m_") ? fieldName.Substring(2) : fieldName.TrimStart('_'), owner.gameObject.IsAsset);
            child.transform.SetParent(owner.transform, false);
            return child;
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(original, null) || original.IsDestroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            var sourceObject = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceObject == null) return original.CloneRaw();

            var map = new Dictionary<Object, Object>();
            var wasCreatingAssets = PlayerLoop.CreatingAssets;
            PlayerLoop.CreatingAssets = false;
            GameObject clone;
            try
            {
                clone = CloneTree(sourceObject, map);
                foreach (var pair in map.Where(p => p.Key is Component).ToList()) CopyFields((Component)pair.Key, (Component)pair.Value, map);
                clone.name = sourceObject.name + "(Clone)";
                if (parent != null) clone.transform.SetParent(parent, worldPositionStays);
            }
            finally
            {
                PlayerLoop.CreatingAssets = wasCreatingAssets;
            }
            clone.SetActive(sourceObject.activeSelf);
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, false);
            clone.SetActive(false);
            map[source] = clone;
            map[source.transform] = clone.transform;
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localScale = source.transform.localScale;
            clone.transform.localEulerAngles = source.transform.localEulerAngles;
            if (source.transform is RectTransform from && clone.transform is RectTransform to)
            {
                to.anchoredPosition = from.anchoredPosition;
                to.sizeDelta = from.sizeDelta;
            }
            foreach (var component in source.Components.Skip(1).Where(c => !c.IsDestroyed))
                map[component] = PlayerLoop.CreateRaw(clone, component.GetType());
            foreach (Transform child in source.transform)
            {
                var childClone = CloneTree(child.gameObject, map);
                childClone.transform.SetParent(clone.transform, false);
                childClone.SetActive(child.gameObject.activeSelf);
            }
            return clone;
        }

        /// <summary>Copies what the engine serializes; references inside the copied tree point into the copy.</summary>
        private static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            if (source is Behaviour from && target is Behaviour to) to.enabled = from.enabled;
            var engineType = source.GetType().Assembly == typeof(Object).Assembly;
            for (var t = source.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsStatic || !(engineType || IsSerialized(field))) continue;
                    if (TryCopy(field.GetValue(source), field.FieldType, map, out var copy)) field.SetValue(target, copy);
                }
            }
        }

        private static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            if (value == null || type.IsValueType || value is string) return true;
            if (value is Object o)
            {
                copy = map.TryGetValue(o, out var mapped) ? mapped : o;
                return true;
            }
            if (value is Array array)
            {
                var result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++)
                {
                    TryCopy(array.GetValue(i), array.GetType().GetElementType(), map, out var item);
                    result.SetValue(item, i);
                }
                copy = result;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var element in (IList)value)
                {
                    TryCopy(element, type.GetGenericArguments()[0], map, out var item);
                    list.Add(item);
                }
                copy = list;
                return true;
            }
            // other classes keep the copy's own instance from its constructor
            return false;
        }
    }
}
