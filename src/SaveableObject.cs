/*
 * Base for ScriptableObjects that persist through the ObjectOnDisk helper returned by onDisk.
 * Paths are built as folderName + "/" + the file name, so the default empty folderName yields
 * "/name". Saving and loading pass this object to the helper, which calls its ToDisk or FromDisk
 * with it.
 */
using UnityEngine;

public abstract class SaveableObject : ScriptableObject
{
    protected ObjectOnDisk mOnDisk;

    virtual public string folderName { get { return string.Empty; } }
    public string fullPath { get { return folderName + "/" + saveName; } }
    public abstract string saveName { get; }

    /// <summary>
    /// The helper is refreshed from this object first, and then the helper, not the
    /// ScriptableObject, is serialised to JSON.
    /// </summary>
    public string ToJSON()
    {
            onDisk.ToDisk(this);
            return JsonUtility.ToJson(onDisk);
    }

    virtual public ObjectOnDisk onDisk { get { return mOnDisk; } set { mOnDisk = value; } }

    virtual public void SaveToDisk()
    {
        SaveToDisk(saveName);
    }

    virtual public void SaveToDisk(string fileName)
    {
        string filePath = folderName + "/" + fileName;
        onDisk.Save(this, filePath);
    }

    virtual public void LoadFromDisk()
    {
        LoadFromDisk(saveName);
    }

    virtual public void LoadFromDisk(string fileName)
    {
        LoadFromDisk(folderName, fileName);
    }

    virtual public void LoadFromDisk(string folderName, string fileName)
    {
        SaveableObject so = this;
        string path = folderName + "/" + fileName;
        onDisk.Load(ref so, path);
    }
}
