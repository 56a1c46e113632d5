using System.IO;
using System.Linq;
using LorroRa.Host;
using UnityEngine;
using Xunit;

namespace LorroRa.Tests
{
    /// <summary>The jobs of the story scene (3), run from the start as a player types them, and the rules they rest on.</summary>
    [Collection("Engine")]
    public class StoryTests : System.IDisposable
    {
        /// <summary>
        /// Looked up on every use rather than stored, so it never holds an instance from before a
        /// restart.
        /// </summary>
        private static GamebookManager Gm
        {
            get { return GamebookManager.Instance; }
        }

        public StoryTests()
        {
            // Saves, the quick save, the resume save and prefs from an earlier test are wiped;
            // tests below expect none at the start.
            foreach (string file in Directory.GetFiles(Application.persistentDataPath))
            {
                File.Delete(file);
            }
            PlayerPrefs.DeleteAll();
            Game.Start();
            // Tips are marked shown before the game starts; the hint tests delete the tip data
            // themselves.
            ShownTips();
            Game.Command("click NewGame");
            Game.Command("type nameInput Aldric");
            Game.Command("click classic");
            Game.Command("click Create");
            // Eight seconds of game time let the story scene load before any test reads its
            // opening passage.
            Game.Run(8f);
        }

        public void Dispose()
        {
            Engine.Reset();
        }

        /// <summary>Every tutorial hint marked as already shown, so that none stops the typed input.</summary>
        private static void ShownTips()
        {
            foreach (TutorialTip tip in Resources.Load<TutorialTipsList>("Data/TutorialTips").tips)
            {
                LocalStorage.SetTip(tip.id);
            }
        }

        /// <summary>Takes the story to a passage, as a map choice does.</summary>
        private static string GoTo(string path)
        {
            // Sets the passage directly instead of clicking through choices; the screen is read
            // after 1.5 s.
            StoryController.Instance.GetStoryView().UpdateStoryPath(path);
            return Game.Command("wait 1.5");
        }

        private static string Save(string name)
        {
            Game.Command("click menu");
            Game.Command("click SAUVER PARTIE");
            Game.Command("click NEW SAVE");
            Game.Command("click SAUVER");
            Game.Command("type input " + name);
            // The screen after "ok" is returned so a refusal message can be checked.
            return Game.Command("click ok");
        }

        private static string Load(string name)
        {
            Game.Command("click menu");
            Game.Command("click CHARGER PARTIE");
            Game.Command("click " + name);
            Game.Command("click CHARGER");
            return Game.Command("wait 5");
        }

        private static int Money
        {
            // The ink variable comes back as object and is cast to int.
            get { return (int)Gm.GetValue("money"); }
        }

        // ---- the jobs ----------------------------------------------------------------------------------------------

        [Fact]
        public void TheStorySceneOpensOnTheSavedPassageWithItsTitleAndChoices()
        {
            string screen = Game.Screen();

            Assert.Contains("La pluie a cessé.", screen);
            Assert.Contains("SOKARA", screen);
            Assert.Contains("Ouvrir le coffre", screen);
            Assert.Contains("Passer votre chemin", screen);
        }

        [Fact]
        public void PickingChoicesReadsThePassagesTheyLeadTo()
        {
            string screen = Game.Command("click Ouvrir le coffre");
            Assert.Contains("Le couvercle vermoulu cède", screen);
            Assert.DoesNotContain("La pluie a cessé.", screen);

            // "Continuer." adds the next passage below the current one instead of replacing it.
            screen = Game.Command("click Continuer.");
            Assert.Contains("Le couvercle vermoulu cède", screen);
            Assert.Contains("un brigand surgit des fourrés", screen);
        }

        [Fact]
        public void TheStorysEndOffersANewGameThatReturnsToTheMenu()
        {
            Assert.Contains("Commencer une nouvelle partie.", GoTo("the_end"));

            Game.Command("click Commencer une nouvelle partie.");
            Game.Run(4f);
            Assert.True(MenuController.Instance != null);
            // The resume save is written from the ending, so its printed lines end with "FIN.".
            Assert.Contains(GameSaveManager.Instance.Storage.FindResumeSave().renderedContent.printedLines, line => line.text == "FIN.");
        }

