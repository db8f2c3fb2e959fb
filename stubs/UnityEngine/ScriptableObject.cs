// Stand-in for UnityEngine.ScriptableObject: a settings asset, made with CreateInstance.
namespace UnityEngine {
    public class ScriptableObject : Object {
        public static T CreateInstance<T>() where T : ScriptableObject, new() {
            var o = new T();
            Serializer.FillDefaults(o);
            return o;
        }
    }
}
