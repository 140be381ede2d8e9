/*
 * Popup that lists save files from a folder under the persistent data path and lets the caller
 * react to the chosen one through callbacks. Callers set the title, folder, file filter, button
 * labels and callbacks before showing it; OnShow copies them onto the UI and rebuilds the list.
 * Clicking an entry stores it in selectedFile and then calls fileClickCallback, so the callback
 * can read the selection. A separate coroutine can also fetch a level by id from a web service and
 * open it in builder mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using CarriedAway.Core;
using CarriedAway.Sandbox;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CarriedAway.UI
{
   public class LoadDialog : UIPopup
   {
      [Serializable]
      public class Levels
      {
         public List<Level> levels;
      }

      [Serializable]
      public class Level
      {
         public int id;
         public string levelName;
         public string author;
      }

      public string title;
      public string path;
      public string filter;
      public string button1Label;
      public string button2Label;
      public UnityAction button1Callback;
      public UnityAction button2Callback;
      public UnityAction fileClickCallback;

      public FileInfo selectedFile;

      public Text titleText;
      public Text button1Text;
      public Text button2Text;

      public Button button1;
      public Button button2;

      public Transform fileParent;
      public GameObject fileTemplate;

      public override void OnShow()
      {
         base.OnShow();
         titleText.text = title;
         button1Text.text = button1Label;
         button2Text.text = button2Label;
         // Clearing first keeps callbacks from earlier showings from piling up on the reused
         // buttons.
         button1.onClick.RemoveAllListeners();
         button2.onClick.RemoveAllListeners();
         button1.onClick.AddListener(button1Callback);
         button2.onClick.AddListener(button2Callback);
         findFiles();
      }

      void findFiles()
      {
         var d = new DirectoryInfo(Application.persistentDataPath + "/" + path);
         // A missing folder returns before the existing entries are cleared, so the previous list
         // stays.
         if (!d.Exists)
            return;
         var files = new List<FileInfo>(d.GetFiles(filter));
         // Names starting with '$' are left out of the list.
         files.RemoveAll(e => e.Name.StartsWith("$"));
         // Natural order: each name is cut into runs of all digits or all non-digits, and runs at
         // the same position are compared in turn. When both runs are digits they are parsed and
         // compared as numbers, so a run of 2 sorts before a run of 10. If every compared run
         // matches, the shorter name comes first.
         files.Sort((a, b) =>
         {
            if (a.Name == null || b.Name == null) return 0;

            var firstLength = a.Name.Length;
            var secondLength = b.Name.Length;

            var firstIndex = 0;
            var secondIndex = 0;

            while (firstIndex < firstLength && secondIndex < secondLength)
            {
               char firstChar = a.Name[firstIndex];
               char secondChar = b.Name[secondIndex];

               var firstResult = new char[firstLength];
               var firstResultIndex = 0;

               var secondResult = new char[secondLength];
               var secondResultIndex = 0;

               do
               {
                  firstResult[firstResultIndex++] = firstChar;
                  firstIndex++;
                  if (firstIndex < firstLength)
                     firstChar = a.Name[firstIndex];
                  else
                     break;
               } while (Char.IsDigit(firstChar) == Char.IsDigit(firstResult[0]));

               do
               {
                  secondResult[secondResultIndex++] = secondChar;
                  secondIndex++;
                  if (secondIndex < secondLength)
                     secondChar = b.Name[secondIndex];
                  else
                     break;
               } while (Char.IsDigit(secondChar) == Char.IsDigit(secondResult[0]));

               var str1 = new string(firstResult);
               var str2 = new string(secondResult);

               int result;
               if (char.IsDigit(firstResult[0]) && char.IsDigit(secondResult[0]))
               {
                  var i1 = Int32.Parse(str1);
                  var i2 = Int32.Parse(str2);
                  result = i1.CompareTo(i2);
               }
               else
               {
                  result = str1.CompareTo(str2);
               }

               if (result != 0)
                  return result;
            }
            return firstLength - secondLength;
         }
            );
         // Old entries are destroyed before new ones are made from the template, one per file,
         // each named after its file and labelled without the extension.
         foreach (Transform t in fileParent)
         {
            Destroy(t.gameObject);
         }
         foreach (FileInfo fi in files)
         {
            var newEntry = Instantiate(fileTemplate, fileParent);
            Text t = newEntry.GetComponentInChildren<Text>();
            Button b = newEntry.GetComponentInChildren<Button>();
            newEntry.name = fi.Name;
            t.text = Path.GetFileNameWithoutExtension(fi.Name);
            // Each listener captures its own loop variable, so every button reports the file it
            // was built for.
            b.onClick.AddListener(() => fileOnClick(fi));
         }
      }

      void fileOnClick(FileInfo fi)
      {
         selectedFile = fi;
         if (fileClickCallback != null)
            fileClickCallback();
      }

      void onlineOnClick(int id)
      {
         // Runs the download as a coroutine so the request can be awaited across frames.
         StartCoroutine(downloadLevel(id));
      }

      IEnumerator downloadLevel(int id)
      {
         string url = "http://levels.example/pullLevel.php";
         var args = new Dictionary<string, string>{
                 {"id", id.ToString()}
            };
         var www = WWWSender.SendGET(url, args);
         yield return www;

         // A failed download, or an empty body, loads nothing.
         if (!string.IsNullOrEmpty(www.error))
            yield break;
         var response = www.text;
         // The body is read as JSON into a map-on-disk record, wrapped in a fresh MapSave, and
         // loaded into the editor in builder mode.
         var downloaded = JsonUtility.FromJson<MapSave.MapOnDisk>(response);
         if (downloaded == null)
            yield break;
         var newMapSave = ScriptableObject.CreateInstance<MapSave>();
         newMapSave.onDisk = downloaded;
         downloaded.FromDisk(newMapSave);

         MapEditor.instance.Load(newMapSave, GameModeType.Builder, true);
      }
   }
}
