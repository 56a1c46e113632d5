// Stand-in for Unity's rendering components (Camera, Canvas, CanvasGroup, Renderer, SpriteRenderer, Light,
// ParticleSystem) and the text setting HorizontalWrapMode: the values the game sets and reads back; nothing is drawn
// or simulated.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] private float m_OrthographicSize = 5f;

        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        public float aspect
        {
            get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; }
        }

        // An orthographic, unrotated camera at its object's position, filling the screen (the 2D game's cameras).
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 offset = position - transform.position;
            float halfHeight = m_OrthographicSize;
            float halfWidth = m_OrthographicSize * aspect;
            return new Vector3(
                (offset.x / halfWidth + 1f) * 0.5f * Screen.width,
                (offset.y / halfHeight + 1f) * 0.5f * Screen.height,
                offset.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }
    }

    public sealed class Canvas : Behaviour
    {
        [SerializeField] private Camera m_Camera;
        [SerializeField] private float m_ScaleFactor = 1f;

        public float scaleFactor
        {
            get { return m_ScaleFactor; }
            set { m_ScaleFactor = value; }
        }

        public Camera worldCamera
        {
            get { return m_Camera; }
            set { m_Camera = value; }
        }

        /// <summary>
        /// The body is empty in this stub. Unity's version makes all pending canvas, layout and
        /// graphic updates run at once.
        /// </summary>
        public static void ForceUpdateCanvases()
        {
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material m_Material;
        [SerializeField] private int m_SortingOrder;
        [System.NonSerialized] private bool instanced;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        // Unity gives each renderer its own copy of the material on first use of this property.
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    m_Material = m_Material != null ? new Material(m_Material) : new Material("Default-Material");
                    instanced = true;
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                instanced = true;
            }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        // Unity: seen by some camera. Nothing is culled here, so an enabled renderer of an active object.
        public bool isVisible
        {
            get { return m_Enabled && gameObject.activeInHierarchy; }
        }

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        // The sprite's bounds placed at the object's position, rotation and scale (world axis-aligned, as Unity's).
        public override Bounds bounds
        {
            get
            {
                if (m_Sprite == null)
                {
                    return base.bounds;
                }
                Bounds local = m_Sprite.bounds;
                Vector3 scale = transform.localScale;
                Quaternion rotation = transform.rotation;
                Vector3 center = transform.position + rotation * Vector3.Scale(local.center, scale);
                Vector3 x = rotation * new Vector3(local.size.x * scale.x, 0f, 0f);
                Vector3 y = rotation * new Vector3(0f, local.size.y * scale.y, 0f);
                return new Bounds(center, new Vector3(Mathf.Abs(x.x) + Mathf.Abs(y.x), Mathf.Abs(x.y) + Mathf.Abs(y.y), Mathf.Abs(x.z) + Mathf.Abs(y.z)));
            }
        }
    }

    public sealed class Light : Behaviour
    {
        [SerializeField] private float m_Intensity = 1f;

        public float intensity
        {
            get { return m_Intensity; }
            set { m_Intensity = value; }
        }
    }

    public sealed class ParticleSystem : Component
    {
        // Plays from the start, as with Unity's default "play on awake".
        [System.NonSerialized] private bool playing = true;

        /// <summary>
        /// This stays true until Stop is called, however long the effect lasts. In Unity, a system
        /// that does not loop stops playing by itself once its particles are gone.
        /// </summary>
        public bool isPlaying
        {
            get { return playing && gameObject.activeInHierarchy; }
        }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }
    }

    public enum HorizontalWrapMode
    {
        Wrap,
        Overflow
    }
}
