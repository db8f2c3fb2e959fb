/*
 * Polls the first Rewired player each frame. When any button went down, it raises onEvent with the
 * mapped event type for each buttonMappings entry whose action went down this frame.
 */
using com.belvaro;
using Rewired;
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class ControllerButtonMap {
    public string button;
    public ControllerMapEventType eventType;
}

public class ControllerMapScript : MonoBehaviour {
    [Serializable] public class ControllerMapEvent : UnityEvent<ControllerMapEventType> { }

    QualeniaLog mLog = QualeniaLogger.GetLog("ControllerMapScript");
    public ControllerMapEvent onEvent;

    public ControllerButtonMap[] buttonMappings;

    // non-serialized item not visible in inspector
    class ButtonMap {
        public string code;
        public ControllerMapEventType eventType;
    }

    Player mInputPlayer;

    void Start() {
        mInputPlayer = ReInput.players.GetPlayer(0);
    }

    void Update() {
        if (mInputPlayer.GetAnyButtonDown()) {
            // Several mappings can fire in one frame, in array order; the GetAnyButtonDown check
            // only skips this loop on idle frames.
            foreach (var bmap in buttonMappings) {
                if (mInputPlayer.GetButtonDown(bmap.button)) {
                    FireEvent(bmap.eventType);
                }
            }
        }
    }

    public void FireEvent(ControllerMapEventType et) {
        mLog.Log("FireEvent " + et);
        onEvent.Invoke(et);
    }
}
