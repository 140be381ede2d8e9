using System.Collections.Generic;
using UnityEngine;

namespace CarriedAway.UI
{
    /// <summary>
    /// Put on each piece of game UI that goes away while a level is loading. Hide and Show switch
    /// all of them off and on together.
    /// </summary>
    public class UIHider : MonoBehaviour
    {
        private static List<UIHider> mHiders = new List<UIHider>();

        void Awake()
        {
            mHiders.Add(this);
        }

        void OnDestroy()
        {
            mHiders.Remove(this);
        }

        public static void Hide()
        {
            foreach (UIHider hider in mHiders)
            {
                hider.gameObject.SetActive(false);
            }
        }

        public static void Show()
        {
            foreach (UIHider hider in mHiders)
            {
                hider.gameObject.SetActive(true);
            }
        }
    }
}
