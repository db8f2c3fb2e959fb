// Stand-in for Unity's Android bridge: there is no Java here; every call does nothing and returns the default.
namespace UnityEngine {
    public class AndroidJavaObject {
        public T Call<T>(string methodName, params object[] args) {
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject {
        public AndroidJavaClass(string className) {
        }

        public void CallStatic(string methodName, params object[] args) {
        }

        public T CallStatic<T>(string methodName, params object[] args) {
            return default(T);
        }

        public T GetStatic<T>(string fieldName) {
            return default(T);
        }
    }
}
