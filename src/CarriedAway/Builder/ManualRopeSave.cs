/*
 * Serializable snapshot of a manually built rope: its wheels, end position and start hut position.
 * isSaved tells a filled snapshot from the empty default one.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace CarriedAway.Builder {
	
	[Serializable]
	public class ManualRopeSave {
		public bool isSaved;
		
		public List<ManualRopeWheel> wheels;
		public Vector2S endPosition;
		public Vector2S startHutPosition;
		
		public ManualRopeSave()
		{
			this.wheels = new List<ManualRopeWheel>();
			this.endPosition = (Vector2S)Vector2.zero;
			this.isSaved = false;
		}
		
		public ManualRopeSave(List<ManualRopeWheel> wheels, Vector2 endPosition, Vector2 startHutPosition)
		{
			this.isSaved = true;
			
			// Keeps the caller's list itself, not a copy.
			this.wheels = wheels;
			this.endPosition = (Vector2S)endPosition;
			this.startHutPosition = (Vector2S)startHutPosition;
		}
	}
	
}
