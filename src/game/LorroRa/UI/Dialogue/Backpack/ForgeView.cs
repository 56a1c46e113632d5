/*
 * Forge dialogue with one item slot. The player moves an equipable item in from the adjoining
 * backpack, pays the model's price and receives the result back in the backpack. The model is
 * rebuilt on every Show from the player's map location, and the title and button labels follow the
 * model's type. Show loads the player's backpack into the backpack view, and Hide or AutomaticHide
 * write it back, so changes made here reach the player inventory only when the dialogue closes.
 * Enchanting runs as a coroutine after a confirmation modal, and the coroutine is guarded by
 * isEnchanting.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using LorroRa.Helpers;

namespace LorroRa
{
    public class ForgeView : DialogueView
    {
        /// <summary>
        /// The item list handed to every ForgeModel this view creates.
        /// </summary>
        [SerializeField] private ItemList rewardList;
        [SerializeField] private Text title;
        [SerializeField] private ForgeItemSlotView itemSlot;
        [SerializeField] private Button enchantBtn;
        [SerializeField] private Text enchantJoystickLabel;
        /// <summary>
        /// The particle effect is stopped in Awake and in every Show, and it plays once an enchant
        /// goes through.
        /// </summary>
        [SerializeField] private GameObject vfx;

        private ForgeModel forgeModel;
        private ForgeBackpackView backpackReference;
        /// <summary>
        /// True while BeginEnchantItem runs. It makes Y presses return early and keeps the enchant
        /// button non-interactable.
        /// </summary>
        private bool isEnchanting;

        protected override void OnEnable()
        {
            base.OnEnable();
            itemSlot.OnItemControlClick += TransferItemWithoutDrag;
            InventoryController.Instance.contextMenu.OnHidden += OnContextMenuHide;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            itemSlot.OnItemControlClick -= TransferItemWithoutDrag;
            InventoryController.Instance.contextMenu.OnHidden -= OnContextMenuHide;
        }

        protected override void Awake()
        {
            base.Awake();
            backpackReference = GetComponent<ForgeBackpackView>();
            // A model is built here so that GetForgeModel has a value before the first Show
            // replaces it.
            forgeModel = CreateForgeModel(rewardList);
            vfx.GetComponent<ParticleSystem>().Stop();
        }

        protected override void Update()
        {
            base.Update();

            if (!isVisible)
            {
                return;
            }

            // Y is ignored while another dialogue is stacked above this one.
            if (UIController.IsStackedDialogueVisible())
            {
                return;
            }

            if (InputManager.GetButtonDown("JoystickY"))
            {
                // An empty slot answers Y with a hint modal instead of the price prompt.
                if (itemSlot.SlotIsEmpty())
                {
                    var message = "Vous devez d'abord déplacer un objet valide de votre sac vers l'emplacement.";

                    ModalController.Instance.Choice(message);
                    return;
                }

                if (isEnchanting)
                {
                    return;
                }

                OnEnchantClick();
                return;
            }

            // With a joystick active the button's interactable state is left untouched, and Y is
            // the way to enchant.
            if (MonoSingleton<SettingsManager>.Instance.IsJoystickActive())
            {
                return;
            }

            // For PC keyboard && mouse UI usage
            enchantBtn.interactable = !itemSlot.SlotIsEmpty() && !isEnchanting;
        }

        public ForgeModel GetForgeModel()
        {
            return forgeModel;
        }

        public void ClearForgeItem()
        {
            // Reset Forge item slot
            itemSlot.RemoveItemFromSlot();
        }

        public override void Show()
        {
            base.Show();

            // The model is rebuilt on every Show, so a change of map between visits switches
            // between the two model types.
            forgeModel = CreateForgeModel(rewardList);

            SetupView();

            // Update backpack view
            backpackReference.UpdateInventory(InventoryController.Instance.backpack.GetInventoryData());
            // This must run after UpdateInventory, because it enables or disables slots according
            // to the items that were just loaded.
            backpackReference.RefreshValidItemsForEnchantment();

            SetDefaultSelectUI(itemSlot.GetUISelectable().gameObject);
            SelectUI();
        }

        public override void Hide()
        {
            base.Hide();

            // Update player inventory with mirrored inventory.
            InventoryController.Instance.backpack.UpdateInventory(backpackReference.GetInventoryData());
        }

        public override void AutomaticHide()
        {
            base.AutomaticHide();

            // Update player inventory with mirrored inventory.
            InventoryController.Instance.backpack.UpdateInventory(backpackReference.GetInventoryData());
        }

        /// <summary>
        /// Swaps the slot content. An item already in the slot is cleared and handed back through
        /// previousItem, so the backpack can reinsert it.
        /// </summary>
        public void AddItem(Item item, out Item previousItem, int amount = 1)
        {
            previousItem = null;

            if (!itemSlot.SlotIsEmpty())
            {
                previousItem = itemSlot.Item;
                itemSlot.RemoveItemFromSlot();
            }

            itemSlot.PlaceItemIntoSlot(item, 1);
        }

        public void RemoveItem(ItemSlotView slot)
        {
            if (itemSlot == null)
            {
                return;
            }
            itemSlot.RemoveItemFromSlot();
        }

        // Right-Click Shortcut on Item in backpack
        public void TransferItemWithoutDrag(ItemSlotView item)
        {
            if (item.SlotIsEmpty())
            {
                return;
            }

            // The item goes back only if the backpack has room; otherwise it stays in the forge.
            // Validity flags are refreshed afterwards because the returned item is a candidate
            // again.
            if (!backpackReference.CanAddItem(item.Item, item.GetAmount()))
            {
                return;
            }

            backpackReference.AddItem(item.Item, item.GetAmount());
            backpackReference.RefreshValidItemsForEnchantment();

            MonoSingleton<SoundManager>.Instance.PlaySingle(item.Item.inventorySound);

            RemoveItem(item);
        }

        public void OnEnchantClick()
        {
            ConfirmEnchantItem(itemSlot.Item);
        }

        private ForgeModel CreateForgeModel(ItemList list)
        {
            string map = MonoSingleton<GamebookManager>.Instance.GetPlayerMapLocation();
            // Any map other than feathered_lands gets a plain ForgeModel. On feathered_lands a
            // ForgeDunpalaModel is built, and SetupView then shows "Forge Item" and "FORGE"
            // instead of "Enchant Item" and "ENCHANT".
            if(!map.Equals("feathered_lands"))
            {
                return new ForgeModel(list);
            }
            return new ForgeDunpalaModel(list);
        }

        private void SetupView()
        {
            string action = (forgeModel is ForgeDunpalaModel) ? "Forge" : "Enchant";
            title.text = action + " Item";
            enchantBtn.GetComponentInChildren<Text>().text = action.ToUpper();
            enchantJoystickLabel.text = action.ToUpper();
            vfx.GetComponent<ParticleSystem>().Stop();
        }

        private IEnumerator BeginEnchantItem()
        {
            // The flag is set first, so Update blocks further Y presses for the whole coroutine,
            // including the 0.2 s wait.
            isEnchanting = true;

            MonoSingleton<SoundManager>.Instance.PlaySingle("Coins");

            if (MonoSingleton<GamebookManager>.Instance.character.money >= forgeModel.Price)
            {
                MonoSingleton<GamebookManager>.Instance.AlterMoney(-forgeModel.Price, CurrencyType.Shards);
            }

            yield return new WaitForSeconds(0.2f); // Wait for sound ricochet...
            vfx.GetComponent<ParticleSystem>().Play();
            MonoSingleton<SoundManager>.Instance.PlaySingle("Defence");

            EnchantItem(itemSlot.Item); // Place new enchanted item inside backpack
            // The source item leaves the slot only after the result has been handed to the
            // backpack.
            RemoveItem(itemSlot);

            isEnchanting = false;
        }

        private void EnchantItem(Item item)
        {
            ItemEquipable enchantedItem; // Out parameter

            // The backpack changes only when the model reports success. A null result means the
            // item is consumed with nothing returned, and a result that does not fit in the
            // backpack is not added.
            if (forgeModel.EnchantItem(item as ItemEquipable, out enchantedItem))
            {
                if (enchantedItem == null)
                {
                    // Delete item
                    return;
                }

                if (!backpackReference.CanAddItem(enchantedItem, 1))
                {
                    return;
                }

                backpackReference.AddItem(enchantedItem, 1);
                backpackReference.RefreshValidItemsForEnchantment();
            }
        }

        private void Validate(Item item)
        {
            IsItemPriceOutOfRange(item);
        }

        private void IsItemPriceOutOfRange(Item item)
        {
            // Throws instead of returning a flag, so that ConfirmEnchantItem can turn the failure
            // into a modal that shows the price.
            if (MonoSingleton<GamebookManager>.Instance.character.GetMoney(CurrencyType.Shards) < forgeModel.Price)
            {
                throw new InvalidPurchaseException("Vous ne pouvez pas vous permettre ce service. Coût : <size=30> " + TextHelper.EchoMoney(forgeModel.Price) + " </size> pièces");
            }
        }

        private void ConfirmEnchantItem(Item item)
        {
            try
            {
                Validate(item);
                // Only an affordable price reaches this confirmation, and the coroutine starts
                // only if the player accepts it.
                var message = "Êtes-vous sûr de vouloir poursuivre avec cet article ?\nCoût : <size=30> " + TextHelper.EchoMoney(forgeModel.Price) + " </size> pièces";
                ModalController.Instance.Choice(
                        message, 
                        () => 
                        {
                            StartCoroutine(BeginEnchantItem ());
                        }, null
                    );
            }
            catch(InvalidPurchaseException e)
            {
                // The exception message is shown with a callback that does nothing.
                ModalController.Instance.Choice(
                    e.Message, 
                    delegate(){}
                    );
            }
        }

        private void OnContextMenuHide(ItemSlotView item)
        {
            if (!isVisible)
            {
                return;
            }

            // Gives UI focus back to this dialogue after the context menu closes, but only while
            // the dialogue is visible.
            SelectUI();
        }
    }
}
