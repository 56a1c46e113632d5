using System.Collections.Generic;
using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// A static class containing helpers that relate to Towns.
    /// </summary>
    public static class TownHelper
    {
        /// <summary>
        /// A list of forks that a user can leave a city within other than "leave".
        /// </summary>
        public static readonly List<string> ConditionalTownKnots = new List<string>() 
        { 
            "city_of_mystery", "the_standing_stones", "castle_ravayne",
            "merchant_caravan", "gypsies_caravan", "brazen", "dweomer",
            "castle_lost_souls_ground_floor", "castle_lost_souls_first_floor",
            "castle_lost_souls_second_floor"
        };

        /// <summary>
        /// A list of locations that have a Vade Mecum.
        /// </summary>
        public static readonly List<string> VadeMecumTownKnots = new List<string>()
        {
            "yellowport", "yarimura", "aku", "ringhorn", "chambara", "dunpala", "dweomer"
        };

        /// <summary>
        /// Towns that will have an alternate cargo price.
        /// </summary>
        public static readonly List<string> AltCargoPricesTownKnots = new List<string>
        {
            "hagashin", "narai", "chambara"
        };

        /// <summary>
        /// A list of items that Vervayens gave as a "gift" that you will need to "repay".
        /// </summary>
        public static readonly List<string> VervayensGifts = new List<string>
        {
            "leather_armor", "sword", "axe", "mace", "spear", "dagger", "staff", "bow", "crossbow",
            "sling", "candle", "rope"
        };

        /// <summary>
        /// A list of towns where trading requires a merchant's cloak.
        /// </summary>
        public static readonly List<string> MerchantCloakTownKnots = new List<string>() { "inkatek", "sheka_tel" };

        /// <summary>
        /// Check if the specified location is a merchant cloak requirement city.
        /// </summary>
        /// <param name="townKnot">Town knof to check.</param>
        /// <returns>True, if this is such town. Otherwise, false.</returns>
        public static bool IsMerchantCloakRequired(string townKnot)
        {
            return MerchantCloakTownKnots.Contains(townKnot);
        }

        /// <summary>
        /// Checks if an item is a "Vervayen's gift".
        /// </summary>
        /// <param name="itemID">Item to check.</param>
        /// <returns>True if it is a Vervayen's gift.</returns>
        public static bool IsItemVervayensGift(string itemID)
        {
            return VervayensGifts.Contains(itemID);
        }

        /// <summary>
        /// Checks whether a user leaves in a way that isn't "Leave".
        /// </summary>
        /// <param name="townKnot">Town knot to check.</param>
        /// <returns>True if the user can leave with a different verb than "Leave".</returns>
        public static bool IsLeavingTownConditional(string townKnot)
        {
            return ConditionalTownKnots.Contains(townKnot);
        }

        /// <summary>
        /// Checks whether the specified town can host a Vade Mecum.
        /// </summary>
        /// <param name="townKnot">Town knot to check.</param>
        /// <returns>True if it can.</returns>
        public static bool IsValidVadeMecumTown(string townKnot)
        {
            return VadeMecumTownKnots.Contains(townKnot);
        }

        /// <summary>
        /// Get the type of currency used in the specified town.
        /// </summary>
        /// <param name="townKnot">Town knot to check.</param>
        /// <returns>Currency used in the town.</returns>
        public static CurrencyType GetCurrencyTypeByTown(string townKnot)
        {
            switch (townKnot)
            {
                case "the_standing_stones":
                case "trau_underworld_trader":
                    return CurrencyType.Mithrals;
                default:
                    return CurrencyType.Shards;
            }
        }

        /// <summary>
        /// Checks whether the stash in the specified town is tracked for the "My Home..." Achievement.
        /// </summary>
        /// <param name="townKnot">Town knot to check.</param>
        /// <returns>True if the stash in the specified town is tracked for the achievement.</returns>
        public static bool IsCountedTowardsHouseOwnedAch(string townKnot)
        {
            return !townKnot.Equals("isle_of_druids_forest");
        }
    }

    /// <summary>
    /// Handles the representation of TownView. A TownView is what the player sees when inside of a town,
    /// with the town's image and its locations.
    /// Another TownView exists for Lost Souls Castle, which has a map of the castle.
    /// </summary>
    public class TownView : MonoBehaviour
    {
        public string townKnot;
        public bool isTutorial;
        public QuestList questDB;

        GamebookManager gamebook;
        StoryController story;
        StoryView storyView;
        QuestIconView[] questIcons;
        MerchantView merchant;

        void Awake()
        {
            gamebook = MonoSingleton<GamebookManager>.Instance;
            story = StoryController.Instance;
        }

        void Start()
        {

            storyView = GetComponentInParent<StoryView>();
            questIcons = GetComponentsInChildren<QuestIconView>();
            merchant = story.merchantView.GetComponent<MerchantView>();

            RefreshQuestIconsView();
        }

        void OnEnable()
        {
            story.questsLogView.OnQuestTrackStatusUpdated += RefreshQuestIconsView;
            story.merchantView.GetComponent<MerchantView>().OnItemSold += OnItemSell;
            story.merchantView.GetComponent<MerchantView>().OnItemPurchased += OnItemBuy;
        }

        void OnDisable()
        {
            story.questsLogView.OnQuestTrackStatusUpdated -= RefreshQuestIconsView;
            story.merchantView.GetComponent<MerchantView>().OnItemSold -= OnItemSell;
            story.merchantView.GetComponent<MerchantView>().OnItemPurchased -= OnItemBuy;
        }

        /// <summary>
        /// Gets all town locations.
        /// </summary>
        /// <returns>Array of all UISelectables.</returns>
        public UISelectable[] GetTownLocations()
        {
            return GetComponentsInChildren<UISelectable>();
        }

        /// <summary>
        /// Called when "Leave is selected"
        /// </summary>
        public void OnLeaveCityBtnClick()
        {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            LeaveCity();
        }

        /// <summary>
        /// Handles the leaving of a city.
        /// If the name of the town is in the special "leave" cases,
        /// the story UI will be updated and the user will see options of how to leave.
        /// Otherwise, the story view will be hidden and the map will be focused on.
        /// </summary>
        public void LeaveCity()
        {
            if (TownHelper.IsLeavingTownConditional(townKnot))
            {
                storyView.UpdateStoryPath(townKnot + ".leave");
            }
            else
            {
                storyView.Hide();
                story.FocusOnMap();
            }
        }

        /// <summary>
        /// Called when the Market button is clicked.
        /// </summary>
        public void OnMarketButtonClick()
        {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            
            // Market requires merchant cloak
            if (TownHelper.IsMerchantCloakRequired(townKnot) && gamebook.HasItem("merchants_cloak") == false && gamebook.HasChamseaTitle() == false)
            {
                ModalController.Instance.Choice("Pour acheter ou vendre quoi que ce soit ici, vous devez posséder une cape de marchand. "
                    + "Si vous ne possédez pas cet objet, aucun marchand ne contreviendra aux lois du Roi Serpent.", null);
                return;
            }

            // Show hint for the inventory
            story.Hint("hint_inventory_right_click", 0.6f);

            string label = "Market";

            // Get pretty types by reading ink dialog
            CurrencyType currency = TownHelper.GetCurrencyTypeByTown(townKnot);
            label = gamebook.GetCityNameByKnotID(townKnot) + " " + label;
            string text = gamebook.GetTextAtKnotPath(townKnot + ".market");

            merchant.Init(townKnot, ShopType.Market, currency, label, text);
            story.ShowUIWindowManually<MerchantDialogueView>();
        }

        /// <summary>
        /// Called when the player sells an item on the Market tab.
        /// Updates stories in ways that weren't otherwise possible.
        /// </summary>
        /// <param name="itemId">Item sold.</param>
        public void OnItemSell(string itemId)
        {
            // Headhunter ambush after sold to smogmaw
            if (townKnot.Equals("smogmaw") && itemId.Equals("pirate_captain_head"))
            {
                story.OnItemSoldReaction("headhunter_ambush");
            }

            // Horza get angry if you sell anything
            if (townKnot.Equals("vervayens") && TownHelper.IsItemVervayensGift(itemId))
            {
                story.OnItemSoldReaction("broken_hospitality");
            }
        }

        /// <summary>
        /// On buy item handler, updates related quests.
        /// </summary>
        /// <param name="itemId">Item id.</param>
        public void OnItemBuy(string itemId)
        {
            // Book of Jungle Perils quest track
            if (townKnot.Equals("begotombo") && itemId.Equals("book_jungle_perils"))
            {
                story.OnItemSoldReaction("book_of_jungle_perils");
            }

            // Tarantula Wasp Venom handover
            if (townKnot.Equals("sheka_tel") && itemId.Equals("tarantula_venom"))
            {
                story.OnItemSoldReaction("tarantula_merchant");
            }
        }

        /// <summary>
        /// Enters castle related town stories when Castle button is pressed.
        /// </summary>
        public void OnCastleButtonClick()
        {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            storyView.UpdateStoryPath(townKnot + ".castle");
        }

        /// <summary>
        /// Enters mage related town stories when Magus, Mage or Priest button is pressed.
        /// </summary>
        public void OnMageButtonClick()
        {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            storyView.UpdateStoryPath(townKnot + ".magus");
        }

        /// <summary>
        /// Opens local Trading Post when Trading Post button is pressed.
        /// </summary>
        public void OnTradingGuildButtonClick()
        {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            storyView.UpdateStoryPath(townKnot + ".merchant_guild");
        }

        /// <summary>
        /// Dungeons open
        /// </summary>
        public void OnDungeonsButtonClick()
        {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            storyView.UpdateStoryPath(townKnot + ".dungeon");
        }

        /// <summary>
        /// Enters mage or black magus tower when Tower button is pressed.
        /// </summary>
        public void OnTowerButtonClick()
        {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            storyView.UpdateStoryPath(townKnot + ".tower");
        }

        /// <summary>
        /// Attends to a minstrel performance when Minstrel button is pressed.
        /// </summary>
        public void OnMinstrelButtonClick()
        {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            storyView.UpdateStoryPath(townKnot + ".minstrel");
        }

        /// <summary>
        /// Starts route which leads to the castle.
        /// </summary>
        public void OnGatehouseButtonClick()
        {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            Debug.Log("Gatehouse clicked: " + townKnot);
            storyView.UpdateStoryPath(townKnot + ".castle_gatehouse");
        }

        /// <summary>
        /// Starts route which leads to the castle artificier.
        /// </summary>
        public void OnArtificerButtonClick()
        {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            if (!gamebook.HasAccessToArtificer())
            {
                ModalController.Instance.Choice("Vous ne pouvez pas encore accéder à l'artificier.", null);
                return;
            }

            storyView.UpdateStoryPath("blacksmith");
        }

        /// <summary>
        /// Starts route which leads to the hero's stash.
        /// </summary>
        public void OnStashButtonClick()
        {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();

            // Check whether player has a key or a pass to the stash
            if (gamebook.IsTextAtKnotPathVisitted($"{townKnot}.stash_access"))
            {
                // Stash has been tracked for the achievement
                if (TownHelper.IsCountedTowardsHouseOwnedAch(townKnot))
                {
                    gamebook.AddAch("ACH_HOME_IS");
                }
                
                // Now bring the thing up.
                story.Hint("hint_stash", 0.6f);
                story.ShowUIWindowManually<StashView>();
            }
            // The player has to break in or pay to get his stuff back.
            else
            {
                storyView.UpdateStoryPath($"{townKnot}.stash");
            }
        }

        /// <summary>
        /// Handles the port visiting when the Port button is pressed.
        /// </summary>
        public void OnPortButtonClick()
        {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();

            // Port requires Merchants Cloak to open
            if (TownHelper.IsMerchantCloakRequired(townKnot) && gamebook.HasItem("merchants_cloak") == false)
            {
                ModalController.Instance.Choice("To buy or sell anything here, you must possess a merchant’s cloak. "
                    + "If you do not possess this item, none of the merchants will contravene the Serpent King’s laws.", null);
                return;
            }

            // Open the sell screen
            story.harbourView.Init(townKnot);
            story.ShowUIWindowManually<HarbourView>();
        }

        /// <summary>
        /// Starts route which leads to the Inn.
        /// </summary>
        public void OnInnButtonClick()
        {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            storyView.UpdateStoryPath(townKnot + ".tavern");
        }

        public void OnTempleButtonClick()
        {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            storyView.UpdateStoryPath(townKnot + ".temple");
        }


        public void OnExploreButtonClick()
        {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            storyView.UpdateStoryPath(townKnot + ".explore");
        }

        /// <summary>
        /// Refreshes the Quest Marks shown on the left side of the town selections.
        /// If the quest mark is in red, the quest is in progress.
        /// If the quest mark is in yellow, the quest is unlocked.
        /// </summary>
        void RefreshQuestIconsView()
        {
            foreach (QuestIconView q in questIcons)
            {
                q.gameObject.SetActive(false);
            }


            if (questDB == null)
            {
                return;
            }

            foreach (Quest q in questDB.quests)
            {
                if (gamebook.IsQuestTracked(q.ink_knot))
                {
                    QuestStatus status = q.GetQuestStatus(gamebook);
                    if (status == QuestStatus.Started)
                    {
                        foreach (QuestIconView qi in questIcons)
                        {
                            if (qi.id == q.ink_knot && qi.isTarget == true && q.GetInkTargetAreas().Count == 1)
                            {
                                qi.gameObject.SetActive(true);
                                break;
                            }
                        }
                    }
                    else if (status == QuestStatus.Updated)
                    {
                        foreach (QuestIconView qi in questIcons)
                        {
                            if (qi.id == q.ink_knot && qi.isTarget == true)
                            {
                                qi.gameObject.SetActive(true);
                                break;
                            }
                        }
                    }
                    else if (status == QuestStatus.Pending)
                    {
                        foreach (QuestIconView qi in questIcons)
                        {
                            if (qi.id == q.ink_knot && qi.isTarget == false)
                            {
                                qi.gameObject.SetActive(true);
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
}
