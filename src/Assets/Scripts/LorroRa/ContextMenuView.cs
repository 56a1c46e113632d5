/*
 * A pop-up item menu shown beside an inventory slot. RefreshView positions it, and Show turns on
 * only the buttons that fit the item and the open screens (merchant, forge, stash, character
 * sheet, combat); when none apply it hides again. Visibility rests on the CanvasGroup alpha alone,
 * so the object stays active while hidden. Each button plays a click sound, raises its action with
 * the stored slot and then hides the menu. Clicks outside, dragging, menu hotkeys or a joystick
 * moving focus off every button also hide it.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace LorroRa {
	public class ContextMenuView : MonoBehaviour, IPointerExitHandler, IPointerEnterHandler
	{
		public Button drop;
		public Button sell;
		public Button equip;
		public Button unequip;
		public Button consume;
		public Button learn;
		public Button use;
		public Button enchant;
		public Button open;
		public Button transfer;
		 
		[HideInInspector]
		public ItemSlotView item;

		public Action<ItemSlotView> OnEquipItem;
		public Action<ItemSlotView> OnUnequipItem;
		public Action<ItemSlotView> OnConsumeItem;
		public Action<ItemSlotView> OnUseItem;
		public Action<ItemSlotView> OnDropItem;
		public Action<ItemSlotView> OnLearnItem;
		public Action<ItemSlotView> OnSellItem;
		public Action<ItemSlotView> OnEnchantItem;
		public Action<ItemSlotView> OnTransferItem;
		public Action<ItemSlotView> OnHidden;
		/// <summary>
		/// Holds true while the pointer is over the menu, which stops a mouse release there from
		/// closing it.
		/// </summary>
		private bool hasFocus;
		private CanvasGroup cg;
		private float offset = 15f;
		private float scaleFactor = 1f;
		private MerchantView merchant;
		private ForgeView forge;
		private CharacterSheetView character;
		private StashView stash;
		private ItemDraggedView draggedItem;
        /// <summary>
        /// Set when a CombatController exists; it switches off the equip, unequip, consume, learn
        /// and use buttons.
        /// </summary>
        private bool isCombat;

        private void Start()
        {
	        // Read once here; Init divides the position offset by it.
	        scaleFactor = CanvasPositionHelper.Instance.GetCanvasScaleFactor();
	        cg = GetComponent<CanvasGroup>();
			// When StoryController.Instance is null, merchant, forge and stash stay null and their
			// visibility checks return false, which hides enchant and transfer and leaves sell
			// only for cargo slots.
			if (StoryController.Instance != null)
			{
				if (StoryController.Instance.merchantView != null)
					merchant = StoryController.Instance.merchantView.GetComponent<MerchantView>();
				forge = StoryController.Instance.forgeView;
				stash = StoryController.Instance.stashView;
			}
			if (CombatController.Instance != null)
                isCombat = true;
			character = InventoryController.Instance.characterSheet;
			draggedItem = InventoryController.Instance.draggedItem;
			// The menu starts hidden, and because IsVisible reads this alpha, this also sets the
			// starting state.
			cg.alpha = 0f;
		}
		/// <summary>
		/// Watching each button's deselect lets joystick navigation away from the menu close it.
		/// </summary>
		private void OnEnable()
		{
			drop.GetComponent<UISelectable>().OnDeselected += OnButtonDeselect;
			sell.GetComponent<UISelectable>().OnDeselected += OnButtonDeselect;
			equip.GetComponent<UISelectable>().OnDeselected += OnButtonDeselect;
			unequip.GetComponent<UISelectable>().OnDeselected += OnButtonDeselect;
			consume.GetComponent<UISelectable>().OnDeselected += OnButtonDeselect;
			learn.GetComponent<UISelectable>().OnDeselected += OnButtonDeselect;
			use.GetComponent<UISelectable>().OnDeselected += OnButtonDeselect;
			enchant.GetComponent<UISelectable>().OnDeselected += OnButtonDeselect;
			open.GetComponent<UISelectable>().OnDeselected += OnButtonDeselect;
			transfer.GetComponent<UISelectable>().OnDeselected += OnButtonDeselect;
		}

		private void OnDisable()
		{
			drop.GetComponent<UISelectable>().OnDeselected -= OnButtonDeselect;
			sell.GetComponent<UISelectable>().OnDeselected -= OnButtonDeselect;
			equip.GetComponent<UISelectable>().OnDeselected -= OnButtonDeselect;
			unequip.GetComponent<UISelectable>().OnDeselected -= OnButtonDeselect;
			consume.GetComponent<UISelectable>().OnDeselected -= OnButtonDeselect;
			learn.GetComponent<UISelectable>().OnDeselected -= OnButtonDeselect;
			use.GetComponent<UISelectable>().OnDeselected -= OnButtonDeselect;
			enchant.GetComponent<UISelectable>().OnDeselected -= OnButtonDeselect;
			open.GetComponent<UISelectable>().OnDeselected -= OnButtonDeselect;
			transfer.GetComponent<UISelectable>().OnDeselected -= OnButtonDeselect;
		}

		private void Update()
		{
	        // While the pointer is outside the menu, starting a drag closes it, and so does a
	        // left-button release, unless that release ends a long touch on the slot.
	        if (IsVisible() && hasFocus == false)
	        {
				if (InventoryController.Instance.draggedItem.IsDragged)
				{
					Hide();
					return;
				}
				if (Input.GetMouseButtonUp(0) && item != null && item.IsLongTouch == false)
				{
					Hide();
					return;
				}
			}
			
			if (IsVisible())
			{
				// These keys close the menu even when the pointer is over it; Joystick1Button1
				// does the same for the pad.
				if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.Q) || 
					Input.GetKeyDown(KeyCode.J) || Input.GetKeyDown(KeyCode.P) || Input.GetKeyDown(KeyCode.H) || 
					Input.GetKeyDown(KeyCode.I) || Input.GetKeyDown(KeyCode.C) || Input.GetKeyDown(KeyCode.N) || 
					Input.GetKeyDown(KeyCode.Joystick1Button1))
					Hide();
			}
		}
		public void RefreshView(ItemSlotView item)
		{
			// Anchors the menu at the slot's world position.
			Init(item, item.GetComponent<RectTransform>().position);
			Show();
		}
		
		private void OnButtonDeselect(GameObject gameObject)
		{
			if (SettingsManager.Instance.IsJoystickActive() == false)
				return;
			// Waiting one fixed update lets the EventSystem finish moving the selection before the
			// check reads it.
			StartCoroutine(OnButtonDeselectDelayed());
		}
		
		private IEnumerator OnButtonDeselectDelayed()
		{
			yield return new WaitForFixedUpdate();
			var selectedUI = EventSystem.current.currentSelectedGameObject;
			// With no selection, or a selection that is none of the ten buttons, focus has left
			// the menu and it hides; moving between its own buttons keeps it open.
			if (selectedUI == null)
			{
				Hide();
				yield break;
			}

			if (selectedUI.Equals(sell.gameObject) == false
				&& selectedUI.Equals(equip.gameObject) == false
				&& selectedUI.Equals(unequip.gameObject) == false
				&& selectedUI.Equals(consume.gameObject) == false
				&& selectedUI.Equals(learn.gameObject) == false
				&& selectedUI.Equals(use.gameObject) == false
				&& selectedUI.Equals(enchant.gameObject) == false
				&& selectedUI.Equals(open.gameObject) == false
				&& selectedUI.Equals(drop.gameObject) == false
				&& selectedUI.Equals(transfer.gameObject) == false)
			{
				Hide();
				yield break;
			}
		}
		private void Init(ItemSlotView item, Vector3 position)
		{
			this.item = item;

			float factor = InventoryController.Instance.canvas.scaleFactor;
			// With offset 15, canvas factor 2 and a cached scaleFactor of 2, the menu sits 15 left
			// and 15 up from the slot; if the canvas factor became 3 after Start, the shift would
			// grow to 22.5.
			Vector3 vector = new Vector3(-1 * offset * factor, 1 * offset * factor); 
			base.transform.GetComponent<RectTransform>().position = position + vector / scaleFactor;
		}
		private void Show()
		{
			// Sell shows for items the merchant accepts or for any cargo slot. The character-sheet
			// actions need the sheet open, no combat, and the item outside an equipment slot; in
			// an equipment slot only unequip applies and drop is hidden.
			sell.gameObject.SetActive(IsMerchantVisible() || IsCargoVisible());
			equip.gameObject.SetActive(IsEquippable() && IsCharacterSheetVisible() == true && !isCombat && IsUnequippable() == false );
			unequip.gameObject.SetActive(IsUnequippable() &&  IsCharacterSheetVisible() == true && !isCombat);
			consume.gameObject.SetActive(IsConsumable() &&  IsCharacterSheetVisible() == true && !isCombat && IsUnequippable() == false );
			learn.gameObject.SetActive(IsTeachable() && IsCharacterSheetVisible() == true && !isCombat && IsUnequippable() == false );
			use.gameObject.SetActive(IsUsable() && IsCharacterSheetVisible() == true && !isCombat && IsUnequippable() == false );
			enchant.gameObject.SetActive(IsForgeVisible());
			open.gameObject.SetActive(IsCursed());
			drop.gameObject.SetActive(IsUnequippable() == false);
			transfer.gameObject.SetActive(IsStashVisible());
			
			// With no usable button the menu hides at once, and OnHidden fires even though the
			// menu never appeared.
			if (sell.gameObject.activeSelf == false && equip.gameObject.activeSelf == false
				&& unequip.gameObject.activeSelf == false && consume.gameObject.activeSelf == false
				&& learn.gameObject.activeSelf == false && use.gameObject.activeSelf == false
				&& enchant.gameObject.activeSelf == false && open.gameObject.activeSelf == false
				&& drop.gameObject.activeSelf == false && transfer.gameObject.activeSelf == false)
			{
				Hide();
				return;
			}
			cg.alpha = 1f;
			if (StoryController.Instance != null)
				StoryController.Instance.Hint("hint_inventory_equipment", 0.6f);
			
			// As the last sibling, the menu draws above the other children of its parent.
			base.gameObject.transform.SetAsLastSibling();
			InventoryController.Instance.UIController.SetSelectedUI(GetFirstActive());
		}

		/// <summary>
		/// Picks the first selection in a fixed order, with transfer ahead of drop; Show calls it
		/// only after at least one button is active, so there it always returns a button.
		/// </summary>
		private GameObject GetFirstActive()
		{
			if (sell.gameObject.activeSelf)
				return sell.gameObject;			
			if (equip.gameObject.activeSelf)
				return equip.gameObject;			
			if (unequip.gameObject.activeSelf)
				return unequip.gameObject;			
			if (consume.gameObject.activeSelf)
				return consume.gameObject;			
			if (learn.gameObject.activeSelf)
				return learn.gameObject;			
			if (use.gameObject.activeSelf)
				return use.gameObject;			
			if (enchant.gameObject.activeSelf)
				return enchant.gameObject;			
			if (open.gameObject.activeSelf)
				return open.gameObject;			
			if (transfer.gameObject.activeSelf)
				return transfer.gameObject;			
			if (drop.gameObject.activeSelf)
				return drop.gameObject;
			return null;
		}

		private bool IsStashVisible()
		{
			if (stash == null)
				return false;
			return stash.isVisible;
		}
		private bool IsMerchantVisible()
		{
			if (merchant == null)
                return false;

			// Sell needs the merchant dialogue to be visible and the shop to accept this item.
			return merchant.GetComponent<MerchantDialogueView>().isVisible && merchant.shopModel.IsItemForSale(item.Item);
        }
		private bool IsForgeVisible()
		{
			if (forge == null)
                return false;
				
			// Enchant needs the forge to be open and the forge model to accept one unit of the
			// item.
			return forge.isVisible && forge.GetForgeModel().CanAddItem(item.Item, 1);
        }
		private bool IsCargoVisible()
		{
			return item is ShipCargoSlotView;
		}
		private bool IsCharacterSheetVisible()
		{
			return character != null && character.isVisible;
		}
		private bool IsEquippable()
		{
			return item.Item is ItemEquipable;
		}
		private bool IsUnequippable()
		{
			// An equipable item counts as unequippable only when its slot is an equipment slot;
			// the same item in the backpack counts as equippable instead.
			return item.Item is ItemEquipable && item is EquipmentSlotView; 
		}
		public bool IsConsumable()
		{
			return item.Item is IConsumable;
		}
		public bool IsUsable()
		{
			// Curses are left out here and get the open button instead.
			return item.Item is IUsable && (item.Item is ItemCurse == false);
		}
		public bool IsTeachable()
		{
			return item.Item is ItemSkill;
		}
		public bool IsCursed()
		{
			return item.Item is ItemCurse;
		}
		public bool IsVisible()
		{
			// Exact comparison holds because this class only ever sets alpha to 0 or 1.
			if (cg.alpha != 1f)
			{
				return false;
			}

			return true;
		}
		public void Hide()
		{
			// OnHidden receives the slot still stored in item, because Hide does not clear it.
			OnHidden?.Invoke(item);
			cg.alpha = 0f;
		}
		public void OnPointerExit(PointerEventData eventData)
		{
			hasFocus = false;
		}
		public void OnPointerEnter(PointerEventData eventData)
		{
			hasFocus = true;
		}
		public void OnSellItemClick()
		{
			MonoSingleton<SoundManager>.Instance.PlayBtnClick();
			OnSellItem?.Invoke(this.item);
			Hide();
		}
		public void OnDropItemClick()
		{
			MonoSingleton<SoundManager>.Instance.PlayBtnClick();
			OnDropItem?.Invoke(this.item);
			Hide();
		}
		public void OnEquipItemClick()
		{
			MonoSingleton<SoundManager>.Instance.PlayBtnClick();
			OnEquipItem?.Invoke(this.item);
			Hide();
		}
		public void OnConsumeItemClick()
		{
			MonoSingleton<SoundManager>.Instance.PlayBtnClick();
			OnConsumeItem?.Invoke(this.item);
			Hide();
		}
		public void OnUseItemClick()
		{
			MonoSingleton<SoundManager>.Instance.PlayBtnClick();
			OnUseItem?.Invoke(this.item);
			Hide();
		}
		public void OnEnchantItemClick()
		{
			MonoSingleton<SoundManager>.Instance.PlayBtnClick();
			OnEnchantItem?.Invoke(this.item);
			Hide();
		}
		public void OnUnequipItemClick()
		{
			MonoSingleton<SoundManager>.Instance.PlayBtnClick();
			OnUnequipItem?.Invoke(this.item);
			Hide();
		}
		public void OnLearnItemClick()
		{
			MonoSingleton<SoundManager>.Instance.PlayBtnClick();
			OnLearnItem?.Invoke(this.item);
			Hide();
		}
		public void OnTransferItemClick()
		{
			MonoSingleton<SoundManager>.Instance.PlayBtnClick();
			OnTransferItem?.Invoke(this.item);
			Hide();
		}
	}
}
