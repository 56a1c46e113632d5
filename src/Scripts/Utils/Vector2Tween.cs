using System;
using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// Tweens a Vector2 (a position, a scale) from one value to another along a curve. The owner calls Loop() every
    /// Update and applies the value it receives in OnChange.
    /// </summary>
    [Serializable]
    public class Vector2Tween
    {
        public event Action<Vector2> OnChange;

        public bool tweening { get; private set; }

        private Vector2 from;
        private Vector2 to;
        private float duration;
        private float elapsed;
        private AnimationCurve curve;

        public void Tween(Vector2 from, Vector2 to, float duration, AnimationCurve curve)
        {
            this.from = from;
            this.to = to;
            this.duration = duration;
            this.curve = curve;
            elapsed = 0f;
            tweening = true;
        }

        public void Loop()
        {
            if (!tweening)
                return;

            elapsed += Time.deltaTime;
            float t = duration > 0f ? Math.Min(elapsed / duration, 1f) : 1f;
            float progress = curve != null ? curve.Evaluate(t) : t;

            // finished before OnChange, so a handler may start the next tween
            if (t >= 1f)
                tweening = false;

            OnChange?.Invoke(from + (to - from) * progress);
        }

        public void Stop()
        {
            tweening = false;
        }
    }
}
