/*
 * Collects the DLC slot views under this object and links their active buttons for left and right
 * controller navigation. Callers use the leftmost and rightmost slots to join the row to the UI
 * around it.
 */
using UnityEngine;

namespace LorroRa
{
    public class DLCContainerView : MonoBehaviour
    {
        private DLCSlotView[] DLCSlots;

        private void Awake()
        {
            // Gathered once in Awake in hierarchy order; slots added later are not included.
            DLCSlots = GetComponentsInChildren<DLCSlotView>();
        }

        /// <summary>
        /// Returns the first slot, or null when there are none; the loop body returns on its first
        /// pass.
        /// </summary>
        public DLCSlotView GetLeftMostDLCSlot()
        {
            foreach (var DLCSlot in DLCSlots)
            {
                return DLCSlot;
            }
            return null;
        }

        public DLCSlotView GetRightMostDLCSlot()
        {
            // Checks the length so an empty array returns null instead of throwing.
            if (DLCSlots.Length > 0)
            {
                return DLCSlots[DLCSlots.Length - 1];

            }
            return null;
        }

        /// <summary>
        /// Expects at least three slots, since it indexes 0 to 2 directly; fewer throw
        /// IndexOutOfRangeException. It chains the slots' buttons left and right and sends slot 0's
        /// left to navLeftObject. Slot 2's right is left to the caller.
        /// </summary>
        public void UpdateNav(GameObject navLeftObject)
        {
            DLCSlots[0].GetActiveDLCButton().UpdateNavigation(navLeftObject, NavigationDirection.Left);
            DLCSlots[0].GetActiveDLCButton().UpdateNavigation(DLCSlots[1].GetActiveDLCButton().gameObject, NavigationDirection.Right);
            DLCSlots[1].GetActiveDLCButton().UpdateNavigation(DLCSlots[0].GetActiveDLCButton().gameObject, NavigationDirection.Left);
            DLCSlots[1].GetActiveDLCButton().UpdateNavigation(DLCSlots[2].GetActiveDLCButton().gameObject, NavigationDirection.Right);
            DLCSlots[2].GetActiveDLCButton().UpdateNavigation(DLCSlots[1].GetActiveDLCButton().gameObject, NavigationDirection.Left);
        }
    }
}