        [Fact]
        public void TheSkillCheckRollsTheDiceAndTheStoryFollowsItsResult()
        {
            // A known combat value; the dice are not fixed, so the expected branch is worked out
            // from the dice read back.
            Gm.SetValue("combat", 1);
            Game.Command("click Passer votre chemin");
            Game.Command("click rollDice");
            string screen = Game.Command("wait 2");

            int total = Gm.GetDie(1) + Gm.GetDie(2) + (int)Gm.character.combat.Value;
            // Success needs total above 8: with combat 1 the two dice must sum to 8 or more.
            bool success = total > 8;
            Assert.Equal(success ? 1 : 0, (int)Gm.GetValue("check"));
            Assert.Contains(success ? "pâlit et détale" : "Le gourdin s'abat", screen);
            Assert.Contains("(sound) Dice", screen);
        }

        // A riddle's answer, typed in its box, is right when it is one of the answers ink holds, as written.
        [Theory]
        [InlineData("le temps", "approuve le gardien")]
        [InlineData("Le Temps", "soupire le gardien")]
        public void TheRiddleTakesATypedAnswerAndTheStoryFollowsWhetherItIsRight(string answer, string passage)
        {
            // "le temps" passes and "Le Temps" fails, so the answer is compared case by case.
            GoTo("high_kings_seat_outskirts.riddle");
            Game.Command("click Cliquez pour saisir votre réponse.");
            Game.Command("type input " + answer);

            Assert.Contains(passage, Game.Command("click ok"));
        }

        [Fact]
        public void TheLuckRollGivesTheDiceToInkAndTheStoryFollowsTheScore()
        {
            GoTo("yellowport.dice");
            Game.Command("key Space");
            string screen = Game.Command("wait 2");

            // Only the two dice count here, no stat; 8 or more takes the sailors' branch.
            int score = Gm.GetDie(1) + Gm.GetDie(2);
            Assert.Equal(score, (int)Gm.GetValue("score"));
            Assert.Contains(score >= 8 ? "Les marins grognent" : "Un vieux loup de mer", screen);
        }

        [Fact]
        public void ANamedSaveLoadsBackTheSamePassageStatsAndItems()
        {
            Game.Command("click Ouvrir le coffre");
            Game.Command("click Loot3");
            // Loot3 (the map) is taken before the save, Loot4 after it.
            Save("Devant le coffre");
            Game.Command("click Loot4");
            // Loot4 adds 12 to the hero's 16 pieces.
            Assert.Equal(28, Money);

            string screen = Load("Devant le coffre");

            Assert.Contains("Le couvercle vermoulu cède", screen);
            Assert.Contains("Loot4: Pièces", screen);
            // Loading restores 16 pieces and offers Loot4 again, while the map taken before the
            // save stays.
            Assert.Equal(16, Money);
            Assert.True(InventoryController.Instance.backpack.HasItem("yellowport_map"));
        }

        [Fact]
        public void ASaveIsOverwrittenOnlyAfterItsConfirmation()
        {
            Save("Ma partie");
            GameSave save = GameSaveManager.Instance.Storage.FindAllSavesByDateTime().Single(s => s.label == "Ma partie");
            string before = save.gamebookState.storyStateJSON;
            Game.Command("click Ouvrir le coffre");

            Game.Command("click menu");
            Game.Command("click SAUVER PARTIE");
            Game.Command("click Ma partie");
            Game.Command("click SAUVER");
            // Declining leaves the stored story state untouched.
            Game.Command("click NON");
            Assert.Equal(before, GameSaveManager.Instance.Storage.FindGameSaveByID(save.guid).gamebookState.storyStateJSON);
            Game.Command("click SAUVER");
            Game.Command("click OUI");

            GameSave overwritten = GameSaveManager.Instance.Storage.FindGameSaveByID(save.guid);
            Assert.Equal(Gm.GetCurrentGamebookState().storyStateJSON, overwritten.gamebookState.storyStateJSON);
            Assert.NotEqual(before, overwritten.gamebookState.storyStateJSON);
            // Confirming rewrites the same save in place: same guid, same label, current state.
            Assert.Equal("Ma partie", overwritten.label);
        }

