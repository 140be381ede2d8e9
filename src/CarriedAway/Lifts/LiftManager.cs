/*
 * Keeps a registry of huts that each Hut adds and removes itself from, and offers static queries
 * over it. Start and end huts are picked out by runtime type. Rope saving and resetting do not use
 * the registry and search the scene for Lift components on each call instead.
 */
using System.Collections.Generic;
using UnityEngine;
using CarriedAway.Builder;

namespace CarriedAway.Lifts
{
    public class LiftManager : SingletonB<LiftManager>
    {
        private List<Hut> mHuts = new List<Hut>();

        public static List<StartHut> GetStartHuts()
        {
            List<Hut> huts = instance.mHuts.FindAll(e => e is StartHut);
            // FindAll kept only StartHut instances, so this cast cannot fail; the result is a new
            // list.
            return huts.ConvertAll(e => (StartHut)e);
        }

        public static List<EndHut> GetEndHuts()
        {
            List<Hut> huts = instance.mHuts.FindAll(e => e is EndHut);
            return huts.ConvertAll(e => (EndHut)e);
        }

        public static void AddHut(Hut hut)
        {
            instance.mHuts.Add(hut);
        }

        public static void RemoveHut(Hut hut)
        {
            instance.mHuts.Remove(hut);
        }

        public static List<ManualRopeSave> GetRopeSaves()
        {
            List<Lift> lifts = new List<Lift>(FindObjectsOfType<Lift>());
            List<ManualRopeSave> saves = new List<ManualRopeSave>();

            foreach (var lift in lifts)
            {
                // One save per Lift found, in the order FindObjectsOfType returned them.
                saves.Add(lift.manualRope.Save());
            }

            return saves;
        }

        public static void ResetManualRopes()
        {
            List<Lift> lifts = new List<Lift>(FindObjectsOfType<Lift>());

            foreach (var lift in lifts)
            {
                lift.manualRope.Reset();
            }
        }
    }
}
