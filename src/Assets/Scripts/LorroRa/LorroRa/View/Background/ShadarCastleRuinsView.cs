/*
 * Shows the ruined-castle sprite while Shadar Castle is not rebuilt, the inverse of
 * ShadarCastleRebuiltView, by writing the sprite colour's alpha each frame. Without a manager
 * instance found in Awake, alpha stays at its default 0 and the ruins are hidden as well.
 */
using UnityEngine;

namespace LorroRa
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class ShadarCastleRuinsView : MonoBehaviour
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
                // Inverted test compared with the rebuilt view: rebuilt gives 0 and not rebuilt
                // gives 100.
                alpha = gm.IsShadarCastleRebuilt() ? 0f : 100f;
            }

            spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, alpha);
        }
    }
}
