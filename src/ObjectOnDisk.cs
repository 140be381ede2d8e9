using System.IO;
using UnityEngine;

[System.Serializable]
public abstract class ObjectOnDisk
{
    public void Save(SaveableObject so, string filename)
    {
        // The subclass copies state from so into this object's fields before it is serialised.
        ToDisk(so);

        try
        {
            //Determine the path to save out the JSON data to.
            string filePath = StringManager.BuildPath(filename);

            //Try to create the base directory if it doesn't already exist.
            FileInfo fileInfo = new FileInfo(filePath);
            if (!fileInfo.Directory.Exists)
            {
                Directory.CreateDirectory(fileInfo.Directory.FullName);
            }

            //Encode the data to a JSON formatted string.
            string json = JsonUtility.ToJson(this);

            //Write out the encoded JSON data.
            TextWriter tw = new StreamWriter(filePath);
            tw.Write(json);
            tw.Close();
        }
        catch (System.Exception e)
        {
            // Any failure, including directory creation, is rethrown wrapped, so callers must
            // catch System.Exception.
            throw new System.Exception(string.Format("IO Error encountered when saving\nMore Info: {0}", e));
        }
    }

    public void Load(ref SaveableObject so, string filename)
    {
        string path = StringManager.BuildPath(filename);

        FileInfo fileInfo = new FileInfo(path);

        //If the save file doesn't exist, create one
        if (!File.Exists(path))
        {
            Save(so, filename);
        }

        // The file is read with no catch here, so read errors reach the caller directly.
        TextReader tr = new StreamReader(path);
        string json = tr.ReadToEnd();
        tr.Close();

        // A fresh instance of the same runtime type is filled from JSON, leaving so.onDisk
        // untouched until FromDisk copies the values over.
        ObjectOnDisk ood = System.Activator.CreateInstance(so.onDisk.GetType()) as ObjectOnDisk;

        JsonUtility.FromJsonOverwrite(json, ood);

        ood.FromDisk(so);
    }

    public abstract void ToDisk(SaveableObject so);
    public abstract void FromDisk(SaveableObject so);
}
