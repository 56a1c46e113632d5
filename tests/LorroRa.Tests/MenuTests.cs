/*
 * Drives the main menu and its screens end to end through text commands to the game host, as a
 * player would click, type, press keys or use a pad. Each test checks the rendered screen text,
 * the singleton managers and the files on disk. Every test starts from an empty persistent data
 * folder, cleared preferences and a fresh start, and ends with a reset of input and engine. The
 * shared "Engine" collection stops xUnit from running these tests in parallel over that global
 * state. Several tests call Game.Start again mid-test to act as a restart and read back what the
 * first run wrote.
 */
using System.IO;
using System.Linq;
using LorroRa.Host;
using UnityEngine;
using Xunit;

namespace LorroRa.Tests
{
    /// <summary>The jobs of scenes 0 and 1, run from the start as a player types them.</summary>
    [Collection("Engine")]
    public class MenuTests : System.IDisposable
    {
        /// <summary>
        /// Files and PlayerPrefs are cleared before Game.Start so the launch sees no resume save
        /// and default settings; starting first would load whatever an earlier test left.
        /// </summary>
        public MenuTests()
        {
            foreach (string file in Directory.GetFiles(Application.persistentDataPath))
            {
                File.Delete(file);
            }
            PlayerPrefs.DeleteAll();
            Game.Start();
        }

        /// <summary>
        /// Runs after every test, so the pad state from "pad on" and the engine state from a quit
        /// request don't reach the next test.
        /// </summary>
        public void Dispose()
        {
            Input.SetJoystickNames();
            Engine.Reset();
        }

        /// <summary>
        /// Shared character creation path. A difficulty must be picked or Create is refused, and
        /// Game.Run(6f) lets the switch to the story and the resume save finish before callers
        /// assert.
        /// </summary>
        private static void NewGame(string name)
        {
            Game.Command("click NewGame");
            Game.Command("type nameInput " + name);
            Game.Command("click classic");
            Game.Command("click Create");
            Game.Run(6f);
        }

        [Fact]
        public void LaunchShowsTheMenuWithItsVersionAndNoResume()
        {
            Assert.True(MenuController.Instance != null);
            string screen = Game.Screen();
            // A fresh launch has no resume save, so ResumeGame is drawn disabled.
            Assert.Contains("Version: " + Application.version, screen);
            Assert.Contains("[ResumeGame] (off)", screen);
        }

        [Fact]
        public void TheMenuPlaysItsMusicAndAButtonItsClick()
        {
            Assert.Contains("(music) Main Theme", Game.Screen());
            Assert.Contains("(sound) Click", Game.Command("click Options"));
        }

        [Fact]
        public void NewGameSendsTheCharacterToInkStoresAResumeSaveAndOpensTheStory()
        {
            NewGame("Aldric");

            Assert.True(StoryController.Instance != null);
            GamebookManager gm = GamebookManager.Instance;
            Assert.Equal("Aldric", gm.character.name);
            // The profession enum is lowercased so the comparison doesn't depend on its casing.
            Assert.Equal("warrior", gm.character.profession.ToString().ToLowerInvariant());
            Assert.NotNull(GameSaveManager.Instance.Storage.FindResumeSave());
        }

        [Fact]
        public void CreatingWithoutADifficultyIsRefused()
        {
            Game.Command("click NewGame");
            string screen = Game.Command("click Create");

            Assert.Contains("Veuillez sélectionner le niveau de difficulté", screen);
            // The refusal shows on the same click; the later run gives any wrongly started scene
            // change time to happen before checking that none did.
            Game.Run(3f);
            Assert.True(StoryController.Instance == null);
            Assert.Null(GameSaveManager.Instance.Storage.FindResumeSave());
        }

        [Fact]
        public void OnlyOneDifficultyIsOnAtATime()
        {
            Game.Command("click NewGame");
            Game.Command("click explorer");
            string screen = Game.Command("click classic");

            // The difficulties act as a radio group: clicking classic after explorer clears
            // explorer.
            Assert.Contains("( ) explorer", screen);
            Assert.Contains("(x) classic", screen);
        }

        [Fact]
        public void ResumeLoadsTheLastGameAfterARestart()
        {
            NewGame("Aldric");
            // The resume save written by NewGame must survive this restart for ResumeGame to be
            // enabled.
            Game.Start();

            Assert.DoesNotContain("[ResumeGame] (off)", Game.Screen());
            Game.Command("click ResumeGame");
            Game.Run(6f);
            Assert.True(StoryController.Instance != null);
            Assert.Equal("Aldric", GamebookManager.Instance.character.name);
        }

        [Fact]
        public void AnUnreadableSavesFileIsKeptAsideBeforeTheNewGamesSaveReplacesIt()
        {
            // All saves live in one file named "Saves". Its unreadable content must be copied
            // unchanged to "Saves.bak" before the new game's save overwrites it.
            string saves = Path.Combine(Application.persistentDataPath, "Saves");
            File.WriteAllText(saves, "{broken");
            Game.Start();

            NewGame("Aldric");
            Assert.NotNull(GameSaveManager.Instance.Storage.FindResumeSave());
            Assert.Equal("{broken", File.ReadAllText(saves + ".bak"));
        }

