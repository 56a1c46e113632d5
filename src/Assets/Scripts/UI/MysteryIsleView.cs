/*
 * Each frame sets this sprite's alpha from GamebookManager: 0 once IsIsleOfMysteryRevealed is
 * true, otherwise 100, keeping the colour channels. Without a GamebookManager, the last alpha (100
 * at first) stays.
 */
using UnityEngine;

namespace LorroRa
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class MysteryIsleView : MonoBehaviour
    {
        SpriteRenderer spriteRenderer;
        float alpha = 100.0f;

        GamebookManager gm;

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
            {
                alpha = gm.IsIsleOfMysteryRevealed() ? 0f : 100f;
            }

            spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, alpha);
        }
    }
}
