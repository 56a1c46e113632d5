// Stand-in for Unity's asset types (Sprite, Texture, Texture2D, RenderTexture, Material, TextAsset, AudioClip,
// AnimationClip): blank placeholders that carry a name and the plain values the game reads (sizes, text, material
// properties). No pixels, sound or curves behind them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        [SerializeField] private int m_Width = 100;
        [SerializeField] private int m_Height = 100;

        public virtual int width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }

        public virtual int height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }
    }

    public class Texture2D : Texture
    {
        private Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class RenderTexture : Texture
    {
        private RenderTexture()
        {
        }

        /// <summary>
        /// The depth argument is ignored in this stub; Unity's RenderTexture uses it for the bit
        /// count of the depth buffer.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Sprite : Object
    {
        [SerializeField] private Texture2D m_Texture;
        [SerializeField] private Rect m_Rect = new Rect(0f, 0f, 100f, 100f);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] private float m_PixelsPerUnit = 100f;

        internal Sprite()
        {
        }

        public Rect rect
        {
            get { return m_Rect; }
        }

        public float pixelsPerUnit
        {
            get { return m_PixelsPerUnit; }
        }

        // Local bounds in world units, centred on the pivot as Unity computes them.
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f);
                Vector3 center = new Vector3((0.5f - m_Pivot.x) * size.x, (0.5f - m_Pivot.y) * size.y, 0f);
                return new Bounds(center, size);
            }
        }

        // The corners of the sprite's rectangle in its texture's UV space (the whole texture without one).
        public Vector2[] uv
        {
            get
            {
                float w = m_Texture != null ? m_Texture.width : m_Rect.width;
                float h = m_Texture != null ? m_Texture.height : m_Rect.height;
                float u0 = m_Texture != null ? m_Rect.xMin / w : 0f;
                float v0 = m_Texture != null ? m_Rect.yMin / h : 0f;
                float u1 = m_Texture != null ? m_Rect.xMax / w : 1f;
                float v1 = m_Texture != null ? m_Rect.yMax / h : 1f;
                return new[] { new Vector2(u0, v1), new Vector2(u1, v1), new Vector2(u0, v0), new Vector2(u1, v0) };
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite sprite = new Sprite();
            sprite.m_Texture = texture;
            sprite.m_Rect = rect;
            sprite.m_Pivot = pivot;
            sprite.m_PixelsPerUnit = pixelsPerUnit;
            return sprite;
        }
    }

    public class Material : Object
    {
        [SerializeField] private Color m_Color = Color.white;
        [System.NonSerialized] private Dictionary<string, float> floats = new Dictionary<string, float>();
        [System.NonSerialized] private Dictionary<string, Color> colors = new Dictionary<string, Color>();

        private Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            m_Color = source.m_Color;
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
        }

        internal Material(string name)
        {
            this.name = name;
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }


        /// <summary>
        /// This only fills this stub's own table. In Unity, SetColor("_Color", c) also changes
        /// color, but here m_Color stays as it was.
        /// </summary>
        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

    }

    public class TextAsset : Object
    {
        [SerializeField] private string m_Text = "";

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            m_Text = text ?? "";
        }

        public string text
        {
            get { return m_Text; }
        }

        public override string ToString()
        {
            return m_Text;
        }
    }

    public sealed class AudioClip : Object
    {
        /// <summary>
        /// Nothing in this stub sets this field, so length stays 0. In Unity it is the clip's
        /// duration in seconds.
        /// </summary>
        [SerializeField] private float m_Length;

        internal AudioClip()
        {
        }

        public float length
        {
            get { return m_Length; }
        }

    }

    public class AnimationClip : Object
    {
    }
}
