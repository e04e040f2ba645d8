// Stand-in for UnityEngine.Resources and TextAsset (Unity engine): prefabs, text assets and ScriptableObject assets from the resources folder, blank art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal byte[] data = new byte[0];

        public string text { get { return Encoding.UTF8.GetString(data); } }

        public byte[] bytes { get { return data; } }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        private static readonly string[] textEndings = { ".txt", ".xml", ".json", ".bytes" };

        internal static void ClearCache() { cache.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            Object asset = LoadAsset(path, type);
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        private static Object LoadAsset(string path, Type type)
        {
            bool wantsText = type == typeof(Object) || type == typeof(TextAsset);
            bool wantsPrefab = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            string file = Path.Combine(Engine.ResourcesPath, path);
            Object asset;
            if (wantsPrefab && cache.TryGetValue(path + "#prefab", out asset)) return asset;
            if (wantsPrefab && File.Exists(file + ".prefab.json"))
                return cache[path + "#prefab"] = Serializer.LoadPrefab(file + ".prefab.json");
            if (wantsText && cache.TryGetValue(path + "#text", out asset)) return asset;
            foreach (string ending in textEndings)
                if (wantsText && File.Exists(file + ending))
                    return cache[path + "#text"] = new TextAsset { name = Path.GetFileName(path), data = File.ReadAllBytes(file + ending) };
            if (wantsText || wantsPrefab || type == typeof(GameObject)) return null;
            string key = path + "#" + type.Name;
            if (!cache.TryGetValue(key, out asset))
            {
                // A ScriptableObject asset from <path>.asset.json; art that the project does not ship (materials, textures, clips, sprite collections): a blank placeholder.
                asset = File.Exists(file + ".asset.json") ? Serializer.LoadAsset(file + ".asset.json", type) : (Object)Activator.CreateInstance(type, true);
                asset.name = Path.GetFileName(path);
                cache[key] = asset;
            }
            return asset;
        }

        /// <summary>
        /// Unloads nothing and leaves the load cache as it is, where Unity frees assets nothing
        /// refers to.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }
}
