/*
 * Drives the game end to end through the same text commands a player would type, and checks the
 * inventory, market, stash, forge, harbour, skill, quest and bestiary screens. The constructor
 * gives each test a fresh game: it wipes saved files and prefs, starts the engine, records every
 * tutorial tip, and creates a hero named Aldric. Dispose then resets the engine. Tests reach a
 * passage with GoTo and read the screen text each Game.Command returns. They find slots on that
 * text with SlotOf and check results both there and on the singletons behind the screens. Money
 * sums start from the new hero's purse of 16, which several assertions check directly.
 */
using System.IO;
using System.Linq;
using LorroRa.Host;
using UnityEngine;
using Xunit;

namespace LorroRa.Tests
{
    /// <summary>The jobs of the inventory, the merchant, the stash, the forge, the harbour, the spells, the quest log and
    /// the bestiary, run from the start as a player types them, and the rules they rest on.</summary>
    [Collection("Engine")]
    public class InventoryJobTests : System.IDisposable
    {
        /// <summary>
        /// Reads the singleton anew on every use, so it always refers to whatever instance the
        /// current game holds after the constructor and Engine.Reset.
        /// </summary>
        private static GamebookManager Gm
        {
            get { return GamebookManager.Instance; }
        }

        private static BackpackView Backpack
        {
            get { return InventoryController.Instance.backpack; }
        }

        /// <summary>
        /// The hero's whole purse, cast to int from the game value "money"; every sum below is
        /// checked against it.
        /// </summary>
        private static int Money
        {
            get { return (int)Gm.GetValue("money"); }
        }

        /// <summary>
        /// Runs before every test, so no test sees another's items, money or saves; the order is
        /// clear storage, start, tips, then create the hero.
        /// </summary>
        public InventoryJobTests()
        {
            // Saved games live in the persistent data folder, so deleting every file there means
            // the new game cannot pick up a save from an earlier test; the resume test makes its
            // own save inside its run.
            foreach (string file in Directory.GetFiles(Application.persistentDataPath))
            {
                File.Delete(file);
            }
            // Prefs are cleared before Game.Start so the game starts from empty prefs, not from
            // values an earlier run left.
            PlayerPrefs.DeleteAll();
            Game.Start();
            // Each tip id in the tips list loaded from Resources is passed to LocalStorage.SetTip
            // before the first click of the new-game flow.
            foreach (TutorialTip tip in Resources.Load<TutorialTipsList>("Data/TutorialTips").tips)
            {
                LocalStorage.SetTip(tip.id);
            }
            // Creates the hero through the new-game screens: the name Aldric typed here is the one
            // the sheet later shows as "Aldric, Follower of Maka".
            Game.Command("click NewGame");
            Game.Command("type nameInput Aldric");
            Game.Command("click classic");
            Game.Command("click Create");
            // Runs eight seconds of game time after Create so the opening passage is on screen
            // before any test clicks; the forest chest test clicks its choice straight away.
            Game.Run(8f);
        }

        public void Dispose()
        {
            // Resets the engine after each test, so the shared singletons the next constructor
            // starts on are not left from this run.
            Engine.Reset();
        }

        /// <summary>Takes the story to a passage, as a map choice does.</summary>
        private static string GoTo(string path)
        {
            // Sets the story path on the story view directly, skipping the choices that would lead
            // there, and then waits 1.5 seconds so the passage has shown; the screen after the
            // wait is returned.
            StoryController.Instance.GetStoryView().UpdateStoryPath(path);
            return Game.Command("wait 1.5");
        }

        /// <summary>Yellowport's streets, with the purse the thief's chase fills (1000 pieces).</summary>
        private static void RichInTown()
        {
            // The chase passage pays out a purse of 1000, so after returning to town the hero
            // holds 16 + 1000 = 1016, the figure the forge and harbour sums start from.
            GoTo("yellowport.explore");
            Game.Command("click Poursuivre le voleur qui s'enfuit avec la bourse d'un armateur");
            Game.Command("click Retourner en ville");
        }

        /// <summary>The name of the slot that shows this item on the screen ("Backpack3").</summary>
        private static string SlotOf(string screen, string itemName)
        {
            // Splits the screen into lines and takes the last line ending in ": " plus the name,
            // then keeps the part before the first colon: "Backpack3: Corde" gives "Backpack3".
            // Matching the line end means "Épée" does not match "Épée de qualité". If several
            // lines match, the last one wins, and LINQ's Last throws when none does.
            return screen.Split('\n').Last(line => line.EndsWith(": " + itemName)).Split(':')[0];
        }

        private static string Buy(string slot)
        {
            // Clicks a shop slot and then OUI on the confirmation it opens, returning the screen
            // after the purchase.
            Game.Command("click " + slot);
            return Game.Command("click OUI");
        }

        // ---- the hero's sheet and backpack ---------------------------------------------------------------------------

