/*
 * Lets the player spend the character sheet's Points on a skill row. Each step up costs the new
 * value, and each step down refunds the current value. The add button shows only while Points
 * exceed the current value. Non-skill rows skip all of this. originalValue is the floor for
 * removing points, and it moves up whenever the sheet sets confirmPoints.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa {
    public class AttributeView : MonoBehaviour {
        public Button add;
        public Button remove;
        public Text value;
        public Text label;
        public GameObject separator;
        public bool isSkill;
        int originalValue;
        CharacterSheetView characterSheet;

        void Start() {
            characterSheet = GetComponentInParent<CharacterSheetView>();
            if (!isSkill)
                return;
            // value.text must hold an integer here, because int.Parse throws otherwise.
            originalValue = int.Parse(value.text);
            add.gameObject.SetActive(false);
            remove.gameObject.SetActive(false);
        }

        void Update() {
            if (!isSkill)
                return;
            // Points > v is the same as Points >= v + 1, which is the cost of the next step. With
            // a value of 3, the add button appears once there are 4 points.
            if (characterSheet.Points > int.Parse(value.text)) {
                add.gameObject.SetActive(true);
            }
            else {
                add.gameObject.SetActive(false);
            }

            if (characterSheet.confirmPoints) {
                originalValue = int.Parse(value.text);
                remove.gameObject.SetActive(false);
            }
        }

        public void OnIncrementButtonClick() {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            if (!isSkill)
                return;
            if (characterSheet.Points <= 0)
                return;
            int v = int.Parse(value.text);
            v += 1;
            // The cost is the new value: raising 3 to 4 takes 4 points, and the decrement below
            // gives the same 4 back.
            characterSheet.Points -= v;
            value.text = v.ToString();
            remove.gameObject.SetActive(true);
        }

        public void OnDeincrementButtonClick() {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            if (!isSkill)
                return;
            int v = int.Parse(value.text);
            if (v <= originalValue)
                return;
            characterSheet.Points += v;
            v -= 1;
            value.text = v.ToString();
            if (v <= originalValue) {
                remove.gameObject.SetActive(false);
            }
        }
    }
}
