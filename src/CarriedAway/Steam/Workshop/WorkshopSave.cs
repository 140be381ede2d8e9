/*
 * A map save kept in the workshop folder and named by its numeric workshop ID. Its on-disk record
 * is a MapOnDisk created on first access.
 */
using System.Xml.Serialization;
using CarriedAway.Sandbox;

namespace CarriedAway.Steam.Workshop
{
    public class WorkshopSave : MapSave
    {
        public override string folderName 
        { 
        	get { return "workshop"; } 
        }
        
        public override string saveName 
        { 
        	get { return workshopID.ToString(); }
        }
        
        public override ObjectOnDisk onDisk 
        { 
            get 
            { 
                if (mOnDisk == null)
                    mOnDisk = new MapOnDisk();
                return mOnDisk;
            } 
        }

        public ulong workshopID;
    }
}
