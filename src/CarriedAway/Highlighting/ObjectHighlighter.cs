using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using CarriedAway.Builder;
using CarriedAway.Utilities;
using System.Linq;
using CarriedAway.Sandbox;

namespace CarriedAway.Highlighting
{
    /// <summary>
    /// This class is to highlights a specific fixture
    /// </summary>
    public class ObjectHighlighter : SingletonA<ObjectHighlighter>
    {
        /// <summary>
        /// Outlines one object only while someone keeps calling TurnOnForOneFrame every frame.
        /// </summary>
        public Gradient colour;
        public float lineRendererSpeed = 0.2f; // the speed of the texture animation

        [Range(.01f, 2f)]
        public float lineRendererSpacing = 0.03f; // the seperation of the textures to make it look visually interesting

        LineRenderer mLineRenderer;

        //on off
        bool mIsHighlighting = false;

        //the animation forwards effect
        Vector2 mTextureOffset;

        GameObject mCurrentItem;

        /// <summary>
        /// This bool is to set the highlighter for a single frame
        /// </summary>
        bool onThisFrame;

        void Awake()
        {
            //get the linerendered
            mLineRenderer = GetComponent<LineRenderer>();
        }


        public void Empty()
        {

        }

        //hide the thing from the get go
        void Start()
        {
            mLineRenderer.enabled = false;

            //setup gradient
            mLineRenderer.colorGradient = colour;

            mTextureOffset = new Vector2();
        }

        //animate it
        void Update()
        {
            if (mIsHighlighting)
            {
                //move the dashed texture forwards
                mTextureOffset.x += lineRendererSpeed;


                ObjectHighlighter.instance.mLineRenderer.material.SetTextureOffset("_MainTex", mTextureOffset);
            }

            // Relies on LateUpdate clearing the flag after this runs; a call made during a frame
            // keeps the outline for that frame's Update, and one frame without a call hides it.
            if(!onThisFrame)
            {
                TurnOff();
            }
        }

        /// <summary>
        /// Cleared late so calls from any Update this frame are seen by the next Update check
        /// first.
        /// </summary>
        void LateUpdate()
        {
            onThisFrame = false;
        }

        /// <summary>
        /// Positions must already form the outline path; an empty list gives zero length and no
        /// drawn line.
        /// </summary>
        public static void TurnOnForOneFrame(List<Vector3> positions)
        {
            instance.onThisFrame = true;

            //turn it on bru
            ObjectHighlighter.instance.mIsHighlighting = true;

            //turn on the mLineRenderer
            ObjectHighlighter.instance.mLineRenderer.enabled = true;

            //setup the thing
            ObjectHighlighter.instance.mLineRenderer.positionCount = positions.Count;

            //set the texture count accordingly
            ObjectHighlighter.instance.mLineRenderer.material.SetTextureScale("_MainTex", new Vector2(MathUtility.TotalDistance(positions) / ObjectHighlighter.instance.lineRendererSpacing, ObjectHighlighter.instance.mLineRenderer.widthMultiplier));

            //set the positions on circle
            ObjectHighlighter.instance.mLineRenderer.SetPositions(positions.ToArray());
        }

        public static void TurnOff()
        {
            ObjectHighlighter.instance.mIsHighlighting = false;

            ObjectHighlighter.instance.mLineRenderer.enabled = false;

            ObjectHighlighter.instance.mCurrentItem = null;
        }
    }
}
