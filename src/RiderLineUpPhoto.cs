/*
 * Saves one screenshot per object in toPhoto. All the objects are hidden first, then each is shown
 * alone while the camera renders. The screen is read into a PNG under the persistent data path,
 * and the object is hidden again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class RiderLineUpPhoto : MonoBehaviour
{
    public List<GameObject> toPhoto = new List<GameObject>();

    public void Go()
    {
        // Restarting cancels any capture loop still running on this behaviour.
        StopAllCoroutines();
        StartCoroutine(takePhotos());
    }

    IEnumerator takePhotos()
    {
        toPhoto.ForEach(delegate (GameObject e) { e.SetActive(false); });
        for (int i = 0; i < toPhoto.Count; i++)
        {
            toPhoto[i].SetActive(true);
            // Waiting for the end of the frame means ReadPixels later reads a finished screen
            // buffer.
            yield return new WaitForEndOfFrame();
            Camera.main.Render();
            // For example, the object at index 2 is saved as rider_2.png.
            string path = string.Format("{0}/rider_{1}.png", Application.persistentDataPath, i);
            saveRTToPNG(path);
            toPhoto[i].SetActive(false);
        }
    }

    void saveRTToPNG(string fileName)
    {
        Texture2D tempTex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        tempTex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);

        byte[] pngShot = tempTex.EncodeToPNG();
        File.WriteAllBytes(fileName, pngShot);
        Destroy(tempTex);
    }
}
