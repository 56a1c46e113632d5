/*
 * Drives a background light sprite: Start caches the SpriteRenderer, SpriteRendererPulser and
 * Animator on this object and switches the light off; SetLightActive toggles the Animator, and
 * SetImage swaps the sprite.
 */
namespace LorroRa
{
    using UnityEngine;

    [RequireComponent(typeof(SpriteRendererPulser))]
    public class BackgroundLightView : MonoBehaviour
    {
        private SpriteRendererPulser pulse;
        private SpriteRenderer image;
        private Animator animator;

        void Start()
        {
            image = GetComponent<SpriteRenderer>();
            pulse = GetComponent<SpriteRendererPulser>();
            animator = GetComponent<Animator>();

            SetLightActive(false);
        }

        public void SetLightActive(bool isActive)
        {
            // The pulser is turned off whatever the argument; only the Animator follows isActive.
            pulse.enabled = false;
            animator.enabled = isActive;
        }

        public void SetImage(Sprite sprite)
        {
            image.sprite = sprite;
        }
    }
}
