/*
 * Each frame sets the sprite's alpha from whether GamebookManager reports the Beladai camp
 * abandoned: 100 if so, 0 if not. The sprite's RGB stays unchanged.
 */
using UnityEngine;
namespace LorroRa {
    [RequireComponent(typeof(SpriteRenderer))]
    public class BeladaiCampView : MonoBehaviour {
        private SpriteRenderer spriteRenderer;
        private GamebookManager gm;
        private float alpha;
        void Awake() {
            gm = MonoSingleton<GamebookManager>.Instance;
        }
        void Start () {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }
        void Update () {
            // Without a manager, alpha keeps its last value, which starts at 0, so the sprite
            // stays transparent.
            if (gm != null) {
                alpha = gm.IsBeladaiCampAbandoned() ? 100f : 0f;
            }
            spriteRenderer.color = new Color(spriteRenderer.color.r,spriteRenderer.color.g,spriteRenderer.color.b,alpha);
        }
    }
}
