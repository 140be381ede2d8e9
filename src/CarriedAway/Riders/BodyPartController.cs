/*
 * Wraps one limb of a rider: its rigidbody, hinge joint and relative joint. The relative joint
 * drives the limb toward a set angle, using its angular offset as the target and its max torque as
 * the strength. Losing power disables only the relative joint, losing a limb disables the hinge as
 * well, and re-enabling the component turns both back on. Contacts with the map or road set a
 * floor flag. Impacts with the map or game items send the peak impulse, scaled by forceMultiplier,
 * to the owning RiderController. UpdateJointStrength scales the torque by how far the limb is from
 * its target angle.
 */
using UnityEngine;
using CarriedAway.Lifts;

namespace CarriedAway.Riders
{
    public class BodyPartController : MonoBehaviour
    {
        #region ImportantVariables
        public RiderController riderController;

        /// <summary>
        /// Set while touching the map or road, and cleared on leaving either one. With several
        /// floor colliders, leaving one clears the flag even if another is still touched.
        /// </summary>
        public bool touchingFloor;

        private Rigidbody2D mRB;
        private MeshRenderer mMR;
        private HingeJoint2D mHingeJoint;
        private RelativeJoint2D mRelativeJoint;

        private float mJointStrength;
        private float mJointAngle;

        public HingeJoint2D hingeJoint
        {
            get { return mHingeJoint; }
        }

        public RelativeJoint2D relativeJoint
        {
            get { return mRelativeJoint; }
        }

        public Rigidbody2D rigidbody
        {
            get
            {
                return mRB;
            }
        }

        /// <summary>
        /// Setting the strength writes it straight to the joint's max torque. UpdateJointStrength
        /// later overwrites that torque with a scaled value and keeps this stored base unchanged.
        /// </summary>
        public float jointStrength
        {
            get
            {
                return mJointStrength;
            }

            set
            {
                mJointStrength = value;
                relativeJoint.maxTorque = mJointStrength;
            }
        }

        /// <summary>
        /// Write-only; gainPower reapplies the stored angle after the joint has been switched off.
        /// </summary>
        public float jointAngle
        {
            set
            {
                mJointAngle = value;
                relativeJoint.angularOffset = mJointAngle;
            }
        }

        public float forceMultiplier = 1f;

        public float correctionScale
        {
            set
            {
                relativeJoint.correctionScale = value;
            }
        }
        #endregion
        #region LayerMasks
        /// <summary>
        /// These hold the layer indices from NameToLayer and are compared with gameObject.layer
        /// through LayerMask's int conversion.
        /// </summary>
        private LayerMask mapLayer;
        private LayerMask roadLayer;
        private LayerMask gameItemLayer;
        #endregion
        #region MonoBehavior
        private void Awake()
        {
            mRB = this.GetComponent<Rigidbody2D>();
            mHingeJoint = this.GetComponent<HingeJoint2D>();
            mRelativeJoint = this.GetComponent<RelativeJoint2D>();

            mapLayer = LayerMask.NameToLayer("map");
            roadLayer = LayerMask.NameToLayer("road");
            gameItemLayer = LayerMask.NameToLayer("gameCollisionItems");
        }

        void Start()
        {

        }

        /// <summary>
        /// Each time the object is enabled, both joints are switched back on, which undoes
        /// losePower and loseLimb.
        /// </summary>
        private void OnEnable()
        {
            ResetBodyPart();
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            reportCollision(collision);
        }

        private void OnCollisionStay2D(Collision2D collision)
        {
            if (collision.gameObject.layer == mapLayer || collision.gameObject.layer == roadLayer)
            {
                touchingFloor = true;
            }
        }

        private void OnCollisionExit2D(Collision2D collision)
        {
            if (collision.gameObject.layer == mapLayer || collision.gameObject.layer == roadLayer)
            {
                touchingFloor = false;
            }
        }

        #endregion
        #region PublicMethods
        public void ResetBodyPart()
        {
            if (mRelativeJoint != null)
            {
                mRelativeJoint.enabled = true;
            }

            if (mHingeJoint != null)
            {
                mHingeJoint.enabled = true;
            }
        }

        public void SetLayer(int layer)
        {
            this.gameObject.layer = layer;
        }
        #endregion
        #region PrivateMethods
        /// <summary>
        /// Only map hits count as snow collisions. Hits with game items are reported too, and road
        /// or other layers are not reported.
        /// </summary>
        private void reportCollision(Collision2D col)
        {
            if (!col.gameObject)
            {
                return;
            }

            bool snowCollision = col.gameObject.layer == mapLayer;

            if (snowCollision || col.gameObject.layer == gameItemLayer)
            {
                riderCollision(col, snowCollision);
            }
        }

        /// <summary>
        /// Reads up to 15 contacts from this limb's whole body, not only the reporting collision,
        /// and reports the largest normal impulse times forceMultiplier. For example, impulses of 3
        /// and 8 with a multiplier of 0.5 report 4.
        /// </summary>
        private void riderCollision(Collision2D col, bool snowCollision)
        {
            ContactPoint2D[] contactPoints = new ContactPoint2D[15];
            int numContactPoints = mRB.GetContacts(contactPoints);
            float maxImpulse = 0f;
            for (int i = 0; i < numContactPoints; i++)
            {
                maxImpulse = contactPoints[i].normalImpulse > maxImpulse ? contactPoints[i].normalImpulse : maxImpulse;
            }

            riderController.ReportBodyPartCollision(maxImpulse * forceMultiplier, this.gameObject);
        }


        public void losePower()
        {
            mRelativeJoint.enabled = false;
        }

        public void loseLimb()
        {
            mHingeJoint.enabled = false;
            mRelativeJoint.enabled = false;
        }

        public void gainPower()
        {
            mRelativeJoint.enabled = true;
            mRelativeJoint.angularOffset = mJointAngle;
        }

        /// <summary>
        /// The target angle is the negated joint angle times the facing direction cast to int; it
        /// is compared with the limb's local z rotation.
        /// </summary>
        public void UpdateJointStrength()
        {
            mRelativeJoint.maxTorque = mJointStrength * GetForceMultiplier(-mJointAngle * (int)riderController.CurrentDirection, this.transform.localEulerAngles.z);
        }

        /// <summary>
        /// Angles above 180 are first moved into -180..0, so 350 becomes -10. The gap to the target
        /// becomes a 0..1 fraction with 50 degrees as full: a 20 degree gap gives 0.4, and any gap
        /// from 50 up gives 1. The fraction is evaluated on the pose's curve when the pose
        /// overrides the main settings, and on the rider settings' curve otherwise.
        /// </summary>
        private float GetForceMultiplier(float targetAngle, float currentAngle)
        {
            currentAngle = currentAngle > 180f ? currentAngle - 360f : currentAngle;

            float angleDiff = Mathf.Abs(targetAngle - currentAngle);
            float angleDiffPercent = Mathf.Clamp01(angleDiff / 50f);
            Pose pose = PoseController.GetPose(riderController.CurrentPose);
            if (pose.overrideMainSettings)
            {
                return pose.forceMultiplier.Evaluate(angleDiffPercent);
            }
            else
            {
                return riderController.settings.forceMultiplier.Evaluate(angleDiffPercent);
            }
        }
        #endregion
    }
}
