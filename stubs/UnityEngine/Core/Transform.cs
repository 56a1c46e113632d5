// Stand-in for Unity's Transform and RectTransform: the hierarchy (parent, children, sibling order, Find), with
// positions, rotations and sizes kept as plain values (no matrices, no layout); a parent's rotation turns its children's
// positions (not their scale).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the transform hierarchy as plain values: SetParent moves a transform between children
    /// lists, keeps its scene when it becomes a root, and tells Engine of any change in hierarchy
    /// activity unless Engine is deferred.
    /// </summary>
    public enum Space
    {
        World,
        Self
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        [SerializeField] private Vector3 m_LocalPosition;
        [SerializeField] private Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] private Vector3 m_LocalScale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentTransform != null)
                {
                    t = t.parentTransform;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Vector3 position
        {
            // A parent's scale is ignored here, unlike Unity, where it also scales a child's world
            // position.
            get { return parentTransform == null ? m_LocalPosition : parentTransform.position + parentTransform.rotation * m_LocalPosition; }
            set { m_LocalPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? m_LocalRotation : parentTransform.rotation * m_LocalRotation; }
            set { m_LocalRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTransform)
            {
                return;
            }
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 world = position;
            Engine.SceneData scene = root.gameObject.sceneHandle;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            else
            {
                gameObject.sceneHandle = scene;
            }
            if (worldPositionStays)
            {
                // Only the world position is kept; in Unity worldPositionStays also keeps world
                // rotation and scale.
                position = world;
            }
            if (Engine.Deferred)
            {
                return;
            }
            bool nowActive = gameObject.activeInHierarchy;
            if (nowActive && !wasActive)
            {
                Engine.Activate(gameObject);
            }
            else if (!nowActive && wasActive)
            {
                Engine.Deactivate(gameObject);
            }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public int GetSiblingIndex()
        {
            // A root gives 0 in this stub, unlike Unity, which gives its order among the scene's
            // roots.
            return parentTransform == null ? 0 : parentTransform.children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null)
            {
                return;
            }
            List<Transform> list = parentTransform.children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.parentTransform)
            {
                if (t == p)
                {
                    return true;
                }
            }
            return false;
        }

        public void Rotate(Vector3 eulers)
        {
            m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers);
        }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            m_LocalRotation = relativeTo == Space.Self ? m_LocalRotation * q : q * m_LocalRotation;
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            // Only this transform's own scale is applied, with no rotation or parent scale, unlike
            // Unity.
            return position + Vector3.Scale(p, m_LocalScale);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 d = p - position;
            return new Vector3(d.x / m_LocalScale.x, d.y / m_LocalScale.y, d.z / m_LocalScale.z);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    public sealed class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_AnchoredPosition;
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get { return m_AnchoredPosition; }
            set { m_AnchoredPosition = value; }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        public Rect rect
        {
            // The size is sizeDelta alone, unlike Unity, where stretched anchors add the parent's
            // size.
            get { return new Rect(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y); }
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            Vector3 p = position;
            fourCornersArray[0] = p + new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = p + new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = p + new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = p + new Vector3(r.xMax, r.yMin, 0f);
        }
    }
}
