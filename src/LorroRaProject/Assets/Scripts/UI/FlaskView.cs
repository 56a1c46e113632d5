/*
 * A dialogue that pairs a working copy of the player's backpack with the flask inventory. Show
 * copies the main backpack data from InventoryController into the local FlaskBackpackView and
 * greys out container items. Edits made on this screen stay in that copy until
 * SyncBackpackInventoryFileData writes them back. That happens on Hide, on AutomaticHide, and on
 * F5 or F9 while the dialogue is visible and no stacked dialogue is open on top. Focus goes to the
 * first flask slot and is restored after a context menu closes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    public class FlaskView : DialogueView
    {
        public FlaskInventoryView flaskInventory;
        private FlaskBackpackView backpack;
        private GamebookManager gm;

        protected override void Awake()
        {
            base.Awake();
            backpack = GetComponent<FlaskBackpackView>();
            gm = MonoSingleton<GamebookManager>.Instance;
        }

        private void Start()
        {

        }

        protected override void OnEnable()
        {
            base.OnEnable();
            InventoryController.Instance.contextMenu.OnHidden += OnContextMenuHide;
        }

        protected override void OnDisable()
        {
            InventoryController.Instance.contextMenu.OnHidden -= OnContextMenuHide;
        }

        protected override void Update()
        {
            base.Update();
            
            if (!isVisible)
                return;
            if (UIController.IsStackedDialogueVisible())
                return;

            // Both keys run the same sync, so the main backpack holds this screen's changes at
            // that moment.
            if (Input.GetKeyDown(KeyCode.F5))
            {
                SyncBackpackInventoryFileData();
            }
            else if (Input.GetKeyDown(KeyCode.F9))
            {
                SyncBackpackInventoryFileData();
            }
        }

        void SyncBackpackInventoryFileData()
        {
            InventoryController.Instance.backpack.UpdateInventory(backpack.GetInventoryData());
        }

        public override void Show()
        {
            base.Show();
            // The copy must be loaded before RefreshValidItemsForTransfer, which reads the slots
            // just filled.
            backpack.UpdateInventory(InventoryController.Instance.backpack.GetInventoryData());
            backpack.RefreshValidItemsForTransfer();
            // Requires at least one flask slot, since index 0 is read directly; selection then
            // happens after a 0.4 second delay.
            SetDefaultSelectUI(GetFlaskInventory().InventorySlots[0].GetUISelectable().gameObject);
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

        /// <summary>
        /// Returns the serialized FlaskInventoryView through its base type.
        /// </summary>
        public StashInventoryView GetFlaskInventory()
        {
            return flaskInventory;
        }

        protected override void OnSelect(GameObject gameObject)
        {
            base.OnSelect(gameObject);
            if (!isVisible)
                return;
            
            SetFallbackSelectUI(gameObject);
        }

        private void OnContextMenuHide(ItemSlotView item)
        {
            if (!isVisible)
                return;

            // Focus returns to the UI after a context menu closes, but only while this dialogue is
            // visible.
            SelectUI();
        }
    }
}
