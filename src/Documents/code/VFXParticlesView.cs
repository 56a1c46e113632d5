/*
 * Particle-based effect view that overrides VFXView's hooks so that its settings reach every child
 * Renderer. GetOffset builds a position from the unit's head, the configured offset and the facing
 * direction. SetDirection mirrors the effect either by scaling x or by rotating y, and
 * flipHorizontalByYRotation chooses which; GetOffset skips its own x mirroring in rotation mode,
 * so only one of the two is ever applied. Update re-sorts the renderers every frame against any
 * parent UnitHighlighter.
 */
using UnityEngine;

namespace LorroRa
{
    public class VFXParticlesView : VFXView
    {
        public bool flipHorizontalByYRotation;
        /// <summary>
        /// This is a property, not a cached field, so each access re-queries the children and picks
        /// up renderers added after spawn.
        /// </summary>
        Renderer[] Renderers => GetComponentsInChildren<Renderer>();

        public override void SetSortingOrder(int sortingOrder)
        {
            foreach (var renderer in Renderers)
            {
                renderer.sortingOrder = sortingOrder;
            }
        }

        public override Vector3 GetOffset()
        {
            // Example: with bodyPart Head, HeadPosition (0,1,0), offset (0.2,0,0) and direction
            // -1, the result is (-0.2,1,0).
            var dynamicOffset = Vector3.zero;

            if (bodyPart == BodyPart.Head && unit != null)
            {
                dynamicOffset = unit.HeadPosition;
            }

            if (offset != Vector3.zero) 
            { 
                dynamicOffset += offset; 
            }

            // A direction of 0 means no facing was given, so x keeps its sign; -1 mirrors the
            // offset to the left.
            if (direction != 0 && !flipHorizontalByYRotation) 
            { 
                dynamicOffset.x *= direction; 
            }

            return dynamicOffset;
        }

        public override void SetDirection(float direction)
        {
            if (direction != 0)
            {
                if (!flipHorizontalByYRotation)
                {
                    // Multiplies the existing x scale, so two calls with -1 cancel each other out.
                    transform.localScale = new Vector3(transform.localScale.x * direction, transform.localScale.y, transform.localScale.z);
                }
                else
                {
                    // Multiplies the world y Euler angle by direction; for example, 90 becomes -90
                    // with direction -1.
                    var currentDir = transform.eulerAngles;
                    transform.eulerAngles = new Vector3(currentDir.x, currentDir.y * direction, currentDir.z);
                }
            }
        }

        public override Transform GetParent()
        {
            if (isOngoing)
            {
                return unit.unitHighlighter.transform;
            }

            return parent;
        }

        public override int GetSortingOrder()
        {
            if(unit != null)
            {
                return unit.unitHighlighter.GetSortingOrder(0);
            }

            return 0;
        }

        public override Quaternion GetRotation()
        {
            // Effects with the id OpportunityAttack ignore their own rotation and spawn unrotated;
            // all others keep their current world rotation.
            if (id == "OpportunityAttack")
            {
                return Quaternion.identity;
            }

            return transform.rotation;
        }

        private void Update()
        {
            // GetComponentInParent also checks this object itself. For example, a highlighter
            // order of 10 and an alignment that casts to 2 give every child renderer the order 12.
            if (GetComponentInParent<UnitHighlighter>() != null)
            {
                SetSortingOrder(GetComponentInParent<UnitHighlighter>().GetSortingOrder(0) + (int)alignment);
            }
        }
    }
}
