/*
 * Tutorial action asset with a label, a colour and an integer span from start to end, kept valid
 * by clamping on every write. Init sets the span and then calls setDefaults, which subclasses
 * override to style themselves. Subclasses use clearToProceed and notClearToProceed to drive
 * readyToEnd, which StartAction resets to false.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CarriedAway.Tutorials
{
    public class Action : ScriptableObject
    {
        #region INSPECTOR
        [Header("Action")]
        public string label;
        [Header("Style")]
        public Color colour;

        /// <summary>
        /// Backing fields are serialized but hidden, so the span is edited through the properties
        /// and their clamping.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        private int mStart;
        public int start
        {
            get { return mStart; }
            set
            {
                mStart = value;
                checkStartEndValues();
            }
        }


        [SerializeField]
        [HideInInspector]
        private int mEnd;
        public int end
        {
            get { return mEnd; }
            set
            {
                mEnd = value;
                checkStartEndValues();
            }
        }

        public int width
        {
            get { return end - start; }
            set
            {
                // A width of 0 gives end = start, which the end setter lifts to start + 1.
                end = start + value;
                checkStartEndValues();
            }
        }



        public virtual bool canResize
        {
            get { return true; }
        }
        #endregion INSPECTOR

        #region PUBLIC
        public bool readyToEnd
        {
            get { return mCanProceed; }
        }
        #endregion PUBLIC

        #region PROTECTED
        /// <summary>
        /// Not serialized, so it starts false on every load.
        /// </summary>
        private bool mCanProceed = false;

        private Texture2D mBackgroundTexture;
        public Texture2D backgroundTexture
        {
            get
            {
                // Built once and cached; colour is read only here, so later colour changes leave
                // the texture as it was.
                if (mBackgroundTexture == null)
                {
                    mBackgroundTexture = new Texture2D(3, 3);

                    mBackgroundTexture.SetPixel(0, 0, Color.black);
                    mBackgroundTexture.SetPixel(1, 0, Color.black);
                    mBackgroundTexture.SetPixel(2, 0, Color.black);

                    mBackgroundTexture.SetPixel(0, 1, Color.black);
                    mBackgroundTexture.SetPixel(1, 1, colour);
                    mBackgroundTexture.SetPixel(2, 1, Color.black);

                    mBackgroundTexture.SetPixel(0, 2, Color.black);
                    mBackgroundTexture.SetPixel(1, 2, Color.black);
                    mBackgroundTexture.SetPixel(2, 2, Color.black);

                    // Point filtering keeps the centre pixel's edges sharp when the 3x3 texture is
                    // stretched.
                    mBackgroundTexture.filterMode = FilterMode.Point;
                    mBackgroundTexture.Apply();
                }
                return mBackgroundTexture;
            }
        }
        #endregion PROTECTED

        public virtual Action Init(string label, int start , int width)
        {
            this.label = label;
            // start is clamped against the old end first, then end is set: Init("x", 5, 0) ends
            // with start 5 and end 6.
            this.start = start;
            this.end = start + width;

            setDefaults();

            return this;
        }

        public virtual void StartAction()
        {
            mCanProceed = false;
        }

        public virtual void EndAction()
        {

        }

        protected void clearToProceed()
        {
            mCanProceed = true;
        }

        protected void notClearToProceed()
        {
            mCanProceed = false;
        }

        #region PRIVATE
        private void checkStartEndValues()
        {
            mStart = Mathf.Max(0, mStart);
            // Start never drops below 0, and end stays at least one past start; moving start past
            // end drags end along, so start 10 with end 4 gives end 11.
            mEnd = Mathf.Max(mStart + 1, mEnd);
        }
        #endregion PRIVATE

        #region VIRTUALS
        protected virtual void setDefaults()
        {
            colour = Color.red;
        }
        #endregion VIRTUALS
    }
}
