// Stand-in for the Unity engine: Resources.Load over the Resources folder next to the program, and text assets.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Tilemaps;

namespace UnityEngine
{
    /// <summary>The text of a data file.</summary>
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
    }

    /// <summary>
    /// Loads assets by path (no extension) under Path.Combine(AppContext.BaseDirectory, "Resources"): text files as
    /// TextAsset, .asset as a Tile, .png as a Sprite, audio files as AudioClip, .renderTexture as a RenderTexture;
    /// prefabs are the GameObjects host/ registers. A path that holds nothing gives null. Each path loads once.
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _Loaded = new Dictionary<string, Object>();

        private static readonly (string ext, Func<string, Object> make)[] _Kinds =
        {
            (".xml", Text), (".txt", Text), (".json", Text), (".csv", Text),
            (".asset", f => ScriptableObject.CreateInstance<Tile>()),
            (".png", f => new Sprite()),
            (".wav", Clip), (".ogg", Clip), (".mp3", Clip),
            (".renderTexture", f => new RenderTexture(256, 256, 24)),
        };

        /// <summary>A placeholder clip: two minutes of silence.</summary>
        private static Object Clip(string file) => new AudioClip { length = 120f };

        private static Object Text(string file) => new TextAsset(File.ReadAllText(file));

        /// <summary>Forgets every loaded asset and registered prefab (EngineLoop.Reset).</summary>
        internal static void Clear() => _Loaded.Clear();

        /// <summary>Makes a prefab loadable at path; it becomes an asset, out of the scene.</summary>
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            EngineLoop.MakeAsset(prefab);
            _Loaded[path] = prefab;
        }

        public static Object Load(string path)
        {
            if (_Loaded.TryGetValue(path, out var asset))
            {
                return asset;
            }

            string root = Path.Combine(AppContext.BaseDirectory, "Resources");
            foreach (var (ext, make) in _Kinds)
            {
                string file = Path.Combine(root, path + ext);
                if (File.Exists(file))
                {
                    asset = make(file);
                    asset.name = Path.GetFileName(path);
                    return _Loaded[path] = asset;
                }
            }

            return null;
        }

        /// <summary>The asset at path, or null when there is none of that type.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            var asset = Load(path);
            return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
    }
}
