// The inventory, merchant, stash, forge and harbour prefabs of the story scene, as their files hold them, with the spells
// window's entries, the bestiary's tabs and entries, and the status effects' icons; the data assets they point to.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LorroRa.Host
{
    public static class InventoryViews
    {
        /// <summary>How many item slots a market's list has.</summary>
        public const int MerchantSlots = 20;

        /// <summary>How many item slots each of the port's shops has.</summary>
        public const int PortSlots = 4;

        public static void Register()
        {
            // The town's dialogues: closing one shows again the one it was opened over (StoryController's stack)
            foreach (Type type in new[] { typeof(MerchantDialogueView), typeof(InputMunitionStackView), typeof(StashView), typeof(MoneyTransferView),
                typeof(ForgeView), typeof(HarbourView) })
            {
                Action<Component> before = Wiring.Compose.TryGetValue(type, out Action<Component> a) ? a : null;
                Wiring.Compose[type] = c =>
                {
                    before?.Invoke(c);
                    ((DialogueView)c).IsStackable = true;
                };
            }

            // The market: its slots, the type filters (the last one, "all", is the default) and the two price filters
            Compose<MerchantView>(merchant =>
            {
                for (int i = 0; i < MerchantSlots; i++)
                {
                    Wiring.Wire(Child<MerchantSlotView>(merchant, "Shop" + i));
                }
                merchant.tabsPriceFilters = new[] { PriceFilter(merchant, "ForSale", "En vente"), PriceFilter(merchant, "BuysOnly", "Rachète seulement") };
            });
            After<MerchantView>(merchant =>
            {
                (string type, string label)[] tabs = { ("Weapon", "Armes"), ("Armor", "Armures"), ("Consumable", "Consommables"), ("All", "Tout") };
                merchant.tabsCommonFilters = new Button[tabs.Length];
                for (int i = 0; i < tabs.Length; i++)
                {
                    Button tab = Child<Button>(merchant, tabs[i].type);
                    Child<Text>(tab, "Text").text = tabs[i].label;
                    TypeFilterTab filter = Add<TypeFilterTab>(tab);
                    filter.type = tabs[i].type;
                    tab.onClick.AddPersistentListener(filter, "OnClick");
                    merchant.tabsCommonFilters[i] = tab;
                }
                foreach (Transform made in merchant.transform)
                {
                    if (made.name.StartsWith("tabsCommonFilters"))
                    {
                        UnityEngine.Object.DestroyImmediate(made.gameObject);
                    }
                }
            });

            // The stash: each tab's inventory shows while its group is opaque; each tab button opens its own
            After<StashView>(stash =>
            {
                string[] tabs = { "Coffre 1", "Coffre 2", "Coffre 3" };
                for (int i = 0; i < stash.stashTabs.Count; i++)
                {
                    Add<CanvasGroup>(stash.stashInventories[i]);
                    Label(stash.stashTabs[i], tabs[i]);
                    StashTabClick click = Add<StashTabClick>(stash.stashTabs[i]);
                    click.index = i;
                    stash.stashTabs[i].onClick.AddPersistentListener(click, "OnClick");
                }
                Label(stash.depositBtn, "Déposer");
                Label(stash.withdrawBtn, "Retirer");
                Label(stash.addStashTabBtn, "Acheter un onglet");
            });

            // The forge draws its upgrades from its own list
            Wiring.Assets["ForgeView.rewardList"] = "Data/ForgeRewards";

            // The harbour: a tab for each of the port's shops (each with its own goods), the docked ship and its hold
            Wiring.Assets["HarbourView.shipList"] = "Data/Ships";
            Wiring.Assets["PortEntriesList"] = "Data/PortEntries";
            Compose<HarbourView>(harbour =>
            {
                // it stays active while hidden: the town refreshes its ship (and the ship's hold) before showing it
                harbour.CanTurnOff = false;
                harbour.shipDatabase = new ShipList { ships = new List<Ship>() };
                harbour.cargoView = PortShop<CargoView, CargoSlotView>(harbour, "Cargaisons", "Data/Cargo");
                harbour.shipMarketView = PortShop<ShipsMarketView, ShipMarketSlotView>(harbour, "Navires", "Data/Ships");
                harbour.ticketsMarketView = PortShop<TicketsShopView, TicketSlotView>(harbour, "Passages", "Data/Tickets");
                harbour.crewShopView = PortShop<CrewShopView, CrewSlotView>(harbour, "Equipages", "Data/Crew");
                harbour.shops = new List<ShopView> { harbour.cargoView, harbour.shipMarketView, harbour.ticketsMarketView, harbour.crewShopView };
                harbour.tabContainers = harbour.shops.Select(shop => shop.transform.parent.gameObject).ToArray();
                harbour.tabs = harbour.shops.Select(shop =>
                {
                    Toggle tab = Child<Toggle>(harbour, shop.transform.parent.name);
                    Child<Text>(tab, "Text").text = shop.transform.parent.name;
                    return tab;
                }).ToArray();
            });
            After<HarbourView>(harbour =>
            {
                harbour.shipView.shipSelector = harbour.shipSelector;
                harbour.shipEmptyView.noShipOwned.text = "Vous ne possédez aucun navire.";
                harbour.shipEmptyView.noShipDocked.text = "Aucun de vos navires n'est amarré dans ce port.";
                harbour.shipMarketView.noShipsForSale.gameObject.AddComponent<Text>().text = "Aucun navire à vendre dans ce port.";
                harbour.ticketsMarketView.noTicketsForSale.gameObject.AddComponent<Text>().text = "Aucun passage à vendre dans ce port.";
                harbour.crewShopView.noShipsForSale.gameObject.AddComponent<Text>().text = "Aucun marin à engager dans ce port.";
                harbour.shipView.itemSlotViewPrefab.name = "Hold";
                Label(harbour.shipView.transform.Find("SellShip").GetComponent<Button>(), "Vendre le navire");
                Label(harbour.shipView.transform.Find("SetSail").GetComponent<Button>(), "Prendre la mer");
            });

            // The hero's ship on the map: a skin for each type of ship
            Compose<ShipPlayerView>(ship => ship.shipSkins = Enum.GetNames(typeof(ShipType)).Select(type =>
            {
                Sprite skin = Sprite.Create(null, new Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f));
                skin.name = type;
                return skin;
            }).ToArray());

            // The ship manifest's row for a fleet with no ship
            After<ShipManifest>(manifest =>
            {
                if (manifest.shipEntryEmptyPrefab == manifest.shipEntryPrefab)
                {
                    manifest.shipEntryEmptyPrefab = UnityEngine.Object.Instantiate(manifest.shipEntryPrefab, manifest.shipEntryPrefab.transform.parent);
                    manifest.shipEntryEmptyPrefab.name = "NoShip";
                    manifest.shipEntryEmptyPrefab.type.text = "Vous ne possédez aucun navire.";
                }
            });

            // The item the hero holds between two clicks (picked up from a slot, not yet put down)
            Compose<ItemDraggedView>(dragged => Child<DraggedItemLabel>(dragged, "held"));

            // The frames of the rarities (a skill's border in the spells window), as the scene's FrameHelper holds them
            After<FrameHelper>(frames =>
            {
                if (frames.frames.Length == 0)
                {
                    frames.frames = new Sprite[Enum.GetValues(typeof(FrameType)).Length];
                }
            });

            // A skill's entry in the spells window: its add button memorizes, its remove button forgets
            After<SpellEntryView>(entry =>
            {
                Transform memorize = entry.transform.Find("Memorize");
                if (memorize != null && memorize.gameObject != entry.addButton.gameObject)
                {
                    UnityEngine.Object.DestroyImmediate(memorize.gameObject);
                    entry.addButton.onClick.AddPersistentListener(entry, "OnMemorizeButtonClick");
                }
                Label(entry.addButton, "Mémoriser");
                Label(entry.removeButton, "Oublier");
                Add<SpellEntryButtonNames>(entry);
            });

            // The spells window: a tab for each school, whose toggle shows the hero's skills of that school
            Compose<SpellsView>(spells => spells.tabs = new[] { "Warrior", "Mage", "Priest", "Rogue", "Wayfarer", "Troubadour" }.Select(school =>
            {
                Toggle toggle = Child<Toggle>(spells, school);
                Child<Text>(toggle, "Text").text = school;
                SpellTabView tab = Add<SpellTabView>(toggle);
                tab.id = school;
                toggle.onValueChanged.AddPersistentListener(Add<SpellTabClick>(toggle), "OnClick");
                return tab;
            }).ToArray());

            // The bestiary: a tab for each area of the world, and an entry for each enemy (its button shows its details)
            Compose<BestiaryView>(bestiary =>
            {
                foreach ((string field, string label) in new[] { ("overviewTab", "OverViewTab"), ("statsTab", "StatsTab") })
                {
                    GameObject go = new GameObject(label);
                    go.transform.SetParent(bestiary.transform, false);
                    Toggle toggle = (Toggle)Wiring.Add(go, typeof(Toggle));
                    Child<Image>(toggle, "Background");
                    Child<Text>(toggle, "Text").text = label == "StatsTab" ? "Détails" : "Aperçu";
                    toggle.onValueChanged.AddPersistentListener(bestiary, "On" + label + "Click");
                    Scenes.Set(bestiary, field, Add<BestiaryTabView>(toggle));
                }
            });
            After<BestiaryView>(bestiary =>
            {
                // the enemy's details sit in the stats container, shown on the stats tab only
                Transform stats = Scenes.Get<Transform>(bestiary, "statsContainer");
                foreach (string field in new[] { "enemyAvatar", "enemySubtitle", "rankValue", "offenceValue", "defenceValue", "staminaValue",
                    "damageValue", "actionPointsValue", "rangeValue", "descValue" })
                {
                    Scenes.Get<Component>(bestiary, field).transform.SetParent(stats, false);
                }
                List<BestiaryTabView> tabs = Scenes.Get<List<BestiaryTabView>>(bestiary, "tabs");
                foreach (WorldmapArea area in Enum.GetValues(typeof(WorldmapArea)))
                {
                    if (area == WorldmapArea.None)
                    {
                        continue;
                    }
                    Toggle toggle = Child<Toggle>(bestiary, area.ToString());
                    Child<Image>(toggle, "Background");
                    Child<Text>(toggle, "Text").text = area.ToString();
                    BestiaryTabView tab = Add<BestiaryTabView>(toggle);
                    tab.WorldmapArea = area;
                    toggle.onValueChanged.AddPersistentListener(bestiary, "OnTabClick", tab);
                    tabs.Add(tab);
                }
            });
            After<BestiaryEntryView>(entry => Add<BestiaryEntryButtonName>(entry));

            // The item's context menu: a cursed item is opened as an item is used
            After<ContextMenuView>(menu => menu.open.onClick.AddPersistentListener(menu, "OnUseItemClick"));

            // A buff's, disease's or curse's icon on the hero's frame
            Compose<StatusEffectView>(effect => Child<StatusEffectLabel>(effect, "label"));
        }

        private static void Label(Button button, string text)
        {
            Text label = button.GetComponentInChildren<Text>(true) ?? Child<Text>(button, "Text");
            label.text = text;
        }

        /// <summary>A shop of the port on its own tab, with its slots and its goods.</summary>
        private static TShop PortShop<TShop, TSlot>(HarbourView harbour, string tab, string goods) where TShop : ShopView where TSlot : ShopSlotView
        {
            GameObject container = new GameObject(tab, typeof(CanvasGroup));
            container.transform.SetParent(harbour.transform, false);
            TShop shop = (TShop)Wiring.Add(new GameObject(typeof(TShop).Name), typeof(TShop));
            shop.transform.SetParent(container.transform, false);
            shop.itemDatabase = Resources.Load<ItemList>(goods);
            for (int i = 0; i < PortSlots; i++)
            {
                Wiring.Wire(Child<TSlot>(shop, tab + i));
            }
            Wiring.Wire(shop);
            return shop;
        }

        /// <summary>A price filter toggle, whose click reaches the market before the toggle turns itself on.</summary>
        private static Toggle PriceFilter(MerchantView merchant, string name, string label)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(merchant.transform, false);
            go.AddComponent<PriceFilterClick>();
            Toggle toggle = (Toggle)Wiring.Add(go, typeof(Toggle));
            Child<Text>(toggle, "Text").text = label;
            return toggle;
        }

        private static void Compose<T>(Action<T> compose) where T : Component
        {
            Action<Component> before = Wiring.Compose.TryGetValue(typeof(T), out Action<Component> a) ? a : null;
            Wiring.Compose[typeof(T)] = c =>
            {
                before?.Invoke(c);
                compose((T)c);
            };
        }

        private static void After<T>(Action<T> after) where T : Component
        {
            Action<Component> before = Wiring.After.TryGetValue(typeof(T), out Action<Component> a) ? a : null;
            Wiring.After[typeof(T)] = c =>
            {
                before?.Invoke(c);
                after((T)c);
            };
        }

        private static T Add<T>(Component c) where T : Component
        {
            return c.GetComponent<T>() ?? (T)Wiring.Add(c.gameObject, typeof(T));
        }

        private static T Child<T>(Component parent, string name) where T : Component
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return (T)Wiring.Add(go, typeof(T));
        }
    }

    /// <summary>Stands in for the string argument that a market's type tab passes in its inspector-set onClick.</summary>
    public class TypeFilterTab : MonoBehaviour
    {
        public string type;

        public void OnClick()
        {
            MerchantView merchant = GetComponentInParent<MerchantView>();
            merchant.OnTabButtonClick(type);
            merchant.OnTabButtonClickSetActive(gameObject);
        }
    }

    /// <summary>Stands in for the event trigger of a market's price filter, which calls the market on pointer down.</summary>
    public class PriceFilterClick : MonoBehaviour, IPointerClickHandler
    {
        public void OnPointerClick(PointerEventData eventData)
        {
            GetComponentInParent<MerchantView>().OnTabPriceFilterButtonClick(gameObject);
        }
    }

    /// <summary>Stands in for the int argument that a stash tab passes in its inspector-set onClick.</summary>
    public class StashTabClick : MonoBehaviour
    {
        public int index;

        public void OnClick()
        {
            StashView stash = GetComponentInParent<StashView>();
            stash.OnTabButtonClick(index);
            stash.OnTabButtonClickSetActive(gameObject);
        }
    }

    /// <summary>Stands in for the string argument (the school) that a spells window's tab passes in its inspector-set onValueChanged.</summary>
    public class SpellTabClick : MonoBehaviour
    {
        public void OnClick()
        {
            GetComponentInParent<SpellsView>().OnSkillTabButtonClick(GetComponent<SpellTabView>().id);
        }
    }

    /// <summary>Stands in for the dragged item's icon under the pointer, which the text screen can't show: its name.</summary>
    [RequireComponent(typeof(Text))]
    public class DraggedItemLabel : MonoBehaviour
    {
        private void LateUpdate()
        {
            ItemDraggedView dragged = GetComponentInParent<ItemDraggedView>();
            GetComponent<Text>().text = dragged != null && dragged.IsDragged && dragged.item != null ? "En main : " + dragged.item.name + (dragged.amount > 1 ? " x" + dragged.amount : "") : "";
        }
    }

    /// <summary>Stands in for the skill's icon on an entry's buttons, which the text screen can't show: the buttons are named
    /// after the entry's skill ("memorize_whirlwind", "forget_whirlwind").</summary>
    public class SpellEntryButtonNames : MonoBehaviour
    {
        private void LateUpdate()
        {
            SpellEntryView entry = GetComponent<SpellEntryView>();
            SkillView skill = GetComponentInChildren<SkillView>(true);
            if (skill != null && skill.Skill != null)
            {
                entry.addButton.name = "memorize_" + skill.Skill.id;
                entry.removeButton.name = "forget_" + skill.Skill.id;
            }
        }
    }

    /// <summary>Stands in for the enemy's picture on a bestiary entry, which the text screen can't show: the entry's button
    /// is named after its place in the list ("enemy0", "enemy1"...).</summary>
    public class BestiaryEntryButtonName : MonoBehaviour
    {
        private void LateUpdate()
        {
            Transform details = transform.Find("ShowDetails");
            if (details != null)
            {
                details.name = "enemy" + transform.GetSiblingIndex();
            }
        }
    }

    /// <summary>Stands in for a status effect's icon, which the text screen can't show: the title its tooltip gives.</summary>
    [RequireComponent(typeof(Text))]
    public class StatusEffectLabel : MonoBehaviour
    {
        private void LateUpdate()
        {
            InfoTextView info = transform.parent.GetComponentInChildren<InfoTextView>(true);
            GetComponent<Text>().text = info != null && !string.IsNullOrEmpty(info.title) ? "[" + info.title + "]" : "";
        }
    }
}
