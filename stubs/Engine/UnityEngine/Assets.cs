// Stand-in for Unity's asset storage: AssetDatabase reads the app's bundled assets from the
// Assets/ folder beside the program, Resources reads Assets/Resources/, and an AssetBundle is a
// zip of asset files in the same format; WWW.LoadFromCacheOrDownload downloads a bundle through
// UnityWebRequest and keeps it in a cache by name and hash. Asset format: a ScriptableObject is a
// JSON file of its serialized fields (an optional "$type" names its class), where a field that
// refers to another asset holds that asset's path relative to the file; a .json/.txt file read as
// a TextAsset is its text; a .png is a Sprite (a blank placeholder); other files are referred to by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Ionic.Zip;
using Newtonsoft.Json.Linq;
using UnityEngine.Networking;
using UnityEngine.Video;

namespace UnityEngine
{
    public static class AssetDatabase
    {
        private static string s_Root;

        /// <summary>The folder of the bundled assets: Assets/ beside the program.</summary>
        public static string Root
        {
            get => s_Root ?? (s_Root = Path.Combine(AppContext.BaseDirectory, "Assets"));
            set => s_Root = value;
        }

        private static AssetReader s_Reader;

        /// <summary>
        /// The path is taken relative to Root, which is already the Assets folder, while Unity's
        /// AssetDatabase paths start from the project folder with "Assets/".
        /// </summary>
        public static T LoadAssetAtPath<T>(string path) where T : Object
        {
            if (s_Reader == null || s_Reader.Root != Root)
            {
                string root = Root;
                s_Reader = new AssetReader(p =>
                {
                    string file = Path.Combine(root, p);
                    return File.Exists(file) ? File.ReadAllBytes(file) : null;
                }) {Root = root};
            }

            return (T) s_Reader.Load(typeof(T), path);
        }
    }

    internal sealed class AssetReader
    {
        private readonly Func<string, byte[]> m_Read;
        private readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();

        public string Root;

        public AssetReader(Func<string, byte[]> read)
        {
            m_Read = read;
        }

        public Object Load(Type type, string path)
        {
            path = Normalize(path);
            if (m_Loaded.TryGetValue(path, out Object loaded)) return loaded;
            byte[] data = m_Read(path);
            if (data == null) return null;
            string name = Path.GetFileNameWithoutExtension(path);
            Object asset;
            if (typeof(TextAsset).IsAssignableFrom(type)) asset = new TextAsset(Encoding.UTF8.GetString(data));
            else if (type == typeof(Sprite)) asset = Sprite.Create(name);
            else if (type == typeof(VideoClip)) asset = new VideoClip();
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                JObject json = JObject.Parse(Encoding.UTF8.GetString(data));
                string typeName = (string) json["$type"];
                Type actual = typeName == null ? type : FindType(typeName);
                var scriptable = (ScriptableObject) Engine.Construct(actual);
                m_Loaded[path] = scriptable;
                Fill(scriptable, json, Path.GetDirectoryName(path));
                asset = scriptable;
            }
            else throw new ArgumentException("Assets of type " + type + " are not supported");

            asset.name = name;
            m_Loaded[path] = asset;
            return asset;
        }

        private static Type FindType(string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
                   ?? throw new ArgumentException("Unknown asset type " + name);
        }

        private static string Normalize(string path)
        {
            var parts = new List<string>();
            foreach (string part in path.Replace('\\', '/').Split('/'))
            {
                if (part == "..") parts.RemoveAt(parts.Count - 1);
                else if (part != "." && part != "") parts.Add(part);
            }

            return string.Join("/", parts);
        }

