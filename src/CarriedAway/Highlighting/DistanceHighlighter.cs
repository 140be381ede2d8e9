using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using CarriedAway.Builder;
using CarriedAway.Utilities;
using System.Linq;
using CarriedAway.InputControls;

namespace CarriedAway.Highlighting
{
    /// <summary>
    /// Draws a dashed outline of where the selected joint or joints can move while every connected
    /// beam stays within its maxLength.
    /// </summary>
    public class DistanceHighlighter : SingletonA<DistanceHighlighter>
    {
        public Gradient colour;
        public float lineRendererSpeed = 0.03f; // the speed of the texture animation

        [Range(.01f, 2f)]
        public float lineRendererSpacing = 0.03f; // the seperation of the textures to make it look visually interesting

        LineRenderer mLineRenderer;

        //on off
        bool mIsHighlighting = false;

        //the animation forwards effect
        Vector2 mTextureOffset;

        Node currentNode;

        List<Node> currentNodes;

        List<Circle> currentCircles;

        Vector2 startMousePos;

        //for the planning mode
        public static Vector2 massNodePositionholder;

        //moving dot that shows the mass center of the mass node
        public GameObject massNodeMoverDot;

        void Awake()
        {
            //get the linerendered
            mLineRenderer = GetComponent<LineRenderer>();
            currentNodes = new List<Node>();
            currentCircles = new List<Circle>();

            EventManager.StartListening(GameEvent.BuildModeExiting, TurnOff);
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


                // Offset grows every frame without wrapping, so the dash speed is per frame, not
                // per second.
                DistanceHighlighter.instance.mLineRenderer.material.SetTextureOffset("_MainTex", mTextureOffset);
            }
        }

        /// <summary>
        /// Each beam gives a circle centred on the joint at its far end with radius maxLength; the
        /// outline is the reachable region of all circles together.
        /// </summary>
        public static void TurnOn(Node node)
        {
            if(node is Foundation)
            {
                if(((Foundation)node).isFixed)
                {
                    //if the node is a fixed foundation node, do not display jank ass cuntray lines
                    return;
                }
            }

            //if its highlighting already and its the same thing then dont try to redraw
            if (node == DistanceHighlighter.instance.currentNode && DistanceHighlighter.instance.mIsHighlighting)
            {
                // Redrawing is skipped only while already on; after TurnOff the same node draws
                // again.
                return;
            }

            instance.currentNode = node;

            //turn on the goddamn line renderer
            List<Circle> circles = new List<Circle>();
            List<Vector3> pointsOnCircles;

            //get all connected links
            List<GraphItem> links = node.connectedItems.FindAll(e => e is Link);

            //find the current node an create a distance circle for each
            foreach(Link link in links)
            {
                circles.Add(new Circle(link.properties.maxLength, link.GetOtherNode(node).position));
                if(link.GetOtherNode(node) == node)
                {
                    Debug.Log("some reason the other node is the same");
                }
            }

            //get the points on the circle
            pointsOnCircles = MathUtility.MaxDistanceForMultipleCircles(circles).ConvertAll(e=> (Vector3)e);
            

            //turn it on bru
            DistanceHighlighter.instance.mIsHighlighting = true;

            //turn on the mLineRenderer
            DistanceHighlighter.instance.mLineRenderer.enabled = true;

            //setup the thing
            DistanceHighlighter.instance.mLineRenderer.positionCount = pointsOnCircles.Count;

            //set the texture count accordingly
            DistanceHighlighter.instance.mLineRenderer.material.SetTextureScale("_MainTex", new Vector2(MathUtility.TotalDistance(pointsOnCircles)/ DistanceHighlighter.instance.lineRendererSpacing, DistanceHighlighter.instance.mLineRenderer.widthMultiplier));

            //set the positions on circle
            DistanceHighlighter.instance.mLineRenderer.SetPositions(pointsOnCircles.ToArray());
        }

