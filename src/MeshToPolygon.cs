/*
 * While touching something, draws red lines joining each contact point in order and closing back
 * to the first.
 */
using UnityEngine;

public class MeshToPolygon : MonoBehaviour {

	void OnCollisionStay( Collision col )
	{
		ContactPoint[] p = col.contacts;
		var prev = p[ 0 ].point;
		foreach( var c in p )
		{
			var current = c.point;
			Debug.DrawLine( prev, current, Color.red );
			prev = current;
		}
		Debug.DrawLine( prev, p[ 0 ].point, Color.red );
	}

}
