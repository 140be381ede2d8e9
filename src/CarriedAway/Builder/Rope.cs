using System.Collections.Generic;

using UnityEngine;

using CarriedAway.Lifts;

namespace CarriedAway.Builder {
	
	/// <summary>
	/// A chain of physics links built along a list of points. It keeps track of stretch, stress and
	/// whether the rope has snapped.
	/// </summary>
	public class Rope : MonoBehaviour {
		
		// settings file
		public RopeSettings ropeSettings;
		
		private List<Vector2> points = new List<Vector2>();
		protected List<RopeLink> mLinks = new List<RopeLink>();
		
		public System.Action ropeLinkAddedCallback;
		
		// seperate link count, for speed
		protected int mLinkCount = 0;
		
		// ref to first and last links
		public RopeLink mFirstLink;
		public RopeLink mLastLink;
		
		[HideInInspector]
		public float stretchFactor = 1.0f;
		public float maxStretchFactor = 2.5f;
		
		[HideInInspector]
		public float stress = 0;
		
		// variables to control drawing
		private bool mIsRopeFinishedBuilding = false;
		
		private int backgroundLayerMask;
		protected bool mRopeSnapped = false;
		
		// accessors
		public int LinkCount
		{
			get { return mLinkCount; }
		}
		
		public List<RopeLink> Links
		{
			get { return mLinks; }
		}
		
		public HingeJoint2D FirstHinge
		{
			get { return mFirstLink.GetComponent<HingeJoint2D>(); }
		}

		public HingeJoint2D LastHinge
		{
			get { return mLastLink.GetComponent<HingeJoint2D>(); }
		}
		
		public bool Snapped
		{
			get { return mRopeSnapped; }
		}
		
		protected virtual void Awake()
		{
			// Links are checked for ground contact only against the "map" and "mapItemCollider"
			// layers.
			backgroundLayerMask = (1 << LayerMask.NameToLayer("map")) | (1 << LayerMask.NameToLayer("mapItemCollider"));
		}
		
		protected virtual void updateSettings()
		{
			// re-assigns link refs
			this.mFirstLink = mLinks[0];
			// Throws if the rope has no links, so this must never run on an empty rope.
			this.mLastLink = mLinks[mLinkCount-1];
		}
		
		/*
		 * Public API
		 */
		public void SetPoints(List<Vector2> points)
		{
			// Copies the list so that later changes by the caller do not change the rope's path.
			this.points = new List<Vector2>(points);
		}
		
		public void SetStartHinge(HingeJoint2D hinge)
		{
			if(hinge != null)
			{
				hinge.connectedBody = this.mFirstLink.GetComponent<Rigidbody2D>();
			}
		}
		
		public void SetEndHinge(HingeJoint2D hinge)
		{
			if(hinge != null)
			{
				hinge.connectedBody = this.mLastLink.GetComponent<Rigidbody2D>();
			}
		}
		
		/*
		 * Rope Colour
		 */
		public bool CheckPointsForMapCollision()
		{
			foreach(RopeLink link in mLinks) {
				Vector3 linkPos = link.transform.position;
				// The probe radius is half a link spacing, so neighbouring probes together cover
				// the rope with no gaps.
				Collider2D backCheck = Physics2D.OverlapCircle (linkPos, ropeSettings.linkSpacing/2f, backgroundLayerMask);
				if (backCheck != null) {
					//touching background colour
					SetColour (ropeSettings.backgroundCollisionColour);
					// Stops at the first link touching the ground, so only the warning colour is
					// applied.
					return true; // if there is a collision with the ground return true to display the warning
				}
			}
			return false;
		}
		
		//Set every link to a specified colour
		public void SetColour(Color col)
		{
			foreach(RopeLink link in mLinks) {
				link.SetColour(col);
			}
		}
		
