/*
 * A saveable asset whose file name is its asset name, with a disk helper that is created on first
 * access and has no fields of its own. Saving therefore writes a file with no state, and loading
 * creates that file if it is missing but applies nothing. ResetUnlockable rewrites the file.
 */
using UnityEngine;

public class UnlockableObject : SaveableObject {
    
    [System.Serializable]
    public class UnlockableObjectSave : ObjectOnDisk
    {
        public override void ToDisk(SaveableObject so) { }
        public override void FromDisk(SaveableObject so) { }
    }
    
    public override string saveName { get { return name; } }

    public override ObjectOnDisk onDisk
    {
        get
        {
            if(mOnDisk == null)
            {
                mOnDisk = new UnlockableObjectSave();
            }
            return mOnDisk;
        }
    }

    public override void LoadFromDisk()
    {
        base.LoadFromDisk();
    }
    
    virtual public void ResetUnlockable()
    {
        SaveToDisk();
    }
}
