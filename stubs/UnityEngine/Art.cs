// Stand-in for Unity's art and sound assets: blank placeholders with no pixels or samples.
using System;

namespace UnityEngine {
    public class Texture : Object {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
    }

    public class Texture2D : Texture {
        public Texture2D() {
        }

        public Texture2D(int width, int height) {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object {
        public Texture2D texture { get; private set; } = new Texture2D();
    }

    public class AudioClip : Object {
        // a placeholder: no samples, no length
        public float length {
            get { return 0f; }
        }
    }

    internal static class Placeholders {
        internal static bool IsArt(Type t) {
            return typeof(Texture).IsAssignableFrom(t) || t == typeof(Sprite) || t == typeof(AudioClip);
        }

        internal static Object Create(Type t, string path) {
            var o = (Object)Activator.CreateInstance(t == typeof(Texture) ? typeof(Texture2D) : t);
            o.name = System.IO.Path.GetFileName(path);
            return o;
        }
    }
}
