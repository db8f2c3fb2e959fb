// Stand-in for Unity's rendering components: they hold their settings and draw nothing.
using System.Collections.Generic;

namespace UnityEngine {
    public class Material : Object {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Color color { get; set; } = Color.white;

        public void SetTexture(string name, Texture value) {
            textures[name] = value;
        }

        public Texture GetTexture(string name) {
            Texture t;
            return textures.TryGetValue(name, out t) ? t : null;
        }
    }

    public class Renderer : Component {
        Material mMaterial;

        public bool enabled { get; set; } = true;

        // each renderer has its own material, as Unity's instance material
        public Material material {
            get { return mMaterial ?? (mMaterial = new Material()); }
            set { mMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer {
    }

    public class Collider : Component {
        public bool enabled { get; set; } = true;
    }

    public class TextMesh : Component {
        public string text { get; set; } = string.Empty;
    }

    public class Animator : Behaviour {
        readonly HashSet<string> triggers = new HashSet<string>();

        public void SetTrigger(string name) {
            triggers.Add(name);
        }
    }

    public struct Plane {
    }
}