        private void Fill(object target, JObject json, string folder)
        {
            for (Type type = target.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Cloner.IsSerialized(field)) continue;
                    JToken token = json[field.Name];
                    if (token != null) field.SetValue(target, Convert(token, field.FieldType, folder));
                }
            }
        }

        private object Convert(JToken token, Type type, string folder)
        {
            if (token.Type == JTokenType.Null) return null;
            if (typeof(Object).IsAssignableFrom(type)) return Load(type, Path.Combine(folder ?? "", (string) token));
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                JToken[] items = token.ToArray();
                Array array = Array.CreateInstance(element, items.Length);
                for (int i = 0; i < items.Length; i++) array.SetValue(Convert(items[i], element, folder), i);
                return array;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                var list = (IList) Activator.CreateInstance(type);
                foreach (JToken item in token) list.Add(Convert(item, element, folder));
                return list;
            }

            if (token is JObject nested && !type.IsValueType && type != typeof(string))
            {
                object value = Engine.Construct(type);
                Fill(value, nested, folder);
                return value;
            }

            return token.ToObject(type);
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Only Assets/Resources is searched here, while Unity searches every folder named
        /// Resources in the project.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            string folder = Path.Combine(AssetDatabase.Root, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(folder)) return null;
            string file = Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path));
            return file == null ? null : AssetDatabase.LoadAssetAtPath<T>(Path.GetRelativePath(AssetDatabase.Root, file));
        }
    }

    public sealed class AssetBundle : Object
    {
        private readonly AssetReader m_Reader;

        internal AssetBundle(byte[] data)
        {
            var entries = new Dictionary<string, byte[]>();
            using (var zip = ZipFile.Read(new MemoryStream(data)))
            {
                foreach (ZipEntry entry in zip.Where(e => !e.IsDirectory))
                {
                    var content = new MemoryStream();
                    entry.Extract(content);
                    entries[entry.FileName] = content.ToArray();
                }
            }

            m_Reader = new AssetReader(path => entries.TryGetValue(path, out byte[] content) ? content : null);
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return (T) (m_Reader.Load(typeof(T), name + ".asset") ?? m_Reader.Load(typeof(T), name));
        }
    }

    public struct CachedAssetBundle
    {
        public CachedAssetBundle(string name, Hash128 hash)
        {
            this.name = name;
            this.hash = hash;
        }

        public string name { get; set; }
        public Hash128 hash { get; set; }
    }

    public sealed class WWW : IDisposable
    {
        private UnityWebRequest m_Request;
        private byte[] m_Cached;
        private string m_CacheFile;
        private AssetBundle m_AssetBundle;

        public static string EscapeURL(string s)
        {
            return System.Net.WebUtility.UrlEncode(s);
        }

        /// <summary>
        /// The crc argument is ignored, so nothing is checked; in Unity a non-zero crc is compared
        /// with the bundle's contents before loading, and a mismatch is an error.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, CachedAssetBundle cachedBundle, uint crc = 0)
        {
            string folder = Path.Combine(Application.persistentDataPath, "UnityCache", cachedBundle.name);
            string key = Convert.ToHexString(Encoding.UTF8.GetBytes(cachedBundle.hash.ToString()));
            var www = new WWW {m_CacheFile = Path.Combine(folder, key)};
            if (File.Exists(www.m_CacheFile))
            {
                www.m_Cached = File.ReadAllBytes(www.m_CacheFile);
            }
            else
            {
                www.m_Request = UnityWebRequest.Get(url);
                www.m_Request.SendWebRequest();
            }

            return www;
        }

        public bool isDone => m_Cached != null || m_Request.isDone;

        public string error
        {
            get
            {
                if (m_Cached != null || !m_Request.isDone) return null;
                return m_Request.isNetworkError || m_Request.isHttpError ? m_Request.error : null;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (m_AssetBundle != null || !isDone || error != null) return m_AssetBundle;
                byte[] data = m_Cached ?? m_Request.downloadHandler.data;
                try
                {
                    m_AssetBundle = new AssetBundle(data);
                }
                catch (Exception e)
                {
                    Debug.LogError("The asset bundle can't be loaded: " + e.Message);
                    return null;
                }

                if (m_Cached == null)
                {
                    string folder = Path.GetDirectoryName(m_CacheFile);
                    if (Directory.Exists(folder)) Directory.Delete(folder, true);
                    Directory.CreateDirectory(folder);
                    File.WriteAllBytes(m_CacheFile, data);
                }

                return m_AssetBundle;
            }
        }

        public void Dispose()
        {
            m_Request?.Dispose();
        }
    }
}
