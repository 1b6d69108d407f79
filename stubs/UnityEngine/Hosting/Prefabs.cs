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
        private static readonly Dictionary<string, RootObject> PrefabTable = new Dictionary<string, RootObject>();
        private static readonly Dictionary<string, ListEntry> ListTable = new Dictionary<string, ListEntry>();
        private static readonly Dictionary<string, List<string>> ObjectTable = new Dictionary<string, List<string>>();
        private static readonly Dictionary<string, Type> TypeCache = new Dictionary<string, Type>();
        private static readonly List<Component> SharedComponents = new List<Component>();
        private static readonly Dictionary<string, string> RowLists = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> FrameTable = new Dictionary<string, string>();
        private static readonly HashSet<string> HiddenTable = new HashSet<string>();
        private static readonly HashSet<string> ParentTable = new HashSet<string>();

        public sealed class RootObject
        {
            public string Name { get; set; }
            public List<string> Components { get; set; } = new List<string>();

            /// <summary>The scene's other objects reference this root's components instead of blank ones.</summary>
            public bool Shared { get; set; }

            /// <summary>
            /// Buttons wired in the editor to a method of this root's scripts: child name → "Method [argument]";
            /// a click calls the method by name, as the button's persistent onClick listener would.
            /// </summary>
            public Dictionary<string, string> Buttons { get; set; } = new Dictionary<string, string>();
            /// <summary>Inspector values the scene holds: field name -> value (a reference is the path of a scene object).</summary>
            public Dictionary<string, JsonElement> Fields { get; set; }
        }

        /// <summary>Fields the table sets on the object being built, left unwired.</summary>
        private static ICollection<string> _tableFields;

        /// <summary>
        /// A list field the editor filled: the children's names (or how many, named after the field), and the
        /// components each entry carries besides the list's own type.
        /// </summary>
        public sealed class ListEntry
        {
            public List<string> Names { get; set; }
            public int Count { get; set; }
            public List<string> With { get; set; } = new List<string>();
        }

        private sealed class Table
        {
            public Dictionary<string, List<RootObject>> Scenes { get; set; }
            public Dictionary<string, JsonElement> Prefabs { get; set; }

            /// <summary>
            /// Lists of rows the editor would have filled, one row per value of an enum: "Type.listField"
            /// → the row's enum field, the enum's name, or the rows' names (space-separated).
            /// </summary>
            public Dictionary<string, string> Rows { get; set; }

            /// <summary>References whose blank object sits in a frame of its own (the code hides the frame): "Type.field" → the frame's name.</summary>
            public Dictionary<string, string> Frames { get; set; }

            /// <summary>References whose object the scene holds inactive until the code shows it: "Type.field".</summary>
            public List<string> Hidden { get; set; }

            /// <summary>References the editor wired to the script of their type on an object above: "Type.field".</summary>
            public List<string> Parents { get; set; }
            /// <summary>Lists the editor filled: "Type.field" → the children's names, or {"Count", "With": [types]}.</summary>
            public Dictionary<string, JsonElement> Lists { get; set; }

            /// <summary>References the editor wired to an object with more components: "Type.field" → component types.</summary>
            public Dictionary<string, List<string>> Objects { get; set; }
        }

        /// <summary>
        /// Reads a scene table file: {"Scenes": {name: [{"Name", "Components"}]}, "Prefabs": {path: [types]},
        /// "Lists": {"Namespace.Type._field": {"Count", "With": [types]}}}.
        /// </summary>
        public static void LoadTable(string path)
        {
            var table = JsonSerializer.Deserialize<Table>(File.ReadAllText(path),
                                                          new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip });
            foreach (var scene in table.Scenes ?? new Dictionary<string, List<RootObject>>()) Scenes[scene.Key] = scene.Value;
            foreach (var prefab in table.Prefabs ?? new Dictionary<string, JsonElement>())
                PrefabTable[prefab.Key] = prefab.Value.ValueKind == JsonValueKind.Array // component types, or {"Components", "Fields"}
                                              ? new RootObject { Name = prefab.Key, Components = prefab.Value.Deserialize<List<string>>() }
                                              : prefab.Value.Deserialize<RootObject>(new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            foreach (var rows in table.Rows ?? new Dictionary<string, string>()) RowLists[rows.Key] = rows.Value;
            foreach (var frame in table.Frames ?? new Dictionary<string, string>()) FrameTable[frame.Key] = frame.Value;
            foreach (var hidden in table.Hidden ?? new List<string>()) HiddenTable.Add(hidden);
            foreach (var parent in table.Parents ?? new List<string>()) ParentTable.Add(parent);
            foreach (var list in table.Lists ?? new Dictionary<string, JsonElement>())
                ListTable[list.Key] = list.Value.ValueKind == JsonValueKind.Array
                                          ? new ListEntry { Names = list.Value.Deserialize<List<string>>() }
                                          : list.Value.Deserialize<ListEntry>(new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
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
        public static GameObject Build(string name, IEnumerable<string> componentNames, bool asset, bool activate = true, ICollection<string> tableFields = null)
        {
            var wasCreatingAssets = PlayerLoop.CreatingAssets;
            PlayerLoop.CreatingAssets = asset;
            _tableFields = tableFields;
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
                _tableFields = null;
            }
        }

        /// <summary>Sets the table's field values on a scene root's components; references name scene objects by path, or a prefab as "@" and its Resources path.</summary>
        internal static void SetFields(GameObject go, RootObject root, IList<GameObject> roots)
        {
            if (root.Fields == null) return;
            var options = new JsonSerializerOptions { IncludeFields = true, Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() } };
            foreach (var entry in root.Fields)
            {
                var owner = go.Components.FirstOrDefault(c => SerializedFields(c.GetType()).Any(f => f.Name == entry.Key));
                if (owner == null)
                {
                    Debug.LogError($"{root.Name} has no field {entry.Key}");
                    continue;
                }
                var field = SerializedFields(owner.GetType()).First(f => f.Name == entry.Key);
                var type = field.FieldType;
                var element = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
                if (entry.Value.ValueKind == JsonValueKind.Null)
                    field.SetValue(owner, null); // left empty in the inspector
                else if (typeof(Object).IsAssignableFrom(type))
                    field.SetValue(owner, Reference(entry.Value.GetString(), type, roots));
                else if (element != null && typeof(Object).IsAssignableFrom(element))
                {
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (var path in entry.Value.EnumerateArray()) list.Add(Reference(path.GetString(), element, roots));
                    if (typeof(UI.Toggle).IsAssignableFrom(element)) // a list of toggles is one set of tabs
                    {
                        var group = owner.GetComponent<UI.ToggleGroup>() ?? (UI.ToggleGroup)PlayerLoop.AddComponent(owner.gameObject, typeof(UI.ToggleGroup), 1);
                        foreach (UI.Toggle toggle in list) toggle.group = group;
                    }
                    field.SetValue(owner, list);
                }
                else field.SetValue(owner, entry.Value.Deserialize(type, options));
            }
        }

        /// <summary>The nearest component of that type on the objects above the component's own.</summary>
        private static object Reference(string path, Type type, IList<GameObject> roots)
        {
            if (path.StartsWith("@")) // a prefab: "@" and its Resources path
                return type == typeof(GameObject) ? Resources.Load(path.Substring(1)) : ((GameObject)Resources.Load(path.Substring(1))).GetComponent(type);
            var names = path.Split('/');
            var go = roots.FirstOrDefault(r => r.name == names[0]);
            foreach (var name in names.Skip(1))
                go = go?.transform.Cast<Transform>().Select(t => t.gameObject).FirstOrDefault(c => c.name == name);
            if (go == null) throw new ArgumentException("no scene object " + path);
            return type == typeof(GameObject) ? (object)go : go.GetComponent(type);
        }

        /// <summary>
        /// A prefab for a Resources path: the table's entry, else the script named like the path's
        /// last part, else a blank object of that name.
        /// </summary>
        internal static GameObject BuildPrefab(string path)
        {
            var last = path.Split('/').Last();
            if (PrefabTable.TryGetValue(path, out var entry))
            {
                var prefab = Build(last, entry.Components, true, true, entry.Fields?.Keys);
                SetFields(prefab, entry, new[] { prefab });
                return prefab;
            }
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
                var key = field.DeclaringType.FullName + "." + field.Name; // how the table names the reference
                if (depth == 0 && _tableFields != null && _tableFields.Contains(field.Name)) continue;
                if (value is Object o ? o != null : value != null) continue;
                if (type == typeof(string)) field.SetValue(component, string.Empty);
                else if (type.IsArray) field.SetValue(component, Art(field.Name, type.GetElementType(), Array.CreateInstance(type.GetElementType(), IsArt(type.GetElementType()) ? ArtCount : 0)));
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && depth < WireDepth
                         && RowLists.TryGetValue(key, out var enumField))
                    field.SetValue(component, Rows(component, type, enumField, depth));
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && ListTable.TryGetValue(key, out var entry))
                    field.SetValue(component, Entries(component, field.Name, type.GetGenericArguments()[0], entry, depth));
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) field.SetValue(component, Art(field.Name, type.GetGenericArguments()[0], (IList)Activator.CreateInstance(type)));
                else if (!typeof(Transform).IsAssignableFrom(type) && typeof(Component).IsAssignableFrom(type) && component.GetComponent(type) is Component own && own != component)
                    field.SetValue(component, own); // the table put that component on the object itself
                else if (SharedComponents.FirstOrDefault(c => c != null && type.IsInstanceOfType(c)) is Component shared) field.SetValue(component, shared);
                else if (ParentTable.Contains(key) && Above(component, type) is Component above) field.SetValue(component, above);
                else if (depth >= WireDepth) continue;
                else if (type == typeof(GameObject))
                {
                    var child = CreateChild(component, field.Name);
                    if (ObjectTable.TryGetValue(key, out var types))
                        foreach (var t in types.Select(FindType).Where(t => t != null)) PlayerLoop.AddComponent(child, t, depth + 1);
                    field.SetValue(component, child);
                    if (HiddenTable.Contains(key)) child.SetActive(false);
                }
                else if (typeof(Component).IsAssignableFrom(type))
                {
                    var concrete = Concrete(type);
                    if (concrete == null) continue;
                    var child = CreateChild(component, field.Name);
                    if (FrameTable.TryGetValue(key, out var frameName))
                    {
                        var frame = new GameObject(frameName, component.gameObject.IsAsset);
                        frame.transform.SetParent(component.transform, false);
                        child.transform.SetParent(frame.transform, false);
                    }
                    if (ObjectTable.TryGetValue(key, out var with))
                        foreach (var t in with.Select(FindType).Where(t => t != null)) PlayerLoop.AddComponent(child, t, depth + 1);
                    field.SetValue(component, typeof(Transform).IsAssignableFrom(concrete)
                                                  ? child.transform
                                                  : PlayerLoop.AddComponent(child, concrete, depth + 1));
                    if (concrete == typeof(UI.Button)) Label(child);
                    if (HiddenTable.Contains(key)) child.SetActive(false);
                }
            }
        }

        /// <summary>
        /// A list of rows (see Table.Rows): a child per value of the enum (or name), named after it; a row that
        /// serializes the enum carries its value; toggle rows are one group, the first on, each with
        /// the animator of its transition.
        /// </summary>
        private static IList Rows(Component owner, Type listType, string enumName, int depth)
        {
            var list = (IList)Activator.CreateInstance(listType);
            var element = listType.GetGenericArguments()[0];
            var field = SerializedFields(element).FirstOrDefault(f => f.Name == enumName);
            var enumType = field?.FieldType ?? AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                               .SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.IsEnum && (t.FullName == enumName || t.Name == enumName));
            foreach (var value in enumType != null ? Enum.GetValues(enumType).Cast<object>() : enumName.Split(' '))
            {
                var child = new GameObject(value.ToString(), owner.gameObject.IsAsset);
                child.transform.SetParent(owner.transform, false);
                // each row is wired as deep as its list's owner, as a prefab of its own would be
                var row = PlayerLoop.AddComponent(child, element, depth);
                field?.SetValue(row, value);
                if (row is UI.Toggle toggle)
                {
                    PlayerLoop.AddComponent(child, typeof(Animator), depth);
                    toggle.group = owner.GetComponent<UI.ToggleGroup>() ?? (UI.ToggleGroup)PlayerLoop.AddComponent(owner.gameObject, typeof(UI.ToggleGroup), depth);
                    toggle.isOn = list.Count == 0;
                }
                list.Add(row);
            }
            return list;
        }

        /// <summary>
        /// A list of components the table says the editor filled: one child named after the field per
        /// entry; toggles of one list are tabs, in one group on the owner.
        /// </summary>
        private static IList Entries(Component owner, string fieldName, Type element, ListEntry entry, int depth)
        {
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
            var group = typeof(UI.Toggle).IsAssignableFrom(element) ? PlayerLoop.AddComponent(owner.gameObject, typeof(UI.ToggleGroup), depth + 1) as UI.ToggleGroup : null;
            foreach (var childName in entry.Names ?? Enumerable.Repeat(fieldName, entry.Count).ToList())
            {
                var child = CreateChild(owner, childName);
                foreach (var name in entry.With) PlayerLoop.AddComponent(child, FindType(name), depth + 1);
                var item = element == typeof(GameObject) ? (object)child
                           : typeof(Transform).IsAssignableFrom(element) ? child.transform
                           : PlayerLoop.AddComponent(child, Concrete(element) ?? element, depth + 1);
                if (item is UI.Toggle toggle) toggle.group = group;
                if (element == typeof(UI.Button)) Label(child);
                list.Add(item);
            }
            return list;
        }

        /// <summary>Adds the root's editor-wired buttons (see RootObject.Buttons).</summary>
        internal static void AddButtons(GameObject root, Dictionary<string, string> buttons)
        {
            foreach (var button in buttons)
            {
                var child = new GameObject(button.Key, false);
                child.transform.SetParent(root.transform, false);
                var parts = button.Value.Split(new[] { ' ' }, 2);
                ((UI.Button)PlayerLoop.AddComponent(child, typeof(UI.Button), WireDepth)).onClick
                    .AddListener(() => root.SendMessage(parts[0], parts.Length > 1 ? parts[1] : null));
                Label(child);
            }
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

        private static Component Above(Component component, Type type)
        {
            for (var t = component.transform.parent; t != null; t = t.parent)
                if (t.gameObject.GetComponent(type) is Component found) return found;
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