        [Fact]
        public void AnEmptySaveNameIsRefused()
        {
            string screen = Save("");

            Assert.Contains("Veuillez saisir un nom pour votre sauvegarde.", screen);
            // Zero holds only because the constructor cleared every earlier save.
            Assert.Equal(0, GameSaveManager.Instance.Storage.GetCount());
        }

        [Fact]
        public void QuickLoadReturnsToTheQuickSave()
        {
            Game.Command("key F5");
            // The quick save needs time to finish before the next clicks change the state.
            Game.Run(2.5f);
            Game.Command("click Ouvrir le coffre");
            Game.Command("click Loot4");

            Game.Command("key F9");
            string screen = Game.Command("wait 5");

            Assert.Contains("La pluie a cessé.", screen);
            Assert.Contains("Ouvrir le coffre", screen);
            // F9 undoes Loot4: money back to 16.
            Assert.Equal(16, Money);
        }

        [Fact]
        public void AQuickLoadWithNoQuickSaveLeavesTheGameAsItIs()
        {
            Game.Command("click Ouvrir le coffre");
            string state = Gm.GetCurrentGamebookState().storyStateJSON;

            Game.Command("key F9");
            Game.Run(3f);

            Assert.Null(GameSaveManager.Instance.Storage.FindQuickSave());
            Assert.Equal(state, Gm.GetCurrentGamebookState().storyStateJSON);
            // Nothing is loaded and nothing is logged as an exception.
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void LeavingToTheMenuKeepsAResumeSaveThatLoadsBackTheSamePassage()
        {
            Game.Command("click Ouvrir le coffre");
            Game.Command("click Loot1");
            Game.Command("click menu");
            Game.Command("click MENU PRINCIPAL");
            Game.Run(4f);
            Assert.True(MenuController.Instance != null);

            Game.Command("click ResumeGame");
            string screen = Game.Command("wait 8");

            Assert.Contains("Le couvercle vermoulu cède", screen);
            // The resume save keeps what was looted before leaving, arrows included.
            Assert.Equal(10, InventoryController.Instance.backpack.GetItemQty("arrows"));
        }

        [Fact]
        public void QuittingInGameKeepsAResumeSaveOfThePassage()
        {
            Game.Command("click Ouvrir le coffre");
            Game.Command("quit");
            // Game.Start only runs after the engine has quit, and the resume save must survive
            // that.
            Engine.Quit(); // as the host does once its loop ends
            Game.Start();

            Game.Command("click ResumeGame");
            Assert.Contains("Le couvercle vermoulu cède", Game.Command("wait 8"));
        }

        [Fact]
        public void TheCodewordsViewListsTheCodewordsTheStoryGave()
        {
            GoTo("yellowport.explore");

            string screen = Game.Command("key W");

            // "(x)" marks a codeword the hero holds, "( )" one he lacks.
            Assert.Matches(@"\(x\) codeword\d+ graft", screen);
            Assert.Matches(@"\( \) codeword\d+ elk", screen);
            // A second W closes the view.
            Assert.DoesNotContain("graft", Game.Command("key W"));
        }

        [Fact]
        public void PersonalNotesAreEditedSavedAndReadBackAfterARestart()
        {
            Game.Command("key N");
            // The text area takes no input until MODIFIER is clicked.
            Assert.Contains("textArea can't be typed into now", Game.Command("type textArea Le marchand"));
            Game.Command("click MODIFIER");
            Game.Command("type textArea Orbel attend sa réponse.");
            Game.Command("click ENREGISTRER");
            Game.Command("click Close");

            // Files are not cleared here, so the notes must come back from storage.
            Game.Start();
            Game.Command("click ResumeGame");
            Game.Run(8f);

            Assert.Contains("<textArea> Orbel attend sa réponse.", Game.Command("key N"));
        }

        [Fact]
        public void TheObjectivesPanelCountsTheRegionsAchievements()
        {
            Assert.Contains("[0/3] Objectifs d'exploration atteints", Game.Screen());
            GoTo("yellowport.stash");
            Game.Command("click Louer une chambre (10 pièces)");
            Game.Command("click Retourner en ville");

            Game.Command("click Stash");

            // Renting the stash room counts as one of the region's three objectives.
            Assert.Contains("[1/3] Objectifs d'exploration atteints", Game.Screen());
        }

        [Fact]
        public void AHintIsShownOnceThenRemembered()
        {
            // Tip data is cleared so the ability-check hint can show once; confirming it records
            // it.
            LocalStorage.DeleteTipsData();
            Gm.SetValue("combat", 1);
            GoTo("forest_road.bandit");
            Assert.Contains("Lancez deux dés et ajoutez votre aptitude", Game.Command("wait 1"));
            Game.Command("click confirmButton");

            GoTo("forest_road.bandit");

            Assert.DoesNotContain("Lancez deux dés et ajoutez votre aptitude", Game.Command("wait 1"));
            Assert.True(LocalStorage.IsTipShown("hint_ability_checks"));
        }

        [Fact]
        public void TheQuestHintPointsItsArrowAtTheQuestLogUntilConfirmed()
        {
            LocalStorage.DeleteTipsData();
            // Only the welcome tip is marked shown, leaving the quest hint free to appear.
            LocalStorage.SetTip("hint_welcome");
            GoTo("merchant_letter_quest.no_quest");
            string screen = Game.Command("wait 1.5");
            Assert.Contains("--> [quests]", screen);
            Assert.Contains("Journal de quêtes mis à jour !", screen);

            Game.Command("click confirmButton");

            Assert.DoesNotContain("--> [quests]", Game.Command("wait 0.5"));
        }

        [Fact]
        public void TheMinimapZoomsAndMOpensAndClosesTheWorldMap()
        {
            float size = MinimapController.Instance.Minimap.MinimapCamera.orthographicSize;
            Game.Command("click ZoomIn");
            // Zooming in lowers the camera's orthographic size.
            Assert.True(MinimapController.Instance.Minimap.MinimapCamera.orthographicSize < size);

            string screen = Game.Command("key M");
            Assert.True(StoryController.Instance.worldmapView.isVisible);
            Assert.Contains("Les Grandes Steppes", screen);

            Game.Command("key M");

            Assert.False(StoryController.Instance.worldmapView.isVisible);
        }

        [Fact]
        public void AMapChoiceTakesTheHeroThereAndTheStoryOn()
        {
            GoTo("forest_road.crossroads");
            Game.Command("click Continuer d'avancer.");
            // A map choice hides the story view until a place on the map is picked.
            Assert.False(StoryController.Instance.GetStoryView().isVisible);

            Game.Command("click yellowport");
            string screen = Game.Command("wait 8");

            Assert.Equal("yellowport", Gm.GetLastActiveKnotID());
            Assert.Contains("Yellowport, la cité marchande", screen);
            Assert.Contains("[Market] Marché", screen);
        }

        [Fact]
        public void TheFerryTeleportsTheHeroToAnotherRegionWhoseSceneLoads()
        {
            GoTo("golnir_ferry");

            Game.Command("click Payer le passeur et embarquer");
            string screen = Game.Command("wait 5");

            Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("golnir").isLoaded);
            Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByName("sokara").isLoaded);
            Assert.Equal("golnir", Gm.GetPlayerMapLocation());
            Assert.Equal("golnir_port", Gm.GetLastActiveKnotID());
            Assert.Contains("Le bac accoste à Golnir.", screen);
            Assert.Equal("Golnir", MinimapController.Instance.Minimap.title.text);
        }

