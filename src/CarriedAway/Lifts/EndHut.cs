/*
 * Adds nothing to Hut; it only gives the end hut its own type.
 */
using UnityEngine;

namespace CarriedAway.Lifts {
    public class EndHut : Hut {
       
    }
}
