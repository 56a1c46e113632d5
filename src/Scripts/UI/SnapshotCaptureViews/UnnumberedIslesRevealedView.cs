/*
 * Every frame, sets the sprite's alpha to 0 once the manager reports the Kingdom of Reavers
 * revealed, and to 100 until then.
 */
using UnityEngine;

namespace LorroRa
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class UnnumberedIslesRevealedView : MonoBehaviour
    {
        private SpriteRenderer spriteRenderer;
        private GamebookManager gm;
        /// <summary>
        /// alpha starts at 0, so with no GamebookManager the sprite stays transparent.
        /// </summary>
        float alpha;

        void Awake()
        {
            gm = GamebookManager.Instance;
        }

        void Start()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        void Update()
        {
            if (gm != null)
                alpha = gm.IsKingdomOfReaversRevealed() ? 0.0f : 100f;

            spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, alpha);
        }
    }
}
