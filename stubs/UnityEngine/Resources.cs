// Stand-in for UnityEngine.Resources and TextAsset: files under the Resources folder beside the program,
// prefabs that the start registers, and blank placeholders for art, materials and sound.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine {
    public class TextAsset : Object {
        readonly byte[] data;

        public TextAsset() : this(string.Empty) {
        }

        public TextAsset(string text) {
            data = Encoding.UTF8.GetBytes(text);
        }

        internal TextAsset(byte[] bytes) {
            data = bytes;
        }

        public string text {
            get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); }
        }

        public override string ToString() {
            return text;
        }
    }

    public static class Resources {
        public static string Folder {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        static string FindFile(string path) {
            var dir = Path.Combine(Folder, Path.GetDirectoryName(path) ?? string.Empty);
            if (!Directory.Exists(dir)) { return null; }
            var name = Path.GetFileName(path);
            return Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
        }

        // every live object of the type, active or not
        public static T[] FindObjectsOfTypeAll<T>() where T : Object {
            return Engine.AllLiveObjects().SelectMany(go => go.components.OfType<T>().Concat(go is T ? new[] { go as T } : new T[0])).ToArray();
        }

        public static Object Load(string path) {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance) {
            var prefab = Engine.LoadPrefab(path);
            if (prefab != null && systemTypeInstance.IsInstanceOfType(prefab)) { return prefab; }
            if (prefab != null && typeof(Component).IsAssignableFrom(systemTypeInstance)) { return prefab.GetComponent(systemTypeInstance); }
            // Art types go to Placeholders.Create without looking for any file at the path,
            // whereas Unity's Load returns null when the path holds no asset.
            if (Placeholders.IsArt(systemTypeInstance)) { return Placeholders.Create(systemTypeInstance, path); }
            var file = FindFile(path);
            if (file == null) { return null; }
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) { return null; }
            return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
        }
    }
}
