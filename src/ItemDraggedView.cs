using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    /// <summary>
    /// The item held by the pointer between picking it up from a slot and dropping it into another (one per scene canvas,
    /// made by InventoryController). While dragged the item is in no slot: StopDrag without placing it lets it go.
    /// </summary>
    public class ItemDraggedView : MonoBehaviour
    {
        [SerializeField] Image icon;
        [SerializeField] Text amountText;

        public Item item;
        public int amount;

        public bool IsDragged { get; private set; }

        void Awake()
        {
            RefreshView();
        }

        public void SetItemDraggable(Item item, int amount)
        {
            this.item = item;
            this.amount = amount;
            if (icon != null && item != null)
            {
                icon.overrideSprite = item.icon;
            }
        }

        public void StartDrag()
        {
            IsDragged = true;
            transform.position = Input.mousePosition;
            transform.SetAsLastSibling();
            RefreshView();
        }

        public void StopDrag()
        {
            IsDragged = false;
            item = null;
            amount = 0;
            RefreshView();
        }

        void Update()
        {
            if (!IsDragged)
            {
                return;
            }

            transform.position = Input.mousePosition;
            RefreshView();
        }

        void RefreshView()
        {
            if (icon != null)
            {
                icon.enabled = IsDragged;
            }

            if (amountText != null)
            {
                amountText.enabled = IsDragged && amount > 1;
                amountText.text = amount.ToString();
            }
        }
    }
}
