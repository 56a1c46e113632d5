/*
 * Represents one world-area tab of the bestiary. Once, at Start, it hides or greys out its area
 * depending on which DLC content GamebookManager reports. GetToggle returns the Toggle found in
 * Awake.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa {
    public class BestiaryTabView : MonoBehaviour {
        public WorldmapArea WorldmapArea;
        private Toggle toggle;
        private Image toggleBackground;
        private void Awake () {
            toggle = gameObject.GetComponent<Toggle>();
            toggleBackground = gameObject.GetComponentInChildren<Image>();
        }

        void Start () {
            // With neither Violet Ocean nor Akatsurai owned, the Akatsurai, Violet Ocean and
            // Ankon-Konu tabs are deactivated entirely. The Castle of Lost Souls tab is left as is
            // in this case.
            if (!MonoSingleton<GamebookManager>.Instance.IsVioletOceanDLC() && !MonoSingleton<GamebookManager>.Instance.IsAkatsuraiDLC()) {
                if (WorldmapArea == WorldmapArea.Akatsurai ||
                    WorldmapArea == WorldmapArea.VioletOcean ||
                    WorldmapArea == WorldmapArea.AnkonKonu) {
                    gameObject.SetActive(false);
                }
            } else {
                // Otherwise tabs stay visible but are made non-interactable and greyed. Violet
                // Ocean and Ankon-Konu are locked when Violet Ocean is missing. Akatsurai is
                // locked when only it is missing. The castle is locked only when both are owned
                // but it is not.
                if (!MonoSingleton<GamebookManager>.Instance.IsVioletOceanDLC()) {
                    if (WorldmapArea == WorldmapArea.VioletOcean ||
                        WorldmapArea == WorldmapArea.AnkonKonu) {
                        toggle.interactable = false;
                        toggleBackground.color = new Color(0.6f,0.6f,0.6f,0.85f);
                    }
                }else if (!MonoSingleton<GamebookManager>.Instance.IsAkatsuraiDLC()){
                    if (WorldmapArea == WorldmapArea.Akatsurai) {
                        toggle.interactable = false;
                        toggleBackground.color = new Color(0.6f,0.6f,0.6f,0.85f);
                    }
                } else if (!MonoSingleton<GamebookManager>.Instance.IsCastleOfLostSoulsDLC()) {
                    if (WorldmapArea == WorldmapArea.CastleOfLostSouls) {
                        toggle.interactable = false;
                        toggleBackground.color = new Color(0.6f,0.6f,0.6f,0.85f);
                    }
                }
            }
        }
        public Toggle GetToggle () {
            return toggle;
        }
    }
}