		/*
		 * Rope Drawing
		 */
		public void Draw(bool isKinematic = false, int startHutDirection = 1, int endHutDirection = 1) {
			
			this.mIsRopeFinishedBuilding = false;
			
			//Destroy all previous links.
			ClearRope();
			this.drawRope(isKinematic, startHutDirection, endHutDirection);
			
			this.mIsRopeFinishedBuilding = true;
		}
		
		private void drawRope(bool kinematic = false, int startHutDirection = 1, int endHutDirection = 1)
		{
			// The leftover spacing carries over from one segment to the next, so links stay evenly
			// spaced across corners.
			float increment = 0f;
			
			float totalIncrement = 0f;
			
			// construct a linear set of links down the rope
			for(int i = 0; i < points.Count-1; i ++)
			{
				// Link creation stops once the accumulated length passes maxDistance, so a long
				// path ends up with a shortened rope.
				if(totalIncrement > ropeSettings.maxDistance)
				{
					Debug.Log("MaxDistance of rope reached");
					break;
				}
				
				// always make sure the first point on the paatch is the left most, for rotation
				Vector3 pointA, pointB;
				// The angle is taken left to right so a link never ends up upside down. Positions
				// are still interpolated in path order.
				if(points[i].x > points[i+1].x){
					pointA = points[i+1];
					pointB = points[i];
				} else {
					pointA = points[i];
					pointB = points[i+1];
				}
				
				Vector3 vec = pointB - pointA;
				
				float distance = vec.magnitude;
				float angle = Mathf.Atan2(vec.y, vec.x) * 180f / Mathf.PI;
				
				while(increment < distance && totalIncrement <= ropeSettings.maxDistance)
				{
					// work out position based on the angle of the line
					// with last link rotation
					Vector3 pos = Vector3.Lerp(points[i], points[i+1], increment/distance);
					RopeLink newLink = createNewLink(pos, Quaternion.Euler(0,0,angle), false, kinematic);
					
					// increment
					increment += ropeSettings.linkSpacing * ropeSettings.relativeSpawnDistance * this.stretchFactor;
					totalIncrement += ropeSettings.linkSpacing * ropeSettings.relativeSpawnDistance * this.stretchFactor;
				}
				
				// remove the distance travelled along the line
				// maintain the increment between line segments
				increment -= distance;
			}
		}
		
		// remove all links associated with this rope, destroy the links and the links join
		public void ClearRope()
		{
			foreach(RopeLink link in mLinks)
			{
				Destroy (link.gameObject);
			}
			
			mLinks.Clear();
			mLinkCount = 0;
			// Clearing the rope also clears the snapped state, so a redrawn rope can break again.
			mRopeSnapped = false;
		}
		
		/*
		 * Link creation and deletion
		 */
		protected void createNewLinkAtStart(int startHutDirection = 1, int endHutDirection = 1)
		{
			Vector3 pos = mFirstLink.transform.position;
			// The new link is placed one stretched spacing beyond the first link, in the start
			// hut's direction.
			pos.x -= (ropeSettings.linkSpacing * this.stretchFactor * startHutDirection);
			
			createNewLink(pos, Quaternion.identity, true, false);
		}
		
		protected void createNewLinkAtEnd(int startHutDirection = 1, int endHutDirection = 1)
		{
			Vector3 pos = mLastLink.transform.position;
			pos.x += (ropeSettings.linkSpacing * this.stretchFactor * endHutDirection);
			
			createNewLink(pos, Quaternion.identity, false, false);
		}
		
		protected void deleteLinkAtStart()
		{
			// The count has to drop before updateSettings runs, because it is used as the index of
			// the new last link.
			mLinkCount--;
			Destroy(mLinks[0].gameObject);
			mLinks.RemoveAt(0);
			
			updateSettings();
		}
		
		protected void deleteLinkAtEnd()
		{
			mLinkCount--;
			Destroy(mLinks[mLinks.Count-1].gameObject);
			mLinks.RemoveAt(mLinks.Count-1);
			
			updateSettings();
			
			// The end link's own hinge pointed at the link that was just destroyed, so it is
			// turned off until another link is attached.
			mLastLink.GetComponent<HingeJoint2D>().enabled = false;
		}
		
