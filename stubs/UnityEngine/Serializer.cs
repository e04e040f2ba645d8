// Stand-in for Unity's scene and prefab loading: builds objects from the project's prefab/scene JSON shape.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Serializer
    {
        private class Pending
        {
            public object target;
            public JsonElement json;
            public GameObject root;
        }

        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Type FindType(string name)
        {
            Type found;
            if (types.TryGetValue(name, out found)) return found;
            if (types.Count == 0)
            {
                // The game's own assembly is not loaded until one of its types is used: load what sits beside the program.
                foreach (string dll in System.IO.Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                {
                    string file = Path.GetFileNameWithoutExtension(dll);
                    if (file.StartsWith("System") || file.StartsWith("Microsoft") || file.StartsWith("xunit") || file.StartsWith("testhost")) continue;
                    try { Assembly.Load(new AssemblyName(file)); } catch (Exception) { }
                }
            }
            found = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                .FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t));
            return types[name] = found;
        }

        private static JsonDocument Parse(string file)
        {
            return JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
        }

        internal static GameObject LoadPrefab(string file)
        {
            using (JsonDocument doc = Parse(file))
            {
                var pending = new List<Pending>();
                GameObject root = Build(doc.RootElement, null, true, pending, null);
                foreach (Pending p in pending) Fill(p.target, p.json, p.root, null);
                return root;
            }
        }

        /// <summary>A ScriptableObject asset: one JSON object of its field values.</summary>
        internal static Object LoadAsset(string file, Type type)
        {
            using (JsonDocument doc = Parse(file))
            {
                var asset = (Object)Activator.CreateInstance(type, true);
                Fill(asset, doc.RootElement, null, null);
                return asset;
            }
        }

        internal static void BuildScene(string file)
        {
            var docs = new List<JsonDocument>();
            var pending = new List<Pending>();
            var roots = new List<GameObject>();
            Engine.BeginBuild();
            try
            {
                AddRoots(file, docs, pending, roots);
                foreach (Pending p in pending) Fill(p.target, p.json, p.root, roots);
            }
            finally
            {
                Engine.EndBuild();
                foreach (JsonDocument doc in docs) doc.Dispose();
            }
            foreach (GameObject root in roots) Engine.Awaken(root);
        }

        /// <summary>
        /// An entry { "scene": NAME } builds that setup's objects in its place (a test scene adds to a host scene); an entry with
        /// "parent": "ROOT[/CHILD]" is built under that object; an entry with "extend": true sets more fields of the components of
        /// the root already built under its name (what a scene's editor wires, such as a list of the level's objects).
        /// </summary>
        private static void AddRoots(string file, List<JsonDocument> docs, List<Pending> pending, List<GameObject> roots)
        {
            JsonDocument doc = Parse(file);
            docs.Add(doc);
            foreach (JsonElement node in doc.RootElement.EnumerateArray())
            {
                string scene = Str(node, "scene"), parent = Str(node, "parent");
                if (scene != null)
                {
                    AddRoots(Path.Combine(Path.GetDirectoryName(file), scene + ".json"), docs, pending, roots);
                    continue;
                }
                if (node.TryGetProperty("extend", out _))
                {
                    GameObject built = roots.First(r => r.name == Str(node, "name"));
                    foreach (JsonElement c in node.GetProperty("components").EnumerateArray())
                        pending.Add(new Pending { target = built.GetComponent(FindType(Str(c, "type"))), json = c, root = built });
                    continue;
                }
                string[] parts = parent == null ? null : parent.Split(new[] { '/' }, 2);
                Transform under = parts == null ? null : roots.First(r => r.name == parts[0]).transform;
                if (parts != null && parts.Length > 1) under = under.Find(parts[1]);
                GameObject go = Build(node, under, false, pending, null);
                if (under == null) roots.Add(go);
            }
        }

        private static GameObject Build(JsonElement node, Transform parent, bool asset, List<Pending> pending, GameObject root)
        {
            var go = new GameObject(Str(node, "name") ?? "GameObject", asset);
            root = root ?? go;
            if (parent != null) go.transform.SetParent(parent, false);
            JsonElement v;
            if (node.TryGetProperty("tag", out v)) go.tag = v.GetString();
            if (node.TryGetProperty("position", out v)) go.transform.localPosition = (Vector3)Convert(v, typeof(Vector3), null, null);
            if (node.TryGetProperty("rotation", out v)) go.transform.localRotation = (Quaternion)Convert(v, typeof(Quaternion), null, null);
            if (node.TryGetProperty("scale", out v)) go.transform.localScale = (Vector3)Convert(v, typeof(Vector3), null, null);
            if (node.TryGetProperty("components", out v))
                foreach (JsonElement c in v.EnumerateArray())
                {
                    string typeName = Str(c, "type");
                    Type type = FindType(typeName);
                    if (type == null) { Debug.LogError("Unknown component type " + typeName + " on " + go.name); continue; }
                    Component comp = typeof(Transform).IsAssignableFrom(type) ? go.transform : go.AddComponent(type);
                    pending.Add(new Pending { target = comp, json = c, root = root });
                }
            if (node.TryGetProperty("children", out v))
                foreach (JsonElement child in v.EnumerateArray()) Build(child, go.transform, asset, pending, root);
            if (node.TryGetProperty("active", out v) && !v.GetBoolean()) go.SetActive(false);
            return go;
        }

        private static string Str(JsonElement e, string name)
        {
            JsonElement v;
            return e.ValueKind == JsonValueKind.Object && e.TryGetProperty(name, out v) ? v.GetString() : null;
        }

        /// <summary>In a component entry "type" names the component; a member itself called type is written "@type", as C# writes a verbatim name.</summary>
        private static void Fill(object target, JsonElement json, GameObject root, List<GameObject> sceneRoots)
        {
            foreach (JsonProperty p in json.EnumerateObject())
            {
                if (p.Name == "type" && target is Component) continue;
                string name = p.Name.StartsWith("@") ? p.Name.Substring(1) : p.Name;
                if (!SetMember(target, name, p.Value, root, sceneRoots))
                    Debug.LogError(target.GetType().Name + " has no field " + p.Name);
            }
        }

        private static bool SetMember(object target, string name, JsonElement value, GameObject root, List<GameObject> sceneRoots)
        {
            for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Flags);
                if (f != null && !f.IsStatic)
                {
                    f.SetValue(target, Convert(value, f.FieldType, root, sceneRoots));
                    return true;
                }
                PropertyInfo prop = t.GetProperty(name, Flags);
                if (prop != null && prop.CanWrite)
                {
                    prop.SetValue(target, Convert(value, prop.PropertyType, root, sceneRoots));
                    return true;
                }
            }
            return false;
        }

        private static float F(JsonElement e, int i) { return e.GetArrayLength() > i ? e[i].GetSingle() : 0f; }

        private static object Convert(JsonElement v, Type type, GameObject root, List<GameObject> sceneRoots)
        {
            if (v.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (type.IsEnum) return v.ValueKind == JsonValueKind.Number ? Enum.ToObject(type, v.GetInt32()) : Enum.Parse(type, v.GetString());
            if (type == typeof(bool)) return v.GetBoolean();
            if (type.IsPrimitive)
                return System.Convert.ChangeType(double.Parse(v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText(), CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
            if (type == typeof(Vector2)) return new Vector2(F(v, 0), F(v, 1));
            if (type == typeof(Vector3)) return new Vector3(F(v, 0), F(v, 1), F(v, 2));
            if (type == typeof(Vector4)) return new Vector4(F(v, 0), F(v, 1), F(v, 2), F(v, 3));
            if (type == typeof(Quaternion))
                return v.GetArrayLength() == 4 ? new Quaternion(F(v, 0), F(v, 1), F(v, 2), F(v, 3)) : Quaternion.Euler(F(v, 0), F(v, 1), F(v, 2));
            if (type == typeof(Color)) return new Color(F(v, 0), F(v, 1), F(v, 2), v.GetArrayLength() > 3 ? F(v, 3) : 1f);
            if (type == typeof(Color32)) return new Color32((byte)F(v, 0), (byte)F(v, 1), (byte)F(v, 2), v.GetArrayLength() > 3 ? (byte)F(v, 3) : (byte)255);
            if (type == typeof(Rect)) return new Rect(F(v, 0), F(v, 1), F(v, 2), F(v, 3));
            if (type.IsArray)
            {
                Type el = type.GetElementType();
                var items = v.EnumerateArray().Select(e => Convert(e, el, root, sceneRoots)).ToArray();
                Array arr = Array.CreateInstance(el, items.Length);
                for (int i = 0; i < items.Length; i++) arr.SetValue(items[i], i);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement e in v.EnumerateArray()) list.Add(Convert(e, type.GetGenericArguments()[0], root, sceneRoots));
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type)) return Reference(v.GetString(), type, root, sceneRoots);
            object obj = Activator.CreateInstance(type, true);
            Fill(obj, v, root, sceneRoots);
            return obj;
        }

        /// <summary>"." the root, "A/B" a child path, "@Path" another resource; a component type takes that object's component.</summary>
        private static object Reference(string path, Type type, GameObject root, List<GameObject> sceneRoots)
        {
            GameObject go;
            if (path.StartsWith("@"))
            {
                Object asset = Resources.Load(path.Substring(1), typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) ? typeof(GameObject) : type);
                if (asset == null) asset = Resources.Load(path.Substring(1), type);
                go = asset as GameObject;
                if (go == null) return asset;
            }
            else if (path == ".")
            {
                go = root;
            }
            else
            {
                Transform t = root.transform.Find(path);
                if (t == null && sceneRoots != null)
                {
                    string[] parts = path.Split(new[] { '/' }, 2);
                    GameObject other = sceneRoots.FirstOrDefault(r => r.name == parts[0]);
                    t = other == null ? null : parts.Length == 1 ? other.transform : other.transform.Find(parts[1]);
                }
                if (t == null) { Debug.LogError("No object at " + path + " in " + root.name); return null; }
                go = t.gameObject;
            }
            if (type == typeof(GameObject) || type == typeof(Object)) return go;
            Component c = go.GetComponent(type);
            if (c == null) Debug.LogError("No " + type.Name + " on " + path + " in " + root.name);
            return c;
        }
    }
}
