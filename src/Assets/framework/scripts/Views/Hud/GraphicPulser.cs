namespace LorroRa
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Pulses the alpha of the UI Graphic beside it (an Image, a Text) while enabled.
    /// </summary>
    public class GraphicPulser : MonoBehaviour
    {
        [SerializeField] private float minAlpha = 0.2f;
        [SerializeField] private float maxAlpha = 1f;
        [SerializeField] private float pulsesPerSecond = 0.5f;

        private Graphic graphic;

        void Awake()
        {
            graphic = GetComponent<Graphic>();
        }

        void Update()
        {
            Color color = graphic.color;
            // PingPong over 1 goes 0 to 1 to 0 once every 1 / pulsesPerSecond seconds. At 0.5,
            // alpha rises from 0.2 to 1 and back every 2 s.
            color.a = Mathf.Lerp(minAlpha, maxAlpha, Mathf.PingPong(Time.time * pulsesPerSecond * 2f, 1f));
            graphic.color = color;
        }
    }
}
