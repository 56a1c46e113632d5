/*
 * A VFXView that forwards trigger and direction calls to its Animator and sorting order to its
 * SpriteRenderer. Both components are looked up on each access.
 */
using UnityEngine;

namespace LorroRa
{
    public class VFXAnimationView : VFXView
    {
        protected SpriteRenderer SpriteRenderer { get { return GetComponent<SpriteRenderer>(); } }
        private Animator Animator { get { return GetComponent<Animator>(); } }

        public override void SetAnimationTrigger(string ID, float direction = 0f)
        {
            Animator.SetTrigger(ID);
            // The trigger and the "direction" float are set in the same call.
            Animator.SetFloat("direction", direction);
        }

        public override void SetSortingOrder(int sortingOrder)
        {
            SpriteRenderer.sortingOrder = sortingOrder;
        }
    }
}
