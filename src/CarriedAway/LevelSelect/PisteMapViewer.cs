using CarriedAway.Sandbox;
using UnityEngine;
using UnityEngine.UI;

namespace CarriedAway.LevelSelect
{
    /// <summary>
    /// The campaign's piste map panel, and the icons that tell a level's lift type and
    /// difficulty.
    /// </summary>
    public class PisteMapViewer : SingletonA<PisteMapViewer>
    {
        public GameObject panel;
        /// <summary>
        /// One sprite per LevelType and per LevelDifficulty, in the enums' order.
        /// </summary>
        public Sprite[] levelTypeSprites;
        public Sprite[] levelDifficultySprites;

        public void Hide()
        {
            panel.SetActive(false);
        }

        /// <summary>
        /// Levels that are on no piste (the player's own and workshop maps) show no icons.
        /// </summary>
        public void SetLevelIcon(MapSave level, Image typeIcon, Image difficultyIcon, bool show)
        {
            int index = level.piste == null ? -1 : level.piste.levels.IndexOf(level);
            bool known = show && index != -1;
            typeIcon.gameObject.SetActive(known);
            difficultyIcon.gameObject.SetActive(known);
            if (!known)
            {
                return;
            }
            typeIcon.sprite = levelTypeSprites[(int)level.piste.levelTypes[index]];
            difficultyIcon.sprite = levelDifficultySprites[(int)level.piste.levelDifficulties[index]];
        }
    }
}
