using UnityEngine;

namespace CarriedAway.Highlighting
{
    /// <summary>
    /// The colour of the outline drawn around highlighted objects (those on the "highlight" layer,
    /// which the outline camera renders).
    /// </summary>
    public static class OutlineSystem
    {
        /// <summary>
        /// For items being placed or copied that are not joined to anything yet.
        /// </summary>
        public static Color notConnected = Color.red;

        public static Color outlineColor = notConnected;
    }
}
