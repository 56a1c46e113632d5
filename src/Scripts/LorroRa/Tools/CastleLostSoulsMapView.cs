/*
 * Each frame, sets the sprite's alpha from the DLC check and keeps the red, green and blue
 * channels as they are: 100 when the Castle of Lost Souls DLC is present, 0 otherwise.
 */
using UnityEngine;


namespace LorroRa {
    [RequireComponent(typeof(SpriteRenderer))]
    public class CastleLostSoulsMapView : MonoBehaviour {
        
        private float alpha = 100f;
        private SpriteRenderer spriteRenderer;

        private GamebookManager gm;
        
        void Awake() {
            gm = MonoSingleton<GamebookManager>.Instance;
        }
        
        // Start is called before the first frame update
        void Start() {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        // Update is called once per frame
        void Update() {
            // With no manager instance the last alpha is kept, and that alpha starts at 100.
            if (gm != null) {
                alpha = gm.IsCastleOfLostSoulsDLC() ? 100f : 0f;
                
            }
            spriteRenderer.color = new Color(
                spriteRenderer.color.r, 
                spriteRenderer.color.g, 
                spriteRenderer.color.b, 
                alpha);
        }
    }
}
