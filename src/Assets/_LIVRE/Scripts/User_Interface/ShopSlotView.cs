/*
 * Shows one merchant item: its name with a smaller type label, its rarity colour, and its buy and
 * sell prices. The buy price turns red when the character cannot afford it. Mouse clicks,
 * Ctrl-clicks and the joystick A button are routed to the parent ShopView. Clearing a slot also
 * hides it, and Init shows it again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using LorroRa.Helpers;

namespace LorroRa {
    public class ShopSlotView : ItemSlotView {
        [HideInInspector]
        public ShopView shopView;
        public Text itemTitle;
        public Text buyLabel;
        public Text buyValue;
        public Text sellLabel;
        public Text sellValue;
        /// <summary>
        /// Grey used for affordable prices; it matches the #CAC5C4 colour in the title's type
        /// label.
        /// </summary>
        Color defaultColor = new Color32(202, 197, 196, 255);
        Color redColor = new Color32(236, 78, 46, 255);

        StringBuilder sb;

        protected override void Awake() {
            base.Awake();
            sb = new StringBuilder();
            shopView = GetComponentInParent<ShopView>();
        }

        public virtual void Init(Item item) {
            gameObject.SetActive(true);
            // The slot is activated before the item is placed, because RemoveItemFromSlot hides
            // it.
            PlaceItemIntoSlot(item, 1);
            //shows the trader sell value of the item, this value is variable depending on the trader
            sellValue.text = (item.sellValue == 0) ? "-" : TextHelper.EchoMoney(item.sellValue);
            //shows the buy value of the item, this value is fixed
            buyValue.text = (item.buyValue == 0) ? "-" : TextHelper.EchoMoney(item.buyValue);
            sb.Clear();
            sb.Append(item.name);
            sb.Append("\n");
            // Rich text puts the item's type label on a second line, smaller and greyed, under the
            // name.
            sb.Append("<size=35><color=#CAC5C4>");
            sb.Append(item.GetLabelByType());
            sb.Append("</color></size>");
            itemTitle.text = sb.ToString();
            itemTitle.color = FrameHelper.Instance.Colors[item.rarity];
        }

        public void RefreshPriceAffordability() {
            buyValue.color = defaultColor;
            if(!IsItemPriceAffordable(Item)) {
                buyValue.color = redColor;
            }
        }

        protected virtual bool IsItemPriceAffordable(Item item) {
            // Compares the character's Shards balance with buyValue; an equal balance counts as
            // affordable.
            if(shopView.gm.character.GetMoney(CurrencyType.Shards) >= item.buyValue) {
                return true;
            }
            return false;
        }

        public override void RemoveItemFromSlot() {
            base.RemoveItemFromSlot();
            gameObject.SetActive(false);
        }

        protected override void OnSlotClick() {
            // Clicks are ignored while an inventory item is being dragged, so a drop does not also
            // buy.
            if(InventoryController.Instance.draggedItem.IsDragged) {
                return;
            }

            // Holding left Ctrl raises OnItemControlClick; ShopView handles it by buying at once
            // with no confirmation dialog.
            if(Input.GetKey(KeyCode.LeftControl)) {
                OnItemControlClick?.Invoke(this);
                return;
            }

            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            shopView.ConfirmBuyItem(Item);
        }

        protected override void OnSlotRightClick() {
            base.OnSlotRightClick();
        }

        /// <summary>
        /// Joystick clicks need joystick mode on, no open modal and a filled slot before they reach
        /// the normal click path.
        /// </summary>
        protected void OnSlotClickJoystick() {
            if(!MonoSingleton<SettingsManager>.Instance.IsJoystickActive()) {
                return;
            }

            if(ModalController.Instance.IsVisible()) {
                return;
            }

            if(SlotIsEmpty()) {
                return;
            }
            OnSlotClick();
        }

        protected override void Update() {
            base.Update();
            buyLabel.text = "Achat :";
            sellLabel.text = "Vente :";
            if(MonoSingleton<SettingsManager>.Instance.IsUIFontAboveLarge()) {
                buyLabel.text = "Achat :";
                sellLabel.text = "Vente :";
            }

            // Only the selected slot reacts to the joystick A button.
            if(!isSelected) {
                return;
            }

            if(InputManager.GetButtonDown("JoystickA")) {
                OnSlotClickJoystick();
                return;
            }
        }
    }
}
