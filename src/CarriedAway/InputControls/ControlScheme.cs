/*
 * A control scheme asset that holds key bindings and is saved and loaded under its asset name. The
 * on-disk form is a serializable holder: ToDisk and FromDisk assign the bindings list reference
 * between it and the asset.
 */
using UnityEngine;
using System.Collections.Generic;
using CarriedAway.Sandbox;
using System;

namespace CarriedAway.InputControls {

	[CreateAssetMenu(menuName = "Control Scheme")]
	public class ControlScheme : SaveableObject {
		public List<KeyBinding> keyBindings;

		public override string saveName {
			get {
				return base.name;
			}
		}

		public override ObjectOnDisk onDisk {
			get {
				// Each read returns a new, empty holder, which gets its contents only through
				// ToDisk.
				return new KeyBindingsOnDisk();
			}
		}

		[System.Serializable]
		public class KeyBindingsOnDisk : ObjectOnDisk {
			public List<KeyBinding> keyBindings;

			public override void FromDisk(SaveableObject so) {
				ControlScheme o = so as ControlScheme;
				o.keyBindings = keyBindings;
			}

			public override void ToDisk(SaveableObject so) {
				ControlScheme o = so as ControlScheme;
				keyBindings = o.keyBindings;
			}
		}
	}
}
