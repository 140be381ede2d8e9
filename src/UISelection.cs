using CarriedAway.Highlighting;
using CarriedAway.Selection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI Element that renders around currently selected object to make it easier to see.
/// </summary>
public class UISelection : MonoBehaviour
{
    //The object under the mouse
    ObjectInteraction currentObj;

    //The UI Selection Box
    Image selectionBoxImage;

    //On Awake
    void Awake()
    {
        //Get the Selection Box
        selectionBoxImage = GetComponentInChildren<Image>();
        // Hidden at start so no empty frame shows before any object is under the mouse.
        selectionBoxImage.gameObject.SetActive(false);
    }

    //On Update
    void Update()
    {
        //Get the currentObj that the mouse is over
        currentObj = SelectionBox.objectUnderMouse;

        //If it's null disable the UI icon
        if (currentObj == null)
        {
            selectionBoxImage.gameObject.SetActive(false);
        }

        //Otherwise turn it on and centre it on top the current object
        else
        {
            //If there is a renderer
            if(currentObj.GetComponentInChildren<Renderer>() != null)
            {
                selectionBoxImage.gameObject.SetActive(true);
                GetScreenSpaceCorners();
            }
           
            
        }
    }

    //Method that finds boundaries of current obj and maps them onto the screen and finds the appropriate size/position
    void GetScreenSpaceCorners()
    {
        //Get Bounding Box Corners
        Bounds b = currentObj.gameObject.GetComponentInChildren<Renderer>().bounds;

        //Create Screen-Space Corners of Bounding Box and store in list
        var corners = new System.Collections.Generic.List<Vector3>();
        corners.Add(Camera.main.WorldToScreenPoint(new Vector3(b.center.x + b.extents.x, b.center.y + b.extents.y, b.center.z + b.extents.z)));
        corners.Add(Camera.main.WorldToScreenPoint(new Vector3(b.center.x + b.extents.x, b.center.y + b.extents.y, b.center.z - b.extents.z)));
        corners.Add(Camera.main.WorldToScreenPoint(new Vector3(b.center.x + b.extents.x, b.center.y - b.extents.y, b.center.z + b.extents.z)));
        corners.Add(Camera.main.WorldToScreenPoint(new Vector3(b.center.x + b.extents.x, b.center.y - b.extents.y, b.center.z - b.extents.z)));
        corners.Add(Camera.main.WorldToScreenPoint(new Vector3(b.center.x - b.extents.x, b.center.y + b.extents.y, b.center.z + b.extents.z)));
        corners.Add(Camera.main.WorldToScreenPoint(new Vector3(b.center.x - b.extents.x, b.center.y + b.extents.y, b.center.z - b.extents.z)));
        corners.Add(Camera.main.WorldToScreenPoint(new Vector3(b.center.x - b.extents.x, b.center.y - b.extents.y, b.center.z + b.extents.z)));
        corners.Add(Camera.main.WorldToScreenPoint(new Vector3(b.center.x - b.extents.x, b.center.y - b.extents.y, b.center.z - b.extents.z)));

        //Work out max and min values of corners to get size of object in screen space
        var minx = corners[0].x;
        var maxx = corners[0].x;
        var miny = corners[0].y;
        var maxy = corners[0].y;

        //Cycle through for all points
        for (int i = 0; i < 8; i++)
        {
            if(corners[i].x < minx)
            {
                minx = corners[i].x;
            }
            if (corners[i].x > maxx)
            {
                maxx = corners[i].x;
            }
            if(corners[i].y < miny)
            {
                miny = corners[i].y;
            }
            if (corners[i].y > maxy)
            {
                maxy = corners[i].y;
            }

        }

        //Now Draw the UI Element
        RectTransform trans = selectionBoxImage.GetComponent<RectTransform>();

        //Set Position
        trans.position = new Vector2(minx,miny);

        //Set Size
        trans.sizeDelta = new Vector2(maxx - minx, maxy - miny);
    }
}
