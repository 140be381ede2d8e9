/*
 * A lift endpoint that registers itself with LiftManager in Awake and unregisters in OnDestroy.
 * When build mode or the map editor starts, it sets whether its highlight can be selected.
 * motorDirection is a sign taken from the horizontal scale in Init and negated by Flip.
 */
using UnityEngine;
using CarriedAway.Highlighting;
using CarriedAway.Riders;
using CarriedAway.Core;

namespace CarriedAway.Lifts
{
    public class Hut : MonoBehaviour
    {
        public SliderJoint2D motor;
        public Transform exitTransform;
        public Transform motorTransform;
        public bool userCreated;
        public int motorDirection = 1;

        [HideInInspector]
        public ObjectInteraction highlight;

        protected virtual void Awake()
        {
            EventManager.StartListening(GameEvent.BuildModeEntering, onBuildEnter);
            EventManager.StartListening(GameEvent.MapEditorEntering, onMapEditorEnter);

            highlight = GetComponent<ObjectInteraction>();
            // Fixed at creation, so in build mode only huts made while in builder mode are
            // selectable.
            userCreated = GameModeManager.CurrentGameModeType == GameModeType.Builder;
            LiftManager.AddHut(this);
        }

        protected virtual void OnDestroy()
        {
            LiftManager.RemoveHut(this);
            EventManager.StopListening(GameEvent.BuildModeEntering, onBuildEnter);
            EventManager.StopListening(GameEvent.MapEditorEntering, onMapEditorEnter);
        }

        public virtual void Init()
        {
            // A scale.x of -1 gives -1, while a scale such as 0.5 truncates to 0.
            motorDirection = (int)transform.localScale.x;
        }

        protected virtual void onBuildEnter()
        {
            highlight.canBeSelected = userCreated;
        }

        protected virtual void onMapEditorEnter()
        {
            highlight.canBeSelected = true;
        }

        public virtual void Flip()
        {
            motorDirection *= -1;
        }
    }
}