		public GameObject GetLinkAt(int linkPos)
		{
			return mLinks[linkPos].gameObject;
		}
		
		public int GetLinkCount()
		{
			return mLinks.Count;
		}
		
		public bool GetRopeFinished()
		{
			return mIsRopeFinishedBuilding;
		}
		
		private RopeLink createNewLink(Vector3 pos, Quaternion rotation, bool connectToStart = false, bool kinematic = false)
		{
			pos.z = 0;
			// The scale is stretched along x only, and the anchor offsets are divided by linkSize
			// so that, once scaled, they sit at ±half a link spacing.
			GameObject newLink = GameObject.Instantiate(ropeSettings.ropeSegmentGameObject, this.transform, false);
			RopeLink newLinkComponent = newLink.GetComponent<RopeLink>();
			newLink.transform.localScale = new Vector3(ropeSettings.linkSize * this.stretchFactor, newLink.transform.localScale.y, newLink.transform.localScale.z);
			
			newLinkComponent.rope = this;
			newLink.transform.position = pos;
			newLink.transform.rotation = rotation;
			newLink.transform.SetParent(this.transform, false);
			
			//Set the positions of the anchor points on the new link, scaled for it's width/height.
			newLinkComponent.p1.localPosition = new Vector2(-0.5f * ropeSettings.linkSpacing/ropeSettings.linkSize, 0f);
			newLinkComponent.p2.localPosition = new Vector2(0.5f * ropeSettings.linkSpacing/ropeSettings.linkSize, 0f);
			
			Rigidbody2D newRigidBody = newLink.GetComponent<Rigidbody2D>();
			
			// set new link settings
			newRigidBody.isKinematic = kinematic;
			newRigidBody.drag = ropeSettings.ropeLinkLinearDrag;
			newRigidBody.angularDrag = ropeSettings.ropeLinkAngularDrag;
			newRigidBody.gravityScale = ropeSettings.ropeLinkGravityScale;
			newRigidBody.mass = ropeSettings.ropeLinkMass;
			
			// if this is not the first link, connect it to the other rope link
			if (mLinkCount > 0) {
				//Add a hinge to the last link, to attach this new link.
				
				HingeJoint2D firstHinge = mFirstLink.GetComponent<HingeJoint2D>();
				Rigidbody2D firstBody = mFirstLink.GetComponent<Rigidbody2D>();
				
				HingeJoint2D newHingeJoin = newLink.GetComponent<HingeJoint2D>();
				
				newRigidBody.isKinematic = kinematic;
				
				if (connectToStart == true) {
					newHingeJoin.connectedBody = firstBody;
					//Adjust the attach points
					newHingeJoin.anchor = GetAnchorPosition (mFirstLink.transform.position, newLinkComponent.p1.position, newLinkComponent.p2.position);
					newHingeJoin.connectedAnchor = GetAnchorPosition (newLink.transform.position, mFirstLink.p1.position, mFirstLink.p2.position);

					// store velocity of the previous in link
					newRigidBody.velocity = firstBody.velocity * ropeSettings.ropeLinkInheritVelocityFromPreviousLinkRatio;
					
				} else {
					
					HingeJoint2D lastHinge = mLastLink.GetComponent<HingeJoint2D>();
					Rigidbody2D lastBody = mLastLink.GetComponent<Rigidbody2D>();
					
					lastHinge.enabled = true;
					
					lastHinge.connectedBody = newRigidBody;
					//Adjust the attach points
					lastHinge.anchor = GetAnchorPosition (newLink.transform.position, mLastLink.p1.position, mLastLink.p2.position);
					lastHinge.connectedAnchor = GetAnchorPosition (mLastLink.transform.position, newLinkComponent.p1.position, newLinkComponent.p2.position);
					
					newHingeJoin.enabled = false;
					
					// set velocity of the new link to simulate a constant flow of chain
					newRigidBody.velocity = lastBody.velocity * ropeSettings.ropeLinkInheritVelocityFromPreviousLinkRatio;
				}
			}
			
			// add the new link to the rope link list
			if (connectToStart == true) {
				mLinks.Insert(0, newLinkComponent);
			} else {
				mLinks.Add(newLinkComponent);
			}
			
			// increment links
			mLinkCount++;
			
			// opdate the rope properties
			updateSettings();
			
			if (this.ropeLinkAddedCallback != null) {
				this.ropeLinkAddedCallback();
			}
			
			// return the newly created link
			return newLinkComponent;
		}

