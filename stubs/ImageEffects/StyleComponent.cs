// Stands in for SRF.UI.StyleComponent (StompyRobot SRF): a UI element's style, applied again to its Graphic on Refresh.
using UnityEngine;
using UnityEngine.UI;

namespace SRF.UI
{
    public class StyleComponent : MonoBehaviour
    {
        public Color color = Color.white;

        public void Refresh(bool invalidateCache)
        {
            var graphic = GetComponent<Graphic>();
            if (graphic != null)
                graphic.color = color;
        }
    }
}
