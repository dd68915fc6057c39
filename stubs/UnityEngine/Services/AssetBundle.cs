// Stands in for UnityEngine.AssetBundle, AssetBundleCreateRequest and AssetBundleRequest: bundles are small JSON files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// The stand-in's bundle file is JSON: {"scenes": ["Assets/Scenes/Park.unity", ...], "texts": {"assetName": "text", ...}}.
    /// Each "texts" entry loads as a TextAsset (no other kinds: nothing that runs loads one from a bundle); names match
    /// ignoring case, by the full name or by its file name without extension, as in Unity. A listed scene loads by its
    /// path through SceneManager, whose builder the host registers.
    /// </summary>
    public sealed class AssetBundle : Object
    {
        static readonly List<AssetBundle> s_loaded = new List<AssetBundle>();

        string m_path;
        string[] m_scenes;
        readonly List<KeyValuePair<string, Object>> m_assets = new List<KeyValuePair<string, Object>>();
        readonly List<Object> m_created = new List<Object>();

        AssetBundle() { }

        /// <summary>Null (with an error logged) when the file is missing, is not a bundle, or is already loaded.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            string fullPath = Path.GetFullPath(path);
            s_loaded.RemoveAll(b => b == null);
            if (s_loaded.Exists(b => b.m_path == fullPath))
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            var bundle = new AssetBundle { m_path = fullPath, name = Path.GetFileName(fullPath) };
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(fullPath)))
                {
                    JsonElement root = doc.RootElement, list;
                    var scenes = new List<string>();
                    if (root.TryGetProperty("scenes", out list))
                        foreach (JsonElement scene in list.EnumerateArray()) scenes.Add(scene.GetString());
                    bundle.m_scenes = scenes.ToArray();
                    if (root.TryGetProperty("texts", out list))
                        foreach (JsonProperty entry in list.EnumerateObject())
                        {
                            var text = new TextAsset(entry.Value.GetString()) { name = Path.GetFileNameWithoutExtension(entry.Name) };
                            bundle.m_created.Add(text);
                            bundle.m_assets.Add(new KeyValuePair<string, Object>(entry.Name, text));
                        }
                }
            }
            catch (Exception e) when (e is IOException || e is JsonException || e is InvalidOperationException || e is UnauthorizedAccessException)
            {
                Debug.LogError("Unable to open archive file: " + path);
                DestroyImmediate(bundle);
                return null;
            }
            s_loaded.Add(bundle);
            return bundle;
        }

        /// <summary>Loads at once; the request is already done.</summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest(LoadFromFile(path)); }

        public Object LoadAsset(string name, Type type)
        {
            foreach (var entry in m_assets)
            {
                Object asset = entry.Value;
                if (asset == null || !(string.Equals(entry.Key, name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileNameWithoutExtension(entry.Key), name, StringComparison.OrdinalIgnoreCase))) continue;
                if (type.IsInstanceOfType(asset)) return asset;
                // A component type finds the component on the root of a prefab, as in Unity.
                GameObject go = asset as GameObject;
                if (go != null && typeof(Component).IsAssignableFrom(type))
                {
                    Component component = go.GetComponent(type);
                    if (component != null) return component;
                }
            }
            return null;
        }

        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return new AssetBundleRequest(LoadAsset(name, typeof(T))); }

        public string[] GetAllScenePaths() { return (string[])m_scenes.Clone(); }

        /// <summary>Frees the bundle (it then compares equal to null); with true, the text assets loaded from it are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (Object asset in m_created) DestroyImmediate(asset);
            s_loaded.Remove(this);
            DestroyImmediate(this);
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(AssetBundle bundle) { assetBundle = bundle; Complete(); }
        public AssetBundle assetBundle { get; private set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object asset) { this.asset = asset; Complete(); }
        public Object asset { get; private set; }
    }
}