		//Find the position relative to the sprite of it's anchor.
		public Vector2 GetAnchorPosition(Vector2 point, Vector2 side1, Vector2 side2) {
			float distToPoint1 = Vector2.Distance (side1, point);
			float distToPoint2 = Vector2.Distance (side2, point);

			if (distToPoint1 < distToPoint2) {
				// This always reads the anchor from mLastLink's p1 or p2, even when the anchor is
				// for another link.
				return new Vector2 (mLastLink.p1.localPosition.x, 0f);
			} else {
				return new Vector2 (mLastLink.p2.localPosition.x, 0f);
			}
		}
		/*
		 * Rope Link Managment
		 */
		public void RopeLinkBrokenDueToTension()
		{
			// Guarded so that several links breaking in the same step only play the sounds and
			// raise the event once.
			if (mRopeSnapped == true) {
				return;
			}
			
			mRopeSnapped = true;

			AkSoundEngine.PostEvent("Play_Rope_Break", gameObject);
			AkSoundEngine.PostEvent("Stop_Rope_Stress", gameObject);
            EventManager.TriggerEvent(GameEvent.CableBrokenDueToTension);
        }
		
		public void RopeLinkBrokenDueToContact()
		{
			if (mRopeSnapped == true) {
				return;
			}
			AkSoundEngine.PostEvent("Play_Rope_Break", gameObject);
			AkSoundEngine.PostEvent("Stop_Rope_Stress", gameObject);
			mRopeSnapped = true;
			EventManager.TriggerEvent(GameEvent.CableBrokenDueToContact);
		}

		/*
		 * Stretching and general rope state and properties
		 */
		// calculates the tension on the rope, removing rope links based on max tension
		public virtual void ManualUpdate()
		{
			// calculate the distance between the links to measure the stress on the rope
			// if the links are stretched too far, split the rope
			float longestLengthSqr = 0f;
			int i;
			
			int numLinks = mLinks.Count;
			// Kept squared so it can be compared against sqrMagnitude. For example, spacing 1,
			// break factor 4 and stretch 1 gives a break length of 2.
			float maxTensionSqr = ropeSettings.linkSpacing * ropeSettings.linkSpacing * ropeSettings.stretchFactorBeforeBreak * this.stretchFactor * this.stretchFactor;
			
			for(i = 0; i < numLinks-1; i++)
			{
				// Skips links that have already broken, so they are not broken again and do not
				// count towards stress.
				if(mLinks[i].isBroken == true){
					continue;
				}
				
				float sqrDist = (mLinks[i].transform.position - mLinks[i+1].transform.position).sqrMagnitude;
				longestLengthSqr = sqrDist > longestLengthSqr ? sqrDist : longestLengthSqr;
				
				if(sqrDist > (maxTensionSqr))
				{
					mLinks[i].BreakLinkDueToTension();
					mLinks[i].ReportLinkSpeed();
					mLinks[i+1].ReportLinkSpeed();
				}
			}
			
			// At 1.0 the longest gap has reached the break length, and the value is in squared
			// terms.
			this.stress = longestLengthSqr / maxTensionSqr;
		}
		
		private void displayRopeTension(float tension)
		{
			// Game Managment
			if(mLinks.Count == 0){
				return;
			}
			
			SafetyManager.ReportRopeForce(tension);
			AkSoundEngine.SetRTPCValue("rope_stress", tension, gameObject);
		}
	}
}