        /// <summary>
        /// Compared by reference, so a freshly built list with the same nodes still redraws.
        /// </summary>
        public static void TurnOnMulti(List<Node> affectedNodes, List<Node> selectedNodes, Vector3 mousePosition)
        {
            if (affectedNodes == DistanceHighlighter.instance.currentNodes && DistanceHighlighter.instance.mIsHighlighting)
            {
                Debug.Log("not going into here");
                return;
            }

            instance.currentNodes = affectedNodes;

            //set center as the start position
            instance.startMousePos = (Vector2)Grid.PointToGrid(mousePosition, false, false, false);

            //have the mass node positionholder now be at this position
            massNodePositionholder = instance.startMousePos;

            //position the mass node mover and turne it hze that mofo
            instance.massNodeMoverDot.SetActive(true);
            instance.massNodeMoverDot.transform.position = mousePosition;

            //turn on the goddamn line renderer
            instance.currentCircles = new List<Circle>();

            //for each of the selected nodes, find all the circles they are a part of, that are not itself
            foreach(Node individualNode in affectedNodes)
            {
                foreach(Link link in individualNode.connectedItems.FindAll(e => e is Link))
                {
                    // Beams to other selected nodes are skipped because those ends move with the
                    // selection and do not constrain it.
                    Node otherNode = link.GetOtherNode(individualNode);

                    //find all other linked nodes that are not selected
                    if (selectedNodes.Contains(otherNode))
                    {
                        continue;
                    }

                    // Offset from this joint to its fixed neighbour, reapplied around the mouse
                    // point so every selected joint shares one reference position.
                    Vector2 translation = otherNode.position - individualNode.position;

                    //set up the center

                    Vector2 newCenter = instance.startMousePos +translation;

                    instance.currentCircles.Add(new Circle(link.properties.maxLength, newCenter));
                }
            }

            //remove any excess circles
            int count = instance.currentCircles.Count;
            // Walks from the end and stops before index 0, removing a circle whenever another
            // identical one remains, so exactly one copy of each duplicate survives.
            for(int i = count-1;i>0; i--)
            {
                List<Circle> collisionCircles = instance.currentCircles.FindAll(e => e.position == instance.currentCircles[i].position && e.radius == instance.currentCircles[i].radius);
                if (collisionCircles.Count > 1)
                {
                    instance.currentCircles.RemoveAt(i);
                }
            }

            //get the points on the circle
            List<Vector3> pointsOnCircles = MathUtility.MaxDistanceForMultipleCircles(instance.currentCircles).ConvertAll(e => (Vector3)e);

            //turn it on bru
            DistanceHighlighter.instance.mIsHighlighting = true;

            //turn on the mLineRenderer
            DistanceHighlighter.instance.mLineRenderer.enabled = true;

            //setup the thing
            DistanceHighlighter.instance.mLineRenderer.positionCount = pointsOnCircles.Count;

            //set the texture count accordingly
            DistanceHighlighter.instance.mLineRenderer.material.SetTextureScale("_MainTex", new Vector2(MathUtility.TotalDistance(pointsOnCircles) / DistanceHighlighter.instance.lineRendererSpacing, DistanceHighlighter.instance.mLineRenderer.widthMultiplier));

            //set the positions on circle
            DistanceHighlighter.instance.mLineRenderer.SetPositions(pointsOnCircles.ToArray());
        }

        public static void TurnOff()
        {
            DistanceHighlighter.instance.mIsHighlighting = false;

            DistanceHighlighter.instance.mLineRenderer.enabled = false;

            //set the mass node mover to not be visible
            DistanceHighlighter.instance.massNodeMoverDot.SetActive(false);
        }

        /// <summary>
        /// Snaps the stored mass position to the nearest allowed point for the current mouse and
        /// returns how far it moved since the last call, for moving the selection by that delta.
        /// </summary>
        public static Vector2 LockMassNodePosition()
        {
            Vector2 beforepos = massNodePositionholder;

            massNodePositionholder = MathUtility.LockToMultipleCircles(instance.currentCircles,(Vector2)InputManager.worldPosition, massNodePositionholder, true);

            instance.massNodeMoverDot.transform.position = massNodePositionholder;

            return massNodePositionholder - beforepos;
        }
    }
}
