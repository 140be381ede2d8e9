/*
 * Keeps undo and redo stacks of whole-builder snapshots, each one pairing a graph save with a map
 * items save. Callers wrap an edit in StartRecording and StopRecording. Only when the snapshot
 * taken afterwards differs is the snapshot from before the edit pushed for undo and the redo
 * history cleared. Undo and Redo restore a snapshot by loading both of its parts and recording it
 * as the current state.
 */
using System.Collections.Generic;
using UnityEngine;
using CarriedAway.Sandbox;
using CarriedAway.Analytics;

namespace CarriedAway.Builder {
	public static class UndoManager {
		private static Stack<BuilderSave> mUndoStack = new Stack<BuilderSave>();
		private static Stack<BuilderSave> mRedoStack = new Stack<BuilderSave>();

		private static BuilderSave mPreviousState;
		private static BuilderSave mCurrentState;

		private static int id = 0;
		/// <summary>
		/// Set when a new undo point is added, so that the next undo takes a fresh snapshot of the
		/// live state for redo instead of pushing mCurrentState.
		/// </summary>
		private static bool recordNewStateWhenUndoing = false;

		public static bool Undo() {
			if (mUndoStack.Count < 1) {
				return false;
			}
			addRedoPoint();
			BuilderSave state = mUndoStack.Pop();
			setState(state);
			return false;
		}

		public static bool Redo() {
			if (mRedoStack.Count < 1) {
				return false;
			}
			BuilderSave state = mRedoStack.Pop();
			// The state being left goes back onto the undo stack, so the undo can be repeated.
			mUndoStack.Push(mCurrentState);
			setState(state);
			return false;
		}

		public static void AddUndoPoint() {
			mRedoStack.Clear();
			// Pushes whatever snapshot StartRecording last captured.
			mUndoStack.Push(mPreviousState);
			recordNewStateWhenUndoing = true;
		}

		static void addRedoPoint() {
			if (recordNewStateWhenUndoing) {
				recordNewStateWhenUndoing = false;
				BuilderSave save = saveState();
				mRedoStack.Push(save);
			} else {
				mRedoStack.Push(mCurrentState);
			}
		}

		public static void StartRecording() {
			mPreviousState = saveState();
		}

		//Returns true if last session caused changes, false otherwise
		public static bool StopRecording() {
			mCurrentState = saveState();
			if (mCurrentState.NotSameAs(mPreviousState)) {
				AddUndoPoint();
				return true;
			}
			return false;
		}

		static void setState(BuilderSave state) {
			InGameMapItemEditor.Load(state.mapItems);
			Builder.Graph.Load (state.graphSave);
			mCurrentState = state;
		}

		static BuilderSave saveState() {
			Builder.GraphSave gs = Graph.Save();
			MapItemsSave mis = InGameMapItemEditor.Save();

			// Each snapshot takes the next id from a counter that Clear resets to zero.
			return new BuilderSave(gs, mis) {id = id++};
		}

		public static void Clear() {
			mUndoStack = new Stack<BuilderSave>();
			mRedoStack = new Stack<BuilderSave>();
			mPreviousState = null;
			mCurrentState = null;
			id = 0;
			UndoManager.recordNewStateWhenUndoing = false;
		}

		//DEBUG 
		public static void PrintStack<T>(Stack<T> stack, string label) {
			string str = label + ":";
			foreach (T state in stack) {
				str += state + ",";
			}
			str = str.TrimEnd(',');
			UnityEngine.Debug.Log(str);
		}
	}
}
