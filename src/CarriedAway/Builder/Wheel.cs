using System.Collections.Generic;
using UnityEngine;
using CarriedAway.Sandbox;
using CarriedAway.Utilities;

namespace CarriedAway.Builder
{
    /// <summary>
    /// A wheel on a joint that lift ropes wrap around. Its circle collider gives its radius, and
    /// clockwise is the way the rope turns around it. In a run it is hinged on its joint.
    /// </summary>
    public class Wheel : Entity
    {
        public bool clockwise;

        public Vector2 position
        {
            get { return transform.position; }
        }

        public float radius
        {
            get { return GetComponent<CircleCollider2D>().radius * transform.lossyScale.x; }
        }

        private HingeJoint2D mJoint;

        public void SetBoltColour(Color col)
        {
            SetColour(col);
        }

        protected override void onSimEnter()
        {
            base.onSimEnter();

            mJoint = gameObject.AddComponent<HingeJoint2D>();
            mJoint.connectedBody = node.rigidbody;
        }

        protected override void onSimExit()
        {
            base.onSimExit();

            Destroy(mJoint);
        }

        /// <summary>
        /// Placing, moving or removing a wheel changes the rope paths, so the ropes are told to
        /// recalculate.
        /// </summary>
        public override Node FinishMove()
        {
            base.FinishMove();
            EventManager.TriggerEvent(GameEvent.BuildModeDirty);
            return null;
        }

        public override void Delete()
        {
            base.Delete();
            EventManager.TriggerEvent(GameEvent.BuildModeDirty);
        }

        public override bool IsCollidingWithMap()
        {
            return Physics2D.OverlapCircle(position, radius, MapEditor.towerCollidersLayer) != null;
        }

        public override List<Vector3> HighlightPositions()
        {
            return MathUtility.CircleAroundCentre(position, radius, 1, 20).ConvertAll(e => new Vector3(e.x, e.y, nearZPosition));
        }

        public override GraphItemSave ToSave()
        {
            return new WheelSave
            {
                graphItemType = graphItemType,
                graphType = graphType,
                node = node.ToSave() as NodeSave,
                clockwise = clockwise
            };
        }

        public override bool FromLoad(GraphItemSave save)
        {
            if (!base.FromLoad(save)) { return false; }

            clockwise = ((WheelSave)save).clockwise;
            return true;
        }
    }
}
