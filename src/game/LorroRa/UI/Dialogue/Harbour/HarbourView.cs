/*
 * Harbour dialogue for a port town: tabbed shops for ships, tickets and crew, plus a panel that
 * shows one ship docked in the current city together with its cargo. HarbourCity names that city
 * and drives every ship lookup. Init sets it from a story knot, and DockShip resets it whenever
 * the game manager raises OnDocking. currentIndex picks which docked ship is shown and is brought
 * back into range by RefreshShipView; the selector widget appears only when two or more ships are
 * docked. Context-menu sell, drop and hide events and ship-view selection events are wired in
 * Awake and released in OnDestroy.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace LorroRa
{
    public class HarbourView : DialogueView
    {
        /// <summary>
        /// Every shop is loaded with the same town knot and refreshed together.
        /// </summary>
        public List<ShopView> shops;

        /// <summary>
        /// tabs and tabContainers are parallel arrays: tab i shows container i.
        /// </summary>
        public Toggle[] tabs;
        public GameObject[] tabContainers;

        public ShipView shipView;
        public ShipEmptyView shipEmptyView;
        public SelectorView shipSelector;
        /// <summary>
        /// Overwritten with ShipsController's database in Start and in every Show.
        /// </summary>
        public ShipList shipDatabase;
        /// <summary>
        /// Ship items are looked up here by the lower-cased ShipType name.
        /// </summary>
        public ItemList shipList;
        public CargoView cargoView;
        public ShipsMarketView shipMarketView;
        public TicketsShopView ticketsMarketView;
        public CrewShopView crewShopView;
        public PortEntriesList portEntriesDB;
        /// <summary>
        /// An index into the list of ships docked in HarbourCity, not into the full database.
        /// </summary>
        private int currentIndex;

        public Text desription;
        public string HarbourCity = "Yellowport";
        private ContextMenuView contextMenuView;

        protected override void Awake()
        { 
            base.Awake();
            contextMenuView = InventoryController.Instance.contextMenu;
            // These are subscribed in Awake rather than OnEnable, so docking still updates the
            // view while it is disabled. OnDestroy removes each of them.
            MonoSingleton<GamebookManager>.Instance.OnDocking += DockShip;
            contextMenuView.OnSellItem += OnSellCargoItemClick;
            contextMenuView.OnDropItem += OnDropCargoItemClick;
            contextMenuView.OnHidden += OnContextMenuHide;
            shipView.OnSelected += OnSelect;
            shipView.OnDeselected += OnDeselect;
        }

        private void Start()
        {
            SetTabActive(tabs[0]);
            InitDatabase();
        }

        private void OnDestroy()
        {
            OnDisable();
            MonoSingleton<GamebookManager>.Instance.OnDocking -= DockShip;
            contextMenuView.OnSellItem -= OnSellCargoItemClick;
            contextMenuView.OnDropItem -= OnDropCargoItemClick;
            contextMenuView.OnHidden -= OnContextMenuHide;
            shipView.OnSelected -= OnSelect;
            shipView.OnDeselected -= OnDeselect;
        }

        public void Init(string townKnotID)
        {
            // The city name is resolved first, because RefreshShipView below filters ships by it.
            HarbourCity = MonoSingleton<GamebookManager>.Instance.GetCityNameByKnotID(townKnotID);
            ResetShipSelector();
            LoadDatabase(townKnotID);
            RefreshShipView();

            // For a knot id K, the description is read from the path K + ".port".
            desription.text = MonoSingleton<GamebookManager>.Instance.GetTextAtKnotPath(townKnotID + ".port");
        }

        public void InitDatabase()
        {
            shipDatabase = ShipsController.Instance.shipDatabase;
        }

        public void LoadDatabase(string cityKnotID)
        {
            foreach(ShopView shop in shops)
            {
                // Towns listed in AltCargoPricesTownKnots load their "_alt" price table once the
                // player has the moon clan friendship; for example, knot K becomes K_alt.
                if (TownHelper.AltCargoPricesTownKnots.Contains(cityKnotID) && MonoSingleton<GamebookManager>.Instance.HasMoonClanFriendship())
                {
                    cityKnotID = cityKnotID + "_alt";
                }
                shop.LoadDatabase(cityKnotID, ShopType.Port);
                shop.RefreshView(ItemType.All);
            }
        }

        public bool IsShipOwned()
        {
            // Counts every ship in the database, including any that are flagged as sailing.
            return shipDatabase.ships.Count > 0;
        }

        public bool IsShipDocked()
        {
            return shipDatabase.GetShipByCityDocked(HarbourCity) != null;
        }

        public void AddShip(Item item)
        {
            int cargoSpace = 1;
            // An item that is not a ship is logged and rejected, and the database is left
            // unchanged.
            ItemShip shipItem = item as ItemShip;
            if (shipItem == null)
            {
                Debug.LogError("Passing an Item to the AddShip method that is not of the ItemShip scriptable object template!");
                return;
            }
            cargoSpace = shipItem.Capacity;
            // A new ship starts with a poor crew, empty cargo and the item's capacity, and it is
            // docked in the current city. Its ShipType comes from the item id.
            Ship ship = new Ship(Ship.ConvertToShipTypeEnum(item.id), CrewQuality.Poor, cargoSpace, new List<CargoData>(), HarbourCity);

            shipDatabase.ships.Add(ship);
            shipView.item = item;
            // With more than one ship docked, the selector moves to the last entry of the docked
            // list; with three docked, currentIndex becomes 2.
            IncrementShipSelector(shipDatabase.GetShipsByCityDocked(HarbourCity));
            RefreshShipView();
        }

        public void RemoveShip(Ship ship)
        {
            shipDatabase.ships.Remove(ship);
            // The index steps back by one but never goes below zero, and RefreshShipView then
            // clamps it to the list.
            DecreaseShipSelector();
            RefreshShipView();
        }

        public void DockShip()
        {
            // HarbourCity is taken from where the game reports the ship docked, before the
            // controller docks the ship there.
            HarbourCity = MonoSingleton<GamebookManager>.Instance.GetCityDockedAt();
                        
            Ship ship;
            ShipsController.Instance.DockSailingShipAtCity(HarbourCity, out ship);

            try
            {
                // ship.type.ToString() returns ShipType enum as string, which is the same as ItemShip.id !!!!
                // Only works if all the shop inventories have ships within them.
                shipView.item = shipList.FindItemByID(ship.type.ToString().ToLower());

                IncrementShipSelector(shipDatabase.GetShipsByCityDocked(HarbourCity));
                RefreshShipView();
            }
            catch
            {
                Debug.LogError("Ship was null but we were trying to dock it at!" + HarbourCity);
            }
        }

        public void SetSail(Ship ship)
        {
            if (shipDatabase.ships == null)
            {
                Debug.LogError("Error! Ships database is somehow NULL but we are trying to sail!");
                return;
            }
            // Matches by reference. Only the exact Ship instance passed in is flagged as sailing,
            // and the story moves on whether or not it was found.
            for (int i = 0; i < shipDatabase.ships.Count; i++)
            {
                if (shipDatabase.ships[i] == ship)
                {
                    shipDatabase.ships[i].isSailing = true;
                    break;
                }
            }
            SetSailRoutine();
        }

        private async void SetSailRoutine()
        {
            // The map location changes immediately, and the story path is updated after about 1.6
            // seconds measured in Time.time, so the wait follows the game clock.
            StoryController.Instance.ChangeMapLocation(FindPortEntryKnotByCityName(HarbourCity), "", false);
            var end = Time.time + 1.6f;
            while (Time.time < end)
            {
                await Task.Yield(); // prevent freezing of the app
            }
            StoryController.Instance.GetStoryView().UpdateStoryPath(FindPortEntryKnotByCityName(HarbourCity));
        }

        private string FindPortEntryKnotByCityName(string cityName)
        {
            // Cities that have no port entry fall back to this knot.
            string fallbackEntryKnot = "isle_of_druids_trading_post_port_entry";
            PortEntries items = portEntriesDB.FindItemByID(cityName);
            if (items != null)
            {
                return items.knot;
            }
            return fallbackEntryKnot;
        }

        public void RefreshShipView()
        {
            if (ShipsController.Instance.shipDatabase == null)
            {
                Debug.LogError("Error! Ships is somehow NULL but we are trying to populate our harbour!");
                return;
            }
            // The empty panel is shown by default and swapped out only when a docked ship is
            // found. It has two messages: no ship owned at all, or none docked in this city.
            shipView.gameObject.SetActive(false);
            shipEmptyView.gameObject.SetActive(true);

            if (shipDatabase.ships.Count == 0)
            {
                shipEmptyView.SetNoShipOwned();
                return;
            }

            List<Ship> shipsCurrentHarbour = shipDatabase.GetShipsByCityDocked(HarbourCity);

            if (shipsCurrentHarbour.Count == 0)
            {
                shipEmptyView.SetNoShipDocked();
                return;
            }

            // The index can be past the end after ships leave or are removed; for example, index 3
            // with two ships docked becomes 1.
            if (currentIndex >= shipsCurrentHarbour.Count)
            {
                currentIndex = Mathf.Clamp(currentIndex, 0, shipsCurrentHarbour.Count - 1);
            }

            // Setup Ship Selector UI
            RefreshShipSelector(shipsCurrentHarbour);

            Ship s = shipsCurrentHarbour[currentIndex];
            shipEmptyView.gameObject.SetActive(false);
            shipView.gameObject.SetActive(true);
            shipView.ship = s;
            shipView.item = shipList.FindItemByID(s.type.ToString().ToLower());

            // Placing items and adding them to shipView model
            shipView.RefreshView();
        }

        public void RefreshShipSelector(List<Ship> shipsCurrentHarbour)
        {
            // The selector appears only for two or more ships. It gets one label per ship in list
            // order, so option i matches currentIndex i.
            if (shipsCurrentHarbour.Count > 1)
            {
                shipSelector.gameObject.SetActive(true); 
                shipSelector.selectorOptions = new string[shipsCurrentHarbour.Count - 1 + 1]; // inclusive

                // Populate ship selector with ship type enums
                int length = 0;
                foreach (Ship s in shipsCurrentHarbour)
                {
                    shipSelector.selectorOptions[length] = s.type.ToString() + " - Informations";
                    length++;
                }
                shipSelector.value = currentIndex;
                shipSelector.RefreshShownValue();
            }
            else
            {
                shipSelector.gameObject.SetActive(false);
            }
        }

        public bool IsEmpty()
        {
            if (shipDatabase.GetShipsByCityDocked(HarbourCity).Count == 0)
            {
                return true;
            }
            return false;
        }

        public void IncrementShipSelector(List<Ship> shipsCurrentHarbour)
        {
            if (shipsCurrentHarbour.Count > 1)
            {
                currentIndex = shipsCurrentHarbour.Count - 1;
            }
        }

        public void DecreaseShipSelector()
        {
            if (currentIndex > 0)
            {
                currentIndex--;
            }
        }

        public void ResetShipSelector()
        {
            currentIndex = 0;
        }

        public void OnShipSelectorBtnClick()
        {
            bool increase = false;
            // The direction is read before currentIndex is overwritten. Moving up keeps focus on
            // the increment button, or on the decrement button when increment is disabled, and
            // moving down does the reverse. Focus is then applied after 0.1 s.
            if (currentIndex < shipSelector.value)
            {
                increase = true;
            }
            currentIndex = shipSelector.value;
            RefreshShipView();

            if (increase)
            {
                SetFallbackSelectUI((shipSelector.incBtn.enabled) ? shipSelector.incBtn.gameObject : shipSelector.decBtn.gameObject);
            }
            else
            {
                SetFallbackSelectUI((shipSelector.decBtn.enabled) ? shipSelector.decBtn.gameObject: shipSelector.incBtn.gameObject);
            }
            
            StartCoroutine(SelectUIDelayed(0.1f));
        }

        public void PlaceItemIntoShipCargoBar(Item item)
        {
            // The slot and the Ship's cargo list are updated together, so the view and the model
            // agree. Each cargo entry stores only the item id.
            shipView.SetItemIntoSlot(item, shipView.GetFirstFreeSlot());
            shipView.ship.cargo.Add(new CargoData(item.id));
        }

        public void RemoveCargoItemFromShip(Item item)
        {
            // Removes only the first cargo entry with a matching id. The break also ends the
            // foreach straight after the list is changed, which would otherwise throw on the next
            // step.
            foreach (CargoData cargodata in shipView.ship.cargo)
            {
                if (cargodata.itemID.Equals(item.id))
                {
                    shipView.ship.cargo.Remove(cargodata);
                    break;
                }
            }
        }

        public override void Show()
        {
            base.Show();
            InitDatabase();
            RefreshShipView();
            RefreshShopsPrices();
            SetupEmptyScreens();
            SelectDefault();
        }

        public void SelectDefault()
        {
            // The fallback is cleared before the active tab is made the default, so an older
            // fallback from a tab or selector click does not win focus.
            SetFallbackSelectUI(null);
            SetDefaultSelectUI(GetActiveTab().gameObject);
            SelectUI();
        }

        public void RefreshShopsPrices()
        {
            foreach (ShopView shop in shops)
            {
                shop.RefreshView(ItemType.All);
                shop.UpdateMoney(0);
            }
        }

        public void SetupEmptyScreens()
        {
            // A market counts as empty when its items' buy values and sell values both sum to
            // zero, for example when it has no items or every item is priced 0/0. The tickets and
            // crew panels use the same rule through LINQ sums.
            int buyValueSum = 0;
            int sellValueSum = 0;
            bool shouldOpenEmptyScreen;

            foreach(Item item in shipMarketView.itemsToSell)
            {
                buyValueSum += item.buyValue;
                sellValueSum += item.sellValue;
            }

            shouldOpenEmptyScreen = buyValueSum == 0 && sellValueSum == 0;
            ticketsMarketView.noTicketsForSale.gameObject.SetActive(ticketsMarketView.itemsToSell.Sum(i => i.buyValue) == 0 && ticketsMarketView.itemsToSell.Sum(i => i.sellValue) == 0);
            shipMarketView.noShipsForSale.gameObject.SetActive(shouldOpenEmptyScreen);
            crewShopView.noShipsForSale.gameObject.SetActive(crewShopView.itemsToSell.Sum(i => i.buyValue) == 0 && crewShopView.itemsToSell.Sum(i => i.sellValue) == 0);
        }

        public void OnTabButtonClick(GameObject clickedTab)
        {
            // Skip if off selection
            if (!clickedTab.GetComponent<Toggle>().isOn)
            {
                return;
            }

            // Prices and empty screens are recomputed on every tab switch, before the new tab is
            // shown.
            RefreshShopsPrices();
            SetupEmptyScreens();
            SetTabActive(clickedTab.GetComponent<Toggle>());
            SetFallbackSelectUI(clickedTab);

            StartCoroutine(SelectUIDelayed(0.1f));
        }

        public void OnTabPointerDown(GameObject clickedTab)
        {
            // Skip if not selectable in any resolution-related scenario
            if (clickedTab.GetComponent<Toggle>().isOn || !clickedTab.GetComponent<Toggle>().interactable)
            {
                return;
            }

            // The click sound plays only for a tab that can actually switch.
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
        }

        private void OnSellCargoItemClick(ItemSlotView slot)
        {
            // Only items that the cargo shop can resolve are sold. Each sale sells one unit and
            // clears that slot.
            Item shopItem = cargoView.FindItemByReference(slot.Item);

            if (shopItem == null)
            {
                return;
            }

            if (shopItem.sellValue == 0 && shopItem.buyValue == 0)
            {
                // unsellable item. Special Quest Reward
                return;
            }

            cargoView.SellItem(slot.Item, 1);
            MonoSingleton<SoundManager>.Instance.PlaySingle("Coins");
            shipView.RemoveItem(slot);
        }

        private void OnDropCargoItemClick(ItemSlotView slot)
        {
            // Only ship cargo slots are dropped here; other slot types that share the context menu
            // are ignored. After confirmation, both the cargo data and the slot are cleared.
            if (slot is ShipCargoSlotView)
            {
                ModalController.Instance.Choice(
                    "Cette action supprimera l'objet de votre cargaison. Êtes-vous sûr de vouloir l'abandonner ?",
                    () => 
                    {
                        RemoveCargoItemFromShip(slot.Item);
                        shipView.RemoveItem(slot);
                    }, null);
            }
        }

        private void SetTabActive(Toggle tab)
        {
            bool joystickActive = MonoSingleton<SettingsManager>.Instance.IsJoystickActive();

            for (int i = 0; i < tabs.Length; i++)
            {
                if (tabs[i].gameObject.Equals(tab.gameObject))
                {
                    tabs[i].isOn = true;
                    // The open tab stays interactable only when a joystick is active. Containers
                    // are hidden through CanvasGroup alpha rather than being deactivated.
                    tabs[i].interactable = joystickActive;
                    tabContainers[i].GetComponent<CanvasGroup>().alpha = 1f;
                }
                else
                {
                    tabs[i].isOn = false;
                    tabs[i].interactable = true;
                    tabContainers[i].GetComponent<CanvasGroup>().alpha = 0f;
                }
            }
        }

        private Toggle GetActiveTab()
        {
            for (int i = 0; i < tabs.Length; i++)
            {
                if (tabs[i].isOn)
                {
                    return tabs[i];
                }
            }
            return tabs[0]; // return first tab by default
        }

        protected override void OnSelect(GameObject gameObject)
        {
            base.OnSelect(gameObject);

            // A selection is remembered as the fallback focus only while the harbour is visible.
            if (!isVisible)
            {
                return;
            }

                      SetFallbackSelectUI(gameObject);
        }

        private void OnContextMenuHide(ItemSlotView item)
        {
            if (!isVisible)
            {
                return;
            }

            // Gives UI focus back to the harbour after the context menu closes, but only while the
            // harbour is visible.
            SelectUI();
        }
    }
}
