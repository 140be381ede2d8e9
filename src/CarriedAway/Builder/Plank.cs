using System.Collections.Generic;
using UnityEngine;

namespace CarriedAway.Builder
{
    /// <summary>
    /// A wooden beam: a link that is saved with its length and collides with the map while it is
    /// built. Jump extends it. In a run it hangs on its two joints by a hinge at each end; when a
    /// hinge pulls harder than the part's break force, the beam breaks off, and its colour shows
    /// how near to breaking it is.
    /// </summary>
    public class Plank : Link
    {
        private List<HingeJoint2D> mJoints = new List<HingeJoint2D>();
        private Vector2Pair mEnds;
        private float mForce;
        private Color mColour;

        /// <summary>
        /// The break force, raised by the force multiplier while the structure settles at the start
        /// of a run.
        /// </summary>
        private float strength
        {
            get { return properties.breakForce * (1 + properties.forceMultiplier); }
        }

        /// <summary>
        /// The joint positions are kept as built, since they are looked up again in the builder.
        /// </summary>
        protected override void onSimEnter()
        {
            mForce = 0;
            base.onSimEnter();

            mEnds = new Vector2Pair(node1.position, node2.position, graphType);
            mJoints.Add(join(node1));
            mJoints.Add(join(node2));
        }

        protected override void onSimExit()
        {
            base.onSimExit();

            mJoints.ForEach(joint => Destroy(joint));
            mJoints.Clear();
        }

        /// <summary>
        /// The hinge sits on the beam where the joint is, at one end.
        /// </summary>
        private HingeJoint2D join(Node node)
        {
            HingeJoint2D joint = gameObject.AddComponent<HingeJoint2D>();
            joint.anchor = transform.InverseTransformPoint(node.position);
            joint.connectedBody = node.rigidbody;
            return joint;
        }

        /// <summary>
        /// The first beam to break in a run is the one marked in the builder.
        /// </summary>
        protected override void onSimUpdate()
        {
            mForce = 0;
            mJoints.ForEach(joint => mForce = Mathf.Max(mForce, joint.reactionForce.magnitude));

            if (!mIsBroken && mForce > strength)
            {
                mIsBroken = true;
                mJoints.ForEach(joint => joint.enabled = false);
                firstToBreak = mEnds;
                EventManager.TriggerEvent(breakEvent);
                Graph.ReportSomethingBroken();
            }

            mColour = Color.Lerp(mColour, stressColour(), Graph.ColourSpeedChange);
            SetColour(mColour);
        }

        public override void InstantSimulationEmissionColour()
        {
            mColour = stressColour();
            SetColour(mColour);
        }

        private Color stressColour()
        {
            if (!Graph.forceIndication)
            {
                return simulationEmissionColour;
            }
            return Graph.forceGradient.Evaluate(mForce / strength);
        }
    }
}
