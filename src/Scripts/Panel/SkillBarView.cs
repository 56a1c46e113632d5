/*
 * Runs the combat skill bar, a row of slots. The first five hold fixed actions (attack, defend,
 * disengage, use item, swap weapons), and the rest hold the hero's active skills followed by
 * passive skills. It listens to the cell grid for game start, turn end and units being added.
 * Whenever the turn goes to a human-controlled unit, RefreshView caches that unit, subscribes to
 * its action point changes and rebuilds each slot's skill, error, cooldown, charge and
 * interactable state. Clicks from buttons or the joystick pass through guards before raising
 * OnNormalAttack, OnSkillClick or OnSkillHighlighted for outside listeners. Skills and SkillSlots
 * are parallel arrays taken from child components, so index i in one must describe the same slot
 * as index i in the other.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa {
    /// <summary>
    /// SkillBarView. Handle the overall skill bar behaviour
    /// </summary>
    public class SkillBarView : MonoBehaviour {

        /// <summary>
        /// Raised with the slot's selectable GameObject when that slot gains UI selection;
        /// OnDeselected below is raised when it loses selection.
        /// </summary>
        public Action<GameObject> OnSelected;
        public Action<GameObject> OnDeselected;
        /// <summary>
        /// Raised from Update with LastActiveIndex while the vertical input points up and the skill
        /// bar holds focus.
        /// </summary>
        public Action<int> OnSkillBarDeselected;
        /// <summary>
        /// Only read in Update; nothing in this class assigns it.
        /// </summary>
        public int LastActiveIndex = 5; // 5 -> starting index for player's skills
        public SkillList skillDB;
        public Transform skillsContainer;

        [HideInInspector]
        public SkillView[] Skills;

        [HideInInspector]
        public SkillBarSlotView[] SkillSlots;

        /// <summary>
        /// Raised with the clicked slot's skill once every guard in OnSkillSlotButtonClick has
        /// passed.
        /// </summary>
        public Action<Skill> OnSkillClick;
        public Action<Skill> OnSkillHighlighted;
        /// <summary>
        /// Raised when the attack slot is clicked; the attack never goes through OnSkillClick.
        /// </summary>
        public Action OnNormalAttack;
        public Action OnSkillDehighlighted;

        private CellGrid CellGrid;
        /// <summary>
        /// Null until RefreshView first runs for a human-controlled unit, and left unchanged when
        /// the turn passes to a unit that is not human-controlled. Several methods return early
        /// when it is null.
        /// </summary>
        private CombatUnit currentUnit;     // Cache the current unit
        private GamebookManager GamebookManager;
        private InventoryController InventoryController;
        private ConsumableBarDialogueView ConsumableBar;
        /// <summary>
        /// The last slot object reported by OnSelect; it is selected again after the consumable bar
        /// closes.
        /// </summary>
        private GameObject lastSelected;
        /// <summary>
        /// Set by OnUnitFinished and cleared in OnTurnEnded; while it is true, the click handlers
        /// and SetSlotActive do nothing.
        /// </summary>
        private bool isOutOfActionPoints;   // Flag the unit if out of action points

        // These values must follow the hierarchy order in the SkillBar prefab object (from left to right)
        private const int SLOT_ATTACK = 0;
        private const int SLOT_DEFEND = 1;
        private const int SLOT_DISENGAGE = 2;
        private const int SLOT_USE_ITEM = 3;
        private const int SLOT_SWAP_WEAPONS = 4;
        /// <summary>
        /// First index filled by SetHeroSkills. The bar needs a child slot for every active and
        /// passive skill past this index, or Skills[index] goes out of range.
        /// </summary>
        private const int SKILL_SLOTS_START = 5;

        /// <summary>
        /// GetComponentsInChildren returns components in depth-first hierarchy order, which is what
        /// makes the fixed slot constants line up with both arrays. CombatController.Instance must
        /// already exist when this runs.
        /// </summary>
        private void Awake() {
            ConsumableBar = GetComponentInChildren<ConsumableBarDialogueView>();
            Skills = GetComponentsInChildren<SkillView>();
            SkillSlots = GetComponentsInChildren<SkillBarSlotView>();
            GamebookManager = MonoSingleton<GamebookManager>.Instance;
            InventoryController = InventoryController.Instance;
            CellGrid = CombatController.Instance.CellGrid;
        }

        /// <summary>
        /// OnDestroy removes exactly this set of handlers, so any subscription added here must also
        /// be removed there.
        /// </summary>
        private void Start() {
            CellGrid.UnitAdded += OnUnitAdded;
            CellGrid.TurnEnded += OnTurnEnded;
            CellGrid.GameStarted += OnGameStarted;
            InventoryController.backpack.OnCharacterStatsUpdate += OnCharacterWeaponStatsUpdated;
            InventoryController.inventory.OnCharacterStatsUpdate += OnCharacterWeaponStatsUpdated;
            InventoryController.inventory.OnWeaponsEquipUnequip += OnCharacterWeaponEquipUnequip;
            ConsumableBar.OnConsumableBarHidden += OnConsumableBarHidden;
            AdjustView();
        }

        /// <summary>
        /// Subscription is put off to the end of the frame by a coroutine, while OnDisable
        /// unsubscribes at once.
        /// </summary>
        private void OnEnable() {
            StartCoroutine(OnSelectUISubscribe());
        }

        private void OnDisable() {
            OnSelectUIUnsubscribe();
        }

        private void OnDestroy() {
            CellGrid.UnitAdded -= OnUnitAdded;
            CellGrid.TurnEnded -= OnTurnEnded;
            CellGrid.GameStarted -= OnGameStarted;
            InventoryController.backpack.OnCharacterStatsUpdate -= OnCharacterWeaponStatsUpdated;
            InventoryController.inventory.OnCharacterStatsUpdate -= OnCharacterWeaponStatsUpdated;
            InventoryController.inventory.OnWeaponsEquipUnequip -= OnCharacterWeaponEquipUnequip;
            ConsumableBar.OnConsumableBarHidden -= OnConsumableBarHidden;
        }

        private void Update() {
            // Slots cannot be navigated while a dialogue is showing, while the consumable bar is
            // open, or while the skill bar does not have focus.
            if (CombatController.Instance.IsDialogueVisible() || ConsumableBar.isVisible || !CombatController.Instance.IsSkillBarSelected) {
                SetSkillBarSelectable(false);
                return;
            }

            SetSkillBarSelectable(true);
            // The axis value is rounded to a whole step: 0.6 becomes 1 and fires, while 0.4 and
            // 0.5 become 0, because Mathf.RoundToInt rounds halves to even. The event fires every
            // frame the stick is held up.
            var vertical = Mathf.RoundToInt(InputManager.GetAxis("Vertical"));
            if (vertical > 0) {
                OnSkillBarDeselected?.Invoke(LastActiveIndex);
            }
        }

        /// <summary>
        /// Coroutine to subscribe View delegates after all Awake and Start methods are executed.
        /// </summary>
        private System.Collections.IEnumerator OnSelectUISubscribe() {
            // Waiting for the end of the frame lets every slot finish its own Awake and Start
            // before its selectable is read.
            yield return new WaitForEndOfFrame();
            for (int i = 0; i < SkillSlots.Length; i++) {
                SkillSlots[i].GetUISelectable().OnSelected += OnSelect;
                SkillSlots[i].GetUISelectable().OnDeselected += OnDeselect;
                SkillSlots[i].OnSkillSlotJoystickClick += OnSkillSlotJoystickClick;
            }
        }

        private void OnSelectUIUnsubscribe() {
            for (int i = 0; i < SkillSlots.Length; i++) {
                SkillSlots[i].GetUISelectable().OnSelected -= OnSelect;
                SkillSlots[i].GetUISelectable().OnDeselected -= OnDeselect;
                SkillSlots[i].OnSkillSlotJoystickClick -= OnSkillSlotJoystickClick;
            }
        }

        // UnitView callbacks

        private void OnUnitAdded(object sender, UnitCreatedEventArgs e) {
            // e.unit is the added unit's Transform, not the Unit component.
            RegisterPlayerUnitEvents(e.unit);
        }

        private void RegisterPlayerUnitEvents(Transform unit) {
            // Only units whose PlayerNumber is in HumanPlayers get these handlers, so units run by
            // the computer never clear or disable the bar through them.
            if (CombatController.Instance.HumanPlayers.Contains(unit.GetComponent<Unit>().PlayerNumber)) {
                unit.GetComponent<Unit>().UnitSelected += OnUnitSelected;
                unit.GetComponent<Unit>().UnitDeselected += OnUnitDeselected;
                unit.GetComponent<Unit>().UnitFinished += OnUnitFinished;
                unit.GetComponent<Unit>().UnitDestroyed += OnUnitDestroyed;
            }
        }

        // This is how we track who's turn it is, and cache its instance.
        private void OnGameStarted(object sender, EventArgs e) {
            // RefreshView ignores the unit if it is not human-controlled.
            RefreshView(CellGrid.CurrentUnit.GetComponent<CombatUnit>());
        }

        private void OnTurnEnded(object sender, EventArgs e) {
            isOutOfActionPoints = false;
            // The previous unit's action point handler is removed before RefreshView subscribes
            // the new one, so only one unit drives OnActionPointsUpdated. Removing a handler that
            // is not attached does nothing, so this is harmless after a turn that RefreshView
            // skipped.
            currentUnit.ActionPointsUpdated -= OnActionPointsUpdated;
            RefreshView(CellGrid.CurrentUnit.GetComponent<CombatUnit>());
        }

        private void OnUnitSelected(object sender, EventArgs e) {
        }

        private void OnUnitDeselected(object sender, EventArgs e) {
            SetAllSlotsInactive();
        }

        /// <summary>
        /// The flag is set before SetAllSlotsInteractable runs so that this pass disables the
        /// weapon swap slot. Other slots can stay interactable, but their clicks are stopped by the
        /// flag.
        /// </summary>
        private void OnUnitFinished(object sender, EventArgs e) {
            // Set the unit out of action points. We don't need to check for action points.
            SetAllSlotsInactive();
            isOutOfActionPoints = true;
            SetAllSlotsInteractable();
        }

        /// <summary>
        /// A destroyed unit leaves every slot both inactive and disabled.
        /// </summary>
        private void OnUnitDestroyed(object sender, EventArgs e) {
            SetAllSlotsInactive();
            SetAllSlotsNotInteractable();
        }

        // Button callbacks

        /// <summary>
        /// When the Weapon Swap button is clicked we just pass the Weapon object to the Game Controller.
        /// </summary>
        public void OnWeaponSwapButtonClick() {
            if (isOutOfActionPoints) {
                return;
            }
            if (!IsHeroUnit()) {
                return;
            }

            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            // The swap slot's skill is passed to the hero. IsHeroUnit above guarantees that
            // currentUnit is CellGrid.HeroUnit.
            currentUnit.GetComponent<HeroUnit>().SwapWeapons(Skills[SLOT_SWAP_WEAPONS].Skill);
        }

        public void OnConsumeItemButtonClick() {
            if (isOutOfActionPoints) {
                return;
            }
            if (!IsHeroUnit()) {
                return;
            }

            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            // While the bar is visible, Update disables slot navigation. The use item slot stays
            // disabled until OnConsumableBarHidden turns it back on.
            ConsumableBar.Show();
            SkillSlots[SLOT_USE_ITEM].SetInteractable(false);
        }

        public void OnConsumableBarHidden() {
            // Turned back on unless the unit has finished its turn. After a 0.1 second delay,
            // focus returns to the slot that was selected before the bar opened.
            SkillSlots[SLOT_USE_ITEM].SetInteractable(!isOutOfActionPoints);
            StartCoroutine(SelectUIDelayed(lastSelected));
        }

        /// <summary>
        /// On normal attack button clicked.
        /// </summary>
        public void OnNormalAttackButtonClick() {
            if (isOutOfActionPoints) {
                return;
            }
            // Ignores clicks when the cached unit does not belong to the player whose turn it is.
            if (currentUnit.PlayerNumber != CellGrid.CurrentPlayerNumber) {
                return;
            }

            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            OnNormalAttack?.Invoke();
            // Marks the attack slot active after the event. SetSlotActive does not raise
            // OnSkillHighlighted for the attack slot.
            SetSlotActive(SLOT_ATTACK);
        }

        /// <summary>
        /// Guards run in this order: finished turn, empty slot, wrong player, slot in error,
        /// passive skill. Cooldown is not checked here; SetAllSlotsCooldown keeps slots in cooldown
        /// non-interactable instead.
        /// </summary>
        public void OnSkillSlotButtonClick(int index) {
            if (isOutOfActionPoints) {
                return;
            }
            if (Skills[index].Skill == null) {
                return;
            }
            if (currentUnit.PlayerNumber != CellGrid.CurrentPlayerNumber) {
                return;
            }

            if (SkillSlots[index].IsSlotError()) {
                return;
            }

            // Do not allow clicks on Passive Skills
            if (Skills[index].Skill is PassiveSkill) {
                return;
            }

            MonoSingleton<SoundManager>.Instance.PlayBtnClick();
            OnSkillClick?.Invoke(Skills[index].Skill);

            // Self and Multiple skills rebuild the whole bar rather than marking a slot. Any other
            // target keeps its slot active, and through SetSlotActive listeners get
            // OnSkillHighlighted right after OnSkillClick for the same skill.
            switch (Skills[index].Skill.target) {
            case Target.Self:
                RefreshView(currentUnit);
                break;
            case Target.Multiple:
                RefreshView(currentUnit);
                break;
            default:
                SetSlotActive(index);
                break;
            }
        }

        /// <summary>
        /// Uses the same guards as a click, plus a cooldown check, and does not reject passive
        /// skills.
        /// </summary>
        public void OnSkillSlotHighlighted(int index) {
            if (isOutOfActionPoints) {
                return;
            }
            if (Skills[index].Skill == null) {
                return;
            }
            if (currentUnit.PlayerNumber != CellGrid.CurrentPlayerNumber) {
                return;
            }
            if (SkillSlots[index].IsInCooldown()) {
                return;
            }
            if (SkillSlots[index].IsSlotError()) {
                return;
            }

            OnSkillHighlighted?.Invoke(Skills[index].Skill);
        }

        public void OnSkillSlotDehighlighted() {
            OnSkillDehighlighted?.Invoke();
        }

        // Internal methods

        private void OnActionPointsUpdated(object sender, ActionPointsEventArgs arg) {
            // Disable the skill buttons if there's not enough action points to use them
            for (int i = 0; i < Skills.Length; i++) {
                // Worked case: a skill costing 3 AP with the unit at 2 AP and 5 charges is
                // disabled; at 3 AP it is enabled. At 0 charges it is disabled whatever the AP.
                // Any nonzero charge count, negative included, passes the charge test.
                if (Skills[i].Skill != null) {
                    if (Skills[i].Skill is PassiveSkill) {
                        SkillSlots[i].SetInteractable(false);
                    }
                    else if (!currentUnit.IsSkillInCooldown(Skills[i].Skill) && Skills[i].Skill.charges != 0) {
                        SkillSlots[i].SetInteractable(currentUnit.ActionPoints >= Skills[i].Skill.AP);
                    }
                    else {
                        SkillSlots[i].SetInteractable(false);
                    }
                }

                // Runs after the skill check for the same index, so for the swap slot this rule
                // overrides the AP result.
                if (i == SLOT_SWAP_WEAPONS) {
                    SkillSlots[i].SetInteractable(!isOutOfActionPoints && InventoryController.inventory.IsWeaponSwawpAvailable() && IsHeroUnit());
                }

                if (i == SLOT_ATTACK) {
                    // Ammunition can change as points are spent, so the attack slot's error mark
                    // is recomputed here too.
                    SetAttackSlotOutOfAmmo();
                }
            }
        }

        /// <summary>
        /// Sets the slot active and unactive the others.
        /// Set the slot attacking mode active.
        /// </summary>
        private void SetSlotActive(int index) {
            // A finished unit cannot mark any slot active.
            if (isOutOfActionPoints) {
                return;
            }
            SetAllSlotsInactive();
            SkillSlots[index].SetActive(true);

            // Ignore Attack, it is not highlighted as a skill.
            if (index != SLOT_ATTACK) {
                OnSkillHighlighted?.Invoke(Skills[index].Skill);
            }
        }

        /// <summary>
        /// Sets all slots inactive and clear attacking mode.
        /// </summary>
        private void SetAllSlotsInactive() {
            // OnSkillDehighlighted is raised once per slot, so listeners receive one call for
            // every slot in the bar.
            for (int i = 0; i < SkillSlots.Length;i++) {
                SkillSlots[i].SetActive(false);
                OnSkillDehighlighted?.Invoke();
            }
        }

        /// <summary>
        /// Gets the highlighted slot index.
        /// </summary>
        /// <returns>The highlighted slot index.</returns>
        private int GetHighlightedSlotIndex() {
            for (int i = 0; i < SkillSlots.Length; i++) {
                if (SkillSlots[i].IsSlotActive()) {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Update all skill slots by setting the interactable state.
        /// </summary>
        private void SetAllSlotsInteractable() {
            // Slots without a skill are left as they are here; RefreshView disables them at the
            // end. The swap slot rule below can only turn the slot off, never on, and it is
            // skipped for non-hero units.
            for (int i = 0; i < Skills.Length; i++) {
                if (Skills[i].Skill != null) {
                    if ((Skills[i].Skill.AP <= currentUnit.ActionPoints) && !(Skills[i].Skill is PassiveSkill)) {
                        SkillSlots[i].SetInteractable(true);
                    }
                    else {
                        SkillSlots[i].SetInteractable(false);
                    }
                }

                if (i == SLOT_SWAP_WEAPONS && IsHeroUnit()) {
                    if (!InventoryController.inventory.IsWeaponSwawpAvailable() || isOutOfActionPoints) {
                        SkillSlots[i].SetInteractable(false);
                    }
                }
            }
        }

        private void SetAllSlotsNotInteractable() {
            // Counts over Skills but indexes SkillSlots, so this depends on the two arrays having
            // the same length.
            for (int i = 0; i < Skills.Length; i++) {
                SkillSlots[i].SetInteractable(false);
            }
        }

        private void SetAllSlotsNotError() {
            for (int i = 0; i < Skills.Length; i++) {
                SkillSlots[i].SetError(false);
            }
        }

        /// <summary>
        /// Each slot's cooldown display is cleared first, then matched by skill id against the
        /// unit's cooldown list, stopping at the first match per slot.
        /// </summary>
        private void SetAllSlotsCooldown() {
            // Make sure to clear cooldown slots first or it can leave a slot labeled as being in cooldown
            for (int index = 0; index < SkillSlots.Length; index++) {
                SkillSlots[index].SetCooldownVisible(false);
            }

            // We just need to iterate through the slots
            for (int index = 0; index < SkillSlots.Length; index++) {
                foreach (var co in currentUnit.SkillsInCooldown) {
                    if (Skills[index].Skill != null && co.Skill.id == Skills[index].Skill.id) {
                        SkillSlots[index].RefreshCooldownView(co);
                        SkillSlots[index].SetInteractable(false);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Copies each tracked charge count onto the slot's skill so that the charge test in
        /// OnActionPointsUpdated sees the current value. A slot with 0 charges also has its
        /// cooldown display hidden and is disabled.
        /// </summary>
        private void SetAllSlotsCharges() {
            // We just need to iterate through the slots
            for (int index = 0; index < SkillSlots.Length; index++) {
                foreach (var cwc in currentUnit.SkillsWithCharges) {
                    if (Skills[index].Skill != null && cwc.Skill.id == Skills[index].Skill.id) {
                        if (cwc.Skill.charges == 0) {
                            SkillSlots[index].SetCooldownVisible(false);
                            SkillSlots[index].SetInteractable(false);
                        }

                        Skills[index].Skill.charges = cwc.Skill.charges;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs near the end of RefreshView so it overrides any enabling done by the earlier
        /// passes.
        /// </summary>
        private void SetAllPassiveSlotsNotInteractable() {
            // We just need to iterate through the slots
            for (int i = 0; i < SkillSlots.Length; i++) {
                if (Skills[i].Skill != null && Skills[i].Skill is PassiveSkill) {
                    // Reset interactable just in case we're re-using the same slot.
                    SkillSlots[i].SetInteractable(false);
                }
            }
        }

        /// <summary>
        /// Empty slots, such as the use item and swap slots for a non-hero unit, are disabled last.
        /// </summary>
        private void SetAllNulllotsNotInteractable() {
            for (int i = 0; i < SkillSlots.Length; i++) {
                if (Skills[i].Skill == null) {
                    SkillSlots[i].SetInteractable(false);
                }
            }
        }

        private void SetHeroSkills() {
            int index = SKILL_SLOTS_START;
            // Looks at CellGrid.CurrentUnit rather than the cached unit, and fills skills only
            // when that unit belongs to player 0.
            if (CellGrid.CurrentUnit.PlayerNumber != 0) {
                return;
            }
            var skills = GamebookManager.GetActiveSkills();
            // Passive skills are appended after active ones, so active skills fill the slots from
            // SKILL_SLOTS_START first.
            skills.AddRange(GamebookManager.GetPassiveSkills());
            foreach (var skill in skills) {
                // Instantiate gives each slot its own copy of the skill, so the charge writes in
                // SetAllSlotsCharges change that copy and not the object the manager returned.
                Skills[index].SetSkill(Instantiate(skill));
                // Example: a skill whose requirements are met is still flagged during spirit
                // combat unless it is passive; an unmet requirement flags the skill in any combat.
                SkillSlots[index].SetError(!Skills[index].Skill.AreRequirementsMet(GamebookManager.character) || (CombatController.Instance.IsSpiritCombat() && !(Skills[index].Skill is PassiveSkill)));
                index++;
            }
        }

        private void AdjustView() {
            // With the large UI setting, the bar is moved up by 0.37 world units once, in Start.
            if (MonoSingleton<SettingsManager>.Instance.IsLargeUI()) {
                transform.position = new Vector3(
                    transform.position.x,
                    transform.position.y + 0.37f,
                    transform.position.z
                );
            }
        }

        // Internal methods

        /// <summary>
        /// Refreshs the view.
        /// </summary>
        private void RefreshView(CombatUnit currentUnit) {
            // The parameter shadows the field, and the field is assigned only after the
            // human-player check. Units that are not human-controlled leave the bar showing the
            // previous unit's state.
            if (!CombatController.Instance.HumanPlayers.Contains(currentUnit.PlayerNumber)) {
                return;
            }

            this.currentUnit = currentUnit;
            this.currentUnit.ActionPointsUpdated += OnActionPointsUpdated;
            
            // The order matters. Slots are emptied before the fixed and hero skills are assigned.
            // Cooldowns and charges need those assigned skills. The passive and empty passes come
            // last so they override the earlier enabling.
            SetAllSlotsInteractable();
            SetAllSlotsInactive();
            SetAllSlotsNotError();
            SetAllSlotsEmpty();
            SetAttackSlot();
            SetDefendSlot();
            SetDisengageSlot();
            SetUseItemSlot();
            SetWeaponSwapSlot();
            SetHeroSkills();
            SetAllSlotsCooldown();
            SetAllSlotsCharges();
            SetAllPassiveSlotsNotInteractable();
            SetAllNulllotsNotInteractable();
        }

        private void OnCharacterWeaponStatsUpdated() {
            // Reacts only to the hero; when no unit is cached yet, SetAttackSlot returns at once.
            if (currentUnit != null && !currentUnit.Equals(CellGrid.HeroUnit)) {
                return;
            }

            SetAttackSlot();
        }

        private void OnCharacterWeaponEquipUnequip() {
            if (currentUnit == null) {
                return;
            }
            if (!IsHeroUnit()) {
                return;
            }

            // Sets the swap slot from weapon availability alone, whenever equipment changes during
            // the hero's turn.
            SkillSlots[SLOT_SWAP_WEAPONS].SetInteractable(InventoryController.inventory.IsWeaponSwawpAvailable());
        }

        private void SetAttackSlot() {
            if (currentUnit == null) {
                return;
            }
            Skills[SLOT_ATTACK].SetSkill(currentUnit.GetBasicAttack());

            // Configure and update the info text
            var desc = "Coût : <color=white>" + currentUnit.GetBasicAttack().AP.ToString() + " Points d\'Action</color>";
            // The InfoTextView is looked up under the slot's parent, not on the SkillView itself.
            Skills[SLOT_ATTACK].transform.parent.GetComponentInChildren<InfoTextView>().desc = desc;

            SetAttackSlotOutOfAmmo();
        }

        private void SetAttackSlotOutOfAmmo() {
            // The error is cleared first so that it only remains while the hero has a ranged
            // weapon equipped with no ammunition of the equipped ammunition id.
            SkillSlots[SLOT_ATTACK].SetError(false);

            if (IsHeroUnit() && InventoryController.IsRangedWeaponEquipped()) {
                var equippedAmmunitionItemID = InventoryController.GetRangedWeaponAmmunitionID();
                if (InventoryController.IsOutOfAmmunition(equippedAmmunitionItemID)) {
                    SkillSlots[SLOT_ATTACK].SetError(true);
                }
            }
        }

        private void SetDefendSlot() {
            if (currentUnit == null) {
                return;
            }
            Skills[SLOT_DEFEND].SetSkill(currentUnit.GetBasicDefend());
        }

        private void SetDisengageSlot() {
            if (currentUnit == null) {
                return;
            }
            Skills[SLOT_DISENGAGE].SetSkill(currentUnit.GetBasicDisengage());
        }

        /// <summary>
        /// For a non-hero unit, no skill is set, so the slot stays empty after SetAllSlotsEmpty and
        /// is disabled by SetAllNulllotsNotInteractable.
        /// </summary>
        private void SetUseItemSlot() {
            if (currentUnit == null) {
                return;
            }
            if (!IsHeroUnit()) {
                SkillSlots[SLOT_USE_ITEM].SetTooltipActive(false);
                return;
            }

            SkillSlots[SLOT_USE_ITEM].SetTooltipActive(true);
            Skills[SLOT_USE_ITEM].SetSkill(currentUnit.GetBasicUseItem());
        }

        /// <summary>
        /// Follows the same pattern as SetUseItemSlot: hero units get the swap skill and a tooltip,
        /// and other units get neither.
        /// </summary>
        private void SetWeaponSwapSlot() {
            if (currentUnit == null) {
                return;
            }
            if (!IsHeroUnit()) {
                SkillSlots[SLOT_SWAP_WEAPONS].SetTooltipActive(false);
                return;
            }

            Skills[SLOT_SWAP_WEAPONS].SetSkill(currentUnit.GetBasicSwapWeapons());
            SkillSlots[SLOT_SWAP_WEAPONS].SetTooltipActive(true);
        }

        private bool IsHeroUnit() {
            if (currentUnit == null) {
                return false;
            }

            // Decides hero status by comparing against CellGrid.HeroUnit rather than by checking
            // for a HeroUnit component.
            return currentUnit.Equals(CellGrid.HeroUnit);
        }

        // Skill Slots

        private void SetAllSlotsEmpty() {
            for (int i = 0; i < Skills.Length; i++) {
                // Clears every slot's skill, the fixed action slots included.
                Skills[i].RemoveSkill();
            }
        }

        private int GetIndexBySlot(SkillBarSlotView slot) {
            for (int i = 0; i < SkillSlots.Length; i++) {
                if (SkillSlots[i].Equals(slot)) {
                    return i;
                }
            }
            // Returns 0 when no slot matches, which is SLOT_ATTACK, so OnSkillSlotJoystickClick
            // treats an unknown slot as the attack slot.
            return 0;
        }

        /// <summary>
        /// Selects the UI element guaranteeing it is on the foreground.
        /// </summary>
        public System.Collections.IEnumerator SelectUIDelayed(GameObject gameObject) {
            // The 0.1 second delay lets other UI finish changing selection before this call. The
            // object must carry a Selectable component.
            yield return new WaitForSeconds(0.1f);
            if (gameObject == null) {
                yield break;
            }

            gameObject.GetComponent<Selectable>().Select();
        }

        private void OnSkillSlotJoystickClick(SkillBarSlotView skillSlot) {
            var index = GetIndexBySlot(skillSlot);

            // Special case for non skill buttons
            var isSpecialEvent = false;
            // Attack, use item and swap weapons have their own handlers; defend, disengage and
            // every skill slot go through OnSkillSlotButtonClick.
            switch (index) {
            case SLOT_ATTACK:
                OnNormalAttackButtonClick();
                isSpecialEvent = true;
                break;
            case SLOT_USE_ITEM:
                OnConsumeItemButtonClick();
                isSpecialEvent = true;
                break;
            case SLOT_SWAP_WEAPONS:
                OnWeaponSwapButtonClick();
                isSpecialEvent = true;
                break;
            }

            if (!isSpecialEvent) {
                OnSkillSlotButtonClick(index);
            }

            // The clicked slot is selected again after the delay so the joystick keeps its place
            // in the bar.
            StartCoroutine(SelectUIDelayed(skillSlot.GetUISelectable().gameObject));
        }

        private void OnSelect(GameObject gameObject) {
            // Recorded so that OnConsumableBarHidden can restore focus to this slot.
            lastSelected = gameObject;
            OnSelected?.Invoke(gameObject);
        }

        private void OnDeselect(GameObject gameObject) {
            OnDeselected?.Invoke(gameObject);
        }

        /// <summary>
        /// Called every frame from Update. It sets the Selectable of each slot and does not touch
        /// the slot's own interactable state.
        /// </summary>
        private void SetSkillBarSelectable(bool isActive) {
            foreach (var slot in SkillSlots) {
                slot.GetUISelectable().GetComponent<Selectable>().interactable = isActive;
            }
        }
    }
}
