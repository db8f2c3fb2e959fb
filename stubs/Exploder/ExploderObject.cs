// Stand-in for the Exploder plug-in: exploding an object hides it; no fragments fly.
using UnityEngine;

namespace Exploder {
    public class FragmentOption {
        public bool UseGravity;
    }

    public class ExploderObject : MonoBehaviour {
        public bool UseForceVector;
        public Vector3 ForceVector;
        public FragmentOption FragmentOptions = new FragmentOption();

        public void ExplodeObject(GameObject obj) {
            obj.SetActive(false);
        }
    }
}
