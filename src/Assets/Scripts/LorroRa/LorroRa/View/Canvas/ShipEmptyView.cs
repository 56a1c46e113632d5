/*
 * Shows exactly one of two messages in an empty ship panel: that no ship is owned, or that none is
 * docked. Each setter activates its own text and deactivates the other.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    public class ShipEmptyView : MonoBehaviour
    {
        public Text noShipOwned;
        public Text noShipDocked;

        public void SetNoShipOwned()
        {
            noShipOwned.gameObject.SetActive(true);
            noShipDocked.gameObject.SetActive(false);
        }

        public void SetNoShipDocked()
        {
            noShipOwned.gameObject.SetActive(false);
            noShipDocked.gameObject.SetActive(true);
        }
    }
}
