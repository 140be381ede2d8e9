/*
 * Asset that groups map items, with a sort order, an image and a translated label.
 */
using UnityEngine;
using CarriedAway.Lang;

namespace CarriedAway.Sandbox
{
    [CreateAssetMenu(menuName = "Map Item Category")]
    public class MapItemCategory : ScriptableObject
    {
        public int order;
        public StringSet.LanguageKey languageKey;
        public Sprite image;

        public string label { get { return languageKey.Get(); } }
    }
}
