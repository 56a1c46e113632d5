/*
 * Cargo-shop slot that adds no members to ShopSlotView.
 */
namespace LorroRa {
    public class CargoSlotView : ShopSlotView {

    }
}
