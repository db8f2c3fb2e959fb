// Stand-in for Steamworks.NET's SteamManager: Steam is initialized (the stand-in's client runs).
using UnityEngine;

public class SteamManager : MonoBehaviour {
    static SteamManager s_instance;

    bool m_bInitialized;

    protected static SteamManager Instance {
        get {
            if (!Alive(s_instance)) {
                s_instance = new GameObject("SteamManager").AddComponent<SteamManager>();
            }
            return s_instance;
        }
    }

    public static bool Initialized {
        get { return Instance.m_bInitialized; }
    }

    static bool Alive(SteamManager manager) {
        return manager != null && manager.gameObject != null;
    }

    void Awake() {
        if (Alive(s_instance) && s_instance != this) {
            Destroy(gameObject);
            return;
        }
        s_instance = this;
        DontDestroyOnLoad(gameObject);
        // SteamAPI.Init succeeds: the stand-in's client runs with its user logged on.
        m_bInitialized = true;
    }

    void OnDestroy() {
        if (s_instance == this) {
            s_instance = null;
        }
    }
}
