// Stand-in for Unity's rendering components: they hold their settings and draw nothing.
using System.Collections.Generic;

namespace UnityEngine {
    // A material holds its shader properties by name; color is "_Color" and mainTexture "_MainTex", as Unity's.
    public class Material : Object {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color> { { "_Color", Color.white } };

        public Color color {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void SetTexture(string name, Texture value) {
            textures[name] = value;
        }

        public Texture GetTexture(string name) {
            Texture t;
            return textures.TryGetValue(name, out t) ? t : null;
        }

        public void SetColor(string name, Color value) {
            colors[name] = value;
        }

        // a colour never set reads as clear
        public Color GetColor(string name) {
            Color c;
            return colors.TryGetValue(name, out c) ? c : Color.clear;
        }
    }

    public class Renderer : Component {
        Material[] mMaterials;
        bool mMaterialsMade;

        public bool enabled { get; set; } = true;

        // each renderer has its own materials, as Unity's instance materials: one, made when first asked for
        Material[] Materials {
            get {
                if (!mMaterialsMade) {
                    mMaterials = new[] { new Material() };
                    mMaterialsMade = true;
                }
                return mMaterials;
            }
        }

        public Material material {
            get { return Materials.Length > 0 ? Materials[0] : null; }
            set {
                if (Materials.Length == 0) { mMaterials = new Material[1]; }
                mMaterials[0] = value;
            }
        }

        // a new array each time, as Unity's; setting it replaces them all
        public Material[] materials {
            get { return (Material[])Materials.Clone(); }
            set {
                mMaterials = value == null ? new Material[0] : (Material[])value.Clone();
                mMaterialsMade = true;
            }
        }
    }

    public class MeshRenderer : Renderer {
    }

    public class Light : Behaviour {
        public Color color { get; set; } = Color.white;
    }

    // Stand-in for a particle system: it plays until stopped, and no particle is emitted.
    public class ParticleSystem : Component {
        bool mPlaying;

        public bool isStopped {
            get { return !mPlaying; }
        }

        public void Play() {
            mPlaying = true;
        }

        public void Stop() {
            mPlaying = false;
        }
    }

    public class Collider : Component {
        public bool enabled { get; set; } = true;
    }

    public class TextMesh : Component {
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
