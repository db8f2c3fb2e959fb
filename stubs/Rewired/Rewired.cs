// Stand-in for Rewired: no controller is attached; a player's buttons move only when a caller (the start delivering input, or a test) presses them. Its UI input module clicks the selected button when player 0 presses submit.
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
                    player = new Player();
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
        readonly Dictionary<string, int> downFrame = new Dictionary<string, int>();

        internal Player() {
        }

        // The button goes down in the coming frame.
        public void Press(string actionName) {
            downFrame[actionName] = Time.frameCount + 1;
        }

        // The button comes up: it is down only in the frame it was pressed for.
        public void Release(string actionName) {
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
