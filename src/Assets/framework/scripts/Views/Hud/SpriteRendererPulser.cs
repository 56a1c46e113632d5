namespace LorroRa
{
    using UnityEngine;

    /// <summary>
    /// Pulses the alpha of the SpriteRenderer beside it while enabled (the player's glow on the map, background lights).
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class SpriteRendererPulser : MonoBehaviour
    {
        [SerializeField] private float minAlpha = 0.2f;
        [SerializeField] private float maxAlpha = 1f;
        [SerializeField] private float pulsesPerSecond = 0.5f;

        private SpriteRenderer spriteRenderer;

        public SpriteRenderer graphic
        {
            get
            {
                // Looked up on first use, so the property works even when read from elsewhere
                // before this component's Update has run.
                if (spriteRenderer == null)
                {
                    spriteRenderer = GetComponent<SpriteRenderer>();
                }
                return spriteRenderer;
            }
        }

        void Update()
        {
            Color color = graphic.color;
            // Same curve as GraphicPulser: one full fade cycle every 1 / pulsesPerSecond seconds.
            // At 0.5 that is 2 s from minAlpha to maxAlpha and back.
            color.a = Mathf.Lerp(minAlpha, maxAlpha, Mathf.PingPong(Time.time * pulsesPerSecond * 2f, 1f));
            graphic.color = color;
        }
    }
}
