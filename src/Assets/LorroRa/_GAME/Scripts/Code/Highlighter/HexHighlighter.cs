/*
 * Switches a hex tile's SpriteRenderer between state sprites, each picked by a fixed index into
 * hexSprites. It also reads the current sprite back to tell whether the tile is highlighted or
 * part of a path. Some states share a sprite: attackable and within attack range both use index 1,
 * and highlighted and selected both use index 8, so the query methods cannot tell those pairs
 * apart. SetColor tints the tile and gives each child sprite the same color at full opacity.
 */
using UnityEngine;

namespace LorroRa
{
    public class HexHighlighter : MonoBehaviour
    {
        /// <summary>
        /// Needs at least nine entries because index 8 is used; indices 0 and 7 are not referenced
        /// by these methods.
        /// </summary>
        public Sprite[] hexSprites;

        public void SetDefault()
        {
            SetSprite(hexSprites[2]);
        }

        public void SetWithinMovementRange()
        {
            SetSprite(hexSprites[3]);
        }

        public void SetMovementPath()
        {
            SetSprite(hexSprites[4]);
        }

        public void SetHighlighted()
        {
            SetSprite(hexSprites[8]);
        }
        
        public bool IsHighlighted()
        {
            var isHighlighted = false;
            var spriteRenderer = GetComponent<SpriteRenderer>();
            if (spriteRenderer != null && spriteRenderer.sprite == hexSprites[8])
                isHighlighted = true;
            
            return isHighlighted;
        }
        
        public bool IsPath()
        {
            var isPath = false;
            var spriteRenderer = GetComponent<SpriteRenderer>();
            // Both the movement-range sprite (index 3) and the movement-path sprite (index 4)
            // count as a path.
            if (spriteRenderer != null)
                if (spriteRenderer.sprite == hexSprites[3] || spriteRenderer.sprite == hexSprites[4])
                    isPath = true;

            return isPath;
        }

        public void SetAttackable()
        {
            SetSprite(hexSprites[1]);
        }

        public void SetWithinAttackRange()
        {
            SetSprite(hexSprites[1]);
        }

        public void SetSelected()
        {
            SetSprite(hexSprites[8]);
        }

        public void SetSkillPath()
        {
            SetSprite(hexSprites[5]);
        }

        public void SetWithinSkillRange()
        {
            SetSprite(hexSprites[6]);
        }

        private void SetSprite(Sprite sprite)
        {
            var spriteRenderer = GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
                spriteRenderer.sprite = sprite;
        }

        public void SetColor(Color color)
        {
            var spriteRenderer = GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
                spriteRenderer.color = color;
            
            foreach (Transform childTransform in transform)
            {
				// Children keep the tint's RGB but their alpha is forced to 1, so lowering the
				// tile's alpha leaves the children opaque.
				var newColor = new Color(color.r, color.g, color.b, 1f);
                
                spriteRenderer = childTransform.GetComponent<SpriteRenderer>();
                if (spriteRenderer == null)
                    continue;
                
                childTransform.GetComponent<SpriteRenderer>().color = newColor;
            }
        }
    }
}