        [Fact]
        public void TheSheetShowsTheHerosGodBlessingAndMoney()
        {
            // Initiation costs 10 pieces, so the purse drops from 16 to 6; the sheet shows that 6
            // alone on its own line.
            GoTo("yellowport.temple");
            Game.Command("click Devenir initié de Maka (10 pièces)");
            string sheet = Game.Command("click inventory");

            Assert.Contains("Aldric, Follower of Maka", sheet);
            Assert.Contains("Bénédiction de Maka", sheet);
            Assert.Contains("\n6\n", sheet);
        }

        [Fact]
        public void AClickPicksAnItemUpAndAnotherPutsItDownOrOnItsStack()
        {
            // Places 10 arrows in slot 2 and 5 in slot 5 directly, without going through the
            // backpack's add logic, so the slot positions are known.
            Item arrows = InventoryController.Instance.itemList.FindItemByID("arrows");
            Backpack.InventorySlots[2].PlaceItemIntoSlot(arrows, 10);
            Backpack.InventorySlots[5].PlaceItemIntoSlot(arrows, 5);
            Game.Command("click inventory");

            // The first click picks up the whole stack of 5. Clicking slot 2, which holds the same
            // item, merges it into 10 + 5 = 15 and leaves slot 5 empty.
            Assert.Contains("En main : Flèches x5", Game.Command("click Backpack5"));
            Game.Command("click Backpack2");
            Assert.Equal(15, Backpack.InventorySlots[2].GetAmount());
            Assert.True(Backpack.InventorySlots[5].SlotIsEmpty());

            // Clicking a stack lifts all 15, and clicking an empty slot puts down all of them
            // there, emptying the slot they came from.
            Game.Command("click Backpack2");
            Game.Command("click Backpack7");
            Assert.Equal(15, Backpack.InventorySlots[7].GetAmount());
            Assert.True(Backpack.InventorySlots[2].SlotIsEmpty());
        }

        [Fact]
        public void AnItemGoesOnlyInTheEquipmentSlotOfItsType()
        {
            Backpack.AddItem(InventoryController.Instance.itemList.FindItemByID("potion_of_healing"));
            string sheet = Game.Command("click inventory");

            // Picks up the potion and tries to drop it on the weapon slot; the sword stays
            // equipped and the potion stays in hand, still dragged.
            Game.Command("click " + SlotOf(sheet, "Potion de soins"));
            string screen = Game.Command("click Mainhand");

            Assert.Contains("Mainhand: Épée", screen);
            Assert.Contains("En main : Potion de soins", screen);
            Assert.True(InventoryController.Instance.draggedItem.IsDragged);
        }

        [Fact]
        public void EquippingFromTheContextMenuSwapsTheWeaponAndUnequippingEmptiesTheSlot()
        {
            Backpack.AddItem(InventoryController.Instance.itemList.FindItemByID("dagger"));
            string sheet = Game.Command("click inventory");
            // Combat is read while the sword is equipped, so the expected drop of 1 is measured
            // against the sword.
            int combat = (int)Gm.character.combat.Value;

            // Equipping from the context menu swaps the two: the dagger takes the main hand and
            // the sword goes back into the backpack.
            Game.Command("rclick " + SlotOf(sheet, "Dague"));
            sheet = Game.Command("click Équiper");
            Assert.Contains("Mainhand: Dague", sheet);
            Assert.Equal(combat - 1, (int)Gm.character.combat.Value);
            Assert.True(Backpack.HasItem("sword"));

            // Retirer empties the weapon slot: the dagger leaves the equipped inventory and
            // returns to the backpack.
            Game.Command("rclick Mainhand");
            Game.Command("click Retirer");
            Assert.False(InventoryController.Instance.inventory.HasItem("dagger"));
            Assert.True(Backpack.HasItem("dagger"));
        }

        [Fact]
        public void DrinkingAHealingPotionGivesStaminaAndSpendsOnePotion()
        {
            // Stamina starts at 3, and one potion brings it to 8, so a healing potion is worth 5
            // stamina here.
            Gm.SetValue("stamina", 3);
            Backpack.AddItem(InventoryController.Instance.itemList.FindItemByID("potion_of_healing"), 2);
            // The count is read after adding two, so the check holds whatever potions the hero
            // started with.
            int potions = Backpack.GetItemQty("potion_of_healing");
            string sheet = Game.Command("click inventory");

            Game.Command("rclick " + SlotOf(sheet, "Potion de soins"));
            Game.Command("click Consommer");

            Assert.Equal(8, (int)Gm.GetValue("stamina"));
            Assert.Equal(potions - 1, Backpack.GetItemQty("potion_of_healing"));
        }

