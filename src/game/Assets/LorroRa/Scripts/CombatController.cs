/*
 * Runs one turn-based combat scene on a hex grid. On Awake it builds the device-specific combat
 * UI, looks up the encounter chosen by the story manager, restores inventory from the current save
 * and subscribes to the grid's loading, turn, unit and game-over events. Once the grid finishes
 * loading, it caches spare player numbers in stacks and spawns the encounter's enemies; allies or
 * enemies summoned mid-fight later draw their numbers from those stacks. UI windows and the grid
 * share control through the grid's state object: showing a window switches it to a UI state that
 * blocks grid input, and hiding one restores unit selection. Leaving through ExitCombat or a
 * transport item points the Ink story at a knot, and the switch to the story scene goes through
 * LoadStoryScene, which saves a resume state outside debug mode.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using Ink.Runtime;
using LorroRa.Helpers;
using LorroRa.Story.Combat;
using LorroRa.Story;

namespace LorroRa
{
    public class CombatController : UIController
    {
        /// <summary>
        /// Scene-wide access point, set by the first instance's Awake; a later instance destroys
        /// its own game object.
        /// </summary>
        public static CombatController Instance;

        /// <summary>
        /// Raised by LoadStoryScene just before the story scene loads; OnEnable hooks
        /// SaveCurrentStateOnSceneUnload to it so inventory and story state are saved on the way
        /// out.
        /// </summary>
        public System.Action OnStorySceneTransition;

        public GamepadController GamepadController;
        [HideInInspector]
        public CombatEncounter CombatEncounter;
        [HideInInspector]
        public Unit UnitSelected;
        public CellGrid CellGrid;
        public FLUnitGenerator unitGen;
        public FLRandomObstacleGenerator obstacleGen;

        public CombatForegroundView foreground;
        public SpriteRenderer battleground;
        public BackgroundLightView battlegroundLight;

        /// <summary>
        /// This and the other prefab arrays are indexed by GetDeviceTypeIndex in Awake, so each
        /// needs an entry at every index that call can return.
        /// </summary>
        [SerializeField]
        CombatLogView[] _combatLogPrefab;
        CombatLogView combatLog;

        public Camera worldCamera;

        /// <summary>
        /// Filled in Start and hidden as a group whenever a tutorial hint is confirmed.
        /// </summary>
        List<TutorialArrowView> tutorialArrows = new List<TutorialArrowView>();

        public TutorialArrowView tutorialArrowAP;
        public TutorialArrowView tutorialArrowPortraits;
        public TutorialArrowView tutorialArrowEndTurn;
        public TutorialArrowView tutorialArrowActions;

        /// <summary>
        /// True while UI focus is on the skill bar; Cancel in Update moves focus to the skill bar
        /// only when this is false, and SelectCombatHexagon clears it.
        /// </summary>
        public bool IsSkillBarSelected = false;

        [SerializeField]
        private CombatAnnouncementView combatAnnouncementPrefab;
        private CombatAnnouncementView combatAnnouncement;

        private CharacterSheetView characterSheet;

        [SerializeField]
        private TooltipActionPointsView mouseInfoPrefab;
        private TooltipActionPointsView mouseInfo;

        [SerializeField]
        SkillBarView[] _skillBarPrefab;
        ConsumableBarDialogueView consumableBar;

        [HideInInspector]
        public SkillBarView skillBar;

        [SerializeField]
        SpellsView[] spellsViewPrefab;
        SpellsView spellsView;

        [SerializeField]
        CombatFrameView[] _playerFrameViewPrefab;
        CombatFrameView playerframeView;

        [SerializeField]
        TurnOrderView[] _turnOrderViewPrefab;
        TurnOrderView turnOrderView;

        [SerializeField]
        CombatControlPanelView[] _controlPanelPrefab;
        CombatControlPanelView controlPanel;

        [SerializeField]
        JoystickView[] _joystickViewPrefab;
        JoystickView joystickView;


        /// <summary>
        /// Player numbers of HumanPlayer entries, rebuilt from CellGrid.Players on every access;
        /// the loop runs backwards, so human players numbered 0, 1, 2 in list order give [2, 1, 0].
        /// </summary>
        public List<int> HumanPlayers
        {
            get
            {
                List<int> humanPlayers = new List<int>();
                for (int i = CellGrid.Players.Count - 1; i >= 0; i--)
                {
                    if (CellGrid.Players[i] is HumanPlayer)
                    {
                        humanPlayers.Add(CellGrid.Players[i].PlayerNumber);
                    }
                }
                return humanPlayers;
            }
        }

        /// <summary>
        /// Same as HumanPlayers but for NaiveAiPlayer entries, also in reverse list order; players
        /// of any other type appear in neither list.
        /// </summary>
        public List<int> AIPlayers
        {
            get
            {
                List<int> aiPlayers = new List<int>();
                for (int i = CellGrid.Players.Count - 1; i >= 0; i--)
                {
                    if (CellGrid.Players[i] is NaiveAiPlayer)
                    {
                        aiPlayers.Add(CellGrid.Players[i].PlayerNumber);
                    }
                }
                return aiPlayers;
            }
        }

        /// <summary>
        /// Spare player numbers for units spawned during combat, filled by
        /// PreparePlayerIndexesStack; each spawn pops one, so SpawnAlly and SpawnEnemy stop
        /// spawning once their stack is empty.
        /// </summary>
        public Stack<int> HumanPlayersIndexes = new Stack<int>();
        public Stack<int> AIPlayersIndexes = new Stack<int>();

        /// <summary>
        /// Cells of the path under consideration; GetCurrentPathCost sums it and treats null as an
        /// empty path.
        /// </summary>
        public List<Cell> currentPath = new List<Cell>();
        GamebookManager gm;

        protected override void Awake()
        {
            // Each UI view below is created only if its field is still null, so a reference
            // already assigned keeps its instance.
            base.Awake();

            // Called with true on entering combat; LoadStoryScene calls it with false on the way
            // out.
            MonoSingleton<SettingsManager>.Instance.UpdateQualitySettings(true);

            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }

            gm = MonoSingleton<GamebookManager>.Instance;
            // The character sheet is taken from InventoryController rather than instantiated, so
            // that controller must already exist when this Awake runs.
            characterSheet = InventoryController.Instance.characterSheet;

            if (combatAnnouncement == null)
            {
                combatAnnouncement = Instantiate(combatAnnouncementPrefab, UICanvas);
            }

            if (mouseInfo == null)
            {
                mouseInfo = Instantiate(mouseInfoPrefab, UICanvas);
                mouseInfo.SetUICanvas(UICanvas.GetComponent<Canvas>());
                mouseInfo.SetCellGrid(CellGrid);
            }

            if (playerframeView == null)
            {
                // Every view is parented to UICanvas, and later siblings draw over earlier ones,
                // so creation order sets the layering.
                playerframeView = Instantiate(_playerFrameViewPrefab[GetDeviceTypeIndex()], UICanvas);
            }

            if (turnOrderView == null)
            {
                turnOrderView = Instantiate(_turnOrderViewPrefab[GetDeviceTypeIndex()], UICanvas);
            }

            if (skillBar == null)
            {
                skillBar = Instantiate(_skillBarPrefab[GetDeviceTypeIndex()], UICanvas);
                // consumableBar comes from the skill bar prefab's children; OnEnable subscribes to
                // it, which relies on Unity running Awake before OnEnable.
                consumableBar = skillBar.GetComponentInChildren<ConsumableBarDialogueView>();
            }

            if (combatLog == null)
            {
                combatLog = Instantiate(_combatLogPrefab[GetDeviceTypeIndex()], UICanvas);
            }

            if (spellsView == null)
            {
                spellsView = Instantiate(spellsViewPrefab[GetDeviceTypeIndex()], UICanvas);
                // Adding spellsView to dialogues gives it the hide and select hooks set up in
                // OnEnable and makes it a target of Cancel in Update.
                dialogues.Add(spellsView);
            }

            // Moves the character sheet above every view created so far; the control panel and
            // joystick instantiated next still draw above it.
            characterSheet.transform.SetAsLastSibling();

            if (controlPanel == null)
            {
                controlPanel = Instantiate(_controlPanelPrefab[GetDeviceTypeIndex()], UICanvas);
            }

            if (joystickView == null)
            {
                joystickView = Instantiate(_joystickViewPrefab[GetDeviceTypeIndex()], UICanvas);
            }


            // The character sheet and its label are added in the same order to the two radial menu
            // lists.
            radialDialogues.Add(characterSheet);
            radialDialogueLabels.Add("INVENTORY");

            // Must run before Start, which treats a null CombatEncounter as invalid and returns to
            // the story scene.
            InitCombatEncounter();

            // LoadGame is async void, so Awake does not wait for it; in debug mode the inventory
            // is applied only after a short delay on later frames.
            LoadGame(MonoSingleton<GameSaveManager>.Instance.CurrentSavedState);

            // These grid subscriptions are removed in OnDisable.
            CellGrid.LevelLoading += OnLevelLoading;
            CellGrid.LevelLoadingDone += OnLevelLoadingDone;
            CellGrid.GameEnded += OnGameEnded;
            CellGrid.TurnEnded += OnTurnEnded;
            CellGrid.UnitAdded += OnUnitAdded;
            CellGrid.TargetAcquired += OnTargetAcquired;
        }

        private void RegisterUnit(Transform unit)
        {
            // Called for each unit the grid reports through UnitAdded, so selection tracking and
            // character sheet stat refresh also cover units spawned mid-combat.
            unit.GetComponent<Unit>().UnitSelected += OnUnitSelected;
            unit.GetComponent<Unit>().UnitDeselected += OnUnitDeselected;
            unit.GetComponent<Unit>().UnitFinished += OnUnitFinished;
            unit.GetComponent<Unit>().UnitStatsUpdated += characterSheet.OnHeroStatsUpdated;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // ModalController may be absent, so its hook is guarded; every other subscription here
            // is mirrored in OnDisable.
            if (ModalController.Instance != null)
            {
                ModalController.Instance.OnModalDialogueHidden += OnDialogueHide;
            }
            
            // A shown consumable bar puts the grid into its UI state and hiding it restores unit
            // selection, the same pairing used for dialogues.
            consumableBar.OnConsumableBarShown += OnUIShown;
            consumableBar.OnConsumableBarHidden += ResetCellGridState;
            consumableBar.OnSelected += OnSelectUI;
            consumableBar.OnDeselected += OnDeselectUI;
            tutorialView.TutorialShown += OnUIShown;
            tutorialView.TutorialConfirmed += OnConfirmTutorialButtonClick;
            tutorialView.OnDialogueHidden += OnDialogueHide;
            skillBar.OnSelected += OnSelectUI;
            skillBar.OnDeselected += OnDeselectUI;
            skillBar.OnSkillBarDeselected += OnSkillBarDeselect;
            radialMenuView.OnDialogueHidden += OnDialogueHide;

            foreach (DialogueView dialogue in dialogues)
            {
                dialogue.OnDialogueHidden += OnDialogueHide;
                dialogue.OnSelected += OnSelectUI;
                dialogue.OnDeselected += OnDeselectUI;
            }

            InventoryController.Instance.backpack.OnItemUsed += OnItemUsed;

            OnStorySceneTransition += SaveCurrentStateOnSceneUnload;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (ModalController.Instance != null)
            {
                ModalController.Instance.OnModalDialogueHidden -= OnDialogueHide;
            }

            CellGrid.LevelLoading -= OnLevelLoading;
            CellGrid.LevelLoadingDone -= OnLevelLoadingDone;
            CellGrid.GameEnded -= OnGameEnded;
            CellGrid.TurnEnded -= OnTurnEnded;
            CellGrid.UnitAdded -= OnUnitAdded;
            CellGrid.TargetAcquired -= OnTargetAcquired;

            consumableBar.OnConsumableBarShown -= OnUIShown;
            consumableBar.OnConsumableBarHidden -= ResetCellGridState;
            consumableBar.OnSelected -= OnSelectUI;
            consumableBar.OnDeselected -= OnDeselectUI;

            tutorialView.TutorialShown -= OnUIShown;
            tutorialView.TutorialConfirmed -= OnConfirmTutorialButtonClick;
            tutorialView.OnDialogueHidden -= OnDialogueHide;
            skillBar.OnSelected -= OnSelectUI;
            skillBar.OnDeselected -= OnDeselectUI;
            skillBar.OnSkillBarDeselected -= OnSkillBarDeselect;
            radialMenuView.OnDialogueHidden -= OnDialogueHide;

            foreach (DialogueView dialogue in dialogues)
            {
                dialogue.OnDialogueHidden -= OnDialogueHide;
                dialogue.OnSelected -= OnSelectUI;
                dialogue.OnDeselected -= OnDeselectUI;
            }

            InventoryController.Instance.backpack.OnItemUsed -= OnItemUsed;

            OnStorySceneTransition -= SaveCurrentStateOnSceneUnload;
        }

        protected override void ShowUIWindow(DialogueView item)
        {
            // Every window shown through this controller also switches the grid to
            // CellGridStateUI, blocking grid input until a hide resets it.
            base.ShowUIWindow(item);
            OnUIShown();
        }

        protected override void OnDialogueHide(DialogueView item)
        {
            // Order matters: base handling, then the grid back to unit selection, then the hidden
            // item's deselect; focus returns to lastSelected only when no other dialogue is still
            // visible.
            base.OnDialogueHide(item);
            ResetCellGridState();
            OnDeselectUI(item.gameObject);
            if (IsDialogueVisible()) return;
            StartCoroutine(SetSelectedUIDelayed(lastSelected));

        }

        void OnUIShown()
        {
            // Replacing the state object is how grid input is paused; Update also checks for this
            // state before right-click reset or the N key.
            CellGrid.CellGridState = new CellGridStateUI(CellGrid);
        }

        void ResetCellGridState()
        {
            // Restores unit selection for whichever unit currently has the turn.
            CellGrid.CellGridState = new CellGridStateUnitSelected(CellGrid, CellGrid.CurrentUnit);
        }

        void InitCombatEncounter()
        {
            string encounterID = gm.EncounterID;

            // In debug mode the test encounter ID replaces the story's; Start handles a null
            // lookup result.
            if (gm.IsDebug)
            {
                encounterID = gm.TestEncounterID;
            }

            CombatEncounter = BestiaryController.Instance.EncountersList.FindItemByID(encounterID);
        }

        async void LoadGame(GameSave gameSave)
        {
            // The equipped inventory is cleared, the story state applied, and only then are both
            // inventories set from the save.
            InventoryController.Instance.inventory.UnsetInventory();

            MonoSingleton<GamebookManager>.Instance.UpdateStoryState(gameSave.gamebookState);

            if (MonoSingleton<GamebookManager>.Instance.IsDebug)
            {
                // In debug mode this waits 0.1 seconds of game time, yielding each frame, before
                // the inventories are set.
                float timeDelay = 0.1f;
                float delayEnd = Time.time + timeDelay;
                while (Time.time < delayEnd) { await Task.Yield(); }
            }

            InventoryController.Instance.inventory.SetInventory(gameSave.equippedInventory);
            InventoryController.Instance.backpack.SetInventory(gameSave.backpackInventory);
        }

        protected override void Start()
        {
            base.Start();

            // With no encounter the scene heads back to the story; the lines below still run, and
            // SetLevelBattleground returns early on a null encounter.
            if (CombatEncounter == null)
            {
                Debug.LogError("Invalid encounter!");
                LoadStoryScene();
            }

            InitTutorialArrows();
            SetLevelBattleground();
        }

        void InitTutorialArrows()
        {
            // The four arrows are gathered into one list for HideTutorialArrows.
            tutorialArrows.Add(tutorialArrowAP);
            tutorialArrows.Add(tutorialArrowEndTurn);
            tutorialArrows.Add(tutorialArrowPortraits);
            tutorialArrows.Add(tutorialArrowActions);
        }

        void HideTutorialArrows()
        {
            foreach (var arrow in tutorialArrows)
            {
                arrow.Hide();
            }
        }

        void HintArrow(string id, TutorialArrowView val, float timeDelayed = 0.6f)
        {
            // Skips the arrow for a tip LocalStorage already marks as shown; otherwise it fades in
            // after the delay.
            if (LocalStorage.IsTipShown(id)) return;
            StartCoroutine(ShowTutorialArrowDelayed(val, timeDelayed));
        }

        IEnumerator ShowTutorialArrowDelayed(TutorialArrowView val, float timeDelayed = 0.6f)
        {
            yield return new WaitForSeconds(timeDelayed);
            // Moving the arrow to the last sibling draws it over the rest of its parent's UI.
            val.transform.SetAsLastSibling();
            val.FadeIn(0.2f);
        }

        void SetLevelBattleground()
        {
            if (CombatEncounter == null) return;

            // Without a combat background, the encounter's plain background sprite serves both the
            // battleground and its light view, with the encounter's own foregrounds.
            if (CombatEncounter.combatBackground == null)
            {
                battleground.sprite = CombatEncounter.background;
                battlegroundLight.SetImage(CombatEncounter.background);
                foreground.RefreshUI(CombatEncounter.foregrounds);
                return;
            }

            battleground.sprite = CombatEncounter.combatBackground.background;
            battlegroundLight.SetImage(CombatEncounter.combatBackground.background);

            // A separate light image replaces the background just given to the light view and
            // turns the light on.
            if (CombatEncounter.combatBackground.backgroundLights != null)
            {
                battlegroundLight.SetImage(CombatEncounter.combatBackground.backgroundLights);
                battlegroundLight.SetLightActive(true);
            }

            foreground.isAnimated = CombatEncounter.combatBackground.isAnimated;
            foreground.RefreshUI(CombatEncounter.combatBackground.foregrounds);

            // Optional effect prefab, parented under the VFX manager's container.
            if (CombatEncounter.combatBackground.vfx != null)
            {
                Instantiate(CombatEncounter.combatBackground.vfx, VFXManager.Instance.GetVFXContainer());
            }
        }

        // Event handlers

        void OnLevelLoading(object sender, System.EventArgs e)
        {
            // Plays the fight announcement when the grid starts loading its level.
            Debug.Log("Level is loading");
            combatAnnouncement.PlayFight();
        }

        void OnLevelLoadingDone(object sender, System.EventArgs e)
        {
            // cache player indexes info
            PreparePlayerIndexesStack();

            // Spawns the starting enemies, then queues the first tutorial hint after 3.5 seconds;
            // later hints are chained from OnConfirmTutorialButtonClick.
            SpawnEnemies();
            Hint("hint_combat_start", 3.5f);
            Debug.Log("Level loading done");
            Debug.Log("Press 'n' to end turn");
        }

        void OnConfirmTutorialButtonClick(string id)
        {
            // Confirming a hint advances the chain from combat start to turn order, then to move
            // and attack, then to end turn; confirming any other hint, including the last one,
            // returns the grid to unit selection.
            HideTutorialArrows();

            if (id.Equals("hint_combat_start"))
            {
                Hint("hint_combat_order", 0.6f);
            }
            else if (id.Equals("hint_combat_order"))
            {
                Hint("hint_move_attack", 0.6f);
            }
            else if (id.Equals("hint_move_attack"))
            {
                Hint("hint_end_turn", 0.6f);
            }
            else
            {
                ResetCellGridState();
            }
        }

        public void Hint(string id, float timeDelay = 0.6f)
        {
            // Only four hint IDs have an arrow; every ID, hint_combat_start included, is still
            // passed to the tutorial view with the same delay.
            if (id == "hint_combat_order")
            {
                HintArrow(id, tutorialArrowPortraits, timeDelay);
            }
            else if (id == "hint_move_attack")
            {
                HintArrow(id, tutorialArrowAP, timeDelay);
            }
            else if (id == "hint_action_bar")
            {
                HintArrow(id, tutorialArrowActions, timeDelay);
            }
            else if (id == "hint_end_turn")
            {
                HintArrow(id, tutorialArrowEndTurn, timeDelay);
            }
            tutorialView.HintDelayed(id, timeDelay);
        }

        /// <summary>
        /// Gets the movement cost of currentPath.
        /// </summary>
        /// <returns>The cost, or 0 if there is no path.</returns>
        public int GetCurrentPathCost()
        {
            // For cells costing 1, 1 and 2 the loop gives 4.
            int cost = 0;
            if (currentPath != null)
            {
                foreach (Cell cell in currentPath)
                {
                    cost += cell.MovementCost;
                }
            }

            return cost;
        }

        public Unit GetPlayerUnit()
        {
            return CellGrid.HeroUnit;
        }

        public List<Unit> GetAllyUnits()
        {
            // A unit counts as an ally when its player number belongs to a HumanPlayer.
            List<Unit> newList = new List<Unit>();
            foreach (var unit in CellGrid.Units)
            {
                if (HumanPlayers.Contains(unit.PlayerNumber))
                {
                    newList.Add(unit);
                }
            }

            return newList;
        }
        public List<Unit> GetEnemyUnits()
        {
            List<Unit> newList = new List<Unit>();
            // Unlike GetAllyUnits, this tolerates a null unit list and then returns an empty list.
            if (CellGrid.Units != null)
            {
                foreach (var unit in CellGrid.Units)
                {
                    if (AIPlayers.Contains(unit.PlayerNumber))
                    {
                        newList.Add(unit);
                    }
                }
            }

            return newList;
        }

        public bool IsSpiritCombat()
        {
            return CombatEncounter != null && CombatEncounter.isSpiritCombat;
        }

        public CombatUnit GetDefenderUnit(CombatUnit attackingUnit)
        {
            var enemyUnits = GetEnemyUnits();
            var heroUnit = GetPlayerUnit();

            // Hero and ally attackers face the first unit of GetEnemyUnits, which follows
            // CellGrid.Units order, and null when no enemy remains.
            if (attackingUnit is HeroUnit || attackingUnit is AllyUnit)
            {
                if (enemyUnits.Count <= 0)
                {
                    return null;
                }
                else
                {
                    return enemyUnits[0] as CombatUnit;
                }

            }
            else if (attackingUnit is EnemyUnit)
            {
                // Enemy attackers face the hero; any other unit type gets null.
                return heroUnit as CombatUnit;
            }
            else
            {
                return null;
            }
        }

        public void Log(string msg)
        {
            combatLog.CreateLog(msg);
        }

        public void OnEndTurnButtonClick()
        {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();

            // end turn
            if (!(CellGrid.CellGridState is CellGridStateAiTurn))
            {
                // Ignored during the AI turn, so the button cannot end the enemy's turn.
                CellGrid.EndTurn();
            }
        }

        void PreparePlayerIndexesStack()
        {
            // Player number 0 is left out, so it is never handed to a spawned ally. HumanPlayers
            // is in reverse order, so the lowest numbers end up on top: for humans 0, 1, 2 the
            // pushes are 2 then 1, and the first SpawnAlly pops 1.
            foreach (int index in HumanPlayers)
            {
                if (index == 0) continue;
                HumanPlayersIndexes.Push(index);
            }

            // AI numbers are pushed the same way with none skipped, so the lowest AI number is
            // popped first.
            foreach (int index in AIPlayers)
            {
                AIPlayersIndexes.Push(index);
            }
        }

        void SpawnEnemies()
        {
            // Uses the encounter's enemy list, except for two encounter IDs whose single enemy is
            // rebuilt from the hero's stats.
            if (CombatEncounter == null) return;

            List<UnitData> enemiesList = CombatEncounter.enemies;

            if (CombatEncounter.id.Equals("the_enemy_encounter"))
            {
                enemiesList = SpawnTheEnemy();
            }

            if (CombatEncounter.id.Equals("living_rage_encounter"))
            {
                enemiesList = SpawnTheLivingRage();
            }

            // unitGen places the units on the grid's cells, and each must still be added to the
            // grid.
            var units = unitGen.SpawnEnemies(CellGrid.Cells, enemiesList);

            foreach (var unit in units)
            {
                // The two hero-mirroring enemies get their highlighter flipped horizontally; the
                // ID check ignores case.
                if ((unit as EnemyUnit).enemyID.ToLower().Equals("the_enemy")
                    || (unit as EnemyUnit).enemyID.ToLower().Equals("the_living_rage"))
                {
                    TransformHelper.FlipHorizontal((unit as CombatUnit).unitHighlighter.transform);
                }

                CellGrid.AddUnit(unit.transform);
            }
        }

        List<UnitData> SpawnTheEnemy()
        {
            HeroUnit heroUnit = GetPlayerUnit() as HeroUnit;

            // Instantiate clones the first enemy's data, so the changes below do not alter the
            // encounter's own asset.
            UnitData theEnemy = Instantiate(CombatEncounter.enemies[0]);

            Weapon heroWeapon = InventoryController.Instance.inventory.GetEquippedWeapon();

            // The enemy keeps its own attack icon but otherwise takes a copy of the hero's unarmed
            // attack, renamed and retyped after the hero's weapon when one is equipped.
            Sprite attackIcon = theEnemy.basicAttackData.icon;
            theEnemy.basicAttackData = Instantiate(heroUnit.unarmedAttackData);
            if (heroWeapon != null)
                theEnemy.basicAttackData.SetAttackData(heroWeapon.name + " Attack", heroWeapon.desc, attackIcon, heroWeapon.animationID, heroWeapon.rangeType, heroWeapon.sound);
            // Stats are copied from the hero, with damage factors truncated to int; movement and
            // action points both take the hero's total action points.
            theEnemy.attackAPCost = heroUnit.AttackAPCost;
            theEnemy.minDamage = (int)heroUnit.GetMinDamageFactor();
            theEnemy.maxDamage = (int)heroUnit.GetMaxDamageFactor();
            theEnemy.range = heroUnit.AttackRange;
            theEnemy.offence = heroUnit.GetAttackFactor();
            theEnemy.defence = heroUnit.GetDefenceFactor();
            theEnemy.movementPoints = heroUnit.TotalActionPoints;
            theEnemy.actionPoints = heroUnit.TotalActionPoints;
            theEnemy.headPosition = heroUnit.HeadPosition;
            theEnemy.avatar = heroUnit.GetPlayerAvatar();

            List<UnitData> enemiesList = new List<UnitData>() { theEnemy };
            return enemiesList;
        }

        List<UnitData> SpawnTheLivingRage()
        {
            // Like SpawnTheEnemy, but damage, offence and defence stay as in the encounter's data;
            // only the attack, range, points, head position and avatar follow the hero.
            HeroUnit heroUnit = GetPlayerUnit() as HeroUnit;

            UnitData theEnemy = Instantiate(CombatEncounter.enemies[0]);

            Weapon heroWeapon = InventoryController.Instance.inventory.GetEquippedWeapon();

            Sprite attackIcon = theEnemy.basicAttackData.icon;
            theEnemy.basicAttackData = Instantiate(heroUnit.unarmedAttackData);
            if (heroWeapon != null)
                theEnemy.basicAttackData.SetAttackData(heroWeapon.name + " Attack", heroWeapon.desc, attackIcon, heroWeapon.animationID, heroWeapon.rangeType, heroWeapon.sound);
            theEnemy.attackAPCost = heroUnit.AttackAPCost;
            theEnemy.range = heroUnit.AttackRange;
            theEnemy.movementPoints = heroUnit.TotalActionPoints;
            theEnemy.actionPoints = heroUnit.TotalActionPoints;
            theEnemy.headPosition = heroUnit.HeadPosition;
            theEnemy.avatar = heroUnit.GetPlayerAvatar();

            List<UnitData> enemiesList = new List<UnitData>() { theEnemy };
            return enemiesList;
        }

        public void SpawnAlly(Cell cell, UnitData unitData)
        {
            // Needs a spare human player number; with none left, nothing is spawned.
            if (HumanPlayersIndexes.Count == 0) return;

            // The unit is added to the grid before its underwater and resilient statuses are
            // applied.
            Unit spawnedUnit = unitGen.SpawnUnit(cell, unitData, HumanPlayersIndexes.Pop(), UnitType.Ally);
            (spawnedUnit as AllyUnit).SetAllyUnitInitialStats(unitData.id);
            CellGrid.AddUnit(spawnedUnit.transform);

            // Units whose ID contains "illusion" are exempt from the underwater status of an
            // underwater encounter.
            if (!unitData.id.Contains("illusion") && CombatEncounter.isUnderwater)
            {
                (spawnedUnit as CombatUnit).SetUnderwaterStatus();
            }

            // Only the wild bear gets the resilient status, and only when the story character has
            // the resilient_companion skill.
            if (unitData.id == "wild_bear" && gm.character.HasSkill("resilient_companion"))
            {
                (spawnedUnit as AllyUnit).SetResilientStatus();
            }
        }

        public void SpawnEnemy(Cell cell, UnitData unitData)
        {
            if (AIPlayersIndexes.Count == 0) return;
            // The AI number is popped before the null check, so it is used up even when SpawnUnit
            // returns nothing.
            Unit spawnedUnit = unitGen.SpawnUnit(cell, unitData, AIPlayersIndexes.Pop(), UnitType.Enemy);
            if (spawnedUnit != null)
            {
                CellGrid.AddUnit(spawnedUnit.transform);
            }
        }

        public bool IsEnemyAIPlayerAvailable()
        {
            // Lets callers check for a spare AI number before calling SpawnEnemy.
            return AIPlayersIndexes.Count > 0;
        }

        public void SpawnTrapTerrain(Cell cell, TerrainModifier trapTerrain)
        {
            // Places the terrain object, then records the trap type on the cell's CombatHexagon;
            // the oil variant below does the same with the oil type.
            obstacleGen.SpawnTerrain(cell, trapTerrain);
            cell.GetComponent<CombatHexagon>().SetModifierType(TerrainType.Trap);
        }

        public void SpawnOilTerrain(Cell cell, TerrainModifier oilTerrain)
        {
            obstacleGen.SpawnTerrain(cell, oilTerrain);
            cell.GetComponent<CombatHexagon>().SetModifierType(TerrainType.Oil);
        }

        Cell GetCellByCoordinates(int x, int y)
        {
            // Linear search over all cells by offset coordinate, returning null when nothing
            // matches.
            foreach (var cell in CellGrid.Cells)
            {
                if (cell.OffsetCoord == new Vector2(x, y))
                {
                    return cell;
                }
            }
            return null;
        }


        void OnUnitAdded(object sender, UnitCreatedEventArgs e)
        {
            RegisterUnit(e.unit);
        }

        void OnUnitSelected(object sender, System.EventArgs e)
        {
            // A selection from any registered unit replaces the tracked unit; a deselection clears
            // it whichever unit sent it.
            UnitSelected = sender as Unit;
        }

        void OnUnitDeselected(object sender, System.EventArgs e)
        {
            UnitSelected = null;
        }

        void OnUnitFinished(object sender, System.EventArgs e)
        {
            if (sender == null) return;
        }

        void OnTurnEnded(object sender, System.EventArgs e)
        {
            // Requested after every turn; the arrow is skipped once LocalStorage marks the tip
            // shown, but the call still reaches the tutorial view.
            Hint("hint_action_bar", 1.2f);
        }

        void OnTargetAcquired(object sender, System.EventArgs e)
        {
            // Focus moves to the nearest target cell a quarter second later.
            StartCoroutine(OnSkillBarTargetAcquire());
        }

        void OnGameEnded(object sender, System.EventArgs e)
        {

            // Both announcements rest on IsVictory's check of the remaining units.
            if (IsVictory())
            {
                StartCoroutine(combatAnnouncement.PlayVictoryDelay());
            }
            else
            {
                combatAnnouncement.PlayDefeat();
            }
        }

        void OnSkillBarDeselect(int lastActiveSlotIndex)
        {
            // Returns the gamepad cursor to the bottom-row cell under the last active skill slot.
            SelectCombatHexagon(GetBottomRowCellBySkillBarIndex(lastActiveSlotIndex));
        }

        void LoadStoryScene()
        {
            // Undoes Awake's quality call, lets subscribers save state, then starts the scene-load
            // coroutine.
            MonoSingleton<SettingsManager>.Instance.UpdateQualitySettings(false);
            OnStorySceneTransition?.Invoke();
            StartCoroutine(SceneTransition.LoadScene(Constants.STORY_SCENE));
        }

        public bool IsVictory()
        {
            bool hasLocalUsersLeft = false;
            bool hasEnemiesLeft = false;

            // Victory needs at least one human-side unit alive and no AI unit left; an empty unit
            // list gives false, and units of other player types are ignored.
            foreach (var unit in CellGrid.Units)
            {
                if (HumanPlayers.Contains(unit.PlayerNumber))
                {
                    hasLocalUsersLeft = true;
                }

                if (AIPlayers.Contains(unit.PlayerNumber))
                {
                    hasEnemiesLeft = true;
                }
            }

            if (hasLocalUsersLeft && !hasEnemiesLeft)
                return true;

            return false;

        }

        public void ExitCombat()
        {
            // The knot path is the encounter ID plus a result suffix, so an encounter X leads to
            // X.victory or X.defeat.
            string knotId = gm.EncounterID;

            if (IsVictory())
            {
                knotId += ".victory";
            }
            else
            {
                knotId += ".defeat";
            }

            // curse_tyrnai_bane is removed only when gm reports it temporary.
            if (gm.HasTyrnaiBane() && gm.IsTyrnaiBaneTemporary())
            {
                gm.RemoveCurse("curse_tyrnai_bane");
            }

            // Buffs are cleared and the story path set before the scene load starts.
            gm.RemoveAllBuffs();
            gm.story.ChoosePathString(knotId);
            LoadStoryScene();
        }

        void OnForfeitConfirmed()
        {
            // Forfeiting goes through ExitCombat, so while enemies remain IsVictory is false and
            // the defeat knot is chosen.
            ExitCombat();
        }

        public void OnItemUsed(Item item)
        {
            // Transport items leave combat by jumping the story to the teleport destination knot;
            // vade_mecum is the exception and does nothing here.
            if (item is ItemTransport)
            {
                if (item.id.Equals("vade_mecum"))
                {
                    return;
                }

                gm.story.ChoosePathString(gm.TeleportItemDestinationKnotID);
                gm.RemoveAllBuffs();
                LoadStoryScene();
            }
        }

        public void OnShowCharacterSheetButtonClick()
        {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            ShowUIWindowManually<CharacterSheetView>();
        }

        public void OnShowSpellsButtonClick()
        {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            ShowUIWindowManually<SpellsView>();
        }

        public void OnMainMenuButtonClick()
        {
            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            string message = "Attention ! Cette action entraînera une défaite ! Êtes-vous sûr de vouloir abandonner et revenir à l'écran Histoire ?";
            // Only confirmation runs OnForfeitConfirmed; null is passed as the cancel callback.
            ModalController.Instance.Choice(message, OnForfeitConfirmed, null);
        }

        public void CameraShake()
        {
            // Shakes the world camera with a preset looked up by name on its shake component.
            worldCamera.GetComponent<ProCamera2DShake>().Shake("New ShakePreset 1");
        }

        /// <summary>
        /// The battle counts as ended once the grid is in its game-over state.
        /// </summary>
        public bool HasBattleEndend() { return CellGrid.CellGridState is CellGridStateGameOver; }

        /// <summary>
        /// In skill bar, SlotIndex corresponds to spots from bottom to top order
        /// The CombatHexagon cells are spotted from top to bottom, so the following logic
        /// is required to link the skillBar index to the right cell.
        /// </summary>
        public Cell GetBottomRowCellBySkillBarIndex(int index)
        {
            // Two slots share each cell, so index / 2 steps left from column 6 on bottom row 3:
            // index 5 gives x = 6 - 2 = 4, and index 14 would give -1, clamped to column 0.
            int x = 6 - index / 2;
            int y = 3; // bottom row
            if (x < 0) x = 0;
            return CellGrid.GetCellByCoordinates(x, y);
        }

        /// <summary>
        /// In skill bar, SlotIndex corresponds to spots from bottom to top order
        /// The CombatHexagon cells are spotted from top to bottom, so the following logic
        /// is required to link the cell to its corresponding skillbar slot index.
        /// </summary>
        public int GetSkillBarIndexByCell(Cell cell)
        {
            // Maps back to the even slot of each pair: column 4 gives (6 - 4) * 2 = 4, and column
            // 0 would give 12, clamped to slot 11.
            int spotId = (6 - (int)cell.OffsetCoord.x) * 2;
            if (spotId > 11)
            {
                spotId = 11;
            }
            return spotId;
        }

        public void SelectSkillBar(int index)
        {
            // Flags the skill bar as focused and selects the slot's UI element through the delayed
            // setter.
            IsSkillBarSelected = true;
            StartCoroutine(SetSelectedUIDelayed(skillBar.SkillSlots[index].GetUISelectable().gameObject));
        }

        public void SelectSkillBar(Cell cell)
        {
            // Converts the cell to its slot index first, as in GetSkillBarIndexByCell.
            SelectSkillBar(GetSkillBarIndexByCell(cell));
        }

        public IEnumerator OnSkillBarTargetAcquire()
        {
            // Waits a quarter second, then moves the cursor to the grid's nearest target cell;
            // SelectCombatHexagon ignores a null cell.
            yield return new WaitForSeconds(0.25f);
            SelectCombatHexagon(CellGrid.NearestTargetCell);
        }

        public void SelectCombatHexagon(Cell cell)
        {
            if (cell == null) return;

            // Acts only when a joystick is active; otherwise focus is left unchanged.
            if (!MonoSingleton<SettingsManager>.Instance.IsJoystickActive())
            {
                return;
            }

            // Clears skill bar focus and any UI selection so gamepad input goes to the cell cursor
            // placed on the given cell.
            IsSkillBarSelected = false;
            SetSelectedUI(null);
            OnDeselectUI(null);
            GamepadController.SelectDefaultCell(cell);
        }

        public bool IsGamepadCursorActive()
        {
            return GamepadController.IsCellCursorActive();
        }

        public Vector3 GetGamepadCursorPosition()
        {
            return GamepadController.transform.position;
        }

        protected override void Update()
        {
            base.Update();

            // Checks run in order and each return ends this frame's handling; an open stacked
            // dialogue or the consumable bar blocks all input here.
            if (IsStackedDialogueVisible()) return;

            if (consumableBar.isVisible) return;

            if (InputManager.GetButtonDown("Cancel"))
            {
                // Cancel resets the grid state, then closes one thing per press: the inventory
                // context menu first, else the last added visible dialogue, else it moves focus to
                // the skill bar's last active slot.
                ResetCellGridState();
                if (InventoryController.Instance.contextMenu.IsVisible())
                {
                    InventoryController.Instance.contextMenu.Hide();
                    return;
                }

                // Walks dialogues from the end, so the most recently added visible one closes
                // first.
                for (int i = dialogues.Count - 1; i >= 0; i--)
                {
                    if (dialogues[i].isVisible)
                    {
                        dialogues[i].Hide();
                        return;
                    }
                }

                // only select skill bar if not already selected
                if (!IsSkillBarSelected)
                {
                    SelectSkillBar(skillBar.LastActiveIndex);
                    return;
                }
            }

            // These shortcuts apply only while KeyboardShortcutsActive is set.
            if (KeyboardShortcutsActive)
            {
                if (InputManager.GetButtonDown("Pause"))
                {
                    OnMainMenuButtonClick();
                    return;
                }
                else if (InputManager.GetButtonDown("Dialogue"))
                {
                    if (characterSheet.isVisible)
                        characterSheet.OnCloseButtonClick();
                    else
                        OnShowCharacterSheetButtonClick();
                    return;
                }
                else if (InputManager.GetButtonDown("JoystickY"))
                {
                    OnEndTurnButtonClick();
                    return;
                }

            }

            // Right click resets grid state and N ends the turn, both ignored during the AI turn
            // and while a UI window holds the grid.
            if (Input.GetMouseButtonDown(1) && !(CellGrid.CellGridState is CellGridStateAiTurn) && !(CellGrid.CellGridState is CellGridStateUI))
            {
                CellGrid.ResetState();
            }

            if (Input.GetKeyDown(KeyCode.N) && !(CellGrid.CellGridState is CellGridStateAiTurn) && !(CellGrid.CellGridState is CellGridStateUI))
            {
                CellGrid.EndTurn();
            }

            // S toggles the spells window under the same shortcut flag.
            if (Input.GetKeyDown(KeyCode.S) && KeyboardShortcutsActive)
            {
                if (spellsView.isVisible)
                    spellsView.OnCloseButtonClick();
                else
                    OnShowSpellsButtonClick();
                return;
            }
        }

        void SaveCurrentStateOnSceneUnload()
        {
            // Debug sessions never write a save.
            if (MonoSingleton<GamebookManager>.Instance.IsDebug) return;

            // An existing resume save is updated in place; otherwise a new one is labelled with
            // the character's name and tagged with the loaded game state's ink version.
            GameSave resumeSave = MonoSingleton<GameSaveManager>.Instance.Storage.FindResumeSave();

            if (resumeSave == null)
            {
                resumeSave = new GameSave
                {
                    isResume = true,
                    inkVersion = MonoSingleton<GamebookManager>.Instance.GetLoadedGameStateInkVersion(),
                    label = MonoSingleton<GamebookManager>.Instance.character.name
                };
            }

            resumeSave.backpackInventory = InventoryController.Instance.backpack.GetInventoryData();
            resumeSave.equippedInventory = InventoryController.Instance.inventory.GetInventoryData();
            resumeSave.gamebookState = MonoSingleton<GamebookManager>.Instance.GetCurrentGamebookState();
            // Becomes the current saved state, the one LoadGame reads when a combat scene starts,
            // and is then stored.
            MonoSingleton<GameSaveManager>.Instance.SetCurrentSavedState(resumeSave);
            MonoSingleton<GameSaveManager>.Instance.StoreGameSave(resumeSave);
        }
    }
}
