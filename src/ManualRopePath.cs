/*
 * Empty MonoBehaviour component with no fields or behavior of its own.
 */
using UnityEngine;

using CarriedAway.Builder;
using CarriedAway.Utilities;

public class ManualRopePath : MonoBehaviour {
	
}