        [Fact]
        public void ABuffPotionRaisesCombatAndItsBuffShowsOnTheHerosFrame()
        {
            Backpack.AddItem(InventoryController.Instance.itemList.FindItemByID("potion_of_strength"));
            string sheet = Game.Command("click inventory");
            int combat = (int)Gm.character.combat.Value;

            Game.Command("rclick " + SlotOf(sheet, "Potion de force"));
            string screen = Game.Command("click Consommer");

            // The strength potion adds 1 to combat and shows as a "[Force]" label on the hero's
            // frame; the single potion added is used up.
            Assert.Equal(combat + 1, (int)Gm.character.combat.Value);
            Assert.Contains("[Force]", screen);
            Assert.False(Backpack.HasItem("potion_of_strength"));
        }

        [Fact]
        public void TheBluePotionPoisonsTheHeroWhichTheFrameAndSheetShow()
        {
            Backpack.AddItem(InventoryController.Instance.itemList.FindItemByID("blue_potion"));
            string sheet = Game.Command("click inventory");

            Game.Command("rclick " + SlotOf(sheet, "Potion bleue"));
            Game.Command("click Consommer");
            // The inventory is closed and opened again, so the reopened sheet shows the poison
            // both in its text and as the "[Empoisonnement]" frame label.
            Game.Command("click Close");

            string screen = Game.Command("click inventory");
            Assert.Contains("Empoisonnement", screen);
            Assert.Contains("[Empoisonnement]", screen);
        }

        [Fact]
        public void OpeningTheLacquerBoxCursesTheHero()
        {
            Backpack.AddItem(InventoryController.Instance.itemList.FindItemByID("lacquer_box"));
            string sheet = Game.Command("click inventory");
            int charisma = (int)Gm.character.charisma.Value;

            Game.Command("rclick " + SlotOf(sheet, "Boîte laquée"));
            // Opening the box brings up a message that OK dismisses; the curse then shows on the
            // sheet and the frame, and charisma is one lower.
            Game.Command("click Ouvrir");
            Game.Command("click OK");
            Game.Command("click Close");

            string screen = Game.Command("click inventory");
            Assert.Contains("Malédiction de la boîte laquée", screen);
            Assert.Contains("[Malédiction de la boîte laquée]", screen);
            Assert.Equal(charisma - 1, (int)Gm.character.charisma.Value);
        }

        [Fact]
        public void TheScrollOfReturnTakesTheHeroToYellowportAndIsSpent()
        {
            // Starts away from town, at the old mill, so arriving in Yellowport can only come from
            // the scroll.
            GoTo("old_mill");
            Backpack.AddItem(InventoryController.Instance.itemList.FindItemByID("scroll_of_return"));
            string sheet = Game.Command("click inventory");

            Game.Command("rclick " + SlotOf(sheet, "Parchemin de retour"));
            Game.Command("click Utiliser");
            // Waits for the scroll's passage, takes its choice, then waits eight seconds for the
            // town passage; the last active knot must then be "yellowport".
            Game.Command("wait 3");
            Game.Command("click Rouvrir les yeux à Yellowport");
            string screen = Game.Command("wait 8");

            Assert.Contains("Yellowport, la cité marchande", screen);
            Assert.Equal("yellowport", Gm.GetLastActiveKnotID());
            Assert.False(Backpack.HasItem("scroll_of_return"));
        }

        [Fact]
        public void TheTravellersBagOpensAndKeepsWhatIsPutInIt()
        {
            Backpack.AddItem(InventoryController.Instance.itemList.FindItemByID("travellers_bag"));
            Backpack.AddItem(InventoryController.Instance.itemList.FindItemByID("sword"));
            string sheet = Game.Command("click inventory");

            Game.Command("rclick " + SlotOf(sheet, "Sac du voyageur"));
            Game.Command("click Utiliser");
            Assert.True(StoryController.Instance.travellersBagView.isVisible);
            // The sword is moved from the backpack into the bag's first slot.
            // GamebookManager.HasItem is expected to still find it once it is in the bag.
            Game.Command("click " + SlotOf(Game.Screen(), "Épée"));
            Game.Command("click Slot0");
            Game.Command("click Close");

            Assert.True(StoryController.Instance.travellersBagView.GetTravellersBagInventory().HasItem("sword"));
            Assert.True(Gm.HasItem("sword"));
        }

        [Fact]
        public void ASkillBookTeachesItsSkillAndIsSpent()
        {
            Backpack.AddItem(InventoryController.Instance.itemList.FindItemByID("whirlwind"));
            string sheet = Game.Command("click inventory");

            Game.Command("rclick " + SlotOf(sheet, "Manuel du tourbillon"));
            // Learning prints "Nouvelle compétence !", adds the skill to the character and uses up
            // the book.
            string screen = Game.Command("click Apprendre");

            Assert.Contains("Nouvelle compétence !", screen);
            Assert.True(Gm.character.HasSkill("whirlwind"));
            Assert.False(Backpack.HasItem("whirlwind"));
        }

