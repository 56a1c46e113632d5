/*
 * Holds a tab's id and caches the Toggle on the same GameObject in Awake, so other views can read
 * it through GetToggle.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace LorroRa
{
    public class SpellTabView : MonoBehaviour
    {
        public string id;

        private Toggle toggle;

        public Toggle GetToggle() { return toggle; }

        void Awake()
        {
            toggle = GetComponent<Toggle>();
        }


    }
}
