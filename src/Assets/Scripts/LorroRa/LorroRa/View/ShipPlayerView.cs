/*
 * Shows the player's ship sprite and forwards mouse clicks to the parent PlayerController.
 * SetShipSkin looks up the ship that is currently sailing and uses its type's numeric value as an
 * index into shipSkins. It does nothing when there is no ships controller or no sailing ship.
 */
using System;
using UnityEngine;

namespace LorroRa
{
    public class ShipPlayerView : MonoBehaviour
    {
        public SpriteRenderer shipModel;
        public Sprite[] shipSkins;

        private PlayerController playerController;

        private void Start()
        {
            // Found in the parents at Start, so OnMouseDown needs the object to sit under a
            // PlayerController.
            playerController = GetComponentInParent<PlayerController>();
        }

        public void OnMouseDown()
        {
            playerController.OnPlayerFigureClicked();
        }

        public void SetShipSkin()
        {
            if (ShipsController.Instance == null)
            {
                return;
            }

            Ship ship = ShipsController.Instance.shipDatabase.GetSailingShip();

            if (ship == null)
                return;

            try
            {
                // The enum value is the array index. A type with value 2, for example, uses
                // shipSkins[2], so the array order must match the ShipType order.
                shipModel.sprite = shipSkins[(int)ship.type];
            }
            catch(Exception e)
            {
                // An index out of range only logs an error and leaves the previous sprite in
                // place.
                Debug.LogError("Ship skins array received a value out of bounds" + e.Message);
            }
        }
    }
}
