/*
 * Each frame, shows or hides a sprite by setting its alpha from whether the game manager reports
 * the high king as restored.
 */
using UnityEngine;

namespace LorroRa
{
    // Handles showing/hiding the sprite based on quest completion and scene/location
    [RequireComponent(typeof(SpriteRenderer))]
    public class HighKingSeatView : MonoBehaviour
    {
        private float alpha = 100;
        private SpriteRenderer spriteRenderer;
        private GamebookManager gm;

        private void Awake()
        {
            gm = MonoSingleton<GamebookManager>.Instance;
        }

        private void Start()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        private void Update()
        {
            // Without a game manager, the sprite keeps its previous alpha.
            if (gm != null)
            {
                alpha = gm.IsHighKingRestored() ? 100 : 0;
            }
            // Only alpha changes; the red, green and blue values are copied from the current
            // colour.
            spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, alpha);
        }
    }
}