        [Fact]
        public void AnItemIsDroppedOnlyAfterItsConfirmation()
        {
            Backpack.AddItem(InventoryController.Instance.itemList.FindItemByID("rope"));
            string sheet = Game.Command("click inventory");
            string slot = SlotOf(sheet, "Corde");

            Game.Command("rclick " + slot);
            // Jeter only asks for confirmation. NON leaves the rope in place, and a second Jeter
            // confirmed with OUI removes it.
            Assert.Contains("Êtes-vous sûr de vouloir le jeter?", Game.Command("click Jeter"));
            Game.Command("click NON");
            Assert.True(Backpack.HasItem("rope"));

            Game.Command("rclick " + slot);
            Game.Command("click Jeter");
            Game.Command("click OUI");
            Assert.False(Backpack.HasItem("rope"));
        }

        // ---- the story's items -----------------------------------------------------------------------------------------

        [Fact]
        public void TheForestChestGivesItsItemsAndCoins()
        {
            // The opening passage offers the chest; its five loot slots are taken in turn.
            Game.Command("click Ouvrir le coffre");
            foreach (string slot in new[] { "Loot0", "Loot1", "Loot2", "Loot3", "Loot4" })
            {
                Game.Command("click " + slot);
            }

            // The chest's coins raise the purse from 16 to 28, so they are worth 12; once taken,
            // the coin slot no longer lists them.
            Assert.Equal(28, Money);
            Assert.Equal(10, Backpack.GetItemQty("arrows"));
            Assert.True(Backpack.HasItem("yellowport_map"));
            Assert.DoesNotContain("Loot4: Pièces", Game.Screen());
        }

        [Fact]
        public void TheStoryGivesTheLetterAndTheTempleTakesIt()
        {
            // The accepted passage offers the sealed letter as loot, and the later passage hands
            // it over, after which the hero no longer holds it anywhere.
            GoTo("merchant_letter_quest.accepted");
            Game.Command("click Loot0");
            Assert.True(Backpack.HasItem("sealed_letter"));

            GoTo("merchant_letter_quest.objective_updated");
            Game.Command("click Remettre la lettre scellée au grand prêtre");

            Assert.False(Gm.HasItem("sealed_letter"));
        }

        // ---- the market --------------------------------------------------------------------------------------------------

        [Fact]
        public void TheMarketFiltersItsGoodsByTypeAndByPrice()
        {
            GoTo("yellowport");
            string market = Game.Command("click Market");
            Assert.Contains("Yellowport Market", market);
            Assert.Contains(": Corde", market);

            // The Armures filter lists armour such as chain mail and hides weapons such as the
            // dagger.
            string armours = Game.Command("click Armures");
            Assert.Contains(": Cotte de mailles", armours);
            Assert.DoesNotContain(": Dague", armours);

            // Tout resets the type filter first, so BuysOnly is applied to all goods: the flask it
            // lists is shown, the rope on sale is not.
            Game.Command("click Tout");
            string buysOnly = Game.Command("click BuysOnly");
            Assert.Contains(": Flasque de l'oubli", buysOnly);
            Assert.DoesNotContain(": Corde", buysOnly);
        }

        [Fact]
        public void ClosingTheMarketShowsTheTownAgain()
        {
            GoTo("yellowport");
            Game.Command("click Market");

            // Closing the market returns to the town passage, whose choices show again, including
            // the Market entry.
            string screen = Game.Command("click Close");

            Assert.DoesNotContain("Yellowport Market", screen);
            Assert.Contains("[Market] Marché", screen);
        }

        [Fact]
        public void AStackIsBoughtInTheQuantityTypedUpToWhatTheMoneyPays()
        {
            GoTo("yellowport");
            Game.Command("click Market");

            // With 16 pieces the prompt caps arrows at 8, so they cost 2 each. Typing 50 is
            // clamped to 8, which spends the purse down to 0, and the market stays open
            // afterwards.
            string screen = Game.Command("click " + SlotOf(Game.Screen(), "Flèches"));
            Assert.Contains("Combien voulez-vous en acheter ? (Flèches, 8 au plus)", screen);
            Game.Command("type input 50");
            Game.Command("click ok");

            Assert.Equal(8, Backpack.GetItemQty("arrows"));
            Assert.Equal(0, Money);
            Assert.True(StoryController.Instance.merchantView.isVisible);
        }

        [Fact]
        public void ABoughtItemIsPaidAndTakenHome()
        {
            GoTo("yellowport");
            Game.Command("click Market");

            // The rope costs 5 pieces: 16 − 5 = 11 after the purchase is confirmed and the market
            // closed.
            Assert.Contains("Acheter Corde ?", Game.Command("click " + SlotOf(Game.Screen(), "Corde")));
            Game.Command("click OUI");
            Game.Command("click Close");

            Assert.Equal(11, Money);
            Assert.True(Backpack.HasItem("rope"));
        }

