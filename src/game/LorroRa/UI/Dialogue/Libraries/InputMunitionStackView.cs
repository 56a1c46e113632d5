using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// Asks how many of a stackable item (ammunition...) to buy from the merchant (ShopView.ConfirmBuyItem,
    /// through StoryController.OnAttemptBuyStacksOfItem), at most a full stack and what the money pays for.
    /// </summary>
    public class InputMunitionStackView : InputDialogueView
    {
        private Item item;

        public void SetItem(Item item)
        {
            this.item = item;
        }

        protected override void Init()
        {
            label.text = "Combien voulez-vous en acheter ? (" + item.name + ", " + GetMaxAmount() + " au plus)";
            input.text = "1";
        }

        protected override bool Validate(string input)
        {
            int amount;
            // Accepts a whole number of at least 1 after trimming. The upper bound is applied at
            // confirmation.
            return int.TryParse(input.Trim(), out amount) && amount >= 1;
        }

        public override void OnOKButtonClick()
        {
            // Ignored while hidden or while a modal is open, so Enter cannot fire the purchase
            // twice.
            if (!isVisible || ModalController.Instance.IsVisible())
            {
                return;
            }
            base.OnOKButtonClick();

            if (!Validate(input.text))
            {
                ModalController.Instance.Choice("Veuillez saisir une quantité d'au moins 1.");
                return;
            }

            // Clamped to the maximum, e.g. input 50 with a maximum of 14 buys 14.
            int amount = Mathf.Min(int.Parse(input.text.Trim()), GetMaxAmount());
            MerchantView merchant = StoryController.Instance.merchantView.GetComponent<MerchantView>();

            StoryController.Instance.OnConfirmBuyStacksOfItem(item, amount);
            MonoSingleton<SoundManager>.Instance.PlaySingle(item.inventorySound);

            // Showing this dialogue hid the merchant, which gave its backpack back to the player's:
            // the bought stack is in the merchant's backpack only, so hand it over again.
            InventoryController.Instance.backpack.UpdateInventory(merchant.backpack.GetInventoryData());

            OnCloseButtonClick();
        }

        /// <summary>
        /// max = min(maximumStacks, money / buyValue), never below 1. E.g. stack 20, 70 money and
        /// price 5 give 14. Items with no buy value are capped by the stack size only.
        /// </summary>
        private int GetMaxAmount()
        {
            MerchantView merchant = StoryController.Instance.merchantView.GetComponent<MerchantView>();
            int max = item.maximumStacks;
            if (item.buyValue > 0)
            {
                max = Mathf.Min(max, MonoSingleton<GamebookManager>.Instance.character.GetMoney(merchant.GetCurrencyType()) / item.buyValue);
            }
            return Mathf.Max(max, 1);
        }
    }
}
