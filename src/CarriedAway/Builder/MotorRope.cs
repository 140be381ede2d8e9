using UnityEngine;
using System.Collections;

using CarriedAway.Lifts;
using CarriedAway.Builder;

namespace CarriedAway.Builder {
	/// <summary>
	/// A rope driven by the start and end hut motors. It adds links where rope is paid out and
	/// removes links where it is reeled in, so the chain stays continuous.
	/// </summary>
	public class MotorRope : Rope {
		
		// generate new links based on distance of the last link to the motor and the game object
		private float mLinkGenerateDistance = 2.4f;
		/// <summary>
		/// Both thresholds are measured in link spacings. A new link is added at 2.4 spacings of
		/// gap and a link is removed at 0.4, and the gap between them stops links being added and
		/// removed over and over.
		/// </summary>
		private float mLinkDeleteDistance = 0.4f;
		private float mLinkGenerateDistanceWithSpacing;
		private float mLinkDeleteDistanceWithSpacing;
		
		public MotorRopeSettings MotorSettings;
		
		public int targetLinks;
		public bool attachedToMotor = false;
		
		private float startMotorSpeed;
		private float endMotorSpeed;
		
		private float startMotorTorque;
		private float endMotorTorque;
		
		private bool mGenerateNewLinks;
		
		
		/// <summary>
		/// Above boostLinkCount each extra link adds speed. For example, base 1, boost count 10,
		/// 0.1 per link and 15 links gives 1.5.
		/// </summary>
		public float speed
		{
			get
			{
				float speed = MotorSettings.baseSpeed;
				
				if(mLinkCount > MotorSettings.boostLinkCount){
					speed += (mLinkCount - MotorSettings.boostLinkCount)*MotorSettings.speedBoostPerLink;
				}
				
				return speed;
			}
		}
		
		// motor power is calculated from link count and an additional speed boost factor
		public float pullingMotorPower
		{
			get
			{
				float power = MotorSettings.pullingMotorBasePower;
				
				// The clamp only applies once the boost has started. At or below boostLinkCount
				// the base power is returned unclamped.
				if(mLinkCount > MotorSettings.boostLinkCount){
					power += (mLinkCount - MotorSettings.boostLinkCount)*MotorSettings.pullingMotorBoostPerLink;
					
					if(MotorSettings.clampPullingMotorPower == true){
						power = Mathf.Clamp(power, MotorSettings.pullingMotorPowerMinimum, MotorSettings.pullingMotorPowerMaximum);
					}
				}
				
				return power;
			}
		}
		
		public float resistingMotorPower
		{
			get
			{
				float power = MotorSettings.resistingMotorBasePower;
				
				if(mLinkCount > MotorSettings.boostLinkCount){
					power += (mLinkCount - MotorSettings.boostLinkCount)*MotorSettings.resistingMotorBoostPerLink;
					
					if(MotorSettings.clampResistingMotorPower == true){
						power = Mathf.Clamp(power, MotorSettings.resistingMotorPowerMinimum, MotorSettings.resistingMotorPowerMaximum);
					}
				}
				
				return power;
			}
		}
		
		
		// public access
		public CarriedAway.Lifts.StartHut mStartHut;
		public CarriedAway.Lifts.EndHut mEndHut;
		
		
		protected override void Awake()
		{
			base.Awake();
			
			// This has to run after base.Awake and relies on ropeSettings being assigned before
			// Awake.
			mLinkGenerateDistanceWithSpacing = mLinkGenerateDistance * ropeSettings.linkSpacing;
			mLinkDeleteDistanceWithSpacing = mLinkDeleteDistance * ropeSettings.linkSpacing;
		}
		
		public override void ManualUpdate()
		{
			base.ManualUpdate();
			
			if(!attachedToMotor){
				return;
			}
			
			// update rope links forwards or backwards based on distance of last link to motor
			if(mGenerateNewLinks == true && mRopeSnapped == false)
			{
				// work out distance of link from hut
				Vector2 startHutPosition = mStartHut.motor.transform.position;
				Vector2 endHutPosition = mEndHut.motor.transform.position;
				
				Vector2 firstLinkToStartDistance = startHutPosition - (Vector2)mFirstLink.transform.position;
				Vector2 lastLinkToEndDistance = endHutPosition - (Vector2)mLastLink.transform.position;
				
				// work out the sign of the distance
				// - if the link if before / after the hut generate accordingly
				// + if the link is after / before the hut, remove accordingly
				float firstLinkDist = firstLinkToStartDistance.magnitude * (mFirstLink.transform.position.x < startHutPosition.x ? -1 : 1) * mStartHut.motorDirection;
				float lastLinkDist = lastLinkToEndDistance.magnitude * (mLastLink.transform.position.x < endHutPosition.x ? -1 : 1) * mEndHut.motorDirection;
				
				// if the link is long enough away from the hut, make new links and add them to the rope
				if(firstLinkDist > mLinkGenerateDistanceWithSpacing)
				{
					createNewLinkAtStart(mStartHut.motorDirection, mEndHut.motorDirection);
				}
				else if(firstLinkDist != 0f && firstLinkDist < -mLinkDeleteDistanceWithSpacing)
				{
					deleteLinkAtStart();
				}
				
				if(lastLinkDist > mLinkDeleteDistanceWithSpacing)
				{
					deleteLinkAtEnd();
				}
				else if(lastLinkDist != 0f && lastLinkDist < -mLinkGenerateDistanceWithSpacing)
				{
					createNewLinkAtEnd(mStartHut.motorDirection, mEndHut.motorDirection);
				}
			}
			
		}
		
