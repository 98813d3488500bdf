// Stand-in for Unity's assets and serialization (UnityEngine): Resources read from the copied
// src/Resources, prefab JSON files in place of prefab assets, blank placeholders where Unity would
// fill serialized fields from scene and prefab files, Instantiate's copy, and PlayerPrefs kept in
// a JSON file. Not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> Cache = new Dictionary<(string, Type), Object>();

        /// <summary>The folder that src/Resources is copied to beside the build.</summary>
        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static void ClearCache() => Cache.Clear();

        /// <summary>
        /// This untyped overload finds only text files, which come back as TextAsset; Unity's
        /// untyped Load returns whatever asset lies at the path.
        /// </summary>
        public static Object Load(string path) => FindFile(path, ".json", ".txt") != null ? Load(path, typeof(TextAsset)) : null;

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            if (Cache.TryGetValue((path, type), out Object cached) && cached != null)
            {
                return cached;
            }

            Object asset;
            if (type == typeof(TextAsset))
            {
                string file = FindFile(path, ".json", ".txt", ".bytes");
                asset = file == null ? null : new TextAsset(File.ReadAllText(file));
            }
            else if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                string file = FindFile(path, ".json");
                GameObject go = file != null ? Prefabs.Build(JObject.Parse(File.ReadAllText(file)), type) : null;
                asset = go == null ? null : type == typeof(GameObject) ? go : go.GetComponent(type);
            }
            else
            {
                // Any other asset type is made blank even when no file exists at the path, so this
                // branch never gives null, while Unity returns null for a missing asset.
                asset = (Object)Activator.CreateInstance(type, true);
            }

            if (asset != null)
            {
                asset.name = Path.GetFileName(path);
                Cache[(path, type)] = asset;
            }

            return asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();

        public static Object[] LoadAll(string path, Type type)
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir))
            {
                return new Object[0];
            }

            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                .Select(f => Path.ChangeExtension(Path.GetRelativePath(Root, f), null).Replace('\\', '/'))
                .Distinct()
                .OrderBy(p => p, StringComparer.Ordinal)
                .Select(p => Load(p, type))
                .Where(a => a != null)
                .ToArray();
        }

        private static string FindFile(string path, params string[] extensions) =>
            extensions.Select(e => Path.Combine(Root, path + e)).FirstOrDefault(File.Exists);
    }

    /// <summary>Prefab JSON files, blank placeholders, and the serialized-field rules they share.</summary>
    public static class Prefabs
    {
        private const int MaxDepth = 3;
        private static readonly HashSet<Object> Placeholders = new HashSet<Object>();

        /// <summary>True for a blank asset that stands where a scene or prefab file would have named one.</summary>
        public static bool IsPlaceholder(Object asset) => Placeholders.Contains(asset);
        private static readonly Assembly StubAssembly = typeof(Object).Assembly;
        private static readonly Dictionary<string, Type> TypeCache = new Dictionary<string, Type>();

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsLiteral && !f.IsInitOnly && !f.IsNotSerialized &&
            (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !typeof(Delegate).IsAssignableFrom(f.FieldType);

        internal static IEnumerable<FieldInfo> SerializedFields(Type type, bool gameOnly)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (gameOnly && t.Assembly == StubAssembly)
                {
                    yield break;
                }

                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(f))
                    {
                        yield return f;
                    }
                }
            }
        }

        internal static bool IsPlainSerializable(Type t) =>
            t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && t.IsDefined(typeof(SerializableAttribute), false) &&
            !typeof(IEnumerable).IsAssignableFrom(t);

        /// <summary>A plain serializable object: its parameterless constructor runs where it has one, as in Unity.</summary>
        internal static object NewPlain(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);

        /// <summary>Fills every component of the hierarchy, as Unity's scene and prefab files would.</summary>
        public static void FillAll(GameObject go)
        {
            foreach (Transform t in go.transform.Walk(true).ToArray())
            {
                foreach (Component c in t.gameObject.Components.ToArray())
                {
                    Fill(c, 0);
                }
            }
        }

        private static void Fill(Component c, int depth) => FillFields(c, c.gameObject, depth);

        private static void FillFields(object target, GameObject owner, int depth)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType(), true))
            {
                object value = f.GetValue(target);
                if (value is Object o ? o != null : value != null)
                {
                    continue;
                }

                // An unassigned GameObject, component or asset reference is filled here with a
                // blank object made for it, where Unity leaves such a reference null; a list or
                // array whose field name contains "prefab" also gets one blank element rather than
                // none.
                f.SetValue(target, Placeholder(f.FieldType, f.Name, owner, depth));
            }
        }

        private static object Placeholder(Type type, string fieldName, GameObject owner, int depth)
        {
            string name = fieldName.TrimStart('_');
            bool isPrefab = fieldName.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
            if (type == typeof(string))
            {
                return "";
            }

            if (IsSequence(type, out Type element))
            {
                bool template = isPrefab && typeof(Object).IsAssignableFrom(element);
                return Sequence(type, element, template ? new[] { Placeholder(element, fieldName, owner, depth) } : new object[0]);
            }

            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var go = new GameObject(name, isPrefab ? null : owner.transform, isPrefab);
                Component c = type == typeof(GameObject) ? null : go.AddComponent(type);
                // A blank graphic stands where the art would be placed, and keeps out of the pointer's way.
                if (c is UI.Graphic graphic)
                {
                    graphic.raycastTarget = false;
                }

                if (depth < MaxDepth)
                {
                    foreach (Component each in go.Components.ToArray())
                    {
                        Fill(each, depth + 1);
                    }
                }

                return (object)c ?? go;
            }

            if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && !typeof(Component).IsAssignableFrom(type))
            {
                var asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                Placeholders.Add(asset);
                return asset;
            }

            if (IsPlainSerializable(type) || type.Namespace == "UnityEngine.Events" && !type.IsAbstract)
            {
                object plain = NewPlain(type);
                FillFields(plain, owner, depth);
                return plain;
            }

            return null;
        }

        /// <summary>A serialized list or array, and its element type.</summary>
        private static bool IsSequence(Type type, out Type element)
        {
            element = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            return element != null;
        }

        /// <summary>A new list or array of that type holding the items.</summary>
        private static object Sequence(Type type, Type element, IEnumerable<object> items)
        {
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
            foreach (object item in items)
            {
                list.Add(item);
            }

            if (!type.IsArray)
            {
                return list;
            }

            Array array = Array.CreateInstance(element, list.Count);
            list.CopyTo(array, 0);
            return array;
        }

        internal static Type FindType(string name)
        {
            if (TypeCache.TryGetValue(name, out Type cached))
            {
                return cached;
            }

            Type found = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a =>
                {
                    try
                    {
                        return a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        return e.Types.Where(t => t != null);
                    }
                })
                .Where(t => typeof(Component).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute), false))
                .OrderBy(t => t.Assembly == StubAssembly)
                .FirstOrDefault(t => t.FullName == name || t.Name == name);
            if (found == null)
            {
                throw new ArgumentException("Prefab names an unknown type: " + name);
            }

            return TypeCache[name] = found;
        }

        /// <summary>
        /// Builds a prefab from its JSON: a node is {name, active, tag, components: {Type: {member: value}},
        /// children: [node]}. A string given for an object member names a node of the prefab by its path
        /// from the root ("" the root, "." the node itself, or a unique name), or another resource as
        /// "res:Path".
        /// </summary>
        internal static GameObject Build(JObject json, Type asked)
        {
            var members = new List<(object target, JObject values)>();
            GameObject root = BuildNode(json, null, members);
            if (asked != typeof(GameObject) && root.GetComponent(asked) == null)
            {
                root.AddComponent(asked);
            }

            foreach ((object target, JObject values) in members)
            {
                Assign(target, values, root, ((Component)target).gameObject);
            }

            FillAll(root);
            return root;
        }

        private static GameObject BuildNode(JObject node, Transform parent, List<(object, JObject)> members)
        {
            var go = new GameObject((string)node["name"] ?? "Prefab", parent, true);
            go.ActiveSelf = (bool?)node["active"] ?? true;
            go.tag = (string)node["tag"] ?? go.tag;
            go.layer = (int?)node["layer"] ?? 0;
            if (node["components"] is JObject components)
            {
                foreach (JProperty p in components.Properties())
                {
                    Component c = go.AddComponent(FindType(p.Name));
                    members.Add((c, (JObject)p.Value));
                }
            }

            foreach (JObject child in (node["children"] as JArray ?? new JArray()).Cast<JObject>())
            {
                BuildNode(child, go.transform, members);
            }

            return go;
        }

        private static void Assign(object target, JObject values, GameObject root, GameObject owner)
        {
            foreach (JProperty p in values.Properties())
            {
                MemberInfo member = null;
                for (Type t = target.GetType(); t != null && member == null; t = t.BaseType)
                {
                    const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    member = (MemberInfo)t.GetField(p.Name, flags) ?? t.GetProperty(p.Name, flags);
                }

                switch (member)
                {
                    case FieldInfo f:
                        f.SetValue(target, Convert(p.Value, f.FieldType, root, owner));
                        break;
                    case PropertyInfo prop when prop.CanWrite:
                        prop.SetValue(target, Convert(p.Value, prop.PropertyType, root, owner));
                        break;
                    default:
                        throw new ArgumentException($"Prefab sets an unknown member {target.GetType().Name}.{p.Name}");
                }
            }
        }

        private static object Convert(JToken token, Type type, GameObject root, GameObject owner)
        {
            if (token.Type == JTokenType.Null)
            {
                return null;
            }

            if (typeof(Object).IsAssignableFrom(type))
            {
                string path = (string)token;
                if (path.StartsWith("res:"))
                {
                    return Resources.Load(path.Substring(4), type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) ? type : type);
                }

                if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
                {
                    return Resources.Load(path, type);
                }

                Transform found = path == "." ? owner.transform : path == "" ? root.transform : root.transform.Find(path) ??
                    root.transform.Walk(true).FirstOrDefault(t => t.name == path);
                if (found == null)
                {
                    throw new ArgumentException("Prefab names no node " + path);
                }

                return type == typeof(GameObject) ? found.gameObject : (object)found.GetComponent(type);
            }

            if (token is JArray array && IsSequence(type, out Type element))
            {
                return Sequence(type, element, array.Select(item => Convert(item, element, root, owner)));
            }

            if (token is JObject obj && IsPlainSerializable(type))
            {
                object plain = NewPlain(type);
                Assign(plain, obj, root, owner);
                return plain;
            }

            return token.ToObject(type);
        }
    }

    /// <summary>Instantiate's deep copy: objects, components and serialized fields, inner references remapped.</summary>
    internal static class Cloner
    {
        public static T Clone<T>(T original, Transform parent, bool worldPositionStays, Action<GameObject> place = null) where T : Object
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }

            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // Any Object that is neither a GameObject nor a component comes back as the same
                // instance rather than a copy, whereas Unity's Instantiate also copies other
                // objects, such as a ScriptableObject.
                return original;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyObject(source, null, map);
            foreach (KeyValuePair<object, object> pair in map.ToArray())
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    foreach (FieldInfo f in Prefabs.SerializedFields(from.GetType(), false))
                    {
                        f.SetValue(pair.Value, CopyValue(f.GetValue(from), f.FieldType, map));
                    }
                }
            }

            bool active = copy.ActiveSelf;
            copy.ActiveSelf = false;
            if (parent != null)
            {
                Vector3 pos = source.transform.position;
                copy.transform.SetParent(parent, false);
                if (worldPositionStays)
                {
                    copy.transform.position = pos;
                }
            }
            else
            {
                copy.IsAsset = false;
                Engine.Roots.Add(copy);
            }

            place?.Invoke(copy);
            if (active)
            {
                copy.SetActive(true);
            }

            return (T)map[original];
        }

        private static GameObject CopyObject(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(parent == null ? src.name + "(Clone)" : src.name, parent, true)
            {
                ActiveSelf = src.ActiveSelf,
                tag = src.tag,
                layer = src.layer
            };
            var st = (RectTransform)src.transform;
            var dt = (RectTransform)go.transform;
            dt.localPosition = st.localPosition;
            dt.localRotation = st.localRotation;
            dt.localScale = st.localScale;
            dt.sizeDelta = st.sizeDelta;
            dt.pivot = st.pivot;
            dt.anchorMin = st.anchorMin;
            dt.anchorMax = st.anchorMax;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.Components.Skip(1).Where(c => !c.Destroyed))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.Owner = go;
                go.Components.Add(cc);
                map[c] = cc;
            }

            foreach (Transform child in src.transform.Children.ToArray())
            {
                CopyObject(child.gameObject, go.transform, map);
            }

            return go;
        }

        private static object CopyValue(object value, Type type, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out object mapped) ? mapped : o;
                case string _:
                    return value;
                case Array array:
                {
                    Type element = array.GetType().GetElementType();
                    Array copy = Array.CreateInstance(element, array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        copy.SetValue(CopyValue(array.GetValue(i), element, map), i);
                    }

                    return copy;
                }
                case IList list when type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>):
                {
                    var copy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list)
                    {
                        copy.Add(CopyValue(item, type.GetGenericArguments()[0], map));
                    }

                    return copy;
                }
            }

            Type t = value.GetType();
            if (t.IsValueType)
            {
                return value;
            }

            if (Prefabs.IsPlainSerializable(t) || t.Namespace == "UnityEngine.Events")
            {
                object copy = Prefabs.NewPlain(t);
                foreach (FieldInfo f in Prefabs.SerializedFields(t, false))
                {
                    f.SetValue(copy, CopyValue(f.GetValue(value), f.FieldType, map));
                }

                return copy;
            }

            return null;
        }
    }

    public class PlayerPrefs
    {
        private static Dictionary<string, object> _values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, object>();
                }

                return _values;
            }
        }

        internal static void Reload() => _values = null;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                Save();
            }
        }

        public static int GetInt(string key) => GetInt(key, 0);

        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out object v) && v is long l ? (int)l : defaultValue;

        public static void SetInt(string key, int value) => Set(key, (long)value);

        public static float GetFloat(string key) => GetFloat(key, 0);

        public static float GetFloat(string key, float defaultValue) =>
            Values.TryGetValue(key, out object v) && v is double d ? (float)d : defaultValue;

        public static void SetFloat(string key, float value) => Set(key, (double)value);

        public static string GetString(string key) => GetString(key, "");

        public static string GetString(string key, string defaultValue) =>
            Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void SetString(string key, string value) => Set(key, value);

        private static void Set(string key, object value)
        {
            Values[key] = value;
            // Every change is written to the file at once, while Unity keeps changes in memory
            // until Save is called or the application quits.
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented,
                new JsonSerializerSettings { FloatFormatHandling = FloatFormatHandling.DefaultValue }));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0
    }

    public struct Scene
    {
        public string name => SceneManager.SceneName;

        /// <summary>The scene's roots; objects kept by DontDestroyOnLoad live apart, as in Unity.</summary>
        public GameObject[] GetRootGameObjects() => Engine.Roots.Where(g => !g.KeepOnLoad).ToArray();
    }

    public class SceneManager
    {
        private static bool _pending;

        /// <summary>Host: the scene's name.</summary>
        public static string SceneName { get; set; } = "Game";

        /// <summary>Host: builds the scene's objects, at start and on every LoadScene.</summary>
        public static Action SceneBuilder { get; set; }

        public static Scene GetActiveScene() => new Scene();

        /// <summary>The load happens at the end of the frame: the scene's objects go, then the builder runs.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => _pending = true;

        /// <summary>
        /// Whatever scene name was asked for, the same builder runs again and SceneName stays as it
        /// was, where Unity would load the named scene.
        /// </summary>
        internal static void LoadPending()
        {
            if (!_pending)
            {
                return;
            }

            _pending = false;
            foreach (GameObject root in GetActiveScene().GetRootGameObjects())
            {
                Engine.DestroyNow(root);
            }

            SceneBuilder?.Invoke();
        }
    }
}