        [Fact]
        public void BuyingWithoutTheMoneyIsRefused()
        {
            GoTo("yellowport");
            Game.Command("click Market");

            // The fine sword costs more than 16, so clicking it opens the refusal instead of a
            // confirmation, and neither the purse nor the items change.
            string screen = Game.Command("click " + SlotOf(Game.Screen(), "Épée de qualité"));

            Assert.Contains("Vous ne pouvez pas acheter cet article.", screen);
            Game.Command("click OK");
            Assert.Equal(16, Money);
            Assert.False(Gm.HasItem("fine_sword"));
        }

        [Fact]
        public void SellingAnItemPaysItsMarketPrice()
        {
            Backpack.AddItem(InventoryController.Instance.itemList.FindItemByID("chain_mail"));
            GoTo("yellowport");
            string market = Game.Command("click Market");

            // Selling from the backpack's context menu inside the market pays the market's price
            // for chain mail, 125, so 16 + 125 = 141.
            Game.Command("rclick " + SlotOf(market, "Cotte de mailles"));
            Game.Command("click Vendre");
            Game.Command("click Close");

            Assert.Equal(16 + 125, Money);
            Assert.False(Backpack.HasItem("chain_mail"));
        }

        [Fact]
        public void ADlcItemStaysOutOfTheMarketWithoutTheDlc()
        {
            GoTo("yellowport");
            Game.Command("click Market");

            // The katana has a buy price of 900 in the market's table, yet the Armes filter does
            // not list it.
            Assert.Equal(900, new ShopModel(InventoryController.Instance.itemList, "CSVs/market_yellowport").GetValueByItemAndString("katana", "buy"));
            Assert.DoesNotContain(": Katana", Game.Command("click Armes"));
        }

        [Fact]
        public void AWeaponTheMarketDoesNotListSellsAtThePriceOfItsCombatBonus()
        {
            ShopModel market = new ShopModel(InventoryController.Instance.itemList, "CSVs/market_yellowport");
            Item katana = InventoryController.Instance.itemList.FindItemByID("katana");
            Item rope = InventoryController.Instance.itemList.FindItemByID("rope");

            // The fallback price is 250 for the katana and 0 for the rope. The sword, which the
            // table does list, sells for 30.
            Assert.Equal(250, market.GetCombatFallbackSellValue(katana));
            Assert.Equal(0, market.GetCombatFallbackSellValue(rope));
            Assert.Equal(30, market.GetValueByItemAndString("sword", "sell"));
        }

        // ---- the stash ---------------------------------------------------------------------------------------------------

        private static string OpenStash()
        {
            // Adds a sword to put in the stash, rents a room for 10 (16 − 10 = 6), and returns the
            // screen of the opened stash.
            Backpack.AddItem(InventoryController.Instance.itemList.FindItemByID("sword"));
            GoTo("yellowport.stash");
            Game.Command("click Louer une chambre (10 pièces)");
            return Game.Command("click Ouvrir votre coffre");
        }

        [Fact]
        public void ItemsGoIntoTheStashAndComeBack()
        {
            string stash = OpenStash();
            // The stash starts with a rope in Slot0, which the second half of this test takes back
            // out.
            Assert.Contains("Slot0: Corde", stash);

            Game.Command("click " + SlotOf(stash, "Épée"));
            Game.Command("click Slot3");
            Assert.Contains("Slot3: Épée", Game.Screen());
            Game.Command("click Close");
            Assert.False(Backpack.HasItem("sword"));

            // Reopening the stash shows the sword still in Slot3, so the contents outlive closing
            // the view.
            Assert.Contains("Slot3: Épée", Game.Command("click Ouvrir votre coffre"));
            Game.Command("click Slot0");
            Game.Command("click Backpack6");
            Game.Command("click Close");
            Assert.True(Backpack.HasItem("rope"));
        }

        [Fact]
        public void MoneyIsDepositedAndWithdrawn()
        {
            OpenStash();
            // After the room the purse is 6. Depositing 4 leaves 2 with 4 in the stash;
            // withdrawing 3 then gives 5 in the purse and 1 in the stash.
            Game.Command("click depositBtn");
            Game.Command("type input 4");
            Game.Command("click ok");
            Assert.Equal(2, Money);
            Assert.Equal(4, Gm.character.stash_money);

            Game.Command("click withdrawBtn");
            Game.Command("type input 3");
            string screen = Game.Command("click ok");

            Assert.Equal(5, Money);
            Assert.Equal(1, Gm.character.stash_money);
            Assert.Contains("[depositBtn]", screen);
        }