		protected override void updateSettings()
		{
			base.updateSettings();
			
			// Every link change calls this, so the motors always stay joined to whichever links
			// are now at the ends.
			mStartHut.motor.connectedBody = mFirstLink.GetComponent<Rigidbody2D>();
			
			if(attachedToMotor == true){
				mEndHut.motor.connectedBody = mLastLink.GetComponent<Rigidbody2D>();
			}
		}
		
		private void setPowersAndSpeeds()
		{
			// JointMotor2D is a struct, so it is edited as a copy and then assigned back to take
			// effect.
			JointMotor2D start = mStartHut.motor.motor;
			JointMotor2D end = mEndHut.motor.motor;
			
			start.maxMotorTorque = startMotorTorque;
			start.motorSpeed = startMotorSpeed * mStartHut.motorDirection;
			
			end.maxMotorTorque = endMotorTorque;
			end.motorSpeed = endMotorSpeed * mEndHut.motorDirection;
			
			mStartHut.motor.motor = start;
			mEndHut.motor.motor = end;
		}
		
		/// <summary>
		/// Changes speed and torque a step at a time, one step per physics step, so the rope does
		/// not jerk. With zero steps the targets are set straight away.
		/// </summary>
		IEnumerator GoToSpeedAndPower(float targetStartMotorSpeed, float targetEndMotorSpeed, float targetStartMotorTorque, float targetEndMotorTorque, int steps)
		{
			// any movement requested means links must be generated
			if(targetStartMotorSpeed != 0 || targetEndMotorSpeed != 0){
				mGenerateNewLinks = true;
			}
			
			// if we have instantaneous acceleration just skip it
			if(steps != 0){
				// Each increment is the remaining change divided by steps. For example, going from
				// 0 to 10 in 5 steps adds 2 each physics step.
				float startSpeedInc = (targetStartMotorSpeed - startMotorSpeed)/steps;
				float endSpeedInc = (targetEndMotorSpeed - endMotorSpeed)/steps;
				float startTorqueInc = (targetStartMotorTorque - startMotorTorque)/steps;
				float endTorqueInc = (targetEndMotorTorque - endMotorTorque)/steps;
				
				// set the power and speed stepwise
				for(int i = 0; i < steps; i ++){
					startMotorSpeed += startSpeedInc;
					endMotorSpeed += endSpeedInc;
					startMotorTorque += startTorqueInc;
					endMotorTorque += endTorqueInc;
					
					setPowersAndSpeeds();
					
					yield return new WaitForFixedUpdate();
				}
			}
			
			// set to exact target
			startMotorSpeed = targetStartMotorSpeed;
			endMotorSpeed = targetEndMotorSpeed;
			
			startMotorTorque = targetStartMotorTorque;
			endMotorTorque = targetEndMotorTorque;
			
			setPowersAndSpeeds();
			
			// Links only stop being added or removed once both motors have a target of zero.
			if(targetStartMotorSpeed == 0 && targetEndMotorSpeed == 0)
			{
				Debug.LogFormat("FUCK YOU");
				mGenerateNewLinks = false;
			}
		}
		
		public void StartMotors(bool instant = false)
		{
			// Stops any ramp already running so that two ramps cannot fight over the motor values.
			StopAllCoroutines();
			
			startMotorSpeed = 0f;
			endMotorSpeed = 0f;
			
			startMotorTorque = resistingMotorPower;
			endMotorTorque = resistingMotorPower;
			
			// get if we are moving forward or backward
			if(speed > 0){
				// accelerate the end hut motor
				StartCoroutine(GoToSpeedAndPower(0, speed, resistingMotorPower, pullingMotorPower, instant ? 0 : MotorSettings.accelerationSteps));
			} else {
				// accelerate the start hut motor
				StartCoroutine(GoToSpeedAndPower(speed, 0, pullingMotorPower, resistingMotorPower, instant ? 0 : MotorSettings.accelerationSteps));
			}
		}
		
		public void StopMotors(bool instant = false)
		{
			StopAllCoroutines();
			
			// Both motors keep pulling power while they slow down, so the rope is held rather than
			// left slack.
			StartCoroutine(GoToSpeedAndPower(0, 0, pullingMotorPower, pullingMotorPower, instant ? 0 : MotorSettings.accelerationSteps));
		}
		
		public void onSimEnter() {
			if (!attachedToMotor) {
				return;
			}
			// Gives the links a starting velocity that rises linearly along the rope, from zero at
			// the first link towards base speed at the last. For example, with 4 links the factors
			// are 0, 0.25, 0.5 and 0.75.
			for (int i = 0; i < mLinks.Count; i++) {
				float dist = (float) i / mLinks.Count;
				Quaternion rot = Quaternion.Euler (0, 0, mLinks [i].transform.eulerAngles.z);
				Vector2 velocity = (Vector2)(rot * (Vector3)Vector2.right * MotorSettings.baseSpeed);
				mLinks [i].GetComponent<Rigidbody2D> ().velocity = velocity * dist;
			}
		}
		
		void updateMotorResistance()
		{
			// A positive value means there are fewer links than the scaled target, which lowers
			// the start motor's resisting torque.
			float requiredChange = targetLinks * MotorSettings.percentageChangeForTargetLinks - LinkCount;
			startMotorTorque -= requiredChange * MotorSettings.resistanceMultiplierFromTarget;
			// set the new motor resistance
			setPowersAndSpeeds();
			
		}
	}
}
