using UnityEngine;
using CarriedAway.Riders;

namespace CarriedAway.Lifts
{
    [CreateAssetMenu]
    public class LiftSettings : ScriptableObject
    {
        public string label;
        public Sprite icon;
        public GameObject ropeItemSprite;

        [Header("Properties")]
        public int cost;

        [Header("Rider")]
        public RiderPose poseOnLift;

        [Header("Item and properties")]
        public RopeItem ropeItem; // note - the rope item prefab holds the chairlift data
        /// <summary>
        /// When false, link callbacks during rope growth are ignored and items are placed only once
        /// the rope is finished.
        /// </summary>
        public bool prePopulate; // spawn rope items all at once?
        /// <summary>
        /// -1 removes the cap on items per rope.
        /// </summary>
        public int maxNumberToAdd;
        /// <summary>
        /// Links between consecutive items; also the starting count, so the first item goes on the
        /// first link.
        /// </summary>
        public int spacing;
    }
}