        [Fact]
        public void TheNextStashTabCosts2000AndATabIsRefusedWithoutThem()
        {
            OpenStash();
            // The first extra tab costs 2000. With 6 pieces it is refused, and OK closes the
            // message without adding a tab.
            Assert.Contains("Coût :  2,000  Pièces", Game.Command("click addStashTabBtn"));
            Game.Command("click OK");
            Assert.False(Gm.HasAdditionalStash(1));

            // 6 + 4000 = 4006 pays two tabs of 2000 each, leaving 6. After the second tab the add
            // button is gone.
            Gm.AlterMoney(4000);
            Game.Command("click addStashTabBtn");
            string screen = Game.Command("click OUI");
            Assert.True(Gm.HasAdditionalStash(1));
            Assert.Contains("[StashTab1] Coffre 2", screen);
            Game.Command("click addStashTabBtn");
            screen = Game.Command("click OUI");

            Assert.True(Gm.HasAdditionalStash(2));
            Assert.Equal(6, Money);
            Assert.DoesNotContain("[addStashTabBtn]", screen);
            // The third tab is index 2 in stashInventories, the index the sword is checked at.
            Game.Command("click StashTab2");
            Game.Command("click " + SlotOf(Game.Screen(), "Épée"));
            Game.Command("click Slot0");
            Assert.True(StoryController.Instance.stashView.stashInventories[2].HasItem("sword"));
        }

        // ---- the forge ---------------------------------------------------------------------------------------------------

        [Fact]
        public void TheArtificerEnchantsAnItemForItsPriceAsTheDiceSay()
        {
            // Starts with 1016 from the thief's purse; enchanting costs 200, leaving 816 whatever
            // the dice give.
            RichInTown();
            Backpack.AddItem(InventoryController.Instance.itemList.FindItemByID("sword"));
            Game.Command("click Artificer");
            Game.Command("click Confier un objet à l'artificier");
            Game.Command("rclick " + SlotOf(Game.Screen(), "Épée"));
            Assert.Contains("itemSlot: Épée", Game.Command("click Enchanter"));
            Assert.Contains("Coût :  200  pièces", Game.Command("click enchantBtn"));
            Game.Command("click OUI");
            Game.Command("wait 1");
            Game.Command("click Close");

            Assert.Equal(1016 - 200, Money);
            Assert.False(Backpack.HasItem("sword"));
            // The sword is always taken. A better roll gives a fine sword, a worse one a dagger,
            // and a break gives nothing, so at most one of the two is found.
            Assert.True(Backpack.GetItemQty("fine_sword") + Backpack.GetItemQty("dagger") <= 1);
        }

        // The forge rolls two dice twice: a first roll below 7 breaks the blade; else a second roll above the blade's bonus
        // makes it one step better (sword +1, fine sword +2), one not above it one step worse.
        [Theory]
        [InlineData(1, "sword", null)]
        [InlineData(2, "sword", "fine_sword")]
        [InlineData(12, "fine_sword", "sword")]
        public void TheForgesRollsBreakTheBladeOrMakeItOneStepBetterOrWorse(int seed, string blade, string made)
        {
            // Random.InitState fixes the engine's dice, so each seed always gives the same rolls:
            // seed 1 breaks the sword, 2 improves it, 12 worsens a fine sword.
            ItemList rewards = Resources.Load<ItemList>("Data/ForgeRewards");
            ItemEquipable item = (ItemEquipable)InventoryController.Instance.itemList.FindItemByID(blade);

            Random.InitState(seed);
            bool enchanted = new ForgeModel(rewards).EnchantItem(item, out ItemEquipable reward);

            // EnchantItem returns false with a null reward when the blade breaks, and true with
            // the new item otherwise.
            Assert.Equal(made != null, enchanted);
            Assert.Equal(made, reward?.id);
        }

        [Fact]
        public void TheArtificerRefusesAHeroWithoutHisPrice()
        {
            Backpack.AddItem(InventoryController.Instance.itemList.FindItemByID("sword"));
            GoTo("blacksmith");
            Game.Command("click Confier un objet à l'artificier");
            Game.Command("rclick " + SlotOf(Game.Screen(), "Épée"));
            Game.Command("click Enchanter");

            // With 16 pieces the 200 service is refused at the enchant button, and the purse is
            // left as it was.
            Assert.Contains("Vous ne pouvez pas vous permettre ce service.", Game.Command("click enchantBtn"));
            Assert.Equal(16, Money);
        }

        [Fact]
        public void TheArtificerIsClosedToAHeroWithoutTheCodewordGraft()
        {
            GoTo("yellowport");

            // Clicking the Artificer entry in town only shows the refusal; no forge screen opens.
            Assert.Contains("Vous ne pouvez pas encore accéder à l'artificier.", Game.Command("click Artificer"));
        }

        // ---- the harbour and ships ----------------------------------------------------------------------------------------

        private static void BuyABarque()
        {
            // Navires0 is the barque at 500, so after the thief's purse the hero holds 1016 − 500
            // = 516.
            RichInTown();
            Game.Command("click Port");
            Game.Command("click Navires");
            Buy("Navires0");
        }

