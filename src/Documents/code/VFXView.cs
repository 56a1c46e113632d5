/*
 * Base MonoBehaviour for a visual effect: inspector fields set its id, alignment, offset, body
 * part and lifetime. UpdateData injects the runtime unit, parent, duration and direction before
 * use. The virtual hooks supply defaults that subclasses such as VFXParticlesView override: no-op
 * animation, sorting and direction setters, the raw offset, identity rotation, and parent and
 * sorting order taken from the unit's highlighter. LateUpdate schedules self-destruction once when
 * destroyAfterTime is set.
 */
using UnityEngine;

namespace LorroRa
{
    public class VFXView : MonoBehaviour
    {
        public string id;
        public Alignment alignment;
        public float destroyAfterTime;

        [HideInInspector] public float direction;
        [HideInInspector] public float duration;
        public Vector3 offset;
        public BodyPart bodyPart;
        public bool isOngoing;

        #region Hidden data

        [HideInInspector] public CombatUnit unit;
        [HideInInspector] public Transform parent;
        #endregion

        /// <summary>
        /// duration and direction default to 0; a direction of 0 makes VFXParticlesView leave its
        /// mirroring untouched.
        /// </summary>
        public void UpdateData(CombatUnit unit, Transform parent, float duration = 0f, float direction = 0f)
        {
            this.unit = unit;
            this.duration = duration;
            this.direction = direction;
            this.parent = parent;
        }

        public virtual void SetAnimationTrigger(string ID, float direction = 0)
        {
            
        }

        public virtual void SetSortingOrder(int sortingOrder)
        {
            
        }

        public virtual void SetDirection(float direction)
        {
        }

        public virtual Vector3 GetOffset()
        {
            return offset;
        }

        public virtual Transform GetParent()
        {
            // Ongoing effects attach to the unit's highlighter instead of the given parent, so
            // unit must already be set through UpdateData.
            if(isOngoing)
            {
                return unit.unitHighlighter.transform;
            }

            return parent;
        }

        public virtual int GetSortingOrder()
        {
            // Without a unit, the order falls back to 0.
            if (unit != null)
            {
                return unit.unitHighlighter.GetSortingOrder(0);
            }

            return 0;
        }

        public virtual Quaternion GetRotation()
        {
            return Quaternion.identity;
        }

        void LateUpdate()
        {
            // The delay counts in seconds from the first LateUpdate that sees a non-zero value.
            if (destroyAfterTime != 0)
            {
                Destroy(gameObject, destroyAfterTime);
                // Zeroing the field stops Destroy from being queued again on every later frame.
                destroyAfterTime = 0;
            }
        }
    }
}
