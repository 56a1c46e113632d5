/*
 * Shows a sprite only while the underworld location applies. Each frame, alpha is set to 100 if
 * the DLC check passes, the location is revealed, the player has no "meek" codeword and is inside
 * it. Otherwise alpha is 0.
 */
using UnityEngine;

namespace LorroRa
{
    public class UnderworldLocationView : MonoBehaviour
    {
        private SpriteRenderer spriteRenderer;
        private GamebookManager gm;
        float alpha = 100f;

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
            // Without a GamebookManager, alpha keeps its last value, which starts at 100.
            if (gm != null)
                alpha = IsUnderworldLocationActive() ? 100f : 0.0f;

            spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, alpha);
        }

        private bool IsUnderworldLocationActive()
        {
            if (gm == null)
                return false;

            // Si no posee el dlc no mostrar
            if (!gm.IsCastleOfLostSoulsDLC())
                return false;
            
            // Holding the "meek" codeword counts as not unlocked, even when the location is
            // revealed.
            bool unlocked = gm.IsUnderworldLocationReavealed() && !gm.HasCodeword("meek");
            bool isInsideUnderworldLocation = gm.IsInUnderworldLocation();
            return unlocked && isInsideUnderworldLocation;
        }
    }
}
