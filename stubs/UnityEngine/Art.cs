// Stand-in for Unity's art and sound assets: blank placeholders with no samples; a texture made in code holds its pixels.
using System;

namespace UnityEngine {
    public class Texture : Object {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
    }

    public enum TextureFormat {
        ARGB32 = 5
    }

    public enum FilterMode {
        Point,
        Bilinear,
        Trilinear
    }

    // A texture made in code holds its pixels (clear at first); one loaded as a placeholder is blank.
    public class Texture2D : Texture {
        Color[] pixels;

        public Texture2D() {
        }

        public Texture2D(int width, int height) {
            this.width = width;
            this.height = height;
        }

        // the format and mip levels make no difference here: pixels are held as colours
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) {
        }

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; } = 1;

        Color[] Pixels {
            get {
                var size = Math.Max(0, width) * Math.Max(0, height);
                if (pixels == null || pixels.Length != size) { pixels = new Color[size]; }
                return pixels;
            }
        }

        public void SetPixel(int x, int y, Color color) {
            Pixels[Index(x, y)] = color;
        }

        // rows from the bottom up, as Unity's
        public Color[] GetPixels() {
            return (Color[])Pixels.Clone();
        }

        public void SetPixels(Color[] colors) {
            var p = Pixels;
            if (colors == null || colors.Length < p.Length) {
                throw new ArgumentException("Texture2D.SetPixels: the array holds fewer pixels than the texture");
            }
            Array.Copy(colors, p, p.Length);
        }

        // nothing is uploaded: the pixels are already what GetPixels reads
        public void Apply() {
        }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) {
        }

        // a point outside is clamped to the edge
        int Index(int x, int y) {
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return y * width + x;
        }
    }

    public class Sprite : Object {
        // a sprite showing the texture
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) {
            return new Sprite { name = texture == null ? string.Empty : texture.name };
        }
    }

    // a mesh asset: no vertices are kept
    public class Mesh : Object {
    }

    public class AudioClip : Object {
        // a placeholder: no samples, no length
        public float length {
            get { return 0f; }
        }
    }

    internal static class Placeholders {
        internal static bool IsArt(Type t) {
            return typeof(Texture).IsAssignableFrom(t) || t == typeof(Sprite) || t == typeof(AudioClip) || t == typeof(Material);
        }

        internal static Object Create(Type t, string path) {
            var o = (Object)Activator.CreateInstance(t == typeof(Texture) ? typeof(Texture2D) : t);
            o.name = System.IO.Path.GetFileName(path);
            return o;
        }
    }
}
