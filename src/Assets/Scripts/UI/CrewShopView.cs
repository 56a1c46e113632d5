/*
 * Shop for crew upgrades, built on ShopView, where buying an item sets the docked ship's crew
 * quality instead of adding to the inventory. Validate runs four checks in a fixed order, and the
 * first one that fails throws InvalidPurchaseException with a player-facing message.
 * PlaceItemIntoInventorySlot is the step that applies the purchase.
 */
using UnityEngine;

namespace LorroRa
{
    public class CrewShopView : ShopView
    {
        public Transform noShipsForSale;

        /// <summary>
        /// Throws when the harbour view reports no docked ship, because a crew needs a ship to
        /// join.
        /// </summary>
        public void IsShipDocked()
        {
            if (!StoryController.Instance.harbourView.IsShipDocked())
            {
                throw new InvalidPurchaseException("Vous devez posséder un navire.");
            }
        }

        public void IsItemOutOfStock(Item item)
        {
            // A buyValue of zero is read as no sailors of this level being for sale, not as a free
            // item.
            if (item.buyValue == 0)
            {
                throw new InvalidPurchaseException("Il n'y a pas de marins disponibles de ce niveau.");
            }
        }

        public void IsItemPriceOutOfRange(Item item)
        {
            // Throws when the character's money is below the price; money equal to the price
            // passes.
            if (gm.character.money < item.buyValue)
            {
                throw new InvalidPurchaseException("Vous n'avez pas assez d'argent pour payer ces marins.");
            }
        }

        public void ValidateCrewQuality(Item item)
        {
            CrewQuality currentCrewQuality = StoryController.Instance.harbourView.shipView.ship.crew;
            // Maps the item id to its CrewQuality and takes its numeric value, which is one step
            // in the upgrade ladder.
            int shopItemIndex = (int)Ship.ConvertToCrewQualityEnum(item.id);

            // The cast binds before the subtraction, so this compares against the step just below
            // the item. For an item at step 3, a crew at step 1 throws here.
            if (currentCrewQuality < (CrewQuality)shopItemIndex - 1)
            {
                throw new InvalidPurchaseException("Vous devez améliorer la qualité de votre équipage étape par étape. La progression est la suivante : médiocre, moyen, bon, excellent.");
            }

            // Together with the check above, only a crew exactly one step below the item passes:
            // an item at step 3 accepts only a crew at step 2.
            if (currentCrewQuality >= (CrewQuality)shopItemIndex)
            {
                throw new InvalidPurchaseException("Vous avez déjà un équipage équivalent ou plus expérimenté.");
            }
        }

        /// <summary>
        /// The order decides which message the player sees when several checks fail; stock and
        /// price come before ship and crew-quality checks.
        /// </summary>
        public override void Validate(Item item)
        {
            IsItemOutOfStock(item);
            IsItemPriceOutOfRange(item);
            IsShipDocked();
            ValidateCrewQuality(item);
        }

        /// <summary>
        /// Hands the bought crew item to the ship view's SetCrewQuality. stackAmount is not used,
        /// because a crew quality cannot stack.
        /// </summary>
        public override void PlaceItemIntoInventorySlot(Item item, int stackAmount = 1)
        {
            StoryController.Instance.harbourView.shipView.SetCrewQuality(item);
        }
    }
}
