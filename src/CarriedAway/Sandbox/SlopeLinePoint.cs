/*
 * A clickable marker for one user point of a SlopeBlock, spawned by its drawLinePoints with index
 * and slopeBlock set. On each input tick it checks whether the cursor, taken at the marker's own
 * depth, falls inside its collider's bounds. If so, it grows to hoverSize and forwards presses:
 * DrawAndBuild starts a drag, CameraOrbit removes the point or cancels a drag, and
 * ChangeCurvePointType toggles its type. Each handled press is consumed with UseControl before the
 * call back.
 */
using CarriedAway.InputControls;
using UnityEngine;

namespace CarriedAway.Sandbox
{
    public class SlopeLinePoint : MonoBehaviour
    {
        public int index;
        public SlopeBlock slopeBlock;
        private Collider mCollider;
        private MeshRenderer mMeshRenderer;

        public float normalSize = 1f;
        public float hoverSize = 1.5f;

        /// <summary>
        /// Component lookups are cached on first use.
        /// </summary>
        public new Collider collider
        {
            get
            {
                if (this.mCollider == null)
                {
                    this.mCollider = GetComponent<Collider>();
                }
                return mCollider;
            }
        }

        public MeshRenderer meshRenderer
        {
            get
            {
                if(this.mMeshRenderer == null)
                {
                    this.mMeshRenderer = GetComponent<MeshRenderer>();
                }
                return mMeshRenderer;
            }
        }

        public void SetType(SlopePointType type)
        {
            // Reading material gives this renderer its own copy, so the colour affects only this
            // marker; Curve is yellow, Hard is blue, and any other type keeps the current colour.
            if(type == SlopePointType.Curve)
            {
                this.meshRenderer.material.color = Color.yellow;
            }

            else if(type == SlopePointType.Hard)
            {
                this.meshRenderer.material.color = Color.blue;
            }
        }

        private void mouseEnter()
        {
            this.transform.localScale = Vector3.one * this.hoverSize;
        }

        private void mouseExit()
        {
            this.transform.localScale = Vector3.one * this.normalSize;
        }

        private void OnEnable()
        {
            // Input arrives only while the marker is enabled, so disabled or destroyed markers
            // stop reacting.
            InputManager.Subscribe(this.inputEvents, ActionPriority.Medium);
        }

        private void OnDisable()
        {
            InputManager.UnSubscribe(this.inputEvents, ActionPriority.Medium);
        }

        private void inputEvents()
        {
            var screenPos = (Vector2)InputManager.screenPosition;
            var worldPos = InputManager.ScreenToWorld(screenPos, -this.transform.position.z, false);
            if (this.collider.bounds.Contains(worldPos))
            {
                this.mouseEnter();
                if (InputManager.GetControl(InputControl.DrawAndBuild, InputEventType.DOWN, false, false))
                {
                    InputManager.UseControl(InputControl.DrawAndBuild);
                    this.slopeBlock.InitMovePointAt(this.index);
                }
                if (InputManager.GetControl(InputControl.CameraOrbit, InputEventType.DOWN, false, false))
                {
                    InputManager.UseControl(InputControl.CameraOrbit);
                    this.slopeBlock.RemovePointAt(this.index);
                }
                if (InputManager.GetControl(InputControl.ChangeCurvePointType, InputEventType.DOWN, false, false))
                {
                    InputManager.UseControl(InputControl.ChangeCurvePointType);
                    this.slopeBlock.TogglePointAt(this.index);
                }
            }
            else
            {
                this.mouseExit();
            }
        }
    }
}
