// Stand-in for Unity's UnityEngine.UI layout components and text effects (LayoutElement, VerticalLayoutGroup, Outline,
// Shadow): their settings only; nothing is laid out or drawn. Unity's abstract bases LayoutGroup and BaseMeshEffect,
// which src never names, are folded into these.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] private bool m_IgnoreLayout;
        [SerializeField] private float m_PreferredWidth = -1f;
        [SerializeField] private float m_PreferredHeight = -1f;

        public virtual bool ignoreLayout
        {
            get { return m_IgnoreLayout; }
            set { m_IgnoreLayout = value; }
        }

        public virtual float preferredWidth
        {
            get { return m_PreferredWidth; }
            set { m_PreferredWidth = value; }
        }

        public virtual float preferredHeight
        {
            get { return m_PreferredHeight; }
            set { m_PreferredHeight = value; }
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : UIBehaviour
    {
        [SerializeField] protected float m_Spacing;

        public float spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    /// <summary>
    /// Holds no settings here, unlike Unity's Shadow, which keeps an effect colour and distance.
    /// </summary>
    public class Shadow : UIBehaviour
    {
    }

    public class Outline : Shadow
    {
    }
}
