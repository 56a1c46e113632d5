/*
 * Puts the castle sprite at sorting order 55 while sailing and at defaultOrder otherwise. It
 * checks once in Start, then again on each sailing-change event from the gamebook manager while
 * enabled.
 */
using UnityEngine;

namespace LorroRa {
    public class CastleOrlockView : MonoBehaviour {
        [SerializeField]
        SpriteRenderer spriteRenderer; //Assigned at design time
        
        int sailingOrder = 55;
        
        GamebookManager gm;

        private int defaultOrder;

        void Awake() {
            gm = MonoSingleton<GamebookManager>.Instance;
        }
        
        // Start is called before the first frame update
        void Start() {
            UpdateSortingOrderOnSailing();
        }
        
        /// <summary>
        /// Awake runs before OnEnable, so gm is already set when the handler is subscribed here.
        /// </summary>
        void OnEnable() {
            gm.OnSailingChange += UpdateSortingOrderOnSailing;
        }
        
        void OnDisable() {
            gm.OnSailingChange -= UpdateSortingOrderOnSailing;
        }

        void UpdateSortingOrderOnSailing() {
            if (MonoSingleton<GamebookManager>.Instance.IsSailing()) {
                spriteRenderer.sortingOrder = sailingOrder;
            }
            else {
                spriteRenderer.sortingOrder = defaultOrder;
            }
        }
    }
}
