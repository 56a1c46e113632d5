/*
 * Plays the combat scene through the host's typed commands, then checks the numbers behind it.
 * Battle clears saves and preferences, creates a hero through the creation screen, sets its
 * stamina and an optional extra skill, jumps the story to the rat encounter and clicks into the
 * fight. The Grid, Hero, Enemies and Nearest properties re-read CombatController.Instance on every
 * access, so they always show the board as it stands after the last command. EndTurn and
 * WaitForEnemyWithin advance the rats' turns in bounded loops, so a battle that stalls fails an
 * assertion instead of hanging. Dispose resets the engine and the fake joysticks after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LorroRa.Host;
using LorroRa.Story;
using LorroRa.Story.Combat;
using UnityEngine;
using Xunit;

namespace LorroRa.Tests
{
    /// <summary>
    /// The jobs of the combat scene (4), entered from the story's rat encounter as a player does and played on typed
    /// input (hex X Y, hover X Y, click NAME, axis, button), then the rules they rest on. The enemies and the obstacle
    /// land on hexes drawn at random, and the dice roll: the tests read the board as the player reads it.
    /// </summary>
    [Collection("Engine")]
    public class CombatTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, so this runs after
        /// every test.
        /// </summary>
        public void Dispose()
        {
            // Only the gamepad test sets a joystick name; clearing it keeps the next test's Battle
            // out of its JoystickA branch.
            Input.SetJoystickNames();
            Engine.Reset();
        }

        /// <summary>
        /// Not cached, because each Battle builds a new combat scene and a new grid.
        /// </summary>
        private static CellGrid Grid
        {
            get { return CombatController.Instance.CellGrid; }
        }

        /// <summary>
        /// The cast throws InvalidCastException if the grid's hero unit is not a HeroUnit.
        /// </summary>
        private static HeroUnit Hero
        {
            get { return (HeroUnit)Grid.HeroUnit; }
        }

        /// <summary>
        /// A new list on each read, so rats that are gone no longer appear; if none is left,
        /// Nearest's First() throws.
        /// </summary>
        private static List<EnemyUnit> Enemies
        {
            get { return Grid.Units.OfType<EnemyUnit>().ToList(); }
        }

        /// <summary>A new game with a hero of that profession (the creation screen's selector, then its slide's end), taken
        /// to the story's rat encounter, whose "COMBAT !" choice loads the battle.</summary>
        private static string Battle(string profession = "Warrior", int stamina = 10, string skill = null)
        {
            // Deletes every file in the persistent data folder, so a game saved by an earlier test
            // cannot carry over into this one.
            foreach (string file in Directory.GetFiles(Application.persistentDataPath))
            {
                File.Delete(file);
            }
            PlayerPrefs.DeleteAll();
            Game.Start();
            // Only when a joystick name is set is JoystickA pressed and the game run for 3 seconds
            // before NewGame is clicked.
            if (Input.GetJoystickNames().Length > 0)
            {
                Game.Command("button JoystickA");
                Game.Run(3f);
            }
            foreach (TutorialTip tip in Resources.Load<TutorialTipsList>("Data/TutorialTips").tips)
            {
                LocalStorage.SetTip(tip.id);
            }
            Game.Command("click NewGame");
            CharacterCreationScreenView creation = UnityEngine.Object.FindObjectOfType<CharacterCreationScreenView>();
            // Clicks the right arrow at most once per character, so a profession that never shows
            // ends the loop and the Assert.Equal below fails. If "Warrior" already shows, there
            // are no clicks.
            for (int i = 0; i < creation.characters.Length && creation.profession.TextValue != profession; i++)
            {
                creation.profession.OnRightArrowButtonClick();
            }
            Assert.Equal(profession, creation.profession.TextValue);
            creation.OnSlideAnimationComplete();
            Game.Command("type nameInput Brannoc");
            Game.Command("click classic");
            Game.Command("click Create");
            Game.Run(8f);
            // Both values are the same, so the hero starts at full health: the default 10 is what
            // the HUD shows as "10/10", and stamina: 40 gives 40/40 so the hero survives several
            // rat rounds.
            GamebookManager.Instance.SetValue("max_stamina", stamina);
            GamebookManager.Instance.SetValue("stamina", stamina);
            // Adds the skill as both learned and active. The ice bolt test relies on this to reach
            // ice_bolt through Skill2.
            if (skill != null)
            {
                GamebookManager.Instance.AddLearnedSkill(skill);
                GamebookManager.Instance.AddSkill(skill);
            }
            // Skips the story before the encounter; the 1.5 seconds give the "COMBAT !" choice
            // time to appear before it is clicked.
            StoryController.Instance.GetStoryView().UpdateStoryPath("rat_encounter");
            Game.Run(1.5f);
            Game.Command("click COMBAT !");
            Game.Run(6f);
            return Game.Screen();
        }

        /// <summary>
        /// Builds the command from the cell's offset coordinates: the hero's start hex (5, 1) gives
        /// "hex 5 1", or "hover 5 1" with command "hover".
        /// </summary>
        private static string Hex(Cell cell, string command = "hex")
        {
            return Game.Command(command + " " + cell.OffsetCoord.x + " " + cell.OffsetCoord.y);
        }

        /// <summary>
        /// False whenever another unit acts or the grid is in another state, such as
        /// CellGridStateUI while the character sheet is open.
        /// </summary>
        private static bool IsHeroTurn
        {
            get { return Grid.CurrentUnit == Hero && Grid.CellGridState is CellGridStateUnitSelected; }
        }

        /// <summary>Ends the hero's turn, lets the others play, and comes back to the hero's next turn.</summary>
        private static string EndTurn()
        {
            Game.Command("click EndTurn");
            // At most 60 steps of half a second, so 30 seconds of game time; it stops early on the
            // hero's next turn or on game over. If neither comes, it returns anyway and the
            // caller's assertions fail.
            for (int i = 0; i < 60 && !IsHeroTurn && !(Grid.CellGridState is CellGridStateGameOver); i++)
            {
                Game.Run(0.5f);
            }
            return Game.Screen();
        }

        /// <summary>Waits turn after turn for the rats to come to the hero.</summary>
        private static void WaitForAdjacentEnemy()
        {
            WaitForEnemyWithin(1);
        }

        /// <summary>Waits turn after turn for a rat to come within this many hexes of the hero.</summary>
        private static void WaitForEnemyWithin(int range)
        {
            // At most four rounds; the assertion then fails the test if no rat has come within
            // range. A range of 1 means adjacent.
            for (int round = 0; round < 4 && Nearest.Cell.GetDistance(Hero.Cell) > range; round++)
            {
                EndTurn();
            }
            Assert.True(Nearest.Cell.GetDistance(Hero.Cell) <= range);
        }

        /// <summary>The hexes the hero can walk to for this many points, nearest the cell given first.</summary>
        private static List<Cell> Reachable(int cost, Cell toward)
        {
            // Keeps only destinations whose path costs exactly this many movement points, ordered
            // by distance to toward. Reachable(2, Hero.Cell).First() is the nearest hex costing
            // two points; an empty result makes First() throw.
            return Hero.GetAvailableDestinations(Grid.Cells)
                .Where(c => Hero.FindPath(Grid.Cells, c).Sum(p => p.MovementCost) == cost)
                .OrderBy(c => c.GetDistance(toward)).ToList();
        }

        private static EnemyUnit Nearest
        {
            // OrderBy is stable, so rats at the same distance keep Grid.Units order.
            get { return Enemies.OrderBy(e => e.Cell.GetDistance(Hero.Cell)).First(); }
        }

        // ---- the jobs ----------------------------------------------------------------------------------------------

        [Fact]
        public void TheEncounterBuildsTheBoardDeploysTheUnitsAndTheHudShowsTheTurnOrderAndPoints()
        {
            string screen = Battle();

            Assert.Equal("rat_encounter", CombatController.Instance.CombatEncounter.id);
            // The board and the hero's hex are fixed by the encounter; only the rats' hexes are
            // random, so only their column is checked.
            Assert.Equal(28, Grid.Cells.Count);
            Assert.Equal(new Vector2(5f, 1f), Hero.Cell.OffsetCoord);
            Assert.Equal(new[] { "giant_rat", "rat_king" }, Enemies.Select(e => e.enemyID).OrderBy(id => id));
            Assert.All(Enemies, e => Assert.True(e.Cell.OffsetCoord.x <= 1f));
            Assert.True(IsHeroTurn);
            Assert.Contains("Tour : >Brannoc  Rat géant  Roi des rats", screen);
            // The hero's 6/6 points and 10/10 health follow from Battle's default stamina of 10.
            Assert.Contains("6/6\nBrannoc\n10/10", screen);
            Assert.Contains("Roi des rats\n10/10", screen);
            Assert.Contains("[NormalAttack] Épée Attack (3 PA)", screen);
        }

        [Fact]
        public void MovingSpendsThePathCostFromThePool()
        {
            Battle();
            // A hex costing 4 points with no rat next to it, nearest the nearest rat.
            Cell target = Reachable(4, Nearest.Cell).First(c => !Enemies.Any(e => e.Cell.GetDistance(c) == 1));

            Assert.Contains("4 Point(s) d'action", Hex(target, "hover"));
            Hex(target);
            Game.Run(2f);

            Assert.Equal(target, Hero.Cell);
            // A move that costs 4 leaves 6 - 4 = 2 points.
            Assert.Equal(2, Hero.ActionPoints);
            Assert.Equal(2, Hero.MovementPoints);
        }

        [Fact]
        public void LeavingAnAdjacentEnemyDrawsAnAttackOfOpportunity()
        {
            Battle(stamina: 40);
            WaitForAdjacentEnemy();
            // The hero is now next to a rat; stepping to any 2-cost hex leaves that rat.
            Cell away = Reachable(2, Hero.Cell).First();

            Hex(away);
            Game.Run(3f);

            Assert.Equal(away, Hero.Cell);
            Assert.Contains("lance une attaque d'opportunité", Game.Screen());
        }

        [Fact]
        public void AMeleeAttackRollsAgainstTheDefenceAndDealsItsDamageOutOfRangeNothingHappens()
        {
            Battle(stamina: 40);
            Game.Command("click NormalAttack");
            // Before the rats come, the attack on a distant rat is refused and no point is spent.
            Hex(Nearest.Cell);
            Assert.Equal(6, Hero.ActionPoints);

            WaitForAdjacentEnemy();
            EnemyUnit rat = Enemies.First(e => e.Cell.GetDistance(Hero.Cell) == 1);
            int hitPoints = rat.HitPoints;
            Game.Command("click NormalAttack");
            string hover = Hex(rat.Cell, "hover");
            Assert.Contains(Mathf.Floor(Hero.CalculateHitChance(rat)) + "% Hit Chance", hover);
            string screen = Hex(rat.Cell);

            // The sword attack shown as "(3 PA)" takes the 6 points down to 3.
            Assert.Equal(3, Hero.ActionPoints);
            System.Text.RegularExpressions.Match hit = System.Text.RegularExpressions.Regex.Match(screen, rat.Label + " reçoit : (\\d+) de dommage.");
            // The dice decide between hit and miss, so each outcome is checked: damage stays
            // within the hero's damage factors, and hit points stop at 0 through Math.Max.
            if (hit.Success)
            {
                int damage = int.Parse(hit.Groups[1].Value);
                Assert.InRange(damage, (int)Hero.GetMinDamageFactor(), (int)Hero.GetMaxDamageFactor());
                Assert.Equal(Math.Max(0, hitPoints - damage), rat.HitPoints);
            }
            else
            {
                Assert.Contains("Brannoc rate son attaque", screen);
                Assert.Equal(hitPoints, rat.HitPoints);
            }
        }

        [Fact]
        public void ARangedAttackShootsAndTheArrowHitsOrMisses()
        {
            Battle("Wayfarer", stamina: 40);
            // Waits until a rat is within the Wayfarer's own attack range.
            WaitForEnemyWithin(Hero.AttackRange);
            EnemyUnit rat = Nearest;
            int hitPoints = rat.HitPoints;

            Game.Command("click NormalAttack");
            Hex(rat.Cell);
            // The extra three seconds give the arrow time to land before the screen is read.
            string screen = Game.Command("wait 3");

            Assert.True(Hero.IsUnitRanged());
            Assert.True(rat.HitPoints < hitPoints || screen.Contains("Brannoc rate son attaque"));
        }

        [Fact]
        public void DefendIsCastOnTheHeroAndItsBuffIsUndoneAtItsNextTurn()
        {
            Battle(stamina: 40);
            int defence = Hero.DefenceFactor;

            string screen = Game.Command("click Defend");

            Assert.Contains("Brannoc used Défense.", screen);
            // Defend raises defence by 2 and costs 2 of the 6 points, leaving 4.
            Assert.Equal(defence + 2, Hero.DefenceFactor);
            Assert.Equal(4, Hero.ActionPoints);
            EndTurn();
            Assert.Equal(defence, Hero.DefenceFactor);
            Assert.DoesNotContain(Hero.Buffs, b => b.GetType().Name == "DefenceHeroBuff");
        }

        [Fact]
        public void AFireballIsCastOnASingleEnemyAndBurnsIt()
        {
            Battle("Mage", stamina: 40);
            WaitForEnemyWithin(4);
            EnemyUnit rat = Nearest;
            int hitPoints = rat.HitPoints;
            int actionPoints = Hero.ActionPoints;

            Game.Command("click Skill1");
            Hex(rat.Cell);
            string screen = Game.Command("wait 3");

            // The fireball costs 4 points.
            Assert.Equal(actionPoints - 4, Hero.ActionPoints);
            // Unity's == on a destroyed object returns true, so a rat the fireball kills passes
            // too.
            Assert.True(rat == null || rat.HitPoints < hitPoints);
            Assert.Contains("Brannoc used Boule de feu on " + rat.Label, screen);
            Assert.True(rat == null || rat.FindBuffOfType<BurnBuff>() != null);
        }

        [Fact]
        public void AnIceBoltIsCastOnlyOnAnEnemyWithinItsRange()
        {
            Battle("Mage", stamina: 40, skill: "ice_bolt");
            // A 2-cost hex where every rat is more than 4 hexes away: the ice bolt cast below is
            // refused and the points stay at 6 - 2 = 4.
            Hex(Reachable(2, Hero.Cell).First(c => Enemies.All(e => e.Cell.GetDistance(c) > 4)));
            Game.Run(2f);

            Game.Command("click Skill2");
            Hex(Nearest.Cell);
            Assert.Equal(4, Hero.ActionPoints);

            // The rats are still farther than 4 hexes, so at least one turn ends here and the
            // hero's points refill to 6; the bolt then leaves 6 - 3 = 3.
            WaitForEnemyWithin(4);
            EnemyUnit rat = Nearest;
            Game.Command("click Skill2");
            Hex(rat.Cell);
            string screen = Game.Command("wait 3");

            Assert.Equal(3, Hero.ActionPoints);
            Assert.Contains("Brannoc used Trait de glace", screen);
        }

        [Fact]
        public void RestoreHealsEveryAllyInRangeAndASkillCostingMoreThanTheLeftPointsCannotBeCast()
        {
            Battle("Priest");
            // 10 - 6 = 4 health; Restore heals 4, giving 8, two short of the total.
            Hero.ReduceHitPoints(6);

            string screen = Game.Command("click Skill2");
            Game.Run(2f);

            Assert.Contains("Brannoc récupère 4 points de santé.", Game.Screen());
            Assert.Equal(Hero.TotalHitPoints - 2, Hero.HitPoints);
            Assert.Equal(2, Hero.ActionPoints);
            // Restore took the points from 6 to 2, and Skill1 costs more than that, so the click
            // is refused and the points do not change.
            Assert.Equal("Skill1 can't be clicked now\n", Game.Command("click Skill1"));
            Assert.Equal(2, Hero.ActionPoints);
        }

        [Fact]
        public void ATrapIsSetOnAFreeGroundHex()
        {
            Battle("Wayfarer");
            // !HasModifier avoids the obstacle hex; the trap costs 3 of the 6 points.
            Cell ground = Grid.Cells.First(c => !c.IsTaken && !c.HasModifier && c.GetDistance(Hero.Cell) == 1);

            Game.Command("click Skill1");
            string screen = Hex(ground);

            Assert.True(ground.GetComponent<CombatHexagon>().IsTrapped);
            Assert.Contains("[^" + ground.OffsetCoord.x + "," + ground.OffsetCoord.y, screen);
            Assert.Equal(3, Hero.ActionPoints);
        }

        [Fact]
        public void ASummonedBearJoinsTheHeroAndPlaysItsOwnTurn()
        {
            Battle("Wayfarer");
            Cell ground = Grid.Cells.First(c => !c.IsTaken && c.GetDistance(Hero.Cell) == 1);

            Game.Command("click Skill2");
            Hex(ground);
            Game.Run(1f);
            AllyUnit bear = Grid.Units.OfType<AllyUnit>().Single();
            Assert.Equal("wild_bear", bear.allyID);
            Assert.Equal(ground, bear.Cell);
            // The summon costs 4, leaving 2; the bear's 4 points after a 2-cost step show it
            // starts its turn with 6.
            Assert.Equal(2, Hero.ActionPoints);

            string screen = Game.Command("click EndTurn");
            Assert.Equal(bear, Grid.CurrentUnit);
            Assert.Contains("Tour :  Brannoc >Ours sauvage", screen);
            Assert.Contains("[NormalAttack] Coup de griffe (3 PA)", screen);
            Cell step = bear.GetAvailableDestinations(Grid.Cells).First(c => bear.FindPath(Grid.Cells, c).Sum(p => p.MovementCost) == 2);
            Hex(step);
            Game.Run(2f);
            Assert.Equal(step, bear.Cell);
            Assert.Equal(4, bear.ActionPoints);
        }

        [Fact]
        public void APotionFromTheConsumableBarHealsTheHero()
        {
            Battle();
            Hero.ReduceHitPoints(6);

            Assert.Contains("Potion de soins", Game.Command("click ConsumeItem"));
            string screen = Game.Command("click Potion de soins");

            Assert.Contains("Brannoc consomme Potion de soins. Guéri 5 de santé.", screen);
            // 10 - 6 = 4 health plus the potion's 5 gives 9, and drinking costs 1 of the 6 points.
            Assert.Equal(9, Hero.HitPoints);
            Assert.Equal(5, Hero.ActionPoints);
            Assert.False(InventoryController.Instance.backpack.HasItem("potion_of_healing"));
        }

        [Fact]
        public void SwappingWeaponsTakesTheOtherWeaponForThePointItCosts()
        {
            Battle("Wayfarer");
            Assert.True(Hero.IsUnitRanged());

            string screen = Game.Command("click WeaponSwap");

            Assert.False(Hero.IsUnitRanged());
            Assert.Contains("[NormalAttack] Dague Attack (2 PA)", screen);
            // The swap costs 1 point: 6 - 1 = 5.
            Assert.Equal(5, Hero.ActionPoints);
        }

        [Fact]
        public void EndingTheTurnLetsTheRatsComeAndBiteThenANewRoundStarts()
        {
            Battle(stamina: 40);
            int distance = Nearest.Cell.GetDistance(Hero.Cell);

            EndTurn();
            // Rounds count from 0, so the first end of turn brings round 1.
            Assert.Equal(1, Grid.CurrentRound);
            Assert.Equal(6, Hero.ActionPoints);
            Assert.True(Nearest.Cell.GetDistance(Hero.Cell) < distance);

            // Up to four more rounds, stopping as soon as the hero loses health or a miss is
            // shown.
            for (int round = 0; round < 4 && Hero.HitPoints == 40 && !Game.Screen().Contains(" rate son attaque"); round++)
            {
                EndTurn();
            }
            Assert.True(Hero.HitPoints < 40 || Game.Screen().Contains(" rate son attaque"));
        }

        [Fact]
        public void WinningTakesTheHeroBackToTheVictoryWithItsStaminaAndTheResumeSave()
        {
            Battle();
            // The hero ends the fight with 10 - 3 = 7 health, which the story reads back as its
            // stamina.
            Hero.ReduceHitPoints(3);
            foreach (EnemyUnit rat in Enemies)
            {
                rat.DealSpellDamange(rat.HitPoints);
            }

            Assert.Contains("VICTOIRE", Game.Command("wait 1"));
            string story = Game.Command("click continueBtn");
            story = Game.Command("wait 5");

            Assert.Contains("Le dernier rat s'effondre", story);
            Assert.Equal(7, (int)GamebookManager.Instance.GetValue("stamina"));
            GameSave resume = GameSaveManager.Instance.Storage.FindResumeSave();
            Assert.NotNull(resume);
            Assert.Contains("rat_encounter.victory", resume.gamebookState.storyStateJSON);
        }

        [Fact]
        public void FallingTakesTheHeroBackToTheDefeat()
        {
            Battle();
            Hero.DealSpellDamange(Hero.HitPoints);

            Assert.Contains("DÉFAITE", Game.Command("wait 1"));
            Game.Command("click continueBtn");

            Assert.Contains("Les crocs se referment sur votre gorge.", Game.Command("wait 5"));
        }

        [Fact]
        public void ForfeitingFromTheControlPanelCountsAsADefeat()
        {
            Battle();

            Assert.Contains("Cette action entraînera une défaite", Game.Command("click menu"));
            Game.Command("click OUI");

            Assert.Contains("Les crocs se referment sur votre gorge.", Game.Command("wait 5"));
        }

        [Fact]
        public void TheCharacterSheetAndTheSpellsOpenInCombat()
        {
            Battle();

            Game.Command("click inventory");
            Assert.True(InventoryController.Instance.characterSheet.isVisible);
            // While the sheet is open the grid is in its UI state, so IsHeroTurn is false until
            // the sheet is closed again.
            Assert.IsType<CellGridStateUI>(Grid.CellGridState);
            Game.Command("click inventory");
            Assert.True(IsHeroTurn);

            string spells = Game.Command("click skills");
            Assert.Contains("Warrior Sorts et Compétences", spells);
            Assert.Contains("Coup étourdissant\nPoints d'Action : 4", spells);
        }

        [Fact]
        public void TheGamepadCursorWalksTheGridAndItsButtonMovesTheHero()
        {
            Input.SetJoystickNames("Xbox Controller");
            Battle();
            // The gamepad cursor starts at offset (3, 3); pushing Vertical up moves it to (3, 2).
            Cell start = Grid.GetCellByCoordinates(3, 3);
            Assert.Equal(start.transform.position, CombatController.Instance.GetGamepadCursorPosition());

            Game.Command("axis Vertical 1");
            Cell up = Grid.GetCellByCoordinates(3, 2);
            Assert.Equal(up.transform.position, CombatController.Instance.GetGamepadCursorPosition());
            // If the hero cannot reach (3, 2), one more step with Horizontal -1 puts the cursor on
            // (4, 2).
            if (!Hero.GetAvailableDestinations(Grid.Cells).Contains(up))
            {
                Game.Command("axis Horizontal -1");
                up = Grid.GetCellByCoordinates(4, 2);
            }
            Game.Command("button JoystickA");
            Game.Run(3f);

            Assert.Equal(up, Hero.Cell);
        }

        // ---- the rules ---------------------------------------------------------------------------------------------

        [Fact]
        public void TheHitChanceShownIsTheShareOfTwoDiceRollsThatHit()
        {
            Battle();
            foreach (EnemyUnit rat in Enemies)
            {
                // Tries defences of 0, 3, 6, 9, 12 and 15 on each rat.
                for (int defence = 0; defence < 16; defence += 3)
                {
                    rat.DefenceFactor = defence;
                    int hits = 0;
                    // Counts the hits over all 36 outcomes of two dice. With 18 hits the expected
                    // value is 100 × 18 / 36 = 50, compared to one decimal place.
                    for (int a = 1; a <= 6; a++)
                    {
                        for (int b = 1; b <= 6; b++)
                        {
                            hits += rat.CalculateHitRate(Hero, Hero.GetAttackFactor(), a + b) > 0 ? 1 : 0;
                        }
                    }
                    Assert.Equal(100f * hits / 36f, Hero.CalculateHitChance(rat), 1);
                }
            }
        }

        [Fact]
        public void ALightningStrikeThatIsNotResistedDealsOneDie()
        {
            Battle(stamina: 100);
            HashSet<int> damages = new HashSet<int>();
            // Twelve strikes of at most 6 take at most 72 of the 100 health, so the hero survives
            // them all.
            for (int i = 0; i < 12; i++)
            {
                int hitPoints = Hero.HitPoints;
                Hero.OnLightningStrikeHit(Nearest, 99);
                damages.Add(hitPoints - Hero.HitPoints);
            }

            Assert.All(damages, damage => Assert.InRange(damage, 1, 6));
            // More than one distinct amount shows the damage is rolled, not fixed.
            Assert.True(damages.Count > 1);
        }

        [Fact]
        public void ABlockStopsAHitThatCannotMiss()
        {
            Battle("Wayfarer", stamina: 40);
            WaitForEnemyWithin(Hero.AttackRange);
            EnemyUnit rat = Nearest;
            // With defence 0 the hit lands, and with a 100 block chance it is always blocked.
            rat.DefenceFactor = 0;
            rat.ChanceToBlock = 100;
            int hitPoints = rat.HitPoints;

            Game.Command("click NormalAttack");
            Hex(rat.Cell);
            Assert.Contains(rat.Label + " blocked the hit!", Game.Command("wait 3"));
            Assert.Equal(hitPoints, rat.HitPoints);
        }

        [Fact]
        public void ASkillCoolsDownOverTheCastersTurnEnds()
        {
            Battle("Wayfarer", stamina: 40);
            Game.Command("click Skill1");
            Hex(Grid.Cells.First(c => !c.IsTaken && !c.HasModifier && c.GetDistance(Hero.Cell) == 2));
            // Right after the trap is set, Skill1 shows "(off)"; after one end of turn it shows
            // "(recharge) (off)", and after the second it is plain again.
            Assert.Contains("[Skill1] Piège (3 PA) (off)", Game.Screen());

            Assert.Contains("[Skill1] Piège (3 PA) (recharge) (off)", EndTurn());
            Assert.Contains("[Skill1] Piège (3 PA)\n", EndTurn());
        }
    }
}
