// Stand-in for Steamworks.NET's SteamManager: Steam is initialized (the stand-in's client runs); it hands on the callbacks the Steam stand-in posts, in the frame after.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SteamManager : MonoBehaviour {
    static SteamManager s_instance;

    readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();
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

    internal static void Post(Action dispatch) {
        Instance.pending.Add(new KeyValuePair<int, Action>(Time.frameCount, dispatch));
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

    void Update() {
        var due = pending.FindAll(p => p.Key < Time.frameCount);
        pending.RemoveAll(p => p.Key < Time.frameCount);
        foreach (var p in due) {
            try {
                p.Value();
            } catch (Exception ex) {
                Debug.LogException(ex);
            }
        }
    }
}
