/*
 * Ties the attached lift to this start hut's lifecycle. Initialising the hut also initialises the
 * lift's manual rope, entering build mode shows the lift, and flipping the hut flips the lift with
 * it.
 */
using UnityEngine;

namespace CarriedAway.Lifts
{
    public class StartHut : Hut
    {
        public Lift lift;
        public QueueController queueController;

        public Vector3 handleStartOffset;

        protected override void Awake()
        {
            base.Awake();
        }

        public override void Init()
        {
            base.Init();

            lift.manualRope.Init();
        }

        protected override void onBuildEnter()
        {
            base.onBuildEnter();

            lift.gameObject.SetActive(true);
        }

        protected override void onMapEditorEnter()
        {
            base.onMapEditorEnter();

            // In the map editor, the lift is hidden for user-created huts and shown for all
            // others.
            lift.gameObject.SetActive(!userCreated);
        }

        public override void Flip()
        {
            base.Flip();

            lift.FlipHut();
        }
    }
}
