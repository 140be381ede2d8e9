using System.Collections.Generic;
using CarriedAway.Sandbox;
using UnityEngine;

namespace CarriedAway.LevelSelect
{
    /// <summary>
    /// One piste of the campaign: its levels in order, each with its lift type and difficulty
    /// (the three lists are read as rows).
    /// </summary>
    [CreateAssetMenu(menuName = "Piste Map")]
    public class PisteMap : ScriptableObject
    {
        public List<MapSave> levels = new List<MapSave>();
        public List<LevelType> levelTypes = new List<LevelType>();
        public List<LevelDifficulty> levelDifficulties = new List<LevelDifficulty>();

        [HideInInspector]
        public bool completed;

        /// <summary>
        /// The piste counts as completed once every one of its levels is.
        /// </summary>
        public void LevelCompleted(MapSave level)
        {
            completed = levels.TrueForAll(e => e.completed);
        }
    }
}
