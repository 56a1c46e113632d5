/*
 * Resizes the Image at Awake to match its parent canvas's width and keeps the sprite's aspect
 * ratio, so the height follows from the sprite's proportions.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    public class FullScreenSpriteUI : MonoBehaviour
    {
        void Awake()
        {
            AdjustImageSize();
        }

        private void AdjustImageSize()
        {
            var image = GetComponent<Image>();
            var currentSprite = image.sprite;
            var currentRT = image.rectTransform;

            var canvasRT = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
            var canvasSize = canvasRT.sizeDelta;
            
            var spriteSize = currentSprite.rect.size ;
            // Dividing by pixelsPerUnit does not affect the result because the width factor
            // cancels it; for example, a 200x100 sprite on an 800-wide canvas becomes 800x400.
            spriteSize /= currentSprite.pixelsPerUnit;
           
            var xScaleFactor = canvasSize.x / spriteSize.x;
            var newSpriteSize = spriteSize * xScaleFactor;
            currentRT.sizeDelta = newSpriteSize;
        }
    }
}