        [Fact]
        public void CargoNeedsADockedShipAndFitsItsHold()
        {
            RichInTown();
            Game.Command("click Port");
            // Buying cargo with no ship in port is refused first; the ship bought next is what
            // makes the hold exist.
            Assert.Contains("Vous devez d'abord avoir un navire amarré au port !", Game.Command("click Cargaisons0"));
            Game.Command("click OK");

            Game.Command("click Navires");
            Buy("Navires0");
            Game.Command("click Cargaisons");
            // The furs cost 60 and go into the hold. The second cargo does not fit beside them, so
            // 1016 − 500 − 60 = 456 and the hold holds a single load.
            Assert.Contains("Hold(Clone): Fourrures", Buy("Cargaisons0"));
            Assert.Contains("Votre navire n'a pas une capacité suffisante.", Game.Command("click Cargaisons1"));

            Assert.Equal(1016 - 500 - 60, Money);
            Assert.Single(ShipsController.Instance.shipDatabase.ships[0].cargo);
        }

        [Fact]
        public void CargoSoldFromTheHoldPaysThePortPrice()
        {
            BuyABarque();
            Game.Command("click Cargaisons");
            // Cargaisons2 costs 120 and sells back from the hold for 100, so 1016 − 500 − 120 +
            // 100 = 496 and the hold ends empty.
            Buy("Cargaisons2");

            Game.Command("rclick Hold(Clone)");
            Game.Command("click Vendre");

            Assert.Equal(1016 - 500 - 120 + 100, Money);
            Assert.Empty(ShipsController.Instance.shipDatabase.ships[0].cargo);
        }

        [Fact]
        public void CargoCannotBePutInTheBackpack()
        {
            BuyABarque();
            Game.Command("click Cargaisons");
            Buy("Cargaisons0");
            // The furs are picked up from the hold and carried past Close into the inventory;
            // clicking a backpack slot leaves them in hand, not in the backpack.
            Game.Command("click Hold(Clone)");
            Game.Command("click Close");

            Game.Command("click inventory");
            string screen = Game.Command("click Backpack8");

            Assert.Contains("En main : Fourrures", screen);
            Assert.False(Backpack.HasItem("furs"));
        }

        [Fact]
        public void AShipIsBoughtAndSoldAtThePortPrices()
        {
            BuyABarque();
            Assert.Contains("Barque - Informations", Game.Screen());
            Assert.Equal(1016 - 500, Money);

            // The barque sells back for 250, half its price: 516 + 250 = 766, and the fleet list
            // ends empty.
            Game.Command("click SellShip");
            string screen = Game.Command("click OUI");

            Assert.Contains("Vous ne possédez aucun navire.", screen);
            Assert.Equal(1016 - 500 + 250, Money);
            Assert.Empty(ShipsController.Instance.shipDatabase.ships);
        }

        [Fact]
        public void TheCrewIsHiredOneStepAtATime()
        {
            BuyABarque();
            Game.Command("click Equipages");
            // Hiring the second crew level first is refused with a message about going step by
            // step. The first level, bought for 100, sets the crew to Average.
            Assert.Contains("étape par étape", Game.Command("click Equipages1"));
            Game.Command("click OK");

            string screen = Buy("Equipages0");

            Assert.Equal(CrewQuality.Average, ShipsController.Instance.shipDatabase.ships[0].crew);
            Assert.Contains("Average", screen);
            Assert.Equal(1016 - 500 - 100, Money);
        }

        [Fact]
        public void ATicketTakesTheHeroToGolnir()
        {
            GoTo("yellowport");
            Game.Command("click Port");
            // The passage costs 10 (16 − 6) and its choice lands the hero at Golnir on the map.
            Game.Command("click Passages");
            Assert.Contains("Votre billet en poche", Buy("Passages0"));

            Game.Command("click Débarquer à Golnir");
            string screen = Game.Command("wait 5");

            Assert.Equal(6, Money);
            Assert.Equal("golnir", Gm.GetPlayerMapLocation());
            Assert.Contains("Le bac accoste à Golnir.", screen);
        }

        [Fact]
        public void AShipSetsSailDocksAndTheManifestFollowsIt()
        {
            BuyABarque();
            Game.Command("click SetSail");
            string screen = Game.Command("wait 3");
            Assert.Contains("Votre navire largue les amarres", screen);
            // The P key toggles a panel, so it is pressed once to read it and again to close it
            // before the next choice.
            Assert.Contains("At Sea", Game.Command("key P"));
            Game.Command("key P");

            // Choosing to round the bay and return ends the voyage: the ship is docked at
            // Yellowport and the panel no longer shows it at sea.
            Game.Command("click Faire le tour de la baie et rentrer au port");
            Game.Command("wait 1");

            Ship ship = ShipsController.Instance.shipDatabase.ships[0];
            Assert.False(ship.isSailing);
            Assert.Equal("Yellowport", ship.cityDocked);
            screen = Game.Command("key P");
            Assert.Contains("Barque", screen);
            Assert.DoesNotContain("At Sea", screen);
        }