        [Fact]
        public void OptionsApplyIsSavedAndReadBackAtTheNextStart()
        {
            // From the defaults, one step right on font size gives Large and one step left on
            // resolution gives 1280 x 720. Settings are stored only once Apply is confirmed with
            // OUI.
            Game.Command("click Options");
            Game.Command("type musicVolume 0.8");
            Game.Command("click fontSizeRight");
            Game.Command("click resolutionLeft");
            Game.Command("click Apply");
            Game.Command("click OUI");
            Game.Start();

            // Compared to three decimal places because the volume is a float.
            Assert.Equal(0.8f, SettingsManager.Instance.Settings.musicVolume, 3);
            Assert.Equal((int)FontSize.Large, SettingsManager.Instance.Settings.fontSizeValue);
            Assert.Contains("1280 x 720", Game.Command("click Options"));
        }

        [Fact]
        public void DefaultGivesTheDefaultValuesAfterAnApply()
        {
            Game.Command("click Options");
            Game.Command("click defaultBtn");
            Game.Command("type musicVolume 0.9");
            // After 0.9 is applied, defaultBtn must still show 0.35, so Apply doesn't turn the
            // applied values into the defaults.
            Game.Command("click Apply");

            Assert.Contains("<musicVolume> 0.35", Game.Command("click defaultBtn"));
        }

        [Fact]
        public void ASaveIsDeletedOnlyWhenTheConfirmationIsAnsweredYes()
        {
            NewGame("Aldric");
            GameSave save = GameSaveManager.Instance.Storage.FindResumeSave();
            // Making the resume save a plain save with a location lists it under the character
            // name in LoadGame. StoreGameSaves writes this before the restart reloads it.
            save.isResume = false;
            save.location = "sokara";
            GameSaveManager.Instance.StoreGameSaves();
            Game.Start();
            Game.Command("click LoadGame");
            Game.Command("click Aldric");

            Game.Command("click deleteBtn");
            // NON keeps the save and only OUI deletes it, checked by its guid each time.
            Game.Command("click NON");
            Assert.NotNull(GameSaveManager.Instance.Storage.FindGameSaveByID(save.guid));
            Game.Command("click deleteBtn");
            Game.Command("click OUI");
            Assert.Null(GameSaveManager.Instance.Storage.FindGameSaveByID(save.guid));
        }

        [Fact]
        public void ExtrasListTheAchievementsAndTipsAndResetTheTips()
        {
            // Marks a tip as shown so that the later reset can be seen.
            LocalStorage.SetTip("hint_welcome");
            // an achievement of the Castle of Lost Souls, whose DLC isn't owned, is not counted
            AchievementList achievements = Resources.Load<AchievementList>("Data/Achievements");
            // The count is taken before the extra achievement is added, so the expected total
            // leaves out the one from the unowned area.
            int count = achievements.achievements.Count;
            Achievement castle = ScriptableObject.CreateInstance<Achievement>();
            castle.id = "ACH_CASTLE";
            castle.location = WorldmapArea.CastleOfLostSouls;
            achievements.achievements.Add(castle);
            string screen = Game.Command("click Extras");
            Assert.DoesNotContain("Création du personnage", screen);
            Assert.Contains("0/" + count + " (0%)", screen);

            screen = Game.Command("click tabs1");
            Assert.Contains("Création du personnage", screen);
            // On the tips tab the achievement counter is no longer shown.
            Assert.DoesNotMatch(@"0/\d+ \(0%\)", screen);
            Game.Command("click resetTipsBtn");
            Game.Command("click OUI");
            Game.Run(1f);
            Assert.False(LocalStorage.IsTipShown("hint_welcome"));
        }

        [Fact]
        public void EveryDlcShowsAsNotOwnedAndItsStoreButtonGivesTheStoreAddress()
        {
            string screen = Game.Screen();
            foreach (string dlc in new[] { "Akatsurai", "FeatheredLands", "CastleOfLostSouls" })
            {
                Assert.Contains("[" + dlc + "Store]", screen);
                Assert.DoesNotContain("[" + dlc + "Owned]", screen);
            }
            // Standard output is swapped for a StringWriter around the click to capture the open
            // request, then restored before the assertion.
            StringWriter console = new StringWriter();
            TextWriter previous = System.Console.Out;
            System.Console.SetOut(console);
            Game.Command("click AkatsuraiStore");
            System.Console.SetOut(previous);
            Assert.Contains("[open https://www.gog.com/", console.ToString());
        }

        [Fact]
        public void APadPluggedInMovesAlongTheMenuAndSubmitsTheSelectedButton()
        {
            // After the pad is plugged in and A is pressed, the first button gets selected.
            // DownArrow moves to LoadGame, and Submit presses the selected button.
            Game.Command("pad on");
            Game.Command("button JoystickA");
            Game.Run(3f);
            Assert.Contains("> [NewGame]", Game.Screen());

            Assert.Contains("> [LoadGame]", Game.Command("key DownArrow"));
            Game.Command("button Submit");
            Assert.True(Object.FindObjectOfType<LoadGameView>().isVisible);
        }

        [Fact]
        public void CancelAsksToQuitAndYesEndsTheProgram()
        {
            // Cancel on the main menu asks for confirmation, and OUI records a quit request on the
            // engine.
            Game.Command("button Cancel");
            Game.Command("click OUI");

            Assert.True(Engine.QuitRequested);
        }
    }
}
