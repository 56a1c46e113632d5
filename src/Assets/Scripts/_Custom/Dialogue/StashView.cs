/*
 * Runs the stash screen: three stash inventories switched by tabs, money totals, deposit and
 * withdraw, and buying the second and third tabs. The active inventory is the one whose
 * CanvasGroup alpha is 1, which SetStashInventoryActive sets. The stash backpack is copied from
 * InventoryController's backpack on Show and written back on Hide, AutomaticHide and F5 or F9.
 * Each purchase unlocks the first additional stash not yet owned, clears it and refreshes the tab
 * buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LorroRa.Helpers;

namespace LorroRa
{
    public class StashView : DialogueView
    {
        public Text moneyValue;
        public Text characterMoneyValue;
        public Button depositBtn;
        public Button withdrawBtn;
        public Button addStashTabBtn;
        public List<Button> stashTabs;
        public List<StashInventoryView> stashInventories;

        StashBackpackView backpack;
        GamebookManager gm;
        protected override void Awake()
        {
            base.Awake();
            backpack = GetComponent<StashBackpackView>();
            gm = MonoSingleton<GamebookManager>.Instance;
        }
        /// <summary>
        /// Starts on inventory 0 with tab 0 disabled as the current tab, then shows the add button
        /// and the tabs from the owned stashes.
        /// </summary>
        void Start()
        {
            SetStashInventoryActive(0);
            SetDefaultTabActive();
            SetAddStashBtnVisible();
            ActivatePurchasedTabs();
        }
        protected override void OnEnable()
        {
            base.OnEnable();
            InventoryController.Instance.contextMenu.OnHidden += OnContextMenuHide;
            StoryController.Instance.moneyTransferView.OnDialogueHidden += OnModalDialogueHide;
        }
        protected override void OnDisable()
        {
            InventoryController.Instance.contextMenu.OnHidden -= OnContextMenuHide;
            StoryController.Instance.moneyTransferView.OnDialogueHidden -= OnModalDialogueHide;
        }
        /// <summary>
        /// The keys and buttons are handled only while this view is visible and no stacked dialogue
        /// covers it.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            if (isVisible == false) return;
            if (UIController.IsStackedDialogueVisible() == true) return;

            if (Input.GetKeyDown(KeyCode.F5))
            {
                // F5 and F9 both take the same path as hiding: the stash backpack's data is
                // written back to InventoryController's backpack.
                SyncBackpackInventoryFileData();
            }
            else if (Input.GetKeyDown(KeyCode.F9))
            {
                SyncBackpackInventoryFileData();
            }
            else if (InputManager.GetButtonDown("JoystickX"))
            {
                OnDepositBtnClick();
            }
            else if (InputManager.GetButtonDown("JoystickY"))
            {
                OnWithdrawBtnClick();
            }
        }

        void SyncBackpackInventoryFileData()
        {
            InventoryController.Instance.backpack.UpdateInventory(backpack.GetInventoryData());
        }

        /// <summary>
        /// The add button stays visible until the second additional stash is owned.
        /// </summary>
        void SetAddStashBtnVisible()
        {
            addStashTabBtn.gameObject.SetActive(!gm.HasAdditionalStash(2));
        }
        /// <summary>
        /// Expects at least three entries in stashTabs. Tabs 1 and 2 are shown only if the matching
        /// additional stash is owned; tab 0 is never hidden.
        /// </summary>
        void ActivatePurchasedTabs()
        {
            for (int i = 1; i < 3; i++)
            {
                stashTabs[i].gameObject.SetActive(false);
                if (MonoSingleton<GamebookManager>.Instance.HasAdditionalStash(i))
                {
                    stashTabs[i].gameObject.SetActive(true);
                }
            }
        }
        public override void Show()
        {
            base.Show();
            // atp stash could have changed 0→1 / 1→2
            ActivatePurchasedTabs();
            moneyValue.text = MonoSingleton<GamebookManager>.Instance.character.stash_money.EchoMoney();
            characterMoneyValue.text = MonoSingleton<GamebookManager>.Instance.character.money.EchoMoney();
            // Copies the player's backpack into this screen's backpack so both start out the same;
            // Hide writes it back.
            backpack.UpdateInventory(InventoryController.Instance.backpack.GetInventoryData());

            // Focus goes to the first slot of the active stash after 0.4 s; the active stash needs
            // at least one slot.
            SetDefaultSelectUI(GetActiveStash().InventorySlots[0].GetUISelectable().gameObject);
            StartCoroutine(SelectUIDelayed(0.4f));
        }
        public override void Hide()
        {
            base.Hide();
            SyncBackpackInventoryFileData();
        }

        public override void AutomaticHide()
        {
            base.AutomaticHide();
            SyncBackpackInventoryFileData();
        }

        public List<StashInventoryView> GetStashAll()
        {
            return stashInventories;
        }

        /// <summary>
        /// Returns the first inventory with alpha exactly 1, or inventory 0 if none has it.
        /// </summary>
        public StashInventoryView GetActiveStash()
        {
            for (int i = 0; i < stashInventories.Count; i++)
            {
                if (stashInventories[i].GetComponent<CanvasGroup>().alpha == 1)
                {
                    return stashInventories[i];
                }

            }
            return stashInventories[0];
        }

        /// <summary>
        /// The click sound plays before the zero-balance check, so it also plays when the deposit
        /// is refused.
        /// </summary>
        public void OnDepositBtnClick()
        {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();

            if (MonoSingleton<GamebookManager>.Instance.character.money == 0)
            {
                ModalController.Instance.Choice("Vous ne pouvez pas effectuer de dépôt car vous n'avez plus de piéces !");
                return;
            }

            StoryController.Instance.OnDeposit();

        }
        /// <summary>
        /// Same pattern as deposit, but checks the stash balance.
        /// </summary>
        public void OnWithdrawBtnClick()
        {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();

            if (MonoSingleton<GamebookManager>.Instance.character.stash_money == 0)
            {
                ModalController.Instance.Choice("Vous ne trouvez AUCUNE piéce dans votre coffre. Peut-être la prochaine fois !");
                return;
            }

            StoryController.Instance.OnWithdraw();

        }

        /// <summary>
        /// The tab is focused after a 0.01 s delay and also becomes the fallback selection.
        /// </summary>
        public void OnTabButtonClick(int index)
        {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            SetStashInventoryActive(index);
            StartCoroutine(SetStashTabSelectedDelayed(index));
        }
        /// <summary>
        /// Enables every tab, then disables the clicked one to mark it as current.
        /// </summary>
        public void OnTabButtonClickSetActive(GameObject self)
        {
            for (int i = 0; i < stashTabs.Count; i++)
            {
                stashTabs[i].interactable = true;
            }
            self.GetComponent<Button>().interactable = false;
        }

        /// <summary>
        /// Loops over stashTabs.Count but indexes stashInventories, so it needs at least as many
        /// inventories as tabs; hidden inventories only get alpha 0 and stay active.
        /// </summary>
        void SetStashInventoryActive(int index)
        {
            for (int i = 0; i < stashTabs.Count; i++)
            {
                stashInventories[i].GetComponent<CanvasGroup>().alpha = 0;
            }
            stashInventories[index].GetComponent<CanvasGroup>().alpha = 1;

        }

        IEnumerator SetStashTabSelectedDelayed(int index)
        {
            yield return new WaitForSeconds(0.01f);

            SetFallbackSelectUI(stashTabs[index].gameObject);
            SelectUI();
        }

        public void SetDefaultTabActive()
        {
            int index = 0;

            // Set all tabs interactable else the 0th tab would be active
            for (int i = 0; i < stashTabs.Count; i++)
            {
                stashTabs[i].interactable = true;
            }

            stashTabs[index].GetComponent<Button>().interactable = false;
        }

        /// <summary>
        /// Cost of one extra stash tab; it is used both in the messages and in the checks.
        /// </summary>
        int Price = 2000;
        public void OnAddStashTabButtonClick()
        {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            ConfirmBuyStashTab();
        }
        private void Validate()
        {
            IsItemPriceOutOfRange();
        }

        /// <summary>
        /// Throws InvalidPurchaseException when the character's Shards are below Price;
        /// ConfirmBuyStashTab catches it and shows its message.
        /// </summary>
        void IsItemPriceOutOfRange()
        {
            if (gm.character.GetMoney(CurrencyType.Shards) < Price)
            {
                throw new InvalidPurchaseException(
                "Vous ne pouvez pas vous permettre un nouvel onglet dans votre coffre. Coût : <size=30> "
                 + Price.EchoMoney() + " </size> Pièces");
            }
        }

        /// <summary>
        /// If Validate throws, the confirmation is never shown and only the message dialog appears;
        /// BuyStashTab runs only when the player confirms.
        /// </summary>
        void ConfirmBuyStashTab()
        {
            try
            {
                Validate();
                var label = "Êtes-vous sûr de vouloir acheter un onglet de stockage supplémentaire ?\n"
                     + "Coût : <size=30> "
                     + Price.EchoMoney() + " </size> Pièces";

                ModalController.Instance.Choice(label, () =>
                {
                    BuyStashTab();

                }, null);
            }
            catch (InvalidPurchaseException e)
            {
                ModalController.Instance.Choice(e.Message, () =>
                {

                });
            }
        }
        void BuyStashTab()
        {
            MonoSingleton<SoundManager>.Instance.PlaySingle("Coins");


            // Checked again after confirmation, because the dialog could have been open while the
            // balance changed.
            if (gm.character.money < Price)
                return;

            gm.AlterMoney(-Price, CurrencyType.Shards);
            characterMoneyValue.text = MonoSingleton<GamebookManager>.Instance.character.money.EchoMoney();

            // Unlocks tab 1 first and then tab 2; the inventory is cleared before the stash is
            // marked as owned, so the new tab opens empty.
            if (gm.HasAdditionalStash(1) == false)
            {
                // null all inventory items for the first additional stash
                stashInventories[1].UnsetInventory();
                gm.SetAdditionalStash(1);
                ActivatePurchasedTabs();
            }
            else if (gm.HasAdditionalStash(2) == false)
            {
                // null all inventory items for the second additional stash
                stashInventories[2].UnsetInventory();

                gm.SetAdditionalStash(2);
                ActivatePurchasedTabs();
                // Once both additional stashes are owned, the buy button is hidden.
                addStashTabBtn.gameObject.SetActive(false);
            }

        }
        /// <summary>
        /// While the view is visible, each selected object becomes the fallback selection, so focus
        /// can come back to it later.
        /// </summary>
        protected override void OnSelect(GameObject gameObject)
        {
            base.OnSelect(gameObject);

            if (isVisible == false) return;
            SetFallbackSelectUI(gameObject);

        }

        /// <summary>
        /// Gives focus back to the selection after the item context menu closes.
        /// </summary>
        private void OnContextMenuHide(ItemSlotView item)
        {
            if (isVisible == false) return;
            SelectUI();
        }
    }
}
