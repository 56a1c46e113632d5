/*
 * Usable item whose Use only writes a destination knot id onto the manager, plus a success flag
 * for the vade_mecum item.
 */
using UnityEngine;

namespace LorroRa
{
    [CreateAssetMenu(fileName = "New Transportation Item", menuName = "LorroRa/Item/Transportation")]
    public class ItemTransport : Item, IUsable
    {
        public string DestinationKnotID;
        public string animationID;
        public AudioClip sound;
        public bool isPermanent;
        public bool isCombatUsable;
        public string GetAnimationID()
        {
            return animationID;
        }

        public AudioClip GetSound()
        {
            return sound;
        }

        public bool IsPermanent()
        {
            return isPermanent;
        }

        public bool IsCombatUsable()
        {
            return isCombatUsable;
        }

        public void Use(GamebookManager gm)
        {
            // A dead character always gets the teleport_dead knot, and the early return leaves the
            // vade mecum flag unchanged.
            if (gm.IsDead())
            {
                gm.TeleportItemDestinationKnotID = "teleport_dead";
                return;
            }

            gm.TeleportItemDestinationKnotID = DestinationKnotID;
            // Only the vade_mecum item sets the success flag, from whether the current knot is a
            // valid town for it; other items leave the flag as it was.
            if (id.Equals("vade_mecum"))
            {
                if (TownHelper.IsValidVadeMecumTown(gm.GetCurrentKnot()))
                {
                    gm.IsVadeMecumTeleportSuccessful = true;
                }
                else
                {
                    gm.IsVadeMecumTeleportSuccessful = false;
                }
            }
        }
    }
}
