/*
 * Shows the rebuilt-castle sprite only when the GamebookManager says Shadar Castle is rebuilt, by
 * rewriting the colour's alpha every frame and keeping its RGB. It is the mirror of
 * ShadarCastleRuinsView, so exactly one of the two shows while the manager exists.
 */
using UnityEngine;

namespace LorroRa
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class ShadarCastleRebuiltView : MonoBehaviour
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
                alpha = gm.IsShadarCastleRebuilt() ? 100f : 0f;
            }

            // The RGB channels are copied from the current colour, so tints set in the editor
            // survive and only alpha changes.
            spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, alpha);
        }
    }
}
