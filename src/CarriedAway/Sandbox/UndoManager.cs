/*
 * Keeps a static undo and redo history of full map snapshots taken through MapEditor.TempSave.
 * AddUndoPoint saves the state before a change and clears redo. Undo pushes the present onto redo
 * and restores the newest undo entry. Restoring loads level settings, terrain and items, in that
 * order, and mCurrentState tracks the snapshot last saved or restored.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CarriedAway.Sandbox
{
    public class UndoManager
    {
        private static Stack<MapSave> mUndoStack = new Stack<MapSave>();
        private static Stack<MapSave> mRedoStack = new Stack<MapSave>();
        private static MapSave mCurrentState;
        
        /// <summary>
        /// True once a change has been made since the last undo point, so the live map differs from
        /// mCurrentState.
        /// </summary>
        private static bool recordNewStateWhenUndoing;

        public static bool Undo()
        {
            if (mUndoStack.Count < 1)
            {
                return false;
            }
            addRedoPoint();
            MapSave save = mUndoStack.Pop();
            setState(save);
            return true;
        }

        public static bool Redo()
        {
            if (mRedoStack.Count < 1)
            {
                return false;
            }
            MapSave save = mRedoStack.Pop();
            // The state being left goes back onto the undo stack, so undo after redo returns to
            // it.
            mUndoStack.Push(mCurrentState);
            setState(save);
            return true;
        }

        public static void AddUndoPoint()
        {
            mRedoStack.Clear();
            mCurrentState = saveState();
            mUndoStack.Push(mCurrentState);
            recordNewStateWhenUndoing = true;
        }

        /// <summary>
        /// For the first undo after a change, the live map is snapshotted fresh so the change can
        /// be redone. After that, the live map equals the restored mCurrentState, which is pushed
        /// as it is.
        /// </summary>
        private static void addRedoPoint()
        {
            if (recordNewStateWhenUndoing == true)
            {
                recordNewStateWhenUndoing = false;
                mRedoStack.Push(saveState());
            }
            else
            {
                mRedoStack.Push(mCurrentState);
            }
        }

        private static void setState(MapSave state)
        {
            // Terrain loads with slope editing off, because slopeEditOn defaults to false.
            LevelSettingsEditorMode.Load(state.levelSettings, string.Empty);
            TerrainEditMode.Load(state.terrainData);
            BuildEditMode.Load(state.mapItems);
            mCurrentState = state;
        }

        private static MapSave saveState()
        {
            return MapEditor.TempSave();
        }

        public static void Clear()
        {
            // Replaces the stacks and forgets the current snapshot, so neither undo nor redo has
            // anything left.
            mUndoStack = new Stack<MapSave>();
            mRedoStack = new Stack<MapSave>();
            mCurrentState = null;
            recordNewStateWhenUndoing = false;
        }
    }
}
