/*
 * Expands or collapses a section when its toggle changes. It plays a click, shows or hides the
 * container and flips the arrow icon. After 0.05 seconds it moves UI selection to the first Toggle
 * found on this object or its children.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace LorroRa {
    public class Accordeon : MonoBehaviour {
        /*
         * Class Attributes
         */
        public Transform container;
        public Image icon;

        /*
         * Class Methods
         */
        public void OnAccordeonClick(bool isOn) {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            container.gameObject.SetActive(isOn);

            // change icon
            FlipIcon(isOn);

            // change UI
            StartCoroutine(SelectDelayed());
        }

        public void FlipIcon(bool up) {
            // An open section mirrors the icon vertically with a y scale of -1; closing it
            // restores a scale of 1.
            int scaleY = up ? -1 : 1;
            icon.transform.localScale = new Vector3(1, scaleY, 1);
        }

        IEnumerator SelectDelayed() {
            yield return new WaitForSeconds(0.05f);
            InventoryController.Instance.UIController.SetSelectedUI(
                GetComponentInChildren<Toggle>().gameObject);
        }
    }
}
