/*
 * Builds a conveyor belt lift whose length comes from a UI slider. AdjustLength reads the slider,
 * grows or shrinks the belt list to that count, and matches the number of fence pieces. It then
 * raises the queue-slider event and reinitialises the map item's object interaction at the end of
 * the frame. Each new belt or fence is placed one step further along negative local x than the
 * last, and pieces are removed from the far end. SetSpeed applies one speed to every belt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CarriedAway.Highlighting;

namespace CarriedAway.Sandbox
{
    public class ConveyorBeltLiftSystem : MonoBehaviour
    {
        public int length;
        public Slider slider;
        public GameObject beltPrefab;
        public GameObject fence;
        public GameObject startingBlock;
        public MapItem mapItem;
        public ObjectInteraction objectInteraction;
        public float beltSize = 2f;
        public float fenceSize = 5f;

        private List<SurfaceEffector> belts = new List<SurfaceEffector>();
        private List<GameObject> fences = new List<GameObject>();

        public void SetSpeed(float speed)
        {
            foreach(SurfaceEffector belt in belts)
            {
                belt.speed = speed;
            }
        }

        public void AdjustLength()
        {
            // The slider value is truncated, so 4.7 gives 4 belts.
            length = (int)slider.value;
            adjustBelts();
            adjustFences();
            updateRenderers();
            EventManager.TriggerEvent(GameEvent.QueueSliderUsed);
        }

        private void adjustBelts()
        {

            if (length == belts.Count)
            {
                return;
            }

            //Add belts to match queue length
            if (length > belts.Count)
            {
                int difference = length - belts.Count;
                for (int i = 0; i < difference; i++)
                {
                    createBelt();
                }
            }

            //Remove belts if too many
            if (length < belts.Count)
            {
                // Removes belts from the end back to index length, so the remaining belts keep
                // their positions. Counting down keeps the index valid while deleteBelt shrinks
                // the list.
                for (int i = belts.Count - 1; i >= length; i--)
                {
                    deleteBelt(belts[i]);
                }
            }
        }

        /// <summary>
        /// The fence count covers the belt run, rounded up. Five belts of size 2 span 10 units,
        /// which needs exactly 2 fences of size 5, while 6 belts span 12 units and need 3. A length
        /// of 0 gives no fences.
        /// </summary>
        private void adjustFences()
        {
            //Figure out how many fences we need based on belt size (belt length/fencesize)

            int numOfFences = (int)Mathf.Ceil((length * beltSize) / fenceSize);

            if (numOfFences == fences.Count)
            {
                return;
            }

            //Add fences to match queue length
            if (numOfFences > fences.Count)
            {
                int difference = numOfFences - fences.Count;
                for (int i = 0; i < difference; i++)
                {
                    createFence();
                }
            }

            //Remove fences if too many
            if (numOfFences < fences.Count)
            {
                for (int i = fences.Count - 1; i >= numOfFences; i--)
                {
                    deleteFence(fences[i]);
                }
            }
        }

        private void createBelt()
        {
            GameObject beltObject = Instantiate(beltPrefab, this.transform, false);
            SurfaceEffector belt = beltObject.GetComponent<SurfaceEffector>();
            // Belt n (counting from 1) sits at x = -n * beltSize, at the starting block's height;
            // with a size of 2, the third belt is at x = -6. The position comes from the count
            // before adding, and removal only ever takes from the end, so this sequence stays
            // gap-free.
            belt.transform.localPosition = new Vector3((belts.Count+1) * -beltSize, startingBlock.transform.localPosition.y, 0f);
            belts.Add(belt);
        }

        private void deleteBelt(SurfaceEffector belt)
        {
            belts.Remove(belt);
            Destroy(belt.gameObject);
        }

        private void createFence()
        {
            GameObject f = Instantiate(fence, this.transform, false);
            // Fences follow the same layout as the belts, at y = 0: fence n sits at x = -n *
            // fenceSize.
            f.transform.localPosition = new Vector3((fences.Count + 1) * -fenceSize, 0f,0f);
            fences.Add(f);
        }

        private void deleteFence(GameObject fence)
        {
            fences.Remove(fence);
            Destroy(fence);
        }

        private void updateRenderers()
        {
            StartCoroutine(updateRenderersNextFrame());
        }

        /// <summary>
        /// Destroy takes effect only after the current update, so waiting until the end of the
        /// frame lets Init see the final set of belts and fences.
        /// </summary>
        private IEnumerator updateRenderersNextFrame()
        {
            yield return new WaitForEndOfFrame();
            mapItem.objectInteraction.Init();
        }
    }


}
