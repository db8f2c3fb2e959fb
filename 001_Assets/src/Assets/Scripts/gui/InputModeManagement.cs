using System;
using System.Collections.Generic;
using UnityEngine;

namespace qualenia.gui
{
	public class InputModeManager {
		private Stack<InputMode> mInputModeStack = new Stack<InputMode>();

		/// <summary>
		/// Disable the mode on top of the stack.
		/// </summary> 
		private void disposeTop() {
			if (mInputModeStack.Count > 0) {
				InputMode top = mInputModeStack.Peek();
				if (top.disposable != null) {
					top.disposable.Dispose();
					// Cleared so a later disposeTop on this mode does not dispose it twice.
					top.disposable = null;
				}
			}
		}

		/// <summary>
		/// Push an input mode onto the top of the stack.
		/// 
		/// The parameter is a function which returns the disposable object representing an input mode.
		/// This way, when we push a new mode into the stack, the current mode is disabled (by disposing) and
		/// when we pop the top away and go back to the mode below, it is called again and refreshed.
		/// </summary>
		public void Push(Func<IDisposable> m, string mname) {
			// The old mode is disposed before m runs, so both are never active together.
			disposeTop ();
			mInputModeStack.Push (new InputMode {
				mainFn = m,
				disposable = m (),
				name = mname
			});
		}

		public void Pop() {
			disposeTop ();
			// Stack.Pop throws InvalidOperationException on an empty stack, so never pop past the
			// last mode.
			mInputModeStack.Pop ();
			if (mInputModeStack.Count > 0) {
				InputMode top = mInputModeStack.Peek ();
				top.disposable = top.mainFn ();
			}
		}

		/// <summary>
		/// Refreshes the current input mode with existing `mainFn`.
		/// </summary>
		public void Refresh() {
			Refresh (mInputModeStack.Peek ().mainFn);
		}

		/// <summary>
		/// Refresh the current mode with the new `mainFn`.
		/// </summary>
		public void Refresh(Func<IDisposable> m) {
			disposeTop ();
			InputMode top = mInputModeStack.Peek ();
			top.mainFn = m;
			top.disposable = m ();
		}

		/// <summary>
		/// Reset the system to a single mode, clearing the stack.
		/// </summary>
		public void Reset(Func<IDisposable> m, string mname) {
			// Each Pop rebuilds the mode below before the next Pop disposes it, so every lower
			// mainFn runs once more during a reset.
			while (mInputModeStack.Count > 0) {
				this.Pop ();
			}
			Push (m, mname);
		}

		private class InputMode {
			public Func<IDisposable> mainFn;
			public IDisposable disposable;
			public string name;
		}
	}
}
