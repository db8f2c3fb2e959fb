/*
 * Turns console text into named commands. OnConsoleInput splits the text on ';' and HandleLine
 * trims each segment and splits off its first word. HandleCommand then fires the OnCommand event
 * of the first entry in commands whose Command matches that word, ignoring case. The trimmed
 * segment goes to onInput whether or not a command matched, empty segments included. For example
 * "spawn  5; help" fires "spawn" with "5", then "help" with null.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace qualenia.diag {

    [Serializable]
    public class ConsoleCommand {
        [Serializable]
        public class ConsoleInputEvent : UnityEvent<string> {
        }

        public string Command;
        public ConsoleInputEvent OnCommand;
    }

    public class ConsoleInput : MonoBehaviour {
        [Serializable]
        public class ConsoleInputEvent : UnityEvent<string> {
        }
        
        
        public ConsoleCommand[] commands;
        public ConsoleInputEvent onInput;

        /// <summary>
        /// Only the first matching entry fires, so later entries with the same Command never run.
        /// </summary>
        void HandleCommand(string incmd, string arg) {
            var cmd = incmd.ToLower();
            foreach (var command in commands) {
                if (command.Command.ToLower() == cmd) {
                    command.OnCommand.Invoke(arg);
                    break;
                }
            }            
        }

        void HandleLine(string text) {
            var line = text.Trim();
            var firstSpace = line.IndexOf(' ');
            if (firstSpace < 0) {
                HandleCommand(line, null);
            } else {
                HandleCommand(line.Substring(0, firstSpace).Trim(), line.Substring(firstSpace + 1).Trim());
            }
            onInput.Invoke(line);
        }

        public virtual void OnConsoleInput(string text) {
            var lines = text.Split(';');
            foreach (var line in lines) {
                HandleLine(line);
            }
        }
    }
}
