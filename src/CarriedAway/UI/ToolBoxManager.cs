/*
 * Static switches for the editor's toolbox panels on the singleton instance. TurnOff hides all
 * five panels, and CopyOn shows only the copy toolbox. The two selection methods each show one
 * panel without hiding any other.
 */
using CarriedAway.CameraControls;
using CarriedAway.Core;
using UnityEngine;

namespace CarriedAway.UI
{
    public class ToolBoxManager : SingletonA<ToolBoxManager>
    {
        public GameObject mapEditorToolBox2d;
        public GameObject mapEditorToolBox3d;
        public GameObject copyToolBox;
        public GameObject mapitems;
        public GameObject graphitems;

        public static void TurnOff()
        {
            instance.mapitems.SetActive(false);
            instance.graphitems.SetActive(false);
            instance.mapEditorToolBox2d.SetActive(false);
            instance.mapEditorToolBox3d.SetActive(false);
            instance.copyToolBox.SetActive(false);
        }

        public static void CopyOn()
        {
            instance.mapitems.SetActive(false);
            instance.graphitems.SetActive(false);
            instance.mapEditorToolBox2d.SetActive(false);
            instance.mapEditorToolBox3d.SetActive(false);
            instance.copyToolBox.SetActive(true);
        }

        public static void CopyOff()
        {
            TurnOff();
        }

        /// <summary>
        /// In Builder mode this shows the map items panel. In any other mode it shows the 2D or the
        /// 3D editor toolbox, chosen by the camera's current mode.
        /// </summary>
        public static void MapItemsSelected()
        {
            if (GameModeManager.CurrentGameModeType == GameModeType.Builder)
            {
                instance.mapitems.SetActive(true);
            }
            else
            {
                if (CameraController.CurrentMode == CameraController.CameraMode.TwoD)
                    instance.mapEditorToolBox2d.SetActive(true);
                else
                    instance.mapEditorToolBox3d.SetActive(true);
            }
        }

        public static void GraphItemsSelected()
        {
            instance.graphitems.SetActive(true);
        }
    }
}
