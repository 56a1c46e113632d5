/*
 * Each frame sets the sprite's alpha from GamebookManager's IsVervayensRevealed flag, making it
 * visible only while revealed.
 */
using UnityEngine;

namespace LorroRa
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class VervayensRevealedView : MonoBehaviour
    {
        private SpriteRenderer spriteRenderer;
        private GamebookManager gm;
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
            // Without a GamebookManager instance at Awake, alpha keeps its default 0 and the
            // sprite stays hidden.
            if (gm != null)
                alpha = gm.IsVervayensRevealed() ? 100f : 0.0f;

            spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, alpha);
        }
    }
}
