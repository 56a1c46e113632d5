/*
 * Scales the sprite at Awake so it is at least as wide as the orthographic camera's view, and
 * moves it by cameraOffset only when it had to grow.
 */
using UnityEngine;

namespace LorroRa
{
    public class FullScreenSprite : MonoBehaviour
    {
        public Camera worldCamera;
        public Vector3 cameraOffset = new(0.35f, 0f, 0f);

        void Awake()
        {
            FixRatio();
        }

        private void FixRatio()
        {
            var _renderer = GetComponent<SpriteRenderer>();
            
            float cameraHeight = worldCamera.orthographicSize * 2;
            // View width is aspect times height; for example, size 5 at 16:9 gives a view about
            // 17.8 by 10 units, so a 10-unit-wide sprite is scaled by 1.78.
            Vector2 cameraSize = new(worldCamera.aspect * cameraHeight, cameraHeight);
            
            Vector2 spriteSize = _renderer.sprite.bounds.size;
           
            var scale = (Vector2)transform.localScale;
            
            if (cameraSize.x > spriteSize.x)
            {
                scale *= cameraSize.x / spriteSize.x;
                transform.position += cameraOffset;
                transform.localScale = scale;
            }
        }
    }
}
