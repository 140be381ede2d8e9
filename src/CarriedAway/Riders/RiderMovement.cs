/*
 * Routes player input to the currently selected rider. A selection-box pick or the cycle control
 * chooses that rider, the camera follows its head, and the pose and flip controls act on it, while
 * every other rider is sent back to its resting pose each frame. Riders enter and leave the list
 * through AddRider and RemoveRider, and the input callback is subscribed only while the component
 * is enabled.
 */
using CarriedAway.CameraControls;
using CarriedAway.Highlighting;
using CarriedAway.InputControls;
using CarriedAway.Selection;
using UnityEngine;
using System.Collections.Generic;
using CarriedAway.UI;

namespace CarriedAway.Riders
{
    public class RiderMovement : SingletonA<RiderMovement>
    {
        public ActionPriority priority;
        private RiderController mCurrentRider;

        public static Transform currentRiderTransform
        {
            // Unity's object truth test treats a destroyed rider as absent, so this also gives
            // null for one.
            get { return instance.mCurrentRider ? instance.mCurrentRider.head.transform : null; }
        }

        /// <summary>
        /// -1 means no rider is selected; cycling past the last index returns here.
        /// </summary>
        private int mRiderNumber = -1;
        private List<RiderController> mRiders = new List<RiderController>();

        private void OnEnable()
        {
            InputManager.Subscribe(inputControls, priority);
        }

        private void OnDisable()
        {
            InputManager.UnSubscribe(inputControls, priority);
        }

        private void inputControls()
        {
            // A selection overrides the cycle index; if the selected rider is not in the list,
            // IndexOf sets the index to -1.
            List<RiderController> selected = SelectionBox.GetSelectedObjects<RiderController>();
            if (selected.Count > 0)
            {
                mCurrentRider = selected[0];
                mRiderNumber = mRiders.IndexOf(mCurrentRider);
            }

            if (InputManager.GetControl(InputControl.CycleThroughRiders, InputEventType.DOWN))
            {
                // With three riders the cycle goes 0, 1, 2, then no rider, then 0 again.
                if (mRiderNumber >= mRiders.Count - 1)
                {
                    mRiderNumber = -1;
                    SelectionBox.Deselect();
                    mCurrentRider = null;
                }
                else
                {
                    mRiderNumber++;
                    mCurrentRider = mRiders[mRiderNumber];
                    SelectionBox.Deselect();
                    SelectionBox.Select(mCurrentRider.GetComponentInChildren<ObjectInteraction>());
                }
            }

            foreach (RiderController rider in mRiders)
            {
                if (rider == mCurrentRider)
                    continue;
                rider.GotoPose(rider.restingPose);
            }

            CameraController.cameraBaseTransform = currentRiderTransform;
            // Without a current rider, or while it is connected, no flip or pose input is applied.
            if (mCurrentRider == null || mCurrentRider.connected)
                return;


            if (InputManager.GetControl(InputControl.FlipItemYAxis, InputEventType.DOWN))
                mCurrentRider.FlipDirection();
            if (InputManager.GetControl(InputControl.RiderStand, InputEventType.HOLD))
            {
                mCurrentRider.GotoPose(RiderPose.standing);
                EventManager.TriggerEvent(GameEvent.CharacterControlsUsed);
            }
            else if (InputManager.GetControl(InputControl.RiderSit, InputEventType.HOLD))
            {
                mCurrentRider.GotoPose(RiderPose.crouching);
                EventManager.TriggerEvent(GameEvent.CharacterControlsUsed);
            }
            else if (InputManager.GetControl(InputControl.RiderLeanForward, InputEventType.HOLD))
            {
                RiderPose pose;
                if (mCurrentRider.CurrentDirection == RiderController.FacingDirection.Forward)
                    pose = RiderPose.leanForwards;
                else
                    pose = RiderPose.leanBackwards;

                mCurrentRider.GotoPose(pose);
                EventManager.TriggerEvent(GameEvent.CharacterControlsUsed);
            }
            else if (InputManager.GetControl(InputControl.RiderLeanBackward, InputEventType.HOLD))
            {
                RiderPose pose;
                if (mCurrentRider.CurrentDirection == RiderController.FacingDirection.Forward)
                    pose = RiderPose.leanBackwards;
                else
                    pose = RiderPose.leanForwards;

                mCurrentRider.GotoPose(pose);
                EventManager.TriggerEvent(GameEvent.CharacterControlsUsed);
            }
            else
            {
                // When no pose control is held, every rider, including the current one, goes back
                // to its resting pose.
                foreach (RiderController rider in mRiders)
                {
                    rider.GotoPose(rider.restingPose);
                }
            }
        }

        public static void SelectFirstRider()
        {
            // The index is set to 0 even when the list is empty; the selection changes only if a
            // rider exists.
            instance.mRiderNumber = 0;
            if (instance.mRiders.Count > 0)
            {
                instance.mCurrentRider = instance.mRiders[instance.mRiderNumber];
                SelectionBox.Deselect();
                SelectionBox.Select(instance.mCurrentRider.GetComponentInChildren<ObjectInteraction>());
            }
        }

        public static void AddRider(RiderController rc)
        {
            instance.mRiders.Add(rc);
        }

        public static void RemoveRider(RiderController rc)
        {
            instance.mRiders.Remove(rc);
        }

        private void callback()
        {
        }
    }
}