        [Fact]
        public void AnAchievementFromTheStoryIsAnnouncedListedAndSavedButNotSentToGog()
        {
            GoTo("yellowport.temple");
            StringWriter console = new StringWriter();
            TextWriter previous = System.Console.Out;
            // Console output is captured only around the click that unlocks the achievement.
            System.Console.SetOut(console);
            string screen = Game.Command("click Devenir initié de Maka (10 pièces)");
            System.Console.SetOut(previous);

            Assert.Contains("Réussite débloquée !", screen);
            Assert.Contains("Appel divin", screen);
            Assert.DoesNotContain("GOG Galaxy", console.ToString());
            // The list counts one unlocked out of 17.
            Assert.Contains("1/17", Game.Command("click ViewAll"));
            // A quick save taken now must carry the unlocked achievement.
            Game.Command("key F5");
            Assert.Contains(GameSaveManager.Instance.Storage.FindQuickSave().achievementsData.achievements,
                a => a.id == "ACH_HIGHER_CALLING" && a.isUnlocked);
        }

        [Fact]
        public void AMapFromTheBackpackIsReadInThePapyrusView()
        {
            Game.Command("click Ouvrir le coffre");
            Game.Command("click Loot3");
            string sheet = Game.Command("click inventory");
            // Sheet lines read "slot: name"; the slot name is the part before the colon.
            string slot = sheet.Split('\n').First(line => line.EndsWith(": Plan de Yellowport") && line.StartsWith("Backpack")).Split(':')[0];

            Game.Command("rclick " + slot);
            string screen = Game.Command("click Utiliser");

            Assert.True(StoryController.Instance.papyrusView.isVisible);
            Assert.Contains("Plan de Yellowport : le port au sud", screen);
        }

