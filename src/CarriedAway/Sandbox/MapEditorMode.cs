/*
 * Base class for editor tools: enabling one subscribes its hooks to terrain, camera and input
 * events, and disabling it unsubscribes them. Subclasses override the empty hooks and use the lock
 * helpers to claim the editor through MapEditor.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using CarriedAway.Core;
using CarriedAway.InputControls;

namespace CarriedAway.Sandbox
{
	public abstract class MapEditorMode : MonoBehaviour
	{
		public MapEditor mapEditor;

		public ActionPriority inputPriority;

		protected bool canIDoStuff
		{
			get
			{
				return MapEditor.CanIDoStuff(this);
			}
		}

		/// <summary>
		/// Overrides must call the base method or the hooks are never subscribed. inputPriority is
		/// read both here and in OnDisable, so changing it while enabled makes the unsubscribe use
		/// a different priority.
		/// </summary>
		public virtual void OnEnable()
		{
			EventManager.StartListening(GameEvent.MapEditorTerrainChanged, terrainChanged);
			EventManager.StartListening(GameEvent.Camera2D, cam2D);
			EventManager.StartListening(GameEvent.Camera3D, cam3D);
			InputManager.Subscribe (inputHandler, inputPriority);
		}
		
		public virtual void OnDisable()
		{
			EventManager.StopListening(GameEvent.MapEditorTerrainChanged, terrainChanged);
			EventManager.StopListening(GameEvent.Camera2D, cam2D);
			EventManager.StopListening(GameEvent.Camera3D, cam3D);
			InputManager.UnSubscribe (inputHandler, inputPriority);
		}

		protected virtual void terrainChanged()
		{
		
		}

		protected virtual void inputHandler()
		{
		
		}

		protected virtual void cam2D()
		{
		
		}

		protected virtual void cam3D()
		{
		
		}

		protected void lockMe()
		{
			MapEditor.StealLock(this);
		}

		protected void unlockMe()
		{
			MapEditor.UnLockMe(this);
		}
	}
}
