/*
 * Runs a fan that sweeps back and forth while the simulation or the main menu is active. On entry
 * events turnOn enables the point effector with power as its force, unless the map item is
 * scenery, records the blower's rotation, and starts the hinge motor coroutine, particles and fan
 * animation. Exit events stop all of it and return the blower to the recorded rotation.
 */
using UnityEngine;
using CarriedAway.Environment;

namespace CarriedAway.Sandbox
{
    public class SnowCannon : MonoBehaviour
    {
        /// <summary>
        /// Bounds in degrees for the blower's local Z angle, which Unity reports in the range 0 to
        /// 360; the motor reverses once the angle passes either bound.
        /// </summary>
        public int lowerAngle;
        public int upperAngle;

        private HingeJoint2D hinge;
        private ParticleSystem mParticles;
        public float motorRotationSpeed;
        public float power;
        public Transform blower;
        public Animation fanSpinAnim;
        public PointEffector2D physics;
        public MapItem mapItem;

        Vector3 startRotation;

        void Awake()
        {
            this.mParticles = this.GetComponentInChildren<ParticleSystem>();
            this.hinge = this.GetComponentInChildren<HingeJoint2D>();
        }

        void OnEnable()
        {
            EventManager.StartListening(GameEvent.SimulationModeEntering, this.turnOn);
            EventManager.StartListening(GameEvent.SimulationModeExiting, this.turnOff);
            EventManager.StartListening(GameEvent.MainMenuEntering, this.turnOn);
            EventManager.StartListening(GameEvent.MainMenuExiting, this.turnOff);
        }

        void OnDisable()
        {
            EventManager.StopListening(GameEvent.SimulationModeEntering, this.turnOn);
            EventManager.StopListening(GameEvent.SimulationModeExiting, this.turnOff);
            EventManager.StopListening(GameEvent.MainMenuEntering, this.turnOn);
            EventManager.StopListening(GameEvent.MainMenuExiting, this.turnOff);
        }

        void turnOn()
        {
            this.physics.enabled = !this.mapItem.isScenery;
            this.physics.forceMagnitude = this.power;
            this.startRotation = this.blower.localEulerAngles;
            this.startMotor();
            this.mParticles.Play();
        }

        void turnOff()
        {
            this.StopAllCoroutines();
            this.resetPosition();
            this.mParticles.Stop();
            this.fanSpinAnim.Stop();
        }

        void startMotor()
        {
            this.hinge.useMotor = true;
            this.StartCoroutine(this.oscillatingMotor());
            this.fanSpinAnim.Play();
        }

        void resetPosition()
        {
            this.hinge.useMotor = false;
            var rBody = this.hinge.GetComponent<Rigidbody2D>();
            // Zeroing the angular velocity removes the motor's leftover spin before the rotation
            // is restored.
            rBody.angularVelocity = 0;
            this.blower.localEulerAngles = startRotation;
        }

        System.Collections.IEnumerator oscillatingMotor()
        {
            var newMotor = this.hinge.motor;
            newMotor.motorSpeed = this.motorRotationSpeed;
            this.hinge.motor = newMotor;

            // Between the bounds the speed is left unchanged, so the blower keeps its direction
            // until it passes the far bound. Example: with bounds 30 and 150, it swings back after
            // exceeding 150 and forward again after dropping below 30. The loop re-checks once per
            // frame and ends only when turnOff stops the coroutines.
            while (true)
            {
                if (this.blower.localEulerAngles.z < this.lowerAngle)
                {
                    newMotor.motorSpeed = this.motorRotationSpeed;
                    this.hinge.motor = newMotor;
                }
                else if (this.blower.localEulerAngles.z > this.upperAngle)
                {
                    newMotor.motorSpeed = -this.motorRotationSpeed;
                    this.hinge.motor = newMotor;
                }

                yield return new WaitForEndOfFrame();
            }
        }

    }
}
