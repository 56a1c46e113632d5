/*
 * Fills one status-effect row: Init swaps the icon's override sprite and copies the title and
 * description into the text view.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa {
    public class StatusEffectView : MonoBehaviour {

        [SerializeField] Image icon;
        [SerializeField] InfoTextView text;

        public void Init(Sprite icon, string title, string desc) {
            this.icon.overrideSprite = icon;
            text.title = title;
            text.desc = desc;
        }
    }
}
