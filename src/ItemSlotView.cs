/*
 * Shows one inventory slot and turns pointer, drag and selection events into moves of one dragged
 * item that all slots share. Clicks, drag starts and drops all go through OnSlotClick, which tops
 * up a matching stack or swaps the slot's content with the dragged item. SetAmount keeps the
 * count, Item and stack text in step. The public actions tell owners about placement, removal,
 * right clicks and Ctrl clicks.
 */
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;
using LorroRa.Story.UI;

namespace LorroRa
{
	public class ItemSlotView : MonoBehaviour,
		IPointerClickHandler,
		IPointerUpHandler,
		IPointerDownHandler,
		IBeginDragHandler,
		IDropHandler,
		IEndDragHandler,
		IPointerEnterHandler,
		IPointerExitHandler,
		IDragHandler,
		IScrollHandler
	{
		public Item Item { get; private set; }

		[SerializeField]
		ItemSlotIcon itemIcon;
		[SerializeField]
		ItemSlotItemBorder borderType;
		[SerializeField]
		ItemSlotOverlay itemSlotOverlay;
		[SerializeField]
		ItemSlotStacks amountText;
		TooltipHelper tooltipHelper;
		int amount;
		[SerializeField]
		protected ItemSlotHighlight itemSlotHighlight;
		[SerializeField]
		protected ItemSlotSelect itemSlotSelect;
		[SerializeField]
		private ItemSlotDisabled itemSlotDisabled;
		/// <summary>
		/// The one dragged item from InventoryController, shared by every slot, so a pick-up in one
		/// slot and a drop in another act on the same object.
		/// </summary>
		protected ItemDraggedView UIItem;
		public Action<ItemSlotView> OnRemoveItemFromSlot;
		public Action<ItemSlotView> OnPlaceItemIntoSlot;
		public Action<ItemSlotView> OnItemRightClick;
		public Action<ItemSlotView> OnItemControlClick;
		/// <summary>
		/// Seconds since the current press began, or -1 while no press is held; Update only
		/// advances it when it is zero or above.
		/// </summary>
		float touchBeganTimer = -1f;
		float waitTimeToRemoveLongTap = 0.2f;
		float removeLongTapDelay = 0f;
		public bool IsLongTouch { get; private set; } = false;
		protected bool isSelected;

		protected virtual void Awake()
		{
			// These lookups replace any references set in the Inspector with components on this
			// same GameObject.
			itemIcon = GetComponent<ItemSlotIcon>();
			amountText = GetComponent<ItemSlotStacks>();
			borderType = GetComponent<ItemSlotItemBorder>();
			itemSlotOverlay = GetComponent<ItemSlotOverlay>();
			itemSlotHighlight = GetComponent<ItemSlotHighlight>();
			itemSlotDisabled = GetComponent<ItemSlotDisabled>();
			itemSlotSelect = GetComponent<ItemSlotSelect>();
			tooltipHelper = GetComponent<TooltipHelper>();
		}

		protected virtual void OnEnable()
		{
			if (itemSlotSelect == null)
			{
				return;
			}

			itemSlotSelect.UISelectable.OnSelected += OnSelect;
			itemSlotSelect.UISelectable.OnDeselected += OnDeselect;
		}

		protected virtual void OnDisable()
		{
			if (itemSlotSelect == null)
			{
				return;
			}

			itemSlotSelect.UISelectable.OnSelected -= OnSelect;
			itemSlotSelect.UISelectable.OnDeselected -= OnDeselect;
			if (isSelected)
			{
				isSelected = false;
			}
		}

		protected virtual void Start()
		{
			UIItem = InventoryController.Instance.draggedItem;
			itemSlotOverlay.SetVisible(false);
			if (itemSlotSelect != null)
			{
				itemSlotSelect.enabled = SettingsManager.Instance.IsJoystickActive();
			}
		}

		/// <summary>
		/// Order matters: Item is set before SetAmount, because SetAmount shows the stack number
		/// only while Item is non-null and clears Item when the amount is zero.
		/// </summary>
		public void PlaceItemIntoSlot(Item item, int amount = 1)
		{
			Item = item;
			SetAmount(amount);
			UpdateItemIcons(item.icon, item.rarity);
			SetItemIconVisible(false);
			OnPlaceItemIntoSlot?.Invoke(this);
		}

		public virtual void RemoveItemFromSlot()
		{
			// Listeners run before the fields are cleared, so they can still read Item and the
			// amount being removed.
			OnRemoveItemFromSlot?.Invoke(this);

			Item = null;
			SetAmount(0);
			SetItemIconVisible(true);
			SetDisabled(false);
		}

		public UISelectable GetUISelectable()
		{
			return itemSlotSelect.UISelectable;
		}

		void UpdateItemIcons(Sprite icon, FrameType frame)
		{
			this.itemIcon.SetImage(icon);
			this.borderType.SetImageByFrameType(frame);
		}

		protected virtual void OnSlotClick()
		{
			if (SlotIsDisabled())
			{
				return;
			}

			// Captured before any change so the slot's previous content can be handed to the
			// dragged item after the new one is placed.
			Item cachedItem = Item;
			int cachedAmount = amount;

			if (UIItem.IsDragged)
			{
				if (!CanReceiveItem(UIItem.item))
				{
					return;
				}

				// Draggeditem can be (partially) stacked into slot.
				if (CanAddPartialStack(UIItem.item))
				{
					SoundManager.Instance.PlaySingle(UIItem.item.inventorySound);
					AddStacks();
					return;
				}
			}

			// Draggeditem cannot be directly stacked into slot. Remove item if present in slot.
			if (!SlotIsEmpty())
			{
				if (UIItem.IsDragged && !CanReceiveItem(UIItem.item))
				{
					return;
				}
				RemoveItemFromSlot();
			}

			// If draggeditem is active, place it into the slot.
			if (UIItem.IsDragged)
			{
				if (!CanReceiveItem(UIItem.item))
				{
					return;
				}
				SoundManager.Instance.PlaySingle(UIItem.item.inventorySound);
				PlaceItemIntoSlot(UIItem.item, UIItem.amount);
				UIItem.StopDrag();
			}

			// If item was present in slot, make it draggable.
			if (cachedItem != null)
			{
				// Completes a swap: if the slot held a sword and a potion was dragged in, the
				// potion is now placed and the sword becomes dragged; with nothing dragged this
				// just picks the item up.
				SoundManager.Instance.PlayBtnClick();
				UIItem.SetItemDraggable(cachedItem, cachedAmount);
				UIItem.StartDrag();
			}
		}

		void AddStacks()
		{
			int stackedTotal = amount;
			// Moves as much as fits: with a maximum of 10, 7 in the slot and 5 dragged, 3 move,
			// leaving 10 here and 2 dragged; with 2 dragged, both move and the drag stops.
			int stackAmount = Mathf.Min(this.Item.maximumStacks - amount, UIItem.amount);
			amount += stackAmount;
			SetAmount(stackedTotal + stackAmount);
			UIItem.amount -= stackAmount;

			if (UIItem.amount <= 0)
			{
				UIItem.StopDrag();
			}
		}

		public int GetAmount()
		{
			return amount;
		}

		public void SetAmount(int value)
		{
			amount = value;

			// Negative values clamp to zero, and zero empties the slot's Item without touching the
			// icon.
			if (amount < 0)
			{
				amount = 0;
			}
			if (amount == 0 && this.Item != null)
			{
				this.Item = null;
			}

			if (amountText != null)
			{
				amountText.GetText().enabled = (this.Item != null && amount > 1);
				if (amountText.enabled)
				{
					amountText.SetText(amount.ToString());
				}
			}
		}

		public virtual bool CanAddFullStack(Item item, int amount = 1)
		{
			// Requires the same id and room for the whole amount: 8 held plus 2 fits a maximum of
			// 10, 8 plus 3 does not.
			return this.Item != null && this.Item.id == item.id && this.amount + amount <= item.maximumStacks;
		}

		public virtual bool CanAddPartialStack(Item item)
		{
			return this.Item != null && this.Item.id == item.id && amount < item.maximumStacks;
		}

		public virtual bool CanReceiveItem(Item item)
		{
			if (item == null)
			{
				return false;
			}
			return item.type != ItemType.Cargo;
		}

		protected virtual void OnSlotRightClick()
		{
			if (SlotIsEmpty() == true)
			{
				return;
			}
			OnItemRightClick?.Invoke(this);
		}

		public bool SlotIsEmpty()
		{
			// Empty needs both a hidden icon and no Item, so a slot emptied by SetAmount(0) whose
			// icon is still shown is not empty.
			return itemIcon.IsVisible() == false && Item == null;
		}

		void SetItemIconVisible(bool isEmpty)
		{
			// The parameter is inverted: passing false shows the icon, as PlaceItemIntoSlot does.
			this.itemIcon.SetVisible(!isEmpty);
		}

		public void SetDisabled(bool isDisabled)
		{
			this.itemSlotDisabled.SetVisible(isDisabled);
		}

		public bool SlotIsDisabled()
		{
			return this.itemSlotDisabled.IsVisible();
		}

		public void SetSelectable(bool isSelectable)
		{
			this.itemSlotSelect.UISelectable.gameObject.SetActive(isSelectable);
		}

		public void HighlightSlotAcceptItem()
		{
			this.itemSlotHighlight.SetHighlight(HighlightColor.Blue);
			this.itemSlotHighlight.SetVisible(true);
		}

		public void DeHighlightSlot()
		{
			this.itemSlotHighlight.SetVisible(false);
		}

		public virtual void OnDrop(PointerEventData eventData)
		{
			OnSlotClick();
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			// A release after a long press is treated as a right click whatever button was
			// reported.
			if (IsLongTouch == true)
			{
				OnSlotRightClick();
				return;
			}

			if (eventData.button == PointerEventData.InputButton.Right)
			{
				OnSlotRightClick();
			}
			else if (eventData.button == PointerEventData.InputButton.Left)
			{
				if (Input.GetKey(KeyCode.LeftControl) && !SlotIsDisabled())
				{
					OnItemControlClick?.Invoke(this);
				} else
				{
					OnSlotClick();
				}
			}
		}

		protected virtual void Update()
		{
			if (touchBeganTimer >= 0f)
			{
				touchBeganTimer += Time.deltaTime;
			}

			// Keeps IsLongTouch true for waitTimeToRemoveLongTap seconds after release, then
			// resets both it and its delay counter.
			if (IsLongTouch)
			{
				removeLongTapDelay += Time.deltaTime;
				if (removeLongTapDelay < waitTimeToRemoveLongTap)
				{
					return;
				}
				IsLongTouch = false;
				removeLongTapDelay = 0f;
			}
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left)
			{
				OnSlotClick();
			}
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			itemSlotOverlay.SetVisible(true);
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			itemSlotOverlay.SetVisible(false);
		}

		public void OnEndDrag(PointerEventData eventData)
		{
		}

		public void OnDrag(PointerEventData eventData)
		{
		}

		public void OnScroll(PointerEventData eventData)
		{
			// Handling scroll here stops the event at this slot, so it is passed on to the nearest
			// ScrollRect above.
			if (GetComponentInParent<ScrollRect>() != null)
			{
				GetComponentInParent<ScrollRect>().OnScroll(eventData);
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			// Unity sends pointer-up before the click, so a press held 0.5 s or more sets
			// IsLongTouch in time for OnPointerClick to read it.
			if (touchBeganTimer >= 0.5f)
			{
				IsLongTouch = true;
			}
			touchBeganTimer = -1f;
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			touchBeganTimer = 0f;
		}

		public void OnSelect(GameObject gameObject)
		{
			tooltipHelper.OnSelect(null);
			isSelected = true;
		}

		public void OnDeselect(GameObject gameObject)
		{
			tooltipHelper.OnDeselect(null);
			isSelected = false;
		}

		public void ForceClearPointerHighlight()
		{
			if (itemSlotOverlay != null)
			{
				itemSlotOverlay.SetVisible(false);
			}
		}
	}
}