        // ---- the rules they rest on --------------------------------------------------------------------------------

        [Fact]
        public void InkStatsAndMoneyReachTheHero()
        {
            int changes = 0;
            Gm.OnMoneyChange += () => changes++;

            Gm.SetValue("combat", 9);
            // AlterMoney adds to the 16 pieces from character creation: 21, raising OnMoneyChange
            // once.
            Gm.AlterMoney(5);

            // An ink stat write lands in the character's base value.
            Assert.Equal(9, Gm.character.combat.baseValue);
            Assert.Equal(21, Gm.character.money);
            Assert.Equal(21, Money);
            Assert.Equal(1, changes);
        }

        [Fact]
        public void InksItemChecksFollowTheBackpack()
        {
            Item letter = InventoryController.Instance.itemList.FindItemByID("sealed_letter");
            // Ink item checks read the backpack, so the letter is absent until added.
            Assert.False(Gm.HasItem("sealed_letter"));

            InventoryController.Instance.backpack.AddItem(letter);
            Assert.Contains("Remettre la lettre scellée au grand prêtre", GoTo("merchant_letter_quest.objective_updated"));

            Gm.RemoveItem("sealed_letter");
            Assert.False(Gm.HasItem("sealed_letter"));
        }

        [Fact]
        public void CodewordsAddedInCodeAreInInk()
        {
            // HasGoldenHair follows the "elk" codeword in ink's codewords list.
            Assert.False(Gm.HasGoldenHair());

            Gm.AddCodeword("elk");

            Assert.True(Gm.HasGoldenHair());
            Assert.True(((Ink.Runtime.InkList)Gm.story.variablesState["codewords"]).ContainsItemNamed("elk"));
        }

        [Fact]
        public void AQuestsStatusFollowsTheKnotsReadAndItsUpdatesAreAnnounced()
        {
            // The first quest moves Undiscovered, Discovered, Started, Completed as its knots are
            // read.
            Quest quest = Resources.Load<QuestList>("Data/Quests").quests[0];
            string announced = null;
            Gm.OnQuestUpdated += text => announced = text;
            Assert.Equal(QuestStatus.Undiscovered, quest.GetQuestStatus(Gm));

            GoTo("merchant_letter_quest.no_quest");
            Assert.Equal(QuestStatus.Discovered, quest.GetQuestStatus(Gm));
            Assert.Equal("Nouvelle quête : La lettre scellée", announced);
            GoTo("merchant_letter_quest.accepted");
            Assert.Equal(QuestStatus.Started, quest.GetQuestStatus(Gm));
            GoTo("merchant_letter_quest.has_objective");
            Assert.Equal(QuestStatus.Completed, quest.GetQuestStatus(Gm));
        }
    }
}
