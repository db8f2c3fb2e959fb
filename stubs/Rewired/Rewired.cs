// Stand-in for Rewired: no controller is attached; a player's buttons and axes move only when a caller (the start delivering input, or a test) presses or sets them. Its UI input module clicks the selected button when player 0 presses submit.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired {
    public static class ReInput {
        static readonly PlayerHelper playerHelper = new PlayerHelper();

        public static PlayerHelper players {
            get { return playerHelper; }
        }

        // Forgets every player and what they hold: a fresh start, as Input.Reset.
        public static void Reset() {
            playerHelper.Clear();
        }

        public sealed class PlayerHelper {
            readonly Dictionary<int, Player> byId = new Dictionary<int, Player>();

            internal PlayerHelper() {
            }

            public Player GetPlayer(int playerId) {
                Player player;
                if (!byId.TryGetValue(playerId, out player)) {
                    player = new Player(playerId);
                    byId[playerId] = player;
                }
                return player;
            }

            internal void Clear() {
                byId.Clear();
            }
        }
    }

    public sealed class Player {
        readonly HashSet<string> held = new HashSet<string>();
        readonly Dictionary<string, int> downFrame = new Dictionary<string, int>();
        readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public int id { get; private set; }

        internal Player(int id) {
            this.id = id;
        }

        // The button goes down in the coming frame and stays held until Release.
        public void Press(string actionName) {
            held.Add(actionName);
            downFrame[actionName] = Time.frameCount + 1;
        }

        public void Release(string actionName) {
            held.Remove(actionName);
        }

        // The axis keeps the value until it is set again; 0 is at rest.
        public void SetAxis(string actionName, float value) {
            axes[actionName] = value;
        }

        public bool GetButton(string actionName) {
            return held.Contains(actionName);
        }

        public bool GetButtonDown(string actionName) {
            int frame;
            return downFrame.TryGetValue(actionName, out frame) && frame == Time.frameCount;
        }

        public bool GetAnyButtonDown() {
            foreach (var frame in downFrame.Values) {
                if (frame == Time.frameCount) {
                    return true;
                }
            }
            return false;
        }

        public float GetAxis(string actionName) {
            float value;
            return axes.TryGetValue(actionName, out value) ? value : 0f;
        }
    }
}

namespace Rewired.Integration.UnityUI {
    // Rewired's input module for the event system: the player's submit button clicks the selected button.
    public class RewiredStandaloneInputModule : MonoBehaviour {
        public string submitButton = "UISubmit";

        void Update() {
            var events = UnityEngine.EventSystems.EventSystem.current;
            if (events == null || events.currentSelectedGameObject == null || !ReInput.players.GetPlayer(0).GetButtonDown(submitButton)) {
                return;
            }
            var button = events.currentSelectedGameObject.GetComponent<UnityEngine.UI.Button>();
            if (button != null && button.interactable) {
                button.onClick.Invoke();
            }
        }
    }
}
