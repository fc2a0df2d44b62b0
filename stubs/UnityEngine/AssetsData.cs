// Stand-in for UnityEngine's JsonUtility, PlayerPrefs, Application, Resources, TextAsset, ScriptableObject and
// GUIUtility (not Unity's code): JSON through Newtonsoft.Json with Unity's field rules, files on disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            DateParseHandling = DateParseHandling.None,
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        /// <summary>
        /// prettyPrint is ignored, so the output is always compact, unlike Unity, which indents it
        /// when prettyPrint is true.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint = false) =>
            obj == null ? "" : JsonConvert.SerializeObject(obj, Formatting.None, settings);

        /// <summary>
        /// A Unity object type asked for here is created through the contract's creator, unlike
        /// Unity, whose FromJson throws an ArgumentException for MonoBehaviour and ScriptableObject
        /// types.
        /// </summary>
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);

        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, settings);

        // Unity's rules: public fields and [SerializeField] non-public ones of [Serializable] classes (or Unity
        // objects), not [NonSerialized], readonly or properties; field types Unity can serialize; by declared type,
        // so extra fields of a non-[Serializable] subclass are left out; null strings, lists and classes are written
        // as "", [] and an empty instance; Unity objects are read from a resource path string.
        class UnityContractResolver : DefaultContractResolver
        {
            static readonly AssetRefConverter assetRef = new AssetRefConverter();

            static bool IsSerializableClass(Type t) => t.IsDefined(typeof(SerializableAttribute), false)
                || (typeof(Object).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("UnityEngine"));

            static Type ElementType(Type t) =>
                t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

            static bool CanSerialize(Type t)
            {
                Type e = ElementType(t);
                if (e != null)
                    return ElementType(e) == null && CanSerialize(e);
                return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                    || (!(t.Namespace ?? "").StartsWith("System") && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && IsSerializableClass(t));
            }

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                {
                    if (!IsSerializableClass(t))
                        continue;
                    members.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && CanSerialize(f.FieldType)));
                }
                return members;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                contract.DefaultCreatorNonPublic = false;
                if (contract.DefaultCreator == null && !objectType.IsAbstract)
                    contract.DefaultCreator = () => Engine.Create(objectType);
                return contract;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                Type t = property.PropertyType;
                if (typeof(Object).IsAssignableFrom(t))
                    property.Converter = assetRef;
                else if (ElementType(t) is Type e && typeof(Object).IsAssignableFrom(e))
                    property.ItemConverter = assetRef;
                else if (!t.IsValueType)
                    property.ValueProvider = new NullAsEmpty(property.ValueProvider, t);
                return property;
            }
        }

        class NullAsEmpty : IValueProvider
        {
            readonly IValueProvider inner;
            readonly Type type;

            public NullAsEmpty(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }

            public void SetValue(object target, object value) => inner.SetValue(target, value);
            public object GetValue(object target) => inner.GetValue(target) ?? Engine.Empty(type);
        }

        class AssetRefConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => true;

            /// <summary>
            /// Unity object references are read from a resource path string and written as null,
            /// unlike Unity, which reads and writes them as instance IDs.
            /// </summary>
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.String)
                    return Resources.Load((string)reader.Value, objectType);
                reader.Skip();
                return null;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => writer.WriteNull();
        }
    }

    // Kept in persistentDataPath/PlayerPrefs.json, read on first use and written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs == null)
                {
                    prefs = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                        foreach (JProperty p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
                            prefs[p.Name] = p.Value.Type == JTokenType.Integer ? (int)p.Value
                                : p.Value.Type == JTokenType.Float ? (float)p.Value : (string)p.Value;
                }
                return prefs;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Prefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        static void Set(string key, object value)
        {
            Prefs[key] = value;
            Save();
        }

        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Prefs, Formatting.Indented));
    }

    public static class Application
    {
        static string version_;

        static string persistentDataPath_;

        // Fixed for the run, as in Unity: env PERSISTENT_DATA_PATH, else ~/.local/share/game-data (created).
        public static string persistentDataPath
        {
            get
            {
                if (persistentDataPath_ == null)
                {
                    string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(path))
                        path = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? "", ".local", "share", "game-data");
                    Directory.CreateDirectory(path);
                    persistentDataPath_ = path;
                }
                return persistentDataPath_;
            }
        }

        /// <summary>
        /// The program's own folder without a trailing separator, not Unity's player data folder.
        /// </summary>
        public static string dataPath => AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);

        // "version" of ProjectSettings.json next to the program.
        public static string version
        {
            get
            {
                if (version_ == null)
                {
                    string file = Path.Combine(AppContext.BaseDirectory, "ProjectSettings.json");
                    // Without the file or its "version" key, "1.0.0" is given, where Unity takes
                    // the version from the player settings.
                    version_ = (File.Exists(file) ? (string)JObject.Parse(File.ReadAllText(file))["version"] : null) ?? "1.0.0";
                }
                return version_;
            }
        }

        public static bool isEditor => false;
        // The host runs on a desktop.
        public static bool isMobilePlatform => false;
        public static int targetFrameRate { get; set; } = -1;

        public static void Quit() => Engine.RequestQuit();
    }

    // Assets under Resources/ next to the program, by path without extension; loaded once and cached.
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        // The kinds of file the game's resources hold.
        static readonly string[] textTypes = { ".txt", ".json" }, imageTypes = { ".png" };

        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(Root, Path.GetDirectoryName(path));
            if (!Directory.Exists(dir))
                return null;
            string name = Path.GetFileName(path);
            return Directory.GetFiles(dir, name + ".*").OrderBy(f => f, StringComparer.Ordinal)
                .Where(f => Path.GetFileNameWithoutExtension(f) == name)
                .Select(f => LoadFile(f, systemTypeInstance)).FirstOrDefault(o => o != null);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir))
                return new T[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => LoadFile(f, typeof(T))).OfType<T>().ToArray();
        }

        // Texts are TextAssets, images Texture2D, ".asset" files the JSON fields of the ScriptableObject type asked for.
        static Object LoadFile(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            // Only these extensions are recognized, so other text files that Unity loads as
            // TextAssets, such as .bytes, give null here, and ".asset" files are read as JSON
            // rather than Unity's own format.
            Type kind = textTypes.Contains(ext) ? typeof(TextAsset)
                : imageTypes.Contains(ext) ? typeof(Texture2D)
                : ext == ".asset" && typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract ? type : null;
            if (kind == null || !type.IsAssignableFrom(kind))
                return null;
            string key = file + "|" + kind.FullName;
            if (cache.TryGetValue(key, out Object asset))
                return asset;
            if (kind == typeof(TextAsset))
                asset = new TextAsset(File.ReadAllText(file));
            else if (kind == typeof(Texture2D))
            {
                Texture2D tex = new Texture2D(1, 1);
                tex.LoadImage(File.ReadAllBytes(file));
                asset = tex;
            }
            else
                asset = ScriptableObject.CreateInstance(kind);
            asset.name = Path.GetFileNameWithoutExtension(file);
            cache[key] = asset;
            if (asset is ScriptableObject)
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), asset);
            return asset;
        }
    }

    public class TextAsset : Object
    {
        internal TextAsset(string text) { this.text = text; }

        public string text { get; }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    public static class GUIUtility
    {
        static string clipboard = "";

        // The system clipboard: the host has none to look into, so what is copied is also printed.
        public static string systemCopyBuffer { get => clipboard; set { clipboard = value; Console.WriteLine("[Clipboard] " + value); } }
    }
}