        [Fact]
        public void ResumingAGameLeftAtSeaBringsBackTheShipAndThePassage()
        {
            BuyABarque();
            Game.Command("click SetSail");
            Game.Command("wait 3");
            // Leaving to the main menu while at sea, then resuming, must bring back both the
            // sailing passage and the ship's at-sea state.
            Game.Command("click menu");
            Game.Command("click MENU PRINCIPAL");
            Game.Command("wait 5");

            Game.Command("click ResumeGame");
            Assert.Contains("Votre navire largue les amarres", Game.Command("wait 6"));
            Assert.Contains("At Sea", Game.Command("key P"));
        }

        [Fact]
        public void AShipLostAtSeaLeavesTheFleet()
        {
            BuyABarque();
            Game.Command("click SetSail");
            Game.Command("wait 3");

            // Braving the storm destroys every ship, so the panel reports that the hero owns none.
            Game.Command("click Braver la tempête au large");
            Game.Command("wait 1");

            Assert.True(ShipsController.Instance.shipDatabase.ships.All(s => s.isDestroyed));
            Assert.Contains("Vous ne possédez aucun navire.", Game.Command("key P"));
        }

        // ---- spells, quests, bestiary --------------------------------------------------------------------------------

        [Fact]
        public void ASkillIsForgottenAndMemorizedAgain()
        {
            Game.Command("click skills");
            // Forgetting the skill frees its slot (0 of 4 used) and removes it from the active
            // skills. Memorizing it takes the slot back (1 of 4).
            Assert.Contains("Active Emplacements utilisés : 0/4", Game.Command("click forget_stunning_blow"));
            Assert.DoesNotContain(Gm.GetActiveSkills(), s => s.id == "stunning_blow");

            string screen = Game.Command("click memorize_stunning_blow");

            Assert.Contains("Active Emplacements utilisés : 1/4", screen);
            Assert.Contains(Gm.GetActiveSkills(), s => s.id == "stunning_blow");
        }

        [Fact]
        public void TheQuestLogShowsAQuestsStatusAndTracksIt()
        {
            GoTo("merchant_letter_quest.no_quest");
            Game.Command("click Accepter de porter la lettre");
            Game.Command("click quests");
            // Accepting the letter starts the quest, untracked at first. The untrack and track
            // buttons then switch the tracked flag off and back on.
            string screen = Game.Command("click QuestToggleView(Clone)");
            Assert.Contains("Quête commencée", screen);
            Assert.Contains("[trackButton] SUIVRE (off)", screen);

            Game.Command("click untrackButton");
            Assert.False(Gm.IsQuestTracked("merchant_letter_quest"));
            Game.Command("click trackButton");
            Assert.True(Gm.IsQuestTracked("merchant_letter_quest"));
        }

        [Fact]
        public void TheBestiaryIdentifiesTheEnemiesOnceDefeated()
        {
            Game.Command("click bestiary");
            string sokara = Game.Command("click Sokara");
            // Before any fight the Sokara page counts 0 of 2 enemies and hides the rat's name.
            // After the rat victory passage it counts 2 of 2 and names the first enemy.
            Assert.Contains("0/2", sokara);
            Assert.DoesNotContain("Rat géant", sokara);
            Game.Command("click Close");

            GoTo("rat_encounter.victory");
            Game.Command("click bestiary");
            sokara = Game.Command("click Sokara");
            Assert.Contains("2/2", sokara);
            Assert.Contains("Rat géant", Game.Command("click enemy0"));
        }

        [Fact]
        public void TheBestiaryHidesTheDlcAreas()
        {
            string screen = Game.Command("click bestiary");

            Assert.Contains("Sokara", screen);
            // Only the base area is listed; the two other areas' names do not appear on the
            // bestiary screen.
            Assert.DoesNotContain("Akatsurai", screen);
            Assert.DoesNotContain("VioletOcean", screen);
        }

        [Fact]
        public void TheWorldsLandmarksFollowTheStory()
        {
            // The map starts with the castle ruins shown. The masons' choice in town swaps them
            // for the rebuilt castle, and the ruins no longer show.
            string before = Game.Screen();
            Assert.Contains("(map) ShadarCastleRuins", before);
            Assert.DoesNotContain("(map) ShadarCastleRebuilt", before);

            GoTo("yellowport.explore");
            string after = Game.Command("click Aider les maçons qui rebâtissent le château de Shadar");

            Assert.Contains("(map) ShadarCastleRebuilt", after);
            Assert.DoesNotContain("(map) ShadarCastleRuins", after);
        }
    }
}
