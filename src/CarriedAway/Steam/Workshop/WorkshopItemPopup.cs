/*
 * Drives the popup that publishes the edited map to the Steam Workshop. Show fills the form from
 * MapEditor.currentMapSave and captures a thumbnail. TakeNewOnClick hides the editor UI, counts
 * down, then captures again through the same takeScreenshot coroutine, which owns and replaces
 * mThumbnail. UploadOnClick checks the title and can strip the level save from the map file on
 * disk. It then hands path, text, tags, thumbnail and visibility to SteamMain.CreateWorkshopItem,
 * with addGraphItemsBack as the callback that puts the stripped save back. The solution toggle
 * shows or hides Graph items live, and Hide shows them again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Facepunch.Steamworks;
using System.Collections.Generic;
using System.IO;
using CarriedAway.InputControls;
using CarriedAway.Sandbox;
using CarriedAway.Builder;
using CarriedAway.Steam;

namespace CarriedAway.Steam.Workshop
{
    public class WorkshopItemPopup : MonoBehaviour
    {
        public InputField titleInput;
        public InputField descriptionInput;

        public Image thumbailPreview;
        public Button thumbailTakeNew;

        public Dropdown visibilityInput;

        public InputField tagsInput;

        public Toggle solutionToggle;

        public GameObject parent;
        public Text cameraCountdownText;

        /// <summary>
        /// Downscaled capture owned by this popup; each new capture destroys the previous texture
        /// before replacing it.
        /// </summary>
        private Texture2D mThumbnail;
        /// <summary>
        /// Sprite wrapping mThumbnail for the preview image, rebuilt with the old one destroyed on
        /// every capture.
        /// </summary>
        private Sprite mPreviewSprite;

        /// <summary>
        /// Holds the level save detached for an upload without the solution; non-null only until
        /// addGraphItemsBack restores it.
        /// </summary>
        private UCCSave tempLevelSave;
        /// <summary>
        /// Map save captured at upload time; addGraphItemsBack writes the detached level save back
        /// into this object.
        /// </summary>
        private MapSave currentMapSave;

        void Start ()
        {
            solutionToggle.onValueChanged.AddListener( solutionHider);
            titleInput.onValueChanged.AddListener(titleInputOnChange);
        }


        void solutionHider(bool show)
        {
            if(show)
            {
                Graph.ShowItems();
            }
            else
            {
                Graph.HideItems();
            }
        }

        void titleInputOnChange(string value)
        {
            // Any edit resets the placeholder from the red that UploadOnClick uses to flag an
            // empty title.
            titleInput.placeholder.color = Color.white;
        }

        public void Show()
        {
            titleInput.placeholder.color = Color.white;
            titleInput.text = MapEditor.currentMapSave.levelNameNonTranslated;
            descriptionInput.text = string.Empty;
            // UploadOnClick casts this index straight to the Steamworks visibility enum, so option
            // order must match the enum order.
            visibilityInput.value = 0;
            tagsInput.text = string.Empty;

            gameObject.SetActive(true);

            // Captures a fresh thumbnail each time the popup opens; the capture waits for the end
            // of the frame.
            startScreenShot();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            // Undoes any hiding done by the solution toggle, whatever state the toggle is in.
            Graph.ShowItems();

            InputManager.uiPanelHasFocus = false;
        }

        public void UploadOnClick()
        {
            if (string.IsNullOrEmpty(titleInput.text))
            {
                titleInput.placeholder.color = Color.red;
                Debug.Log("Title is empty");
                return;
            }

            currentMapSave = MapEditor.currentMapSave;

            // Without the solution, the level save is detached and the map rewritten to disk so
            // the uploaded file omits it, while the detached save waits in tempLevelSave.
            if (!solutionToggle.isOn)
            {
                tempLevelSave = currentMapSave.levelSave;
                currentMapSave.levelSave = null;

                currentMapSave.SaveToDisk();

            }

            string mapSavePath = StringManager.BuildPath(MapEditor.currentMapSave.fullPath);

            string title = titleInput.text;
            string description = descriptionInput.text;
            Facepunch.Steamworks.Workshop.Editor.VisibilityType visibility = (Facepunch.Steamworks.Workshop.Editor.VisibilityType)visibilityInput.value;
            // Splits on single spaces only: "a  b" yields an empty tag between the two, and an
            // empty field yields one empty tag.
            List<string> tags = new List<string>(tagsInput.text.Split(new char[]{' '}));

            SteamMain.CreateWorkshopItem(mapSavePath, title, description, tags, mThumbnail, visibility, addGraphItemsBack );

            Hide();
        }

        /// <summary>
        /// Restores the level save that UploadOnClick detached, whatever the toggle shows by then.
        /// </summary>
        void addGraphItemsBack()
        {
            if (tempLevelSave != null)
            {
                currentMapSave.levelSave = tempLevelSave;
                tempLevelSave = null;

                currentMapSave.SaveToDisk();
            }
        }

        public void CancelOnClick()
        {
            Hide();
        }

        public void TakeNewOnClick()
        {
            // Three-second countdown before the new capture.
            StartCoroutine( takeNewPhotoOnCount(3.0f) );
        }



        IEnumerator takeNewPhotoOnCount(float timeToPhoto )
        {
            // The editor UI and this popup are hidden so the capture shows the map; takeScreenshot
            // shows both again at its end.
            MapEditor.ShowUI(false);

            parent.SetActive(false);
            
            Text buttonText =  thumbailTakeNew.GetComponentInChildren<Text>();

            string oldText = buttonText.text;

            thumbailTakeNew.interactable = false;

            cameraCountdownText.enabled = true;

            float startTime = Time.unscaledTime;

            float totalTime = 0.0f;

            while(totalTime < timeToPhoto)
            {
                // Shows the remainder from the previous tick, since totalTime advances on the next
                // line; at 2.7 s elapsed the label reads RoundToInt(0.3) = 0.
                cameraCountdownText.text = Mathf.RoundToInt(timeToPhoto - totalTime).ToString();

                totalTime = Time.unscaledTime - startTime;

                // Polls every quarter second of unscaled time, so the capture lands up to about
                // 0.25 s after the 3 s mark.
                yield return new WaitForSecondsRealtime(0.25f);
            }

            buttonText.text = oldText;
            thumbailTakeNew.interactable = true;

            cameraCountdownText.enabled = false;
            
            startScreenShot();
        }

        void updateThumbnailPreview()
        {
            if (mPreviewSprite != null)
                Destroy(mPreviewSprite);

            // Pivot at the bottom-left corner; the rect covers the whole thumbnail.
            mPreviewSprite = Sprite.Create(mThumbnail, new Rect(0, 0, mThumbnail.width, mThumbnail.height), Vector2.zero);
            
            thumbailPreview.sprite = mPreviewSprite;
        }

        void startScreenShot()
        {
            StartCoroutine(takeScreenshot());
        }

        IEnumerator takeScreenshot()
        {
            // We should only read the screen buffer after rendering is complete
            yield return new WaitForEndOfFrame();

            // Stop UI being considered
            int oldMask = Camera.main.cullingMask;
            // Clears only the UI layer's bit for this one render; the saved mask is restored right
            // after.
            Camera.main.cullingMask &= ~(1 << LayerMask.NameToLayer("UI"));
            Camera.main.Render();
            Camera.main.cullingMask = oldMask;

            // Create a texture the size of the screen, RGB24 format
            int width = Screen.width;
            int height = Screen.height;
            var tex = new Texture2D(width, height, TextureFormat.RGB24, false);

            // Read screen contents into the texture
            tex.ReadPixels(new Rect(0, 0, width, height), 0, 0); tex.Apply();

            // Keeps a quarter of each dimension: a 1920x1080 screen gives a 480x270 thumbnail.
            float scaleFactor = 0.25f;
            int newWidth = (int)( width * scaleFactor );
            int newHeight = (int)( height * scaleFactor );

            var scaled = new Texture2D(newWidth, newHeight);

            for(int x = 0; x < newWidth ; x++ )
            {
                for (int y = 0; y < newHeight; y++)
                {
                    // Nearest-neighbour sampling: output pixel (x, y) copies source pixel (4x,
                    // 4y), with no averaging of the skipped pixels.
                    int ux = (int)(x / scaleFactor);
                    int uy = (int)(y / scaleFactor);

                    scaled.SetPixel(x, y, tex.GetPixel(ux, uy));
                }
            }

            scaled.Apply();

            // The full-size capture is needed only for sampling.
            Destroy(tex);

            if (mThumbnail != null)
                Destroy(mThumbnail);
            mThumbnail = scaled;

            updateThumbnailPreview();

            // Restores what takeNewPhotoOnCount hid; on the Show path these were not hidden and
            // are simply set active again.
            MapEditor.ShowUI(true);

            parent.SetActive(true);
        }
    }
}
