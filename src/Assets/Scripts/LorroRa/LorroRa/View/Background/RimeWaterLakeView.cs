/*
 * Shows this sprite only when the GamebookManager reports the high king awake, by rewriting the
 * sprite colour's alpha every frame while keeping its RGB. If no manager instance exists at Awake,
 * alpha keeps its default 0, so the sprite stays hidden.
 */
using UnityEngine;

namespace LorroRa
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class RimeWaterLakeView : MonoBehaviour
    {
        private SpriteRenderer spriteRenderer;
        private GamebookManager gm;
        private float alpha;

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
            if (gm != null)
            {
                // Re-read every frame, so the sprite follows the game state without any event
                // hookup.
                alpha = gm.IsHighKingAwaken() ? 100f : 0;
            }

            spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, alpha);
        }
    }
}
