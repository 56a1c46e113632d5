/*
 * Keeps a bag dialogue's backpack in step with the shared backpack held by InventoryController.
 * Show copies the controller's backpack data into this view's backpack. Hide, AutomaticHide and an
 * F5 or F9 press copy it back. On show, the first travellers bag slot becomes the default
 * selection, and the selection is applied after a delay. While the view is visible, each newly
 * selected object becomes the fallback selection. Closing the item context menu reselects through
 * SelectUI.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace LorroRa
{
    public class TravellersBagView : DialogueView
    {
        public TravellersBagInventoryView travellersBagInventory;

        private TravellersBagBackpackView backpack;

        private GamebookManager gm;

        override protected void Awake()
        {
            base.Awake();

            // backpack is a TravellersBagBackpackView on this same GameObject, and every sync goes
            // through it.
            backpack = GetComponent<TravellersBagBackpackView>();
            gm = GamebookManager.Instance;
        }

        private void Start()
        {
            
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // This subscription is paired with the removal in OnDisable, so OnContextMenuHide only
            // fires while this view is enabled.
            InventoryController.Instance.contextMenu.OnHidden += OnContextMenuHide;
        }

        protected override void OnDisable()
        {
            InventoryController.Instance.contextMenu.OnHidden -= OnContextMenuHide;
        }

        override protected void Update()
        {
            base.Update();

            if (!isVisible) return;
            // The keys are ignored while another dialogue is stacked on top.
            if (UIController.IsStackedDialogueVisible()) return;

            // F5 and F9 do the same thing here: each pushes the view's backpack data to the
            // controller and ends this frame's handling.
            if (Input.GetKeyDown(KeyCode.F5))
            {
                SyncBackpackInventoryFileData();
                return;
            }

            if (Input.GetKeyDown(KeyCode.F9))
            {
                SyncBackpackInventoryFileData();
                return;
            }
        }

        private void SyncBackpackInventoryFileData()
        {
            // This direction writes the view's backpack into the controller's backpack. Show reads
            // data the opposite way.
            InventoryController.Instance.backpack.UpdateInventory(backpack.GetInventoryData());
        }

        override public void Show()
        {
            base.Show();
            
            // The view is refilled from the controller before RefreshValidItemsForTransfer runs,
            // so the refresh works on current data.
            backpack.UpdateInventory(
                InventoryController.Instance.backpack.GetInventoryData()
            );

            backpack.RefreshValidItemsForTransfer();
            // This requires the travellers bag inventory to have at least one slot.
            SetDefaultSelectUI(GetTravellersBagInventory().InventorySlots[0].GetUISelectable().gameObject);
            StartCoroutine(SelectUIDelayed(0.4f));
        }

        
        override public void Hide()
        {
            base.Hide();

            SyncBackpackInventoryFileData();
        }


        override public void AutomaticHide()
        {
            base.AutomaticHide();
            SyncBackpackInventoryFileData();
        }

        public StashInventoryView GetTravellersBagInventory()
        {
            return travellersBagInventory;
        }

        protected override void OnSelect(GameObject gameObject)
        {
            base.OnSelect(gameObject);
            if (!isVisible) return;

            SetFallbackSelectUI(gameObject);
        }

        void OnContextMenuHide(ItemSlotView item)
        {
            if (!isVisible) return;
            SelectUI();
        }
    }
}
