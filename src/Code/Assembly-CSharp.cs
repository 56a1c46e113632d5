/*
 * Implements several Unity UI views: a merchant screen, timed message and announcement popups,
 * combat-unit portrait frames and a minimap. MerchantDialogueView and MerchantView are fetched
 * from the same GameObject with GetComponent. The dialogue resets the merchant tabs and slots on
 * Show, handles joystick shortcuts in Update, and on hiding copies the merchant backpack's data
 * back into the InventoryController backpack. The animated views each own tweens that are advanced
 * by calling Loop from Update, and each tween's OnChange handler writes the value into a canvas
 * alpha, an anchored position, a fill amount or a camera size. MiniFrameView subscribes to a
 * CombatUnit's events in Init and unsubscribes in OnDisable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using LorroRa.Helpers;

namespace LorroRa
{
	/// <summary>
	/// Dialogue that drives a MerchantView and MerchantBackpackView living on the same GameObject;
	/// Awake must run before Show, because Show uses both of them.
	/// </summary>
	public class MerchantDialogueView : DialogueView
	{
		public CustomScrollbar scrollbar;

		private MerchantView merchantView;

		private MerchantBackpackView backpackReference;

		/// <summary>
		/// Reused buffer filled by GetActiveShopSlots; each call clears it, so callers must not
		/// keep the returned list across calls.
		/// </summary>
		private List<ShopSlotView> activeShopSlots;

		protected override void Awake()
		{
			base.Awake();
			activeShopSlots = new List<ShopSlotView>();
			backpackReference = GetComponent<MerchantBackpackView>();
			merchantView = GetComponent<MerchantView>();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			// These subscriptions are paired with the removals in OnDisable, so handlers only run
			// while this view is enabled.
			InventoryController.Instance.contextMenu.OnHidden += OnContextMenuHide;
			StoryController.Instance.inputMunitionStack.OnDialogueHidden += OnModalDialogueHide;
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			InventoryController.Instance.contextMenu.OnHidden -= OnContextMenuHide;
			StoryController.Instance.inputMunitionStack.OnDialogueHidden -= OnModalDialogueHide;
		}

		protected override void Update()
		{
			base.Update();
			// Shortcuts work only while this dialogue is shown and no stacked dialogue is on top.
			// A, LB and LT are checked in that order, and the first match wins for the frame.
			if (isVisible && !UIController.IsStackedDialogueVisible())
			{
				if (InputManager.GetButtonDown("JoystickA"))
				{
					merchantView.OnTabJoystickClick();
					return;
				}
				if (InputManager.GetButtonDown("JoystickLB"))
				{
					// LB moves the controller selection to the first backpack slot.
					SetFallbackSelectUI(merchantView.backpack.InventorySlots[0].GetUISelectable().gameObject);
					SelectUI();
					return;
				}
				if (InputManager.GetAxis("JoystickLT") != 0f)
				{
					// Any nonzero trigger value moves the selection to the first price filter tab.
					SetFallbackSelectUI(merchantView.tabsPriceFilters[0].gameObject);
					SelectUI();
				}
			}
		}

		public override void Show()
		{
			base.Show();
			// The price filter is reset before RefreshView, so the list opens filtered by tab 0
			// (IsFilterBySellPrice true) and showing all item types.
			merchantView.SetDefaultTabActive();
			merchantView.SetDefaultPriceFilterTabActive();
			merchantView.UpdateMoney(0);
			merchantView.RefreshView(ItemType.All);
			// Loads the player's current backpack into the merchant backpack copy. Hide and
			// AutomaticHide write it back, so purchases made here take effect only then.
			backpackReference.UpdateInventory(InventoryController.Instance.backpack.GetInventoryData());
			backpackReference.RefreshCurrentMarketPrices();
			scrollbar.UpdateScrollBarValue(0f);
			SetDefaultSelectUI(merchantView.tabsPriceFilters[0].gameObject);
			// Selection is applied after a 0.1 second delay rather than in the same frame.
			StartCoroutine(SelectUIDelayed(0.1f));
		}

		public override void Hide()
		{
			base.Hide();
			merchantView.ClearCachedFilters();
			// Pushes the merchant-side backpack contents back to the global backpack.
			// AutomaticHide does the same but keeps the cached item type filter.
			InventoryController.Instance.backpack.UpdateInventory(backpackReference.GetInventoryData());
		}

		public override void AutomaticHide()
		{
			base.AutomaticHide();
			InventoryController.Instance.backpack.UpdateInventory(backpackReference.GetInventoryData());
		}

		private void OnContextMenuHide(ItemSlotView item)
		{
			if (isVisible)
			{
				// When the context menu closes, controller focus returns to the selectable inside
				// the slot it was opened on.
				SetFallbackSelectUI(item.GetComponentInChildren<UISelectable>().gameObject);
				SelectUI();
			}
		}

		protected override void OnSelect(GameObject gameObject)
		{
			if (!isVisible)
			{
				return;
			}
			// Only objects named "Selected" are treated as merchant slot selectables; they scroll
			// the list and become the fallback selection.
			if (gameObject.name.Equals("Selected"))
			{
				OnMerchantSlotSelected(gameObject);
				SetFallbackSelectUI(gameObject);
			}
			base.OnSelect(gameObject);
		}

		/// <summary>
		/// Scrolls so the selected slot is visible, treating each pair of active slots as one row.
		/// Example: 20 active slots with index 18 gives row 9 of 10, so 0.9; that reaches the 0.9
		/// threshold and snaps to 1. Index 10 gives row 5 and a value of 0.5.
		/// </summary>
		private void OnMerchantSlotSelected(GameObject merchantSlotSelectable)
		{
			int currentSelectedIndex = GetCurrentSelectedIndex(merchantSlotSelectable);
			currentSelectedIndex /= 2;
			int rowCount = GetActiveShopSlots().Count / 2;
			// Fewer than two active slots gives zero rows; returning here avoids dividing by zero.
			if (rowCount == 0)
			{
				return;
			}
			float scrollValue = (float)currentSelectedIndex / (float)rowCount;
			float threshold = 0.9f;
			// Large UI shows fewer rows at once, so the snap to the bottom starts earlier.
			if (MonoSingleton<SettingsManager>.Instance.IsLargeUI())
			{
				threshold = 0.85f;
			}
			if (scrollValue >= threshold)
			{
				scrollValue = 1f;
			}
			scrollbar.UpdateScrollBarValue(scrollValue);
		}

		/// <summary>
		/// Collects the shop slots whose GameObjects are active, in array order.
		/// </summary>
		private List<ShopSlotView> GetActiveShopSlots()
		{
			activeShopSlots.Clear();
			for (int i = 0; i < merchantView.shopSlots.Length; i++)
			{
				if (merchantView.shopSlots[i].gameObject.activeSelf)
				{
					activeShopSlots.Add(merchantView.shopSlots[i]);
				}
			}
			return activeShopSlots;
		}

		/// <summary>
		/// Returns the position of the selected object among the active slots, or the count of
		/// active slots when none matches.
		/// </summary>
		private int GetCurrentSelectedIndex(GameObject selectedGameObject)
		{
			int result = 0;
			List<ShopSlotView> list = GetActiveShopSlots();
			foreach (ShopSlotView item in list)
			{
				if (item.GetUISelectable().gameObject.Equals(selectedGameObject))
				{
					return result;
				}
				result++;
			}
			return result;
		}
	}
}
namespace LorroRa
{
	/// <summary>
	/// Shop slot that shows the shop's currency icon on both its buy and sell price.
	/// </summary>
	public class MerchantSlotView : ShopSlotView
	{
		public Image currencyIconSell;

		public Image currencyIconBuy;

		[SerializeField]
		private CurrencyList currencyList;

		public void RefreshCurrencyView()
		{
			// Looks up the icon for the currency of the slot's Item; RefreshView assigns that
			// currency before Init, so the icon matches the shop.
			CurrencyData currencyData = currencyList.FindCurrencyByType(Item.currency);
			currencyIconSell.overrideSprite = currencyData.icon;
			currencyIconBuy.overrideSprite = currencyData.icon;
		}

		public override void Init(Item item)
		{
			base.Init(item);
			RefreshCurrencyView();
		}

		/// <summary>
		/// Affordable when the character holds at least item.buyValue in the slot item's currency;
		/// an equal amount counts as affordable.
		/// </summary>
		protected override bool IsItemPriceAffordable(Item item)
		{
			if (shopView.gm.character.GetMoney(Item.currency) >= item.buyValue)
			{
				return true;
			}
			return false;
		}
	}
}
namespace LorroRa
{
	/// <summary>
	/// Slot whose click, right-click and drop handlers are overridden with empty bodies, so those
	/// inputs do nothing on it.
	/// </summary>
	public class MerchantStackSlotView : ItemSlotView
	{
		protected override void OnSlotClick()
		{
		}

		protected override void OnSlotRightClick()
		{
		}

		public override void OnDrop(PointerEventData eventData)
		{
		}
	}
}
namespace LorroRa
{
	/// <summary>
	/// Merchant shop list with two filters: an item type tab and a price tab, combined on every
	/// RefreshView.
	/// </summary>
	public class MerchantView : ShopView
	{
		[HideInInspector]
		public bool IsFilterBySellPrice = true;

		public Text marketTitle;

		public Text marketDesc;

		public Button[] tabsCommonFilters;

		public Toggle[] tabsPriceFilters;

		public Transform dropArea;

		/// <summary>
		/// Item type filter kept across price tab changes so that switching the price tab keeps the
		/// current type.
		/// </summary>
		private ItemType itemTypeCurrentFilter = ItemType.All;

		/// <summary>
		/// Full merchant list used only by FindItemByReference; it is filled by
		/// CacheFullItemSellList.
		/// </summary>
		private List<Item> itemsToSellCached = new List<Item>();

		[HideInInspector]
		public MerchantBackpackView backpack;

		private MerchantDialogueView merchantDialogue;

		protected override void Awake()
		{
			base.Awake();
			backpack = GetComponent<MerchantBackpackView>();
			merchantDialogue = GetComponent<MerchantDialogueView>();
		}

		/// <summary>
		/// Loads the shop data for the given town and shop type, then applies the currency and
		/// title.
		/// </summary>
		public void Init(string townKnotID, ShopType shopType, CurrencyType currencyType, string title, string desc)
		{
			LoadDatabase(townKnotID, shopType);
			SetCurrencyType(currencyType);
			SetShopTitleAndDescription(title, desc);
		}

		private void SetShopTitleAndDescription(string title, string desc)
		{
			marketTitle.text = title;
		}

		/// <summary>
		/// Matches tabs by GameObject. The matched tab is switched on and made non-interactable so
		/// it cannot be pressed again; every other tab is switched off and re-enabled.
		/// </summary>
		public void SetPriceFilterTabActive(Toggle priceFilterTab)
		{
			for (int i = 0; i < tabsPriceFilters.Length; i++)
			{
				if (tabsPriceFilters[i].gameObject.Equals(priceFilterTab.gameObject))
				{
					tabsPriceFilters[i].isOn = true;
					((Selectable)tabsPriceFilters[i]).interactable = false;
					if (i == 0)
					{
						IsFilterBySellPrice = true;
					}
					else
					{
						IsFilterBySellPrice = false;
					}
				}
				else
				{
					tabsPriceFilters[i].isOn = false;
					((Selectable)tabsPriceFilters[i]).interactable = true;
				}
			}
		}

		/// <summary>
		/// Validation reports failure by throwing: after the base checks, a full backpack raises
		/// InvalidPurchaseException.
		/// </summary>
		public override void Validate(Item item)
		{
			base.Validate(item);
			IsInventoryFull(item);
		}

		public override void PlaceItemIntoInventorySlot(Item item, int stackAmount = 1)
		{
			// Purchased items go into the merchant-side backpack copy, not directly into the
			// global one.
			backpack.AddItem(item, stackAmount);
		}

		public void IsInventoryFull(Item item)
		{
			// Checks room for a single unit of the item.
			if (!backpack.CanAddItem(item, 1))
			{
				InvalidPurchaseException ex = new InvalidPurchaseException("Votre inventaire est plein !");
				throw ex;
			}
		}

		/// <summary>
		/// Rebuilds the list from the shop model for the given type, then applies the price filter.
		/// </summary>
		public override void RefreshView(ItemType type)
		{
			EmptyAllSlots();
			itemsToSell = shopModel.GetMerchantListByType(type);
			if (IsFilterBySellPrice)
			{
				itemsToSell.RemoveAll((Item elem) => elem.buyValue == 0);
			}
			else
			{
				itemsToSell.RemoveAll((Item elem) => elem.buyValue != 0);
			}
			// Items beyond the number of shop slots are not displayed; each displayed item is
			// given the shop's currency before its slot is initialised.
			for (int i = 0; i < itemsToSell.Count; i++)
			{
				if (i < shopSlots.Length)
				{
					itemsToSell[i].currency = GetCurrencyType();
					((shopSlots[i] is MerchantSlotView) ? (shopSlots[i] as MerchantSlotView) : null).Init(itemsToSell[i]);
				}
			}
			// Runs after every slot is filled so that affordability colours reflect the new
			// contents.
			UpdateSlotsPriceAffordabilityColors();
		}

		/// <summary>
		/// Resolves an item to the merchant's entry by id. Failing that, an item with a positive
		/// combat fallback sell value is answered with a new instance carrying that value and the
		/// shop currency. Example: an unknown item with a fallback of 15 returns a copy whose
		/// sellValue is 15; a fallback of 0 returns null.
		/// </summary>
		public override Item FindItemByReference(Item item)
		{
			if (item == null)
			{
				return null;
			}
			foreach (Item cachedItem in itemsToSellCached)
			{
				if (cachedItem.id == item.id)
				{
					return cachedItem;
				}
			}
			int combatFallbackSellValue = shopModel.GetCombatFallbackSellValue(item);
			if (combatFallbackSellValue > 0)
			{
				Item fallbackItem = UnityEngine.Object.Instantiate(item);
				fallbackItem.sellValue = combatFallbackSellValue;
				fallbackItem.currency = GetCurrencyType();
				return fallbackItem;
			}
			return null;
		}

		public void CacheFullItemSellList()
		{
			itemsToSellCached = shopModel.GetMerchantListByType(ItemType.All);
		}

		public void ClearCachedFilters()
		{
			itemTypeCurrentFilter = ItemType.All;
		}

		public void OnTabButtonClick(string type)
		{
			// Parses the tab's string into an ItemType and refreshes the list with it.
			MonoSingleton<SoundManager>.Instance.PlayBtnClick();
			itemTypeCurrentFilter = ItemType.All;
			Enum.TryParse<ItemType>(type, out itemTypeCurrentFilter);
			RefreshView(itemTypeCurrentFilter);
		}

		public void OnTabPriceFilterButtonClick(GameObject clickedTab)
		{
			// With mouse input, clicks on the tab that is already on or not interactable are
			// ignored. Joystick clicks skip this check, so OnTabJoystickClick can activate either
			// tab.
			if (!MonoSingleton<SettingsManager>.Instance.IsJoystickActive() && (clickedTab.GetComponent<Toggle>().isOn || !((Selectable)clickedTab.GetComponent<Toggle>()).interactable))
			{
				return;
			}
			MonoSingleton<SoundManager>.Instance.PlayBtnClick();
			SetPriceFilterTabActive(clickedTab.GetComponent<Toggle>());
			HandleJoystickInput(clickedTab);
			RefreshView(itemTypeCurrentFilter);
		}

		/// <summary>
		/// Re-enables all type tabs and then disables the clicked one, which marks it as the
		/// current tab.
		/// </summary>
		public void OnTabButtonClickSetActive(GameObject self)
		{
			for (int i = 0; i < tabsCommonFilters.Length; i++)
			{
				((Selectable)tabsCommonFilters[i]).interactable = true;
			}
			((Selectable)self.GetComponent<Button>()).interactable = false;
			HandleJoystickInput(self);
		}

		public void SetDefaultTabActive()
		{
			// The last type tab is the default one and is left non-interactable.
			int lastIndex = tabsCommonFilters.Length - 1;
			for (int i = 0; i < tabsCommonFilters.Length; i++)
			{
				((Selectable)tabsCommonFilters[i]).interactable = true;
			}
			((Selectable)((Component)tabsCommonFilters[lastIndex]).GetComponent<Button>()).interactable = false;
		}

		public void SetDefaultPriceFilterTabActive()
		{
			SetPriceFilterTabActive(tabsPriceFilters[0]);
		}

		public void OnTabJoystickClick()
		{
			// Only the first two price filter tabs respond to the joystick; if another object is
			// selected, nothing happens.
			if (EventSystem.current.currentSelectedGameObject.Equals(tabsPriceFilters[0].gameObject))
			{
				OnTabPriceFilterButtonClick(tabsPriceFilters[0].gameObject);
			}
			else if (EventSystem.current.currentSelectedGameObject.Equals(tabsPriceFilters[1].gameObject))
			{
				OnTabPriceFilterButtonClick(tabsPriceFilters[1].gameObject);
			}
		}

		/// <summary>
		/// Under joystick input, moves UI selection to the given object so focus follows the tab.
		/// </summary>
		public void HandleJoystickInput(GameObject gameObject)
		{
			if (MonoSingleton<SettingsManager>.Instance.IsJoystickActive())
			{
				InventoryController.Instance.UIController.SetSelectedUI(gameObject);
			}
		}

		private void Update()
		{
			// Shows the drop area only while an item is being dragged and the merchant dialogue is
			// visible. The activeSelf checks avoid calling SetActive every frame.
			if (InventoryController.Instance.draggedItem.IsDragged && merchantDialogue.isVisible)
			{
				if (!dropArea.gameObject.activeSelf)
				{
					dropArea.gameObject.SetActive(true);
				}
			}
			else if (dropArea.gameObject.activeSelf)
			{
				dropArea.gameObject.SetActive(false);
			}
		}
	}
}
namespace LorroRa
{
	/// <summary>
	/// Popup that fades in, stays, and fades out once per Play call.
	/// </summary>
	public class MessageView : MonoBehaviour
	{
		private FloatTween alphaTween = new FloatTween();

		private Image image;

		private GraphicPulser graphicPulser;

		private CanvasGroup canvasGroup;

		private void Awake()
		{
			image = GetComponent<Image>();
			graphicPulser = GetComponent<GraphicPulser>();
			canvasGroup = GetComponent<CanvasGroup>();
			alphaTween.OnChange += OnChangeAlphaTween;
		}

		private void Start()
		{
			// Starts invisible with pulsing off.
			Hide();
			graphicPulser.enabled = false;
		}

		private void Update()
		{
			alphaTween.Loop();
		}

		public bool IsAnimating()
		{
			// Counts as animating while any alpha remains or a tween is running, so Play is
			// ignored until the popup has fully faded out.
			return canvasGroup.alpha > 0f || alphaTween.tweening;
		}

		public void Play()
		{
			if (!IsAnimating())
			{
				StartCoroutine(PlayAnimation());
			}
		}

		/// <summary>
		/// The 3 second wait starts as the 1 second fade-in begins, so the fade-out (0.3 seconds)
		/// starts about 3 seconds after Play.
		/// </summary>
		private IEnumerator PlayAnimation()
		{
			FadeIn();
			yield return new WaitForSeconds(3f);
			FadeOut();
		}

		private void OnChangeAlphaTween(float currentValue)
		{
			canvasGroup.alpha = currentValue;
		}

		private void SetPulsing(bool isPulsing)
		{
			graphicPulser.enabled = isPulsing;
		}

		private void FadeIn(float time = 1f)
		{
			alphaTween.Tween(canvasGroup.alpha, 1f, time, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
		}

		private void FadeOut()
		{
			alphaTween.Tween(canvasGroup.alpha, 0f, 0.3f, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
		}

		private void Show()
		{
			canvasGroup.alpha = 1f;
		}

		private void Hide()
		{
			canvasGroup.alpha = 0f;
		}
	}
}
namespace LorroRa
{
	/// <summary>
	/// Announcement that slides up into place, waits, then fades out.
	/// </summary>
	public class MiniAnnouncementView : MonoBehaviour
	{
		private FloatTween alphaTween = new FloatTween();

		private Vector2Tween positionTween = new Vector2Tween();

		/// <summary>
		/// Each access calls GetComponent, and the same applies to canvasGroup.
		/// </summary>
		private RectTransform rectTransform => GetComponent<RectTransform>();

		private CanvasGroup canvasGroup => GetComponent<CanvasGroup>();

		private void Awake()
		{
			alphaTween.OnChange += ChangeAlphaTween;
			positionTween.OnChange += ChangePositionTween;
		}

		private void Start()
		{
			Hide();
		}

		private void ChangeAlphaTween(float currentValue)
		{
			canvasGroup.alpha = currentValue;
		}

		private void ChangePositionTween(Vector2 position)
		{
			rectTransform.anchoredPosition = position;
		}

		private void Update()
		{
			alphaTween.Loop();
			positionTween.Loop();
		}

		/// <summary>
		/// Fades in over 0.2 seconds while sliding up over 0.5 seconds, waits until the slide
		/// finishes, holds for 1 second, then fades out.
		/// </summary>
		private IEnumerator ShowAnimation()
		{
			FadeIn();
			SlideTop();
			while (IsAnimating())
			{
				yield return null;
			}
			yield return new WaitForSeconds(1f);
			FadeOut();
		}

		public bool IsAnimating()
		{
			// Only the slide is tracked; the alpha tween is ignored here.
			return positionTween.tweening;
		}

		public void Show()
		{
			// Moves the view to last sibling so that it draws above its siblings.
			transform.SetAsLastSibling();
			StartCoroutine(ShowAnimation());
		}

		public void Hide()
		{
			FadeOut();
		}

		public void FadeIn(float time = 0.2f)
		{
			alphaTween.Tween(canvasGroup.alpha, 1f, time, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
		}

		public void FadeOut()
		{
			alphaTween.Tween(canvasGroup.alpha, 0f, 0.2f, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
		}

		/// <summary>
		/// Keeps the current position as the target, jumps 200 units down, and tweens back up.
		/// Example: from y=0 it starts at y=-200 and ends at 0.
		/// </summary>
		public void SlideTop(float time = 0.5f)
		{
			Vector2 targetPosition = rectTransform.anchoredPosition;
			rectTransform.anchoredPosition += new Vector2(0f, -200f);
			positionTween.Tween(rectTransform.anchoredPosition, targetPosition, time, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
		}
	}
}
namespace LorroRa
{
	/// <summary>
	/// Portrait frame for one combat unit showing its avatar, hit points and a highlight overlay.
	/// </summary>
	[RequireComponent(typeof(CanvasGroup))]
	public class MiniFrameView : MonoBehaviour
	{
		public Text title;

		public Image avatar;

		public Image staminaBar;

		public Text stamina;

		public CanvasGroup highlightCanvasGroup;

		private StringBuilder sb = new StringBuilder();

		private FloatTween tween = new FloatTween();

		private FloatTween alphaTween = new FloatTween();

		private CanvasGroup cg;

		private LayoutElement layoutElement;

		private Material material;

		public bool isHero;

		public StatusEffectsCotainerView statusEffects;

		public CombatUnit CombatUnit { get; private set; }

		private void Awake()
		{
			cg = GetComponent<CanvasGroup>();
			layoutElement = GetComponent<LayoutElement>();
			tween.OnChange += OnChange;
			alphaTween.OnChange += OnAlphaChange;
			// Replaces the shared material with a per-frame copy, so the colour changes below
			// affect only this avatar. It must happen before SetNormalColor, which writes into the
			// copy.
			avatar.material = new Material(avatar.material);
			material = avatar.material;
			SetNormalColor();
		}

		private void Start()
		{
			highlightCanvasGroup.alpha = 0f;
		}

		private void OnDisable()
		{
			if (CombatUnit != null)
			{
				CombatUnit.UnitDamaged -= OnUnitDamaged;
				CombatUnit.UnitHighlighted -= OnUnitHighlighted;
				CombatUnit.UnitDehighlighted -= OnUnitDehighlighted;
				CombatUnit.UnitDestroyed -= OnUnitDestroyed;
			}
		}

		private void OnChange(float currentValue)
		{
			staminaBar.fillAmount = currentValue;
		}

		private void OnAlphaChange(float currentValue)
		{
			highlightCanvasGroup.alpha = currentValue;
		}

		private void Update()
		{
			// Each tween is advanced only while it is running.
			if (tween.tweening)
			{
				tween.Loop();
			}
			if (alphaTween.tweening)
			{
				alphaTween.Loop();
			}
		}

		public void OnPointerEnter()
		{
			TooltipController.Instance.ShowCombatUnitTooltip(CombatUnit, GetComponent<RectTransform>());
		}

		public void OnPoiinterExit()
		{
			TooltipController.Instance.OnPointerExit();
		}

		/// <summary>
		/// Event handlers act only when the sender is this frame's unit. Destruction cancels any
		/// highlight tween in progress and fades the highlight out over 0.1 seconds.
		/// </summary>
		private void OnUnitDestroyed(object sender, EventArgs e)
		{
			if ((sender as CombatUnit).Equals(CombatUnit))
			{
				if (alphaTween.tweening)
				{
					alphaTween.Stop();
				}
				alphaTween.Tween(highlightCanvasGroup.alpha, 0f, 0.1f, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
			}
		}

		private void OnUnitHighlighted(object sender, EventArgs e)
		{
			if ((sender as CombatUnit).Equals(CombatUnit))
			{
				alphaTween.Tween(highlightCanvasGroup.alpha, 1f, 0.4f, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
				// A joystick has no pointer, so highlighting a visible frame opens the unit's
				// tooltip directly; dehighlighting closes it.
				if (MonoSingleton<SettingsManager>.Instance.IsJoystickActive() && IsVisible())
				{
					OnPointerEnter();
				}
			}
		}

		private void OnUnitDehighlighted(object sender, EventArgs e)
		{
			if ((sender as CombatUnit).Equals(CombatUnit))
			{
				alphaTween.Tween(highlightCanvasGroup.alpha, 0f, 0.1f, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
				if (MonoSingleton<SettingsManager>.Instance.IsJoystickActive() && IsVisible())
				{
					OnPoiinterExit();
				}
			}
		}

		/// <summary>
		/// Binds the frame to a unit; OnDisable removes these handlers.
		/// </summary>
		public void Init(CombatUnit combatUnit)
		{
			CombatUnit = combatUnit;
			CombatUnit.UnitDamaged += OnUnitDamaged;
			CombatUnit.UnitHighlighted += OnUnitHighlighted;
			CombatUnit.UnitDehighlighted += OnUnitDehighlighted;
			CombatUnit.UnitDestroyed += OnUnitDestroyed;
			avatar.overrideSprite = combatUnit.Avatar;
			// Colour is reset first, and each label check below can override it. Labels are
			// compared in lower case: any label containing "illusion" gets the illusory tint, and
			// two exact labels get darkened or red tints plus a flipped avatar.
			SetNormalColor();
			if (combatUnit.Label.ToLower().Contains("illusion"))
			{
				SetIllusoryColor();
			}
			if (combatUnit.Label.ToLower().Equals("the enemy"))
			{
				SetDarkenColor();
				TransformHelper.FlipHorizontal(avatar.transform);
			}
			if (combatUnit.Label.ToLower().Equals("the living rage"))
			{
				SetRagingColor();
				TransformHelper.FlipHorizontal(avatar.transform);
			}
			title.text = combatUnit.Label;
			statusEffects.Init(CombatUnit);
			RefreshView();
		}

		public void SetVisible(bool isVisible)
		{
			// Hidden frames also have ignoreLayout set, so they take no space in the layout.
			cg.alpha = (isVisible ? 1f : 0f);
			layoutElement.ignoreLayout = !isVisible;
		}

		public bool IsVisible()
		{
			// Visible only at exactly full alpha; a frame mid-fade counts as hidden.
			return cg.alpha == 1f;
		}

		public virtual void SetIllusoryColor()
		{
			// Each tint sets full greyscale blend with a slightly negative luminosity.
			// SetNormalColor undoes this with blend 0 and a white tint.
			Color greyscaleTintColor = new Color(1f, 191f / 255f, 0.9803922f);
			material.SetFloat("_GreyscaleLuminosity", -0.01f);
			material.SetColor("_GreyscaleTintColor", greyscaleTintColor);
			material.SetFloat("_GreyscaleBlend", 1f);
		}

		public virtual void SetNormalColor()
		{
			material.SetFloat("_GreyscaleLuminosity", 0f);
			material.SetColor("_GreyscaleTintColor", Color.white);
			material.SetFloat("_GreyscaleBlend", 0f);
		}

		public void SetDarkenColor()
		{
			Color greyscaleTintColor = new Color(97f / 255f, 97f / 255f, 97f / 255f);
			material.SetFloat("_GreyscaleLuminosity", -0.01f);
			material.SetColor("_GreyscaleTintColor", greyscaleTintColor);
			material.SetFloat("_GreyscaleBlend", 1f);
		}

		public void SetRagingColor()
		{
			material.SetFloat("_GreyscaleLuminosity", -0.01f);
			material.SetColor("_GreyscaleTintColor", Color.red);
			material.SetFloat("_GreyscaleBlend", 1f);
		}

		private void OnUnitDamaged(object sender, EventArgs e)
		{
			RefreshView();
		}

		/// <summary>
		/// Writes "HitPoints/TotalHitPoints" and tweens the bar to their ratio over 0.6 seconds.
		/// Example: 30 of 40 shows "30/40" and fills to 0.75.
		/// </summary>
		private void RefreshView()
		{
			sb.Clear();
			sb.Append(CombatUnit.HitPoints);
			sb.Append("/");
			sb.Append(CombatUnit.TotalHitPoints);
			stamina.text = sb.ToString();
			tween.Tween(staminaBar.fillAmount, (float)CombatUnit.HitPoints / (float)CombatUnit.TotalHitPoints, 0.6f, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
		}
	}
}
namespace LorroRa
{
	/// <summary>
	/// Component that only carries an id string on a minimap sprite.
	/// </summary>
	public class MinimapSpriteView : MonoBehaviour
	{
		public string id;
	}
}
namespace LorroRa
{
	public class MinimapView : MonoBehaviour
	{
		/// <summary>
		/// Orthographic sizes indexed by zoom step; a higher index gives a smaller size, so the map
		/// appears more zoomed in.
		/// </summary>
		private float[] zoomLvl = new float[6] { 1.6f, 1.4f, 1.2f, 1f, 0.8f, 0.6f };

		private int currentZoomIndex;

		private FloatTween zoomTween = new FloatTween();

		private FloatTween alphaTween = new FloatTween();

		private Vector2Tween positionTween = new Vector2Tween();

		public Text title;

		public Action ShowWorldmapClicked;

		/// <summary>
		/// Must be assigned before Start, which sets its size directly.
		/// </summary>
		public Camera MinimapCamera { get; set; }

		private RectTransform rectTransform => GetComponent<RectTransform>();

		private CanvasGroup canvasGroup => GetComponent<CanvasGroup>();

		private void Awake()
		{
			zoomTween.OnChange += ChangeZoomTween;
			alphaTween.OnChange += ChangeAlphaTween;
			positionTween.OnChange += ChangePositionTween;
		}

		private void ChangeZoomTween(float currentValue)
		{
			MinimapCamera.orthographicSize = currentValue;
		}

		private void ChangeAlphaTween(float currentValue)
		{
			canvasGroup.alpha = currentValue;
		}

		private void ChangePositionTween(Vector2 position)
		{
			rectTransform.anchoredPosition = position;
		}

		private void Start()
		{
			// Starts at step 2, size 1.2.
			currentZoomIndex = 2;
			ZoomMap(zoomLvl[currentZoomIndex]);
			RefreshLocationLabel();
		}

		public void RefreshLocationLabel()
		{
			title.text = MonoSingleton<GamebookManager>.Instance.GetLocationLabel(MonoSingleton<GamebookManager>.Instance.GetPlayerMapLocation());
		}

		private void Update()
		{
			zoomTween.Loop();
			alphaTween.Loop();
			positionTween.Loop();
		}

		public void StartZoomAnimation(float fadeTime = 0.1f)
		{
			if (!zoomTween.tweening)
			{
				zoomTween.Tween(MinimapCamera.orthographicSize, zoomLvl[currentZoomIndex], fadeTime, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
			}
		}

		/// <summary>
		/// Zoom steps stay within 0..5; at either end the click does nothing and plays no sound.
		/// Example: from step 2, zooming in tweens the size from 1.2 to 1.0 over 0.1 seconds.
		/// </summary>
		public void OnZoomInBtnClick()
		{
			if (currentZoomIndex < zoomLvl.Length - 1)
			{
				MonoSingleton<SoundManager>.Instance.PlayBtnClick();
				currentZoomIndex++;
				StartZoomAnimation();
			}
		}

		public void OnZoomOutBtnClick()
		{
			if (currentZoomIndex > 0)
			{
				MonoSingleton<SoundManager>.Instance.PlayBtnClick();
				currentZoomIndex--;
				StartZoomAnimation();
			}
		}

		public void ZoomMap(float zoomLevel)
		{
			MinimapCamera.orthographicSize = zoomLevel;
		}

		/// <summary>
		/// Notifies any listener, then slides the minimap 200 units right while fading it out.
		/// </summary>
		public void OnShowWorldmapBtnClick()
		{
			if (ShowWorldmapClicked != null)
			{
				ShowWorldmapClicked();
			}
			FadeOut();
			SlideRight();
		}

		private void OnMapDialogueHide(DialogueView view)
		{
			SlideLeft();
			FadeIn();
		}

		/// <summary>
		/// Show and Hide are ignored while a slide is running, so a slide is not stacked on top of
		/// another one.
		/// </summary>
		public void Show()
		{
			if (!IsAnimating())
			{
				SlideLeft();
				FadeIn();
			}
		}

		public void Hide()
		{
			if (!IsAnimating())
			{
				FadeOut();
				SlideRight();
			}
		}

		public void ForceHide()
		{
			// Drops alpha to 0 immediately and leaves the position as it is.
			canvasGroup.alpha = 0f;
		}

		public bool IsAnimating()
		{
			return positionTween.tweening;
		}

		public void FadeIn(float time = 0.2f)
		{
			alphaTween.Tween(canvasGroup.alpha, 1f, time, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
		}

		public void FadeOut(float time = 0.2f)
		{
			alphaTween.Tween(canvasGroup.alpha, 0f, time, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
		}

		/// <summary>
		/// Slides are relative to the current position, so Show and Hide must alternate to return
		/// to the same place. On large UI the duration is set to zero.
		/// </summary>
		public void SlideRight(float time = 0.5f)
		{
			if (MonoSingleton<SettingsManager>.Instance.IsLargeUI())
			{
				time = 0f;
			}
			Vector2 end = new Vector2(rectTransform.anchoredPosition.x + 200f, rectTransform.anchoredPosition.y);
			positionTween.Tween(rectTransform.anchoredPosition, end, time, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
		}

		public void SlideLeft(float time = 0.5f)
		{
			if (MonoSingleton<SettingsManager>.Instance.IsLargeUI())
			{
				time = 0f;
			}
			Vector2 end = new Vector2(rectTransform.anchoredPosition.x - 200f, rectTransform.anchoredPosition.y);
			positionTween.Tween(rectTransform.anchoredPosition, end, time, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
		}
	}
}
