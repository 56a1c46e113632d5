/*
 * Runs the player's hero as a unit on the combat grid, reading its combat numbers from the
 * GamebookManager character sheet and writing hit points back to it as stamina. Awake caches the
 * singletons, and OnEnable then ties UpdateStats to the inventory and backpack stats events.
 * Initialize seeds the unit and adds statuses as Buff objects that are applied to and undone from
 * the character, driven by the encounter and by story flags. Weapon masteries follow 0.2 seconds
 * later. Skill methods play effects and coroutines, most of them guarded by isMoving and ending in
 * UpdateStateIfFinished, and ManageBuffs counts buff and particle durations down each turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LorroRa.Helpers;
using LorroRa.Story.Combat;


namespace LorroRa
{

    /// <summary>
    /// The hero keeps no stats of its own. Attack, defence, damage, range and stamina are read from
    /// gm.character when needed, and ReduceHitPoints mirrors each hit point change back to the
    /// sheet, so any change to stat handling has to keep both sides in step.
    /// </summary>
    public class HeroUnit : CombatUnit
    {

        [SerializeField]
        Sprite rangeAttackIcon;
        [SerializeField]
        Sprite meleeWeaponIcon;
        /// <summary>
        /// Summon data used by AnimalCompanion, RaiseTheFallen and WaterSpirit. Illusion searches
        /// the two illusion arrays by id.
        /// </summary>
        [SerializeField]
        UnitData wildBearData = null;
        [SerializeField]
        UnitData undeadData = null;
        [SerializeField]
        UnitData waterSpiritData = null;
        [SerializeField]
        UnitData[] illusionFemale = null;
        [SerializeField]
        UnitData[] illusionMale = null;
        /// <summary>
        /// The trap and oil terrain are handed to CombatController's spawn calls by SetupTrap and
        /// OnOilSpillGroundHit.
        /// </summary>
        [SerializeField]
        private TerrainModifier trapTerrain = null;
        [SerializeField]
        private TerrainModifier oilTerrain = null;
        /// <summary>
        /// Skill ids that trigger the hot_pursuit refund in CastSkill. Casting one of these with
        /// that skill returns 2 action points and 2 movement points.
        /// </summary>
        List<string> signatureSpells = new List<string> { "animal_companion", "stunning_blow", "lightning_strike", "cleansing_flame" };
        /// <summary>
        /// Fallback attack costs that UpdateStats and Initialize use when the character sheet
        /// reports an attack AP cost of 0. The spirit value is used only when CombatController
        /// reports spirit combat.
        /// </summary>
        public int UnarmedAttackAPCost = 3;
        public int SpiritAttackAPCost = 4;
        GamebookManager gm = null;
        /// <summary>
        /// Brawler rebuilds this list from scratch on each call. It reflects only the enemies
        /// counted at the latest turn start, move or position change.
        /// </summary>
        List<CombatUnit> enemiesInBrawlerRange;
        InventoryController inventoryController;
        /// <summary>
        /// Start moves the hero to this world position for one encounter id, overriding wherever
        /// base.Start placed it.
        /// </summary>
        readonly UnityEngine.Vector3 centerGridPosition = new UnityEngine.Vector3(7.3f, 1f, 1.86f);
        public CharacterList charactersDB;


        /// <summary>
        /// For an active object Unity runs Awake before OnEnable. OnEnable subscribes through
        /// inventoryController, so moving this lookup later would leave that field null at
        /// subscription time.
        /// </summary>
        private void Awake()
        {
            gm = GamebookManager.Instance;
            inventoryController = InventoryController.Instance;
        }
        /// <summary>
        /// base.Start runs first, so the encounter-specific move afterwards is the final say on the
        /// transform.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            if (CombatController.Instance.CombatEncounter.id.Equals("cannibal_hunters_surrounded_encounter"))
            {
                transform.position = centerGridPosition;
            }
        }
        /// <summary>
        /// OnDisable mirrors each subscription here. Adding one without its removal would leave the
        /// inventory calling back into a disabled hero.
        /// </summary>
        void OnEnable()
        {
            inventoryController.inventory.OnCharacterStatsUpdate += UpdateStats;
            inventoryController.backpack.OnCharacterStatsUpdate += UpdateStats;
            inventoryController.backpack.OnItemConsumed += ItemConsumed;
            inventoryController.backpack.OnItemUsed += ItemUsed;
        }
        void OnDisable()
        {
            inventoryController.inventory.OnCharacterStatsUpdate -= UpdateStats;
            inventoryController.backpack.OnCharacterStatsUpdate -= UpdateStats;
            inventoryController.backpack.OnItemConsumed -= ItemConsumed;
            inventoryController.backpack.OnItemUsed -= ItemUsed;
        }

        /// <summary>
        /// Spirit combat replaces the normal offence with the Nahual value outright rather than
        /// adding to it.
        /// </summary>
        public override int GetAttackFactor()
        {
            int attackFactor = gm.character.CalculateOffence();

            if (CombatController.Instance.IsSpiritCombat())
            {
                attackFactor = gm.character.CalculateNahualOffence();
            }

            return attackFactor;
        }
        /// <summary>
        /// Later checks override earlier ones. In the chimerical beast encounter the character's
        /// sanctity becomes the defence even during spirit combat: sanctity 6 gives defence 6
        /// whatever the armour.
        /// </summary>
        public override int GetDefenceFactor()
        {
            int defenceFactor = gm.character.CalculateDefence();

            if (CombatController.Instance.IsSpiritCombat())
            {
                defenceFactor = gm.character.CalculateNahualDefence();
            }

            if (CombatController.Instance.CombatEncounter != null && CombatController.Instance.CombatEncounter.id.Equals("chimerical_beast_encounter"))
            {
                defenceFactor = (int)gm.character.sanctity.Value;
            }

            return defenceFactor;
        }
        /// <summary>
        /// In spirit combat the minimum depends on the current defender, so it can differ between
        /// targets. With no defender the normal minimum is kept. The spiritual value is truncated
        /// before it is returned as a float, so 5.8 becomes 5.
        /// </summary>
        public override float GetMinDamageFactor()
        {
            float minDamageFactor = gm.character.minDamage.Value;

            if (CombatController.Instance.IsSpiritCombat())
            {

                CombatUnit defender = CombatController.Instance.GetDefenderUnit(this);

                if (defender != null)
                {
                    minDamageFactor = (int)GetMinDamageSpiritual(defender);
                }

            }

            return minDamageFactor;
        }
        /// <summary>
        /// Mirrors GetMinDamageFactor: spirit combat swaps in a maximum that depends on the
        /// defender, truncated to a whole number.
        /// </summary>
        public override float GetMaxDamageFactor()
        {
            float maxDamageFactor = gm.character.maxDamage.Value;

            if (CombatController.Instance.IsSpiritCombat())
            {
                CombatUnit defender = CombatController.Instance.GetDefenderUnit(this);
                if (defender != null)
                {
                    maxDamageFactor = (int)GetMaxDamageSpiritual(defender);
                }

            }

            return maxDamageFactor;
        }
        /// <summary>
        /// Handles the inventory and backpack stats events and is also called after item, buff and
        /// skill changes here. It re-reads every derived stat from the sheet and raises
        /// OnUnitStatsUpdated so listeners refresh.
        /// </summary>
        public override void UpdateStats()
        {
            AttackFactor = GetAttackFactor();
            DefenceFactor = GetDefenceFactor();
            MinDamage = (int)GetMinDamageFactor();
            MaxDamage = (int)GetMaxDamageFactor();
            CritHitChance = (int)gm.character.critHitChance.Value;
            AttackRange = (int)gm.character.range.Value;
            AttackAPCost = (int)gm.character.attackAPCost.Value;

            // A sheet cost of 0 counts as unarmed. In normal combat it becomes
            // UnarmedAttackAPCost, 3 by default, and in spirit combat SpiritAttackAPCost.
            if (AttackAPCost == 0)
            {
                if (CombatController.Instance.IsSpiritCombat())
                {
                    AttackAPCost = SpiritAttackAPCost;
                }
                else
                {
                    AttackAPCost = UnarmedAttackAPCost;
                }
            }

            OnUnitStatsUpdated(this, new EventArgs());
        }
        /// <summary>
        /// Base initialisation comes first, then the highlighter swap and the initial stats, then
        /// the statuses that read those stats. The delayed mastery setup is started last.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // The inherited highlighter is hidden and replaced with the one CharacterController
            // builds on this transform. Later calls such as Jerk, FadeOut and FadeIn go to the
            // replacement.
            unitHighlighter.gameObject.SetActive(false);
            unitHighlighter = CharacterController.Instance.InitCharacterUnit(transform);
            HeadPosition = GetPlayerHeadPosition();

            SetInitialStats(
                (int)gm.character.stamina.Value,
                (int)gm.character.max_stamina.Value,
                (int)gm.character.range.Value,
                GetAttackFactor(),
                GetDefenceFactor(),
                (int)GetMinDamageFactor(),
                (int)GetMaxDamageFactor(),
                (int)gm.character.critHitChance.Value,
                (int)gm.character.chanceToBlock.Value,
                (int)gm.character.actionPoints.Value,
                (int)gm.character.actionPoints.Value,
                (int)gm.character.attackAPCost.Value,
                12,
                new UnityEngine.Color(0, 1, 1, 1),
                gm.character.name,
                GetPlayerAvatar()
                );

            // If Attack AP cost from character is 0 then it means player is unarmed
            // For unarmed, we set the Attack AP to 3
            // For spirit, we do the same at 4
            if (AttackAPCost == 0)
            {
                if (CombatController.Instance.IsSpiritCombat())
                {
                    AttackAPCost = SpiritAttackAPCost;
                }
                else
                {
                    AttackAPCost = UnarmedAttackAPCost;
                }
            }

            // In debug mode the stamina from the sheet is ignored and the hero starts at 10 of 10
            // hit points.
            if (gm.IsDebug)
            {
                HitPoints = 10;
                TotalHitPoints = 10;
            }

            // The description is the profession's background text passed through
            // TextHelper.GetUntilOrEmpty with "." as the delimiter.
            Description = TextHelper.GetUntilOrEmpty(charactersDB.FindCharacterByProfession(gm.character.profession.ToString()).background, ".");

            if (CombatController.Instance.IsSpiritCombat())
            {
                SetSpiritCombatBuff();
                CombatController.Instance.Log(MsgEnteredSpiritualCombat(this));
            }

            // Invoke finds the method by its name string, so renaming ApplyHeatPenaltiesDelayed
            // breaks this call without a compile error. At 0.15 seconds it fires before the
            // 0.2-second wait in InitMasteriesDelayed ends.
            if (CombatController.Instance.CombatEncounter.isHeatPenalty)
            {
                Invoke("ApplyHeatPenaltiesDelayed", 0.15f);
            }

            if (GamebookManager.Instance.HasObfuscationBlessing())
            {
                SetObfuscationBlessingStatus();
            }

            if (CombatController.Instance.CombatEncounter.isUnderwater)
            {
                SetUnderwaterStatus();
            }

            if (CombatController.Instance.CombatEncounter.id.Equals("the_champion_encounter"))
            {
                if (gm.IsWeakenedByChampion())
                {
                    // Integer division halves the combat base value, so a base of 7 gives a
                    // weakening factor of 3.
                    SetWeakened(gm.character.combat.baseValue / 2);
                }
            }

            if (CombatController.Instance.CombatEncounter.id.Equals("black_bear_encounter"))
            {
                if (gm.IsWeakenedByBlackBear())
                {
                    SetWeakened(2);
                }
            }

            if (CombatController.Instance.CombatEncounter.id.Equals("marsh_ghouls_encounter"))
            {
                if (gm.IsWeakenedByGhouls())
                {
                    SetWeakened(3);
                }
            }

            if (CombatController.Instance.CombatEncounter.id.Equals("salakar_joust_encounter"))
            {
                if (gm.IsWeakenedBySalakarJoust())
                {
                    SetWeakened(2);
                }
            }

            // The flag is removed in the same step that applies the injury, so one spirit injury
            // carries into just the next spirit combat.
            if (CombatController.Instance.IsSpiritCombat() && GamebookManager.Instance.HasFlag("is_spirit_injured"))
            {
                GamebookManager.Instance.RemoveFlag("is_spirit_injured");
                SetSpiritInjury();
            }

            if (GamebookManager.Instance.HasFlag("has_dizziness_status"))
            {
                SetDizziness();
            }

            // SetToughAsNailsBuff returns on its own when the character lacks the skill, so no
            // guard is needed here.
            SetToughAsNailsBuff();

            StartCoroutine(InitMasteriesDelayed());
        }

        /// <summary>
        /// Runs 0.2 seconds after Initialize, so Shaken and the weapon-dependent mastery buffs
        /// arrive after the statuses that Initialize sets straight away.
        /// </summary>
        IEnumerator InitMasteriesDelayed()
        {
            yield return new WaitForSeconds(.2f);
            if (CombatController.Instance.CombatEncounter.id.Equals("demon_salakar_encounter"))
            {
                if (gm.HasFlag("shaken_by_salakar"))
                {
                    SetShaken(6);
                }
            }
            ManageMasteries();
        }

        /// <summary>
        /// Reads the penalty again when called and does nothing at zero or below. A positive value
        /// becomes a heat penalty buff.
        /// </summary>
        public void ApplyHeatPenaltiesDelayed()
        {
            int heatPenalty = GamebookManager.Instance.GetHeatPenalty();
            if (heatPenalty <= 0) {
                return;
            }
            SetHeatPenaltiesBuff(heatPenalty);
        }
        /// <summary>
        /// Both lookups go through charactersDB with the current gm.character, so the portrait and
        /// head position follow whatever character is loaded at call time.
        /// </summary>
        public Sprite GetPlayerAvatar()
        {
            return charactersDB.FindPortraitByCharacter(gm.character);
        }
        UnityEngine.Vector3 GetPlayerHeadPosition()
        {
            return charactersDB.FindHeadPositionByCharacter(gm.character);
        }

        /// <summary>
        /// Each cast adds a cooldown record. For a skill with charges, the first cast creates one
        /// tracking entry, and each cast then lowers charges by 1 on every entry with that id. AP
        /// and movement points both drop by the skill's AP: with 10 AP, a 4-AP signature spell
        /// leaves 6, or 8 with hot_pursuit.
        /// </summary>
        protected override void CastSkill(Skill skill)
        {
            SkillsInCooldown.Add(new CastedSkill(skill));

            if (skill.charges > 0)
            {
                if (SkillsWithCharges.FindAll(b => b.Skill.id == skill.id).Count == 0)
                {
                    SkillsWithCharges.Add(new CastedSkill(skill));
                }
                SkillsWithCharges.FindAll(b => b.Skill.id == skill.id).ForEach(b => b.Skill.charges -= 1);
            }

            ActionPoints -= skill.AP;
            MovementPoints -= skill.AP;

            if ((gm.character.HasSkill("hot_pursuit")) && signatureSpells.Contains(skill.id))
            {
                ActionPoints += 2;
                MovementPoints += 2;
                CombatController.Instance.Log(MsgGainedAP(this));
            }

            OnActionPointsUpdated(this, new ActionPointsEventArgs(this));
        }

        /// <summary>
        /// Lowers one randomly chosen ability by 1 through the gamebook store and refreshes stats,
        /// so 4 becomes 3. An ability already at 1 is left as it is, and nothing is logged.
        /// </summary>
        public void OnShadowbaneHit()
        {
            string abilityLabel = gm.character.GetAbilityLabelAtRandom();
            int abilityValue = (int)gm.GetValue(abilityLabel);

            if (abilityValue == 1) { return; }

            int abilityNewValue = abilityValue - 1;

            gm.SetValue(abilityLabel, abilityNewValue);
            CombatController.Instance.Log(MsgDamagedAbillity(this, 1, abilityLabel));

            UpdateStats();
        }
        /// <summary>
        /// Only ever lowers the unit to match the sheet. With 15 hit points and stamina 10,
        /// ReduceHitPoints(5) leaves 10 and writes it back. A lower max stamina also trims
        /// TotalHitPoints, but higher sheet values are not copied up.
        /// </summary>
        public void UpdateStamina()
        {
            int heroStamina = (int)gm.character.stamina.Value;
            int heroMaxStamina = (int)gm.character.max_stamina.Value;

            if (heroStamina < HitPoints)
            {
                int diff = HitPoints - heroStamina;
                ReduceHitPoints(diff);
            }

            if (heroMaxStamina < TotalHitPoints)
            {
                TotalHitPoints = heroMaxStamina;
                OnUnitDamaged();
            }

            // Raises the destroyed event once hit points reach 0, for example after a poison
            // dropped stamina to 0.
            if (HitPoints <= 0) { OnUnitDestroyed(this, new EventArgs()); }

        }
        /// <summary>
        /// Handles usable items from the backpack. After the null and type checks, every use costs
        /// 1 action point and 1 movement point, including the branches below that return early.
        /// </summary>
        public void ItemUsed(Item item)
        {

            if (item == null)
            {
                Debug.LogWarning("Consuming an item but item is not found!");
                return;
            }

            IUsable usableItem = item as IUsable;

            if (usableItem == null)
            {
                Debug.LogWarning("item is not consumable but we are trying to consume it!");
                return;
            }

            ActionPoints -= 1;
            MovementPoints -= 1;
            OnActionPointsUpdated(this, new ActionPointsEventArgs(this));

            MonoSingleton<SoundManager>.Instance.PlaySingle(usableItem.GetSound());

            // The divine wrath and clarity charm branches log and return before OnUnitStatsUpdated
            // and UpdateStateIfFinished. Rat poison outside a ratmen encounter only logs. A buff
            // the character already has is refused with a warning after the point cost has already
            // been paid.
            if (usableItem is ItemUsableBuffEffect)
            {
                if (item.id.Equals("divine_wrath"))
                {
                    CombatController.Instance.Log(MsgItemUsed(item));
                    CastDivineWrath();
                    return;
                }
                else if (item.id.Equals("clarity_charm"))
                {
                    CombatController.Instance.Log(MsgItemUsed(item));
                    CastClarityBuff();
                    return;
                }
                else if (item.id.Equals("rat_poison") && !CombatController.Instance.CombatEncounter.isRatmen)
                {
                    CombatController.Instance.Log(MsgItemUsed(item));
                    return;
                }
                else if (gm.CharacterHasBuff(((ItemUsableBuffEffect)usableItem).Buff.id))
                {
                    Debug.LogWarning("Already has temp effect: " + ((ItemUsableBuffEffect)usableItem).Buff.name);
                    return;
                } else
                {
                    gm.AddBuff(((ItemUsableBuffEffect)usableItem).Buff.id);
                    UpdateStats();
                }
                
            }
            // Reached by usable items that are not buffs and by newly added buffs. The finish
            // check accounts for the point spent above.
            OnUnitStatsUpdated(this, new EventArgs());
            UpdateStateIfFinished();
            CombatController.Instance.Log(MsgItemUsed(item));
        }
        /// <summary>
        /// Picks one random enemy and runs LightningStrike with no skill, so the strike deals
        /// damage but never dazes. With no enemies nothing happens.
        /// </summary>
        void CastDivineWrath()
        {
            Unit enemyUnit = GetEnemtyUnitAtRandom();
            if (enemyUnit == null)
            {
                return;
            }

            LightningStrike(null, enemyUnit);
        }
        /// <summary>
        /// Gives clarity at level 1 to every unit from GetEnemyUnits and to the hero as well.
        /// </summary>
        void CastClarityBuff()
        {
            foreach (Unit enemyUnit in CombatController.Instance.GetEnemyUnits())
            {
                (enemyUnit as CombatUnit).SetClarity(1);
            }

            SetClarity(1);
        }
        /// <summary>
        /// The consumable counterpart of ItemUsed, with the same 1-point cost. Medical items heal
        /// by passing negative damage, which ReduceHitPoints clamps: healing 5 at 18 of 20 gives
        /// 20.
        /// </summary>
        public void ItemConsumed(Item item)
        {

            if (item == null)
            {
                Debug.LogWarning("Consuming an item but item is not found!");
                return;
            }

            IConsumable consumableItem = item as IConsumable;

            if (consumableItem == null)
            {
                Debug.LogWarning("item is not consumable but we are trying to consume it!");
                return;
            }

            ActionPoints -= 1;
            MovementPoints -= 1;
            OnActionPointsUpdated(this, new ActionPointsEventArgs(this));

            MonoSingleton<SoundManager>.Instance.PlaySingle(consumableItem.GetSound());

            if (consumableItem is ItemMedical)
            {
                VFXManager.Instance.Play(consumableItem.GetAnimationID(), this);
                ReduceHitPoints(-((ItemMedical)consumableItem).healValue);

            }
            else if (consumableItem is ItemBuffEffect)
            {
                // Buff consumables only need stats re-read from the sheet. Poisons instead call
                // UpdateStamina to pull the lowered stamina into hit points.
                UpdateStats();
            }
            else if (consumableItem is ItemPoison)
            {
                UpdateStamina();
            }

            OnUnitStatsUpdated(this, new EventArgs());
            UpdateStateIfFinished();
            CombatController.Instance.Log(MsgItemConsumed(item));
        }
        /// <summary>
        /// The steps run in a fixed order. Bleeds apply before durations drop, so a bleed at
        /// duration 1 still ticks once more. Every buff then loses 1, and buffs at 0 are undone and
        /// removed. Only the remaining over-time buffs apply afterwards, so a non-bleed over-time
        /// buff at duration 1 ends without a last tick.
        /// </summary>
        public override void ManageBuffs()
        {

            Buffs.FindAll(b => b.IsOverTime && b is BleedBuff).ForEach(b => b.Apply(GamebookManager.Instance.character));
            Buffs.ForEach(b => b.Duration -= 1);
            Buffs.FindAll(b => b.Duration == 0).ForEach(b => b.Undo(GamebookManager.Instance.character));
            Buffs.RemoveAll(b => b.Duration == 0);
            Buffs.FindAll(b => b.IsOverTime && !(b is BleedBuff)).ForEach(b => b.Apply(GamebookManager.Instance.character));

            OnUnitBuffsUpdated(this, new EventArgs());

            // Particle effects under the hero keep their own turn counter, counted down alongside
            // the buffs. An effect started with a buff's duration ends in the same turn as that
            // buff.
            VFXParticlesView[] vfxViews = GetComponentsInChildren<VFXParticlesView>();

            foreach (VFXParticlesView particleView in vfxViews)
            {
                particleView.duration -= 1;
                if (particleView.duration == 0)
                {
                    Destroy(particleView.transform.gameObject, 0.01f);
                }
            }
        }

        /// <summary>
        /// Undo runs on each buff before the list is cleared, so their changes to the character
        /// sheet are reverted rather than left behind.
        /// </summary>
        public override void RemoveAllBuffs()
        {
            Buffs.ForEach(b => b.Undo(GamebookManager.Instance.character));
            Buffs.Clear();
            OnUnitBuffsUpdated(this, new EventArgs());
        }

        /// <summary>
        /// With a ranged weapon and no ammunition, the attack is abandoned with a log line and
        /// sounds, and base.Attack never runs. Otherwise the ammunition is taken 0.3 seconds later
        /// while the attack starts now.
        /// </summary>
        public override void Attack(Unit other)
        {
            if (inventoryController.IsRangedWeaponEquipped())
            {
                string ammunitionID = inventoryController.GetRangedWeaponAmmunitionID();

                if (inventoryController.IsOutOfAmmunition(ammunitionID))
                {
                    CombatController.Instance.Log(MsgOutOfAmmo(this));
                    MonoSingleton<SoundManager>.Instance.PlaySingle("Error Sound 12");

                    // If the gender string fails to parse, g keeps the enum default. Any value
                    // other than male plays the female line.
                    Enum.TryParse(gm.character.gender.ToString(), out Gender g);

                    if (g == Gender.male)
                    {
                        MonoSingleton<SoundManager>.Instance.PlaySingle("I am out of ammo! - Male");
                    } else
                    {
                        MonoSingleton<SoundManager>.Instance.PlaySingle("I am out of ammo! - Female");
                    }
                    return;
                }

                StartCoroutine(ReduceAmmoDelayed(ammunitionID));
            }

            base.Attack(other);
        }
        /// <summary>
        /// A marsh ghoul attacker, matched on its lower-cased label, deals 1 spell damage to the
        /// hero before the normal defence is resolved.
        /// </summary>
        protected override void Defend(Unit other, int AttackFactor)
        {
            if (other is EnemyUnit && (other as EnemyUnit).Label.ToLower().Equals("marsh ghoul"))
            {
                DealSpellDamange(1);
                CombatController.Instance.Log(MsgRottenTouch(other));
            }

            base.Defend(other, AttackFactor);
        }
        /// <summary>
        /// Weapon on-hit statuses are skipped against the slank. The defender is cast to EnemyUnit,
        /// so this expects enemy defenders.
        /// </summary>
        protected override void OnAttackDamageDealt(Unit defender)
        {
            base.OnAttackDamageDealt(defender);

            if ((defender as EnemyUnit).enemyID.Equals("slank")) { return; }
            if (gm.HasWeaponEquippedAndActive("sword_binding"))
            {
                (defender as CombatUnit).SetBinded();
            }

            if (gm.HasWeaponEquippedAndActive("salakars_darkling_blade"))
            {
                (defender as CombatUnit).SetBleed();
            }


        }
        /// <summary>
        /// Keeps isMoving true for 0.5 seconds, which blocks the guarded skill methods. Dagger
        /// types shorten the lunge delay from 0.25 to 0.15 seconds. Ranged weapons fire a
        /// projectile and play the weapon sound, and everything else plays its effect on the
        /// target.
        /// </summary>
        public override IEnumerator AttackAnimation(Unit other)
        {
            isMoving = true;
            float delay = .25f;

            string attackAnimationID = unarmedAttackData.animationID;

            Weapon equippedWeapon = inventoryController.inventory.GetEquippedWeapon();

            if (equippedWeapon != null && equippedWeapon.GetWeaponType().Contains("dagger"))
            {
                delay = .15f;
            }

            StartCoroutine(unitHighlighter.Jerk(other, delay));

            // The unarmed animation id stays in use only while the inventory reports the hero
            // unarmed.
            if (!InventoryController.Instance.IsUnarmed())
            {
                attackAnimationID = equippedWeapon.animationID;
            }
            
            if (equippedWeapon != null && equippedWeapon.rangeType == RangeType.Ranged)
            {
                VFXManager.Instance.Shoot(
                    attackAnimationID,
                    transform.position,
                    new ProjectileParams(other.transform.position, null, other, this)
                );

                MonoSingleton<SoundManager>.Instance.PlaySingle(equippedWeapon.sound);

            } else
            {
                VFXManager.Instance.Play(
                    attackAnimationID,
                    other.transform.position,
                    other.GetComponent<CombatUnit>(),
                    0,
                    GetHorizontalDirection(other)
                );
            }


            yield return new WaitForSeconds(.5f);

            isMoving = false;
        }
        /// <summary>
        /// DefenceFactor belongs to this hero, so the value rates an incoming attack from other.
        /// Attack factor 8 plus roll 5 against defence 10 gives 3. Against defence 15 the result of
        /// -2 is clamped to 0, and the upper bound is attack plus roll.
        /// </summary>
        public override int CalculateHitRate(Unit other, int AttackFactor, int roll)
        {
            int hitRate = Mathf.Clamp(AttackFactor + roll - DefenceFactor, 0, AttackFactor + roll);

            // Metal armour always gets hit by the lightning bird
            if (other is EnemyUnit && InventoryController.Instance.HasMetalArmourEquipped() && (other as EnemyUnit).enemyID.Equals("lightning_bird"))
            {
                CombatController.Instance.Log(MsgAutoHitMetalArmor(other));
                // The forced 1 replaces any computed rate, including a higher one.
                hitRate = 1;
            }

            return hitRate;
        }
        /// <summary>
        /// Runs after the base statuses. A shuriken causes a bleed and stops there. A despoiler
        /// cripples when Range(0, 99) gives 0 to 40, which is 41 of 99 values. A net stuns for 3 on
        /// 0 to 50 and stops. Otherwise an equipped melee weapon starts Riposte, and only paths
        /// past both returns reach the undine check.
        /// </summary>
        public override void ApplyStatuses(Unit defender)
        {
            base.ApplyStatuses(defender);

            Weapon weapon = inventoryController.inventory.GetEquippedWeapon();
            if (weapon != null && weapon.id.Contains("shuriken"))
            {
                (defender as CombatUnit).SetBleed();
                VFXManager.Instance.Play("BloodSplatHead", defender.transform.position, defender.GetComponent<CombatUnit>(), 0, GetHorizontalDirection(defender));
                MonoSingleton<SoundManager>.Instance.PlaySingle("Backstab");
                return;

            }
            else if (weapon != null && weapon.id.Contains("despoiler"))
            {
                int chance = UnityEngine.Random.Range(0, 99);
                if (chance <= 40)
                {
                    (defender as CombatUnit).SetCrippled();
                }
            }

            if (weapon != null && weapon.id.Contains("net"))
            {
                int chance = UnityEngine.Random.Range(0, 99);
                if (chance <= 50)
                {
                    (defender as CombatUnit).SetStunBuff(3);
                }
                return;
            }
            else if (weapon != null && IsUnitMelee())
            {
                StartCoroutine(Riposte(defender));
            }

            if ((defender as EnemyUnit).enemyID.Equals("undine"))
            {
                OnDrainingAuraHit(defender as CombatUnit);
            }
        }

        /// <summary>
        /// Only a giant spider or a shrine warden defender strikes back, with an opportunity attack
        /// on the hero half a second later. The null check after the wait uses Unity's overloaded
        /// equality, which is true once the defender's object has been destroyed.
        /// </summary>
        IEnumerator Riposte(Unit defender)
        {
            if ((defender as EnemyUnit).enemyID.Equals("giant_spider") || (defender as EnemyUnit).enemyID.Equals("shrine_warden"))
            {
                yield return new WaitForSeconds(.5f);
                if ((defender as CombatUnit) == null)
                {
                    yield break;
                };
                (defender as CombatUnit).OpportunityAttack(this);
            }
        }
        /// <summary>
        /// The ammunition id is captured when the attack starts and is spent through the inventory
        /// 0.3 seconds later.
        /// </summary>
        IEnumerator ReduceAmmoDelayed(string ammunitionID)
        {
            float delay = .3f;
            yield return new WaitForSeconds(delay);

            inventoryController.ReduceAmmo(ammunitionID);
        }
        /// <summary>
        /// An unarmed hero counts as not ranged.
        /// </summary>
        public override bool IsUnitRanged()
        {
            Weapon eqippedWeapon = inventoryController.inventory.GetEquippedWeapon();

            if (eqippedWeapon == null)
            {
                return false;
            }
            if (eqippedWeapon.rangeType == RangeType.Ranged)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Negative damage heals. Hit points are clamped to 0..TotalHitPoints and then written to
        /// the sheet's stamina, so 12 hit points taking 15 store 0. This write is how combat damage
        /// carries into the story.
        /// </summary>
        public override void ReduceHitPoints(int damage)
        {
            HitPoints -= damage;

            HitPoints = Mathf.Clamp(HitPoints, 0, TotalHitPoints);

            OnUnitDamaged();

            GamebookManager.Instance.SetValue("stamina", HitPoints);
        }

        /// <summary>
        /// Brawler rechecks the surroundings at turn start here, and after moves and position
        /// changes in the handlers below, so the Brawler buff tracks the hero's current neighbours.
        /// </summary>
        public override void OnTurnStart()
        {
            base.OnTurnStart();
            Brawler();
        }
        /// <summary>
        /// Two d6 rolls give 2 to 12. The hero resists when magic plus the roll exceeds 12, so
        /// magic 4 needs 9 or more, and the log shows 12 - 4 = 8 as the target. A failed save adds
        /// a stackable Weakened at factor 1.
        /// </summary>
        public void OnDrainingAuraHit(CombatUnit other)
        {
            int modifier = (int)gm.character.magic.Value;
            int roll = UnityEngine.Random.Range(1, 7) + UnityEngine.Random.Range(1, 7);
            bool isAttackResisted = modifier + roll > 12;

            CombatController.Instance.Log(MsgUsedSkill(other, null, "Draining Aura"));
            CombatController.Instance.Log(MsgResisted(this, roll, 12 - modifier));

            if (!isAttackResisted)
            {
                SetWeakened(1, 20, true);
            }
        }
        /// <summary>
        /// The same check uses sanctity with 11 as the bar. Sanctity 3 and a roll of 8 total 11,
        /// which is not above 11, so Weakened is applied.
        /// </summary>
        public void OnPacifyHit(CombatUnit other)
        {
            int modifier = (int)gm.character.sanctity.Value;
            int roll = UnityEngine.Random.Range(1, 7) + UnityEngine.Random.Range(1, 7);
            bool isAttackResisted = modifier + roll > 11;

            CombatController.Instance.Log(MsgUsedSkill(other, null, "Pacify"));
            CombatController.Instance.Log(MsgResisted(this, roll, 11 - modifier));

            if (!isAttackResisted)
            {
                SetWeakened(1, 20, true);
            }
        }
        /// <summary>
        /// Damage equals how far sanctity plus 2d6 falls short of the difficulty, which is 20, or
        /// 15 in the morituri forest encounter. Sanctity 5 and roll 7 against 20 give 8: the hero
        /// takes 8 spell damage and the caster heals 8 through a negative ReduceHitPoints. Meeting
        /// or passing the difficulty does nothing.
        /// </summary>
        public void OnShadowfallHit(CombatUnit other)
        {
            int modifier = (int)gm.character.sanctity.Value;
            int roll = UnityEngine.Random.Range(1, 7) + UnityEngine.Random.Range(1, 7);
            int baseDifficulty = 20;

            if (CombatController.Instance.CombatEncounter != null && CombatController.Instance.CombatEncounter.id.Equals("morituri_forest_encounter"))
            {
                baseDifficulty = 15;
            }

            int shadowfallDifficulty = (modifier + roll - baseDifficulty) * -1;

            CombatController.Instance.Log(MsgUsedSkill(other, null, "Shadow Fall"));
            CombatController.Instance.Log(MsgResisted(this, roll, baseDifficulty - modifier));

            if (shadowfallDifficulty > 0)
            {
                DealSpellDamange(shadowfallDifficulty);
                
                VFXManager.Instance.Play("ShadowExplosion", transform.position, this);
                MonoSingleton<SoundManager>.Instance.PlaySingle("Shadow Attack 4");
                other.ReduceHitPoints(-shadowfallDifficulty);
                CombatController.Instance.Log(MsgHealed(other, shadowfallDifficulty));
            }
        }
        /// <summary>
        /// An already stunned hero is skipped. The save compares armour plus 9 with scouting plus
        /// 2d6: armour 2, scouting 3 and a roll of 9 give 11 &lt; 12, so the hero resists. The
        /// splash plays either way, and only a failed save stuns for 3.
        /// </summary>
        public void OnWaterTorrentHit(CombatUnit other)
        {
            if (IsStunned())
            {
                return;
            }

            int characterScouting = (int)gm.character.scouting.Value;

            int roll = UnityEngine.Random.Range(1, 7) + UnityEngine.Random.Range(1, 7);
            int armourFactor = gm.GetArmor();

            bool isAttackResisted = (armourFactor + 9) < (characterScouting + roll);

            CombatController.Instance.Log(MsgUsedSkill(other, null, "Water Torrent"));
            CombatController.Instance.Log(MsgResisted(this, roll, armourFactor + 9 - characterScouting));

            VFXManager.Instance.Play("LiquidExplosionWater", transform.position, this);
            MonoSingleton<SoundManager>.Instance.PlaySingle("Explosion Water");
            if (isAttackResisted) { return; }
            SetStunBuff(3);
        }
        /// <summary>
        /// The caller supplies the difficulty, and combat plus 2d6 must exceed it. Difficulty 14,
        /// combat 5 and a roll of 8 total 13, so the hero is stunned for 3.
        /// </summary>
        public void OnStunningBlowHit(CombatUnit other, int difficulty)
        {

            if (IsStunned())
            {
                return;
            }

            int characterCombat = (int)gm.character.combat.Value;

            int roll = UnityEngine.Random.Range(1, 7) + UnityEngine.Random.Range(1, 7);
            bool isAttackResisted = difficulty < (characterCombat + roll);

            CombatController.Instance.Log(MsgUsedSkill(other, null, "Stunning Hit"));
            CombatController.Instance.Log(MsgResisted(this, roll, difficulty - characterCombat));

            if (isAttackResisted) { return; }
            SetStunBuff(3);
        }
        /// <summary>
        /// Only StunHeroBuff counts here, not other stun buff types.
        /// </summary>
        public override bool IsStunned()
        {
            if (FindBuffOfType<StunHeroBuff>() != null) { return true; }

            return false;
        }

        #region EventHandlers

        protected override void OnUnitMoved(object sender, MovementEventArgs e)
        {
            base.OnUnitMoved(sender, e);
            Brawler();
        }
        protected override void OnUnitPositionChanged(object sender, EventArgs e)
        {
            base.OnUnitPositionChanged(sender, e);
            Brawler();
        }
        #endregion

        #region Attack Methods
        /// <summary>
        /// An unarmed hero uses the unarmed data's sound, and an armed hero uses the weapon's own
        /// sound.
        /// </summary>
        public override void PlayMeleeHitSound()
        {
            Weapon equippedWeapon = inventoryController.inventory.GetEquippedWeapon();

            if (equippedWeapon == null)
            {
                MonoSingleton<SoundManager>.Instance.PlaySingle(unarmedAttackData.audioID);
                return;
            }

            MonoSingleton<SoundManager>.Instance.PlaySingle(equippedWeapon.sound);
        }
        #endregion

        #region Skills
        /// <summary>
        /// Creates a new Skill asset on each call to describe the current basic attack. The weapon
        /// supplies the title, the text and a melee or ranged icon. The appended damage range comes
        /// from the live factors, so it changes with gear and buffs, while AP and range come from
        /// the values UpdateStats last set.
        /// </summary>
        public override Skill GetBasicAttack()
        {
            Skill basicAttack = ScriptableObject.CreateInstance<Skill>();

            Weapon equippedWeapon = inventoryController.inventory.GetEquippedWeapon();
            string title = unarmedAttackData.title;
            string desc = unarmedAttackData.desc;
            Sprite icon = unarmedAttackData.icon;

            if (equippedWeapon != null)
            {
                title = equippedWeapon.name + " Attack";
                desc = equippedWeapon.desc;

                if (equippedWeapon.rangeType == RangeType.Melee)
                {
                    icon = meleeWeaponIcon;
                }
                else
                {
                    icon = rangeAttackIcon;
                }
            }

            desc = desc += "\n\nThis attack deals <color=\"white\">" + GetMinDamageFactor() + "-" + GetMaxDamageFactor() + " Damge</color>";
            int AP = AttackAPCost;
            int cooldown = 0;
            int maxCharges = 1;
            int range = AttackRange;
            int residual = 0;
            int numberOfTargets = -1;
            int cost = 0;
            string requirements = "No requirements";

            basicAttack.SetSkillData(title, desc, icon, AP, cooldown, maxCharges, range, residual, numberOfTargets, cost);
            basicAttack.requirements = requirements;

            return basicAttack;
        }
        #endregion
        #region Status
        /// <summary>
        /// A second Weakened adds no new buff. The existing one gains 20 turns whatever duration
        /// was passed, and is applied again only when isStackable is true. A new buff uses the
        /// factor and duration given. The status is logged in both cases.
        /// </summary>
        public override void SetWeakened(int factor = 2, int duration = 20, bool isStackable = false)
        {
            WeakenHeroBuff weakened = new WeakenHeroBuff(this, duration, factor);
            Buff buff = weakened.Clone();
            Buff existingBuff = FindBuffOfType<WeakenHeroBuff>();

            if (existingBuff != null)
            {
                existingBuff.Duration += 20;
                if (isStackable)
                {
                    existingBuff.Apply(gm.character);
                }
            }
            else
            {
                Buffs.Add(buff);
                buff.Apply(gm.character);
            }

            CombatController.Instance.Log(MsgAppliedStatus(this, "Weakened"));
            OnUnitBuffsUpdated(this, new EventArgs());
        }
        /// <summary>
        /// Only the first Shaken is added. Later calls log and notify but neither extend nor
        /// reapply it.
        /// </summary>
        public void SetShaken(int duration = 20)
        {
            ShakenHeroBuff shaken = new ShakenHeroBuff(this, duration);
            Buff buff = shaken.Clone();
            Buff existingBuff = FindBuffOfType<ShakenHeroBuff>();

            if (existingBuff == null)
            {
                Buffs.Add(buff);
                buff.Apply(GamebookManager.Instance.character);
            }

            CombatController.Instance.Log(MsgAppliedStatus(this, "Shaken"));
            OnUnitBuffsUpdated(this, new EventArgs());
        }
        /// <summary>
        /// Uses fixed constructor values and, like Shaken, is added once without extension.
        /// </summary>
        public void SetDizziness()
        {
            DizzinessHeroBuff dizzy = new DizzinessHeroBuff(this, 5, -3);
            Buff buff = dizzy.Clone();
            Buff existingBuff = FindBuffOfType<DizzinessHeroBuff>();

            if (existingBuff == null)
            {
                Buffs.Add(buff);
                buff.Apply(GamebookManager.Instance.character);
            }

            CombatController.Instance.Log(MsgAppliedStatus(this, "Dizzy"));
            OnUnitBuffsUpdated(this, new EventArgs());
        }

        /// <summary>
        /// Unlike the other setters, a repeat here returns before notifying and logs nothing.
        /// </summary>
        public void SetSpiritInjury()
        {
            SpiritInjuryBuff spiritInjury = new SpiritInjuryBuff(this);
            Buff buff = spiritInjury.Clone();
            Buff existingBuff = FindBuffOfType<SpiritInjuryBuff>();

            if (existingBuff != null) { return; }

            Buffs.Add(buff);
            buff.Apply(gm.character);

            OnUnitBuffsUpdated(this, new EventArgs());
        }
        /// <summary>
        /// Repeats stack in both length and strength: two Tactical Assessments of duration 3 give
        /// duration 6 and factor 2. The factor is raised on the existing buff without calling Apply
        /// again.
        /// </summary>
        public override void SetDamageBuff(Skill skill, int damageIncrease)
        {
            DamageBuff damage = new DamageBuff(this, skill.duration, damageIncrease);
            Buff buff = damage.Clone();
            Buff existingBuff = FindBuffOfType<DamageBuff>();

            if (existingBuff != null)
            {
                existingBuff.Duration += skill.duration;
                (existingBuff as DamageBuff).Factor += damageIncrease;
            }
            else
            {
                Buffs.Add(buff);
                buff.Apply(gm.character);
            }
            OnUnitBuffsUpdated(this, new EventArgs());
        }
        /// <summary>
        /// The value is read from GamebookManager.GetHeatPenalty at call time and negated, so a
        /// penalty of 2 yields -2, lasting 1000 turns. A second call leaves the first buff
        /// untouched.
        /// </summary>
        public override void SetHeatPenaltiesBuff(int factor)
        {
            HeatPenaltyHeroBuff heatPenalty = new HeatPenaltyHeroBuff(this, 1000, -GamebookManager.Instance.GetHeatPenalty());
            Buff buff = heatPenalty.Clone();
            Buff existingBuff = FindBuffOfType<HeatPenaltyHeroBuff>();

            if (existingBuff == null)
            {
                Buffs.Add(buff);
                buff.Apply(gm.character);
            }
            OnUnitBuffsUpdated(this, new EventArgs());
        }
        /// <summary>
        /// Each call either creates a 100-turn buff or adds 100 turns to the existing one.
        /// </summary>
        public void SetToughAsNailsBuff()
        {
            if (!gm.character.HasSkill("tough_as_nails"))
            {
                return;
            }
            ToughAsNailsHeroBuff dazed = new ToughAsNailsHeroBuff(this, 100, 1);
            Buff buff = dazed.Clone();
            Buff existingBuff = FindBuffOfType<ToughAsNailsHeroBuff>();

            if (existingBuff != null)
            {
                existingBuff.Duration += 100;
            }
            else
            {
                Buffs.Add(buff);
                buff.Apply(GamebookManager.Instance.character);
            }
            OnUnitBuffsUpdated(this, new EventArgs());
        }

        #endregion
        #region Masteries
        /// <summary>
        /// Strips the weapon-bound buffs first, then adds the ones that match the current weapon.
        /// It runs after the initial delay and after SwapWeapons, and without the strip step
        /// mastery buffs would pile up on every swap.
        /// </summary>
        void ManageMasteries()
        {
            UnsetExistingMasteryBuffs();
            UnsetExistingFarsightBuff();
            SetFarSightBuff();
            SetWeaponMasteryBuff();
            SetArcheryBuff();
        }
        /// <summary>
        /// Farsight is undone but kept in Buffs, so its remaining duration survives a weapon swap.
        /// SetFarSightBuff applies it again only when a ranged weapon is equipped.
        /// </summary>
        void UnsetExistingFarsightBuff()
        {
            Buff farSightBuff = FindBuffOfType<FarsightBuff>();
            if (farSightBuff != null)
            {
                farSightBuff.Undo(gm.character);
            }
        }
        void SetFarSightBuff()
        {
            Weapon eqippedWeapon = inventoryController.inventory.GetEquippedWeapon();

            if (eqippedWeapon == null) { return; }
            if (eqippedWeapon.rangeType != RangeType.Ranged) { return; }

            Buff farSightBuff = FindBuffOfType<FarsightBuff>();

            if (farSightBuff != null)
            {
                farSightBuff.Apply(gm.character);
            }

            OnUnitBuffsUpdated(this, new EventArgs());
        }
        /// <summary>
        /// Each buff is taken out of Buffs and undone, so SetWeaponMasteryBuff and SetArcheryBuff
        /// can add fresh copies bound to the new weapon.
        /// </summary>
        void UnsetExistingMasteryBuffs()
        {
            Buff weaponMasteryBuff = FindBuffOfType<WeaponMasteryBuff>();
            if (weaponMasteryBuff != null)
            {
                Buffs.Remove(weaponMasteryBuff);
                weaponMasteryBuff.Undo(GamebookManager.Instance.character);
            }

            Buff archeryBuff = FindBuffOfType<ArcheryBuff>();
            if (archeryBuff != null)
            {
                Buffs.Remove(archeryBuff);
                archeryBuff.Undo(GamebookManager.Instance.character);
            }

            OnUnitBuffsUpdated(this, new EventArgs());
        }
        /// <summary>
        /// Needs the skill and an equipped melee weapon, and the buff receives that weapon itself.
        /// It is added without a duplicate check, relying on UnsetExistingMasteryBuffs having run
        /// first.
        /// </summary>
        public void SetWeaponMasteryBuff()
        {
            if (!gm.character.HasSkill("weapon_mastery"))
            {
                return;
            }

            Weapon equippedWeapon = inventoryController.inventory.GetEquippedWeapon();

            if (equippedWeapon == null) { return; }
            if (equippedWeapon.rangeType != RangeType.Melee) { return; }

            WeaponMasteryBuff weaponMastery = new WeaponMasteryBuff(this, 100, equippedWeapon);
            Buff buff = weaponMastery.Clone();

            Buffs.Add(buff);
            buff.Apply(GamebookManager.Instance.character);
            OnUnitBuffsUpdated(this, new EventArgs());

        }
        /// <summary>
        /// The ranged counterpart of SetWeaponMasteryBuff, with the same reliance on the removal
        /// step running first.
        /// </summary>
        public void SetArcheryBuff()
        {
            if (!gm.character.HasSkill("archery"))
            {
                return;
            }

            Weapon equippedWeapon = inventoryController.inventory.GetEquippedWeapon();

            if (equippedWeapon == null) { return; }
            if (equippedWeapon.rangeType != RangeType.Ranged) { return; }

            ArcheryBuff archery = new ArcheryBuff(this, 100, equippedWeapon);
            Buff buff = archery.Clone();

            Buffs.Add(buff);
            buff.Apply(GamebookManager.Instance.character);
            OnUnitBuffsUpdated(this, new EventArgs());
        }

        /// <summary>
        /// Brawler calls this each time two or more enemies qualify, so every recheck while
        /// surrounded adds another 100 turns to the existing buff.
        /// </summary>
        public void SetBrawlerBuffTarget()
        {
            if (!gm.character.HasSkill("brawler"))
            {
                return;
            }

            BrawlerBuff brawl = new BrawlerBuff(this, 100);
            Buff buff = brawl.Clone();
            Buff existingBuff = FindBuffOfType<BrawlerBuff>();

            if (existingBuff != null)
            {
                existingBuff.Duration += 100;
            }
            else
            {
                Buffs.Add(buff);
                buff.Apply(gm.character);
            }

            OnUnitBuffsUpdated(this, new EventArgs());
        }
        /// <summary>
        /// Removes and undoes the buff once fewer than two enemies qualify, and does nothing if no
        /// Brawler buff exists.
        /// </summary>
        public void UnsetBrawlerBuffTarget()
        {
            Buff buff = FindBuffOfType<BrawlerBuff>();
            if (buff != null)
            {
                Buffs.Remove(buff);
                buff.Undo(gm.character);
                OnUnitBuffsUpdated(this, new EventArgs());
            }

        }

        #endregion

        /// <summary>
        /// Lasts 100 turns and gains 100 more on a repeat. The logged status name is a fixed French
        /// sentence rather than a short label.
        /// </summary>
        public override void SetUnderwaterStatus()
        {
            UnderwaterHeroBuff underwater = new UnderwaterHeroBuff(this, 100);
            Buff buff = underwater.Clone();
            Buff existingBuff = FindBuffOfType<UnderwaterHeroBuff>();

            if (existingBuff != null)
            {
                existingBuff.Duration += 100;
            }
            else
            {
                Buffs.Add(buff);
                buff.Apply(gm.character);
            }
            CombatController.Instance.Log(MsgAppliedStatus(this, "combattre sous l'eau subit une pénalité aux jets d'attaque"));
            OnUnitBuffsUpdated(this, new EventArgs());

        }

        /// <summary>
        /// Counts the EnemyUnit objects on the grid that pass IsUnitWithinSkillRange from the
        /// hero's cell with bounds 1 and 2, skipping null entries. Two or more set or extend the
        /// Brawler buff, and fewer remove it.
        /// </summary>
        public void Brawler()
        {
            enemiesInBrawlerRange = new List<CombatUnit>();

            foreach (Unit enemy in CombatController.Instance.CellGrid.Units)
            {
                if (enemy == null) { continue; }

                if (enemy is EnemyUnit && IsUnitWithinSkillRange(enemy, Cell, 1, 2))
                {
                    enemiesInBrawlerRange.Add(enemy as CombatUnit);
                }
            }

            if (enemiesInBrawlerRange.Count >= 2)
            {
                SetBrawlerBuffTarget();
                return;
            } else {
                UnsetBrawlerBuffTarget();
            }
        }

        /// <summary>
        /// A null or empty list gives null. Range's int upper bound is exclusive, so the index
        /// stays within 0..Count-1.
        /// </summary>
        public Unit GetEnemtyUnitAtRandom()
        {
            var enemyUnits = CombatController.Instance.GetEnemyUnits();

            if (enemyUnits == null) { return null; }
            if (enemyUnits.Count == 0) { return null; }

            return enemyUnits[UnityEngine.Random.Range(0, enemyUnits.Count)];
        }

        #region Skills Active Combat
        /// <summary>
        /// Each cast adds a separate defence buff without looking for an existing one, so
        /// overlapping stances coexist in Buffs.
        /// </summary>
        public override void DefensiveStance(Skill skill)
        {
            DefenceHeroBuff defensiveStance = new DefenceHeroBuff(this, skill.duration, 2);
            Buff buff = defensiveStance.Clone();

            Buffs.Add(buff);
            buff.Apply(gm.character);
            OnUnitBuffsUpdated(this, new EventArgs());

            StartCoroutine(DefenceAnimation());
        }


        /// <summary>
        /// Spends the skill's AP from both pools, swaps weapons and picks a sound from the result:
        /// a whoosh when the hero is left unarmed, or the new weapon's inventory sound.
        /// ManageMasteries then rebinds the weapon buffs to the new weapon.
        /// </summary>
        public void SwapWeapons(Skill skill)
        {
            ActionPoints -= skill.AP;
            MovementPoints -= skill.AP;

            inventoryController.inventory.SwapWeapons();
            Item equippedWeapon = inventoryController.inventory.GetEquippedWeapon();

            if (equippedWeapon == null)
            {
                MonoSingleton<SoundManager>.Instance.PlaySingle("Whoosh 05");
                CombatController.Instance.Log(MsgSwappedToHandCombat(this));
            }
            else
            {
                MonoSingleton<SoundManager>.Instance.PlaySingle(equippedWeapon.inventorySound);
                CombatController.Instance.Log(MsgSwappedWeapons(this, equippedWeapon));
            }

            ManageMasteries();
            OnActionPointsUpdated(this, new ActionPointsEventArgs(this));
            UpdateStateIfFinished();
        }

        /// <summary>
        /// A repeat cast adds duration to the existing buff. The aura effect runs for
        /// skill.duration, matching the particle countdown in ManageBuffs.
        /// </summary>
        public void Farsight(Skill skill)
        {
            FarsightBuff farsight = new FarsightBuff(this, skill.duration, 2);
            Buff buff = farsight.Clone();
            Buff existingBuff = FindBuffOfType<FarsightBuff>();

            if (existingBuff != null)
            {
                existingBuff.Duration += skill.duration;
            }
            else
            {
                Buffs.Add(buff);
                buff.Apply(gm.character);
            }

            OnUnitBuffsUpdated(this, new EventArgs());
            VFXManager.Instance.Play("GreenBuff", transform.position, GetComponent<CombatUnit>());
            VFXManager.Instance.Play("GreenAura", transform.position, GetComponent<CombatUnit>(), skill.duration);
            MonoSingleton<SoundManager>.Instance.PlaySingle("Buff Attack");

            UpdateStateIfFinished();
        }
        /// <summary>
        /// SetDamageBuff decides the stacking. This method adds only the effects and the finish
        /// check.
        /// </summary>
        public void TacticalAssessment(Skill skill)
        {
            SetDamageBuff(skill, 1);
            VFXManager.Instance.Play("YellowBuff", transform.position, GetComponent<CombatUnit>());
            VFXManager.Instance.Play("YellowAura", transform.position, GetComponent<CombatUnit>(), skill.duration);
            MonoSingleton<SoundManager>.Instance.PlaySingle("Buff Attack");

            UpdateStateIfFinished();
        }
        #region Stunning Blow
        /// <summary>
        /// The isMoving guard turns the skill into a no-op during another animation. The real work
        /// happens in StunningBlowAnimation.
        /// </summary>
        public void StunningBlow(Skill skill, Unit other, List<Cell> cells)
        {
            if (isMoving) { return; }
            VFXManager.Instance.Play("TrailingLight", transform.position, GetComponent<CombatUnit>());
            Enum.TryParse(gm.character.gender.ToString(), out Gender g);
            if (g == Gender.male)
            {
                MonoSingleton<SoundManager>.Instance.PlaySingle("Stunning Blow - Male");
            }
            else
            {
                MonoSingleton<SoundManager>.Instance.PlaySingle("Stunning Blow - Female");
            }
            StartCoroutine(StunningBlowAnimation(skill, other, cells));
        }
        /// <summary>
        /// The hero frees its own cell and takes the target's cell as its Cell, then slides there
        /// at speed 15. The target is pushed to a free cell in cells on the far side and stunned
        /// for skill.duration. It also takes half the max damage, truncated, so 9 gives 4.
        /// </summary>
        public IEnumerator StunningBlowAnimation(Skill skill, Unit other, List<Cell> cells)
        {
            Cell attackerCell = Cell;
            UnityEngine.Vector3 direction = (other.transform.position - transform.position);
            direction /= direction.magnitude;

            Cell.IsTaken = false;
            Cell = other.Cell;
            StartCoroutine(TranslateAnimation(other.Cell, 15));
            // StartCoroutine runs TranslateAnimation up to its first yield straight away, so
            // isMoving is already true when this wait starts.
            while (isMoving)
            {
                yield return 0;
            }

            VFXManager.Instance.Play("Smoke", other.GetComponent<CombatUnit>());
            MonoSingleton<SoundManager>.Instance.PlaySingle("HitHammer");

            Cell knockbackCell = Cell.GetComponent<CombatHexagon>().GetFreeCellOppositeOfDirection(cells, other.Cell, direction);

            OnUnitPositionChanged(this, new EventArgs());
            other.GetComponent<CombatUnit>().KnockbackAndStun(this, knockbackCell, skill.duration);
            other.GetComponent<CombatUnit>().DealSpellDamange((int)(.5f * GetMaxDamageFactor()));

            // Waiting until the knockback finishes keeps UpdateStats and the finish check from
            // running while the target is still sliding.
            while (other.isMoving)
            {
                yield return 0;
            }

            UpdateStats();
            UpdateStateIfFinished();
        }
        /// <summary>
        /// A repeat stun adds duration rather than replacing it, so stunning for 3 during a 2-turn
        /// stun leaves 5. The visual follows the same rule: a new effect for a fresh stun, an
        /// extended one otherwise. The status is logged both times.
        /// </summary>
        public override void SetStunBuff(int duration)
        {
            StunHeroBuff stun = new StunHeroBuff(this, duration);
            Buff buff = stun.Clone();
            Buff existingBuff = FindBuffOfType<StunHeroBuff>();


            if (existingBuff != null)
            {
                existingBuff.Duration += duration;
            }
            else
            {
                Buffs.Add(buff);
                buff.Apply(gm.character);
            }

            OnUnitBuffsUpdated(this, new EventArgs());
            CombatController.Instance.Log(MsgAppliedStatus(this, "Stunned"));

            if (existingBuff != null)
            {
                IncreaseExistingBuffDuration("Stunned", duration);
            }
            else
            {
                VFXManager.Instance.Play("Stunned", transform.position, GetComponent<CombatUnit>(), duration);
            }
        }
        #endregion

        #region Whirlwind
        /// <summary>
        /// Damage is 60% of the max factor, truncated, so 10 gives 6, dealt to every target in the
        /// same frame. No coroutine runs, so isMoving is never set.
        /// </summary>
        public void Whirlwind(Skill skill, List<Unit> targets)
        {
            if (isMoving) { return; }
            VFXManager.Instance.Play("SpinRed", transform.position, GetComponent<CombatUnit>());
            Shake(transform.position + new UnityEngine.Vector3(2.0f, 0, 0), .15f, 4, 0.1f);
            Enum.TryParse(gm.character.gender.ToString(), out Gender g);
            if (g == Gender.male)
            {
                MonoSingleton<SoundManager>.Instance.PlaySingle("Stunning Blow - Male");
            }
            else
            {
                MonoSingleton<SoundManager>.Instance.PlaySingle("Stunning Blow - Female");
            }
            int damage = (int)(GetMaxDamageFactor() * .6f);

            foreach (Unit other in targets)
            {

                other.MarkAsDefending(other);
                other.GetComponent<CombatUnit>().DealSpellDamange(damage);
                other.GetComponent<CombatUnit>().Shake(transform.position, .15f, 4, 0.1f);

            }
            MonoSingleton<SoundManager>.Instance.PlaySingle("Cleansing Flame");
            UpdateStateIfFinished();

        }
        #endregion

        #region Shout
        /// <summary>
        /// isMoving is set here and cleared only at the end of Flee, so other guarded skills stay
        /// blocked for the whole shout.
        /// </summary>
        public void Shout(Skill skill, List<Unit> targets)
        {
            if (isMoving) { return; }
            isMoving = true;

            Enum.TryParse(gm.character.gender.ToString(), out Gender g);
            if (g == Gender.male)
            {
                MonoSingleton<SoundManager>.Instance.PlaySingle("Stunning Blow - Male");
            }
            else
            {
                MonoSingleton<SoundManager>.Instance.PlaySingle("Growl - Female");
            }

            StartCoroutine(Flee(skill, targets));

        }
        /// <summary>
        /// Targets with a StunBuff are skipped in both passes. The first pass frees each target's
        /// cell and marks it disengaging. After 0.4 seconds each target is weakened at factor 2 for
        /// skill.duration and knocked to a free neighbour cell away from the hero, one at a time,
        /// waiting for each to stop moving.
        /// </summary>
        public IEnumerator Flee(Skill skill, List<Unit> targets)
        {
            yield return new WaitForSeconds(.2f);
            MarkAsOpportunityAttacker();
            Shake(transform.position + new UnityEngine.Vector3(2.0f, 0, 0), .15f, 4, 0.1f);

            foreach (Unit other in targets)
            {
                if (other.FindBuffOfType<StunBuff>() != null) { continue; }
                other.Cell.IsTaken = false;
                other.MarkAsDefending(other);
                ((other as CombatUnit)).MarkAsDisengaging();
            }
            yield return new WaitForSeconds(.4f);

            List<Cell> grid = CombatController.Instance.CellGrid.Cells;

            foreach (Unit enemy in targets)
            {
                if (enemy.FindBuffOfType<StunBuff>() != null) { continue; }
                enemy.GetComponent<CombatUnit>().Shake(transform.position, .15f, 4, 0.1f);

                UnityEngine.Vector3 direction = (enemy.transform.position - transform.position);
                direction /= direction.magnitude;

                Cell attackerCell = enemy.Cell;
                List<Cell> attackerNeighbours = attackerCell.GetNeighbours(grid);
                Cell attackerKnockbackCell = attackerCell.GetComponent<CombatHexagon>().GetFreeCellOppositeOfDirection(attackerNeighbours, attackerCell, direction);

                (enemy as CombatUnit).SetWeakened(2, skill.duration);
                (enemy as CombatUnit).Knockback(this, attackerKnockbackCell);
                while (enemy.isMoving)
                {
                    yield return null;
                }
            }
            
            isMoving = false;
            UpdateStats();
            UpdateStateIfFinished();
        }
        #endregion

        #region Backstab
        /// <summary>
        /// The landing cell behind the target is chosen and claimed before the animation starts, so
        /// the grid treats it as taken while the hero is still on the way.
        /// </summary>
        public void Backstab(Skill skill, Unit other, List<Cell> cells)
        {
            if (isMoving) { return; }

            Cell attackerCell = Cell;
            UnityEngine.Vector3 direction = (other.transform.position - transform.position);
            direction /= direction.magnitude;

            Cell.IsTaken = false;
            Cell destination = other.Cell.GetComponent<CombatHexagon>().GetFreeCellOppositeOfDirection(cells, other.Cell, direction);

            Cell = destination;
            Cell.IsTaken = true;
            StartCoroutine(BackstabAnimation(skill, other, destination));
        }
        /// <summary>
        /// Fades out and slides at speed 20, then sets isMoving again because TranslateAnimation
        /// cleared it, keeping the hero busy through the fade-in. Damage is 80% of max with the
        /// cast applied before the multiply: 9.0 gives 9 * 80 / 100 = 7.
        /// </summary>
        IEnumerator BackstabAnimation(Skill skill, Unit other, Cell destination)
        {
            isMoving = true;
            UnityEngine.Vector3 destination_pos = new UnityEngine.Vector3(destination.transform.localPosition.x, transform.localPosition.y, destination.transform.localPosition.z);
            VFXManager.Instance.Play("Smoke", transform.position, GetComponent<CombatUnit>());
            MonoSingleton<SoundManager>.Instance.PlaySingle("Backstab - Draw");
            StartCoroutine(unitHighlighter.FadeOut(.1f));
            while (unitHighlighter.GetAlpha() > 0.0f + Mathf.Epsilon)
            {
                yield return null;
            }
            StartCoroutine(TranslateAnimation(destination, 20));

            while (isMoving)
            {
                yield return null;
            }

            yield return new WaitForSeconds(.1f);
            isMoving = true;
            StartCoroutine(unitHighlighter.FadeIn(.2f));
            VFXManager.Instance.Play("Smoke", transform.position, GetComponent<CombatUnit>());
            while (unitHighlighter.GetAlpha() < 1.0f - Mathf.Epsilon)
            {
                yield return null;
            }
            yield return new WaitForSeconds(.1f);
            OnUnitPositionChanged(this, new EventArgs());

            int damage = (int)GetMaxDamageFactor() * 80 / 100;
            other.MarkAsDefending(other);
            other.GetComponent<CombatUnit>().DealSpellDamange(damage);

            VFXManager.Instance.Play("BloodSplat", other.transform.position, other.GetComponent<CombatUnit>(), 0, GetHorizontalDirection(other));
            VFXManager.Instance.Play("Slash", other.transform.position, other.GetComponent<CombatUnit>(), 0, GetHorizontalDirection(other));
            MonoSingleton<SoundManager>.Instance.PlaySingle("Backstab");
            other.GetComponent<CombatUnit>().Shake(transform.position, .15f, 4, 0.1f);
            isMoving = false;

            UpdateStats();
            UpdateStateIfFinished();
        }

        /// <summary>
        /// MoveTowards never overshoots, so the exact equality check ends the loop on arrival.
        /// Height stays at the hero's current y, and deltaTime makes the speed units per second.
        /// </summary>
        IEnumerator TranslateAnimation(Cell destination, float MovementSpeed = 2.0f)
        {
            isMoving = true;

            UnityEngine.Vector3 destination_pos = new UnityEngine.Vector3(destination.transform.localPosition.x, transform.localPosition.y, destination.transform.localPosition.z);
            while (transform.localPosition != destination_pos)
            {
                transform.localPosition = UnityEngine.Vector3.MoveTowards(transform.localPosition, destination_pos, UnityEngine.Time.deltaTime * MovementSpeed);
                yield return 0;
            }

            isMoving = false;
        }
        #endregion
        #region Oil Spill
        /// <summary>
        /// isMoving stays true until OnOilSpillGroundHit runs, so the projectile landing is what
        /// unblocks the other guarded skills.
        /// </summary>
        public void OilSpill(Skill skill, Cell targetCell)
        {
            if (isMoving) { return; }
            isMoving = true;

            VFXManager.Instance.Shoot(
                "OilMissle",
                Cell.transform.position,
                new ProjectileParams(targetCell.transform.position, skill, targetCell, this)
            );
            MonoSingleton<SoundManager>.Instance.PlaySingle("Poison Missile");
        }
        /// <summary>
        /// Clears the busy flag that OilSpill set and places oil terrain on the hit cell before the
        /// finish check.
        /// </summary>
        public void OnOilSpillGroundHit(Skill skill, Cell targetCell)
        {
            isMoving = false;
            VFXManager.Instance.Play("OilExplosion", targetCell.transform.position);
            MonoSingleton<SoundManager>.Instance.PlaySingle("Explosion Liquid");
            CombatController.Instance.SpawnOilTerrain(targetCell, oilTerrain);
            UpdateStateIfFinished();
        }
        #endregion
        #region Adrenalin Rush
        /// <summary>
        /// Added only once. A repeat only replays the effects and the finish check.
        /// </summary>
        public void AdrenalineRush(Skill skill)
        {
            AdrenalineRushHeroBuff adrenalineRush = new AdrenalineRushHeroBuff(this);
            Buff buff = adrenalineRush.Clone();
            Buff existingBuff = FindBuffOfType<AdrenalineRushHeroBuff>();


            if (existingBuff == null)
            {
                Buffs.Add(buff);
                buff.Apply(gm.character);
            }

            OnUnitBuffsUpdated(this, new EventArgs());
            VFXManager.Instance.Play("AdrenalienRush", transform.position, GetComponent<CombatUnit>());
            MonoSingleton<SoundManager>.Instance.PlaySingle("Heart beating 3");
            UpdateStateIfFinished();
        }
        #endregion
        #region Lightning Strike
        public void LightningStrike(Skill skill, Unit other)
        {
            if (isMoving) { return; }

            StartCoroutine(LightningStrikeAnimation(skill, other));
        }
        /// <summary>
        /// Three strikes come 0.2 and 0.3 seconds apart, and only the third deals damage: half the
        /// max, so 9 gives 4. Range(1, 11) returns 1..10, so values under 8 daze, 7 times in 10,
        /// and only when a skill was given.
        /// </summary>
        public IEnumerator LightningStrikeAnimation(Skill skill, Unit other)
        {
            isMoving = true;

            VFXManager.Instance.Play("Lightning", other.transform.position, other.GetComponent<CombatUnit>());
            MonoSingleton<SoundManager>.Instance.PlaySingle("Lightning");
            other.MarkAsDefending(other);
            other.GetComponent<CombatUnit>().Shake(transform.position, .15f, 4, 0.1f);
            yield return new WaitForSeconds(.2f);

            VFXManager.Instance.Play("Lightning", other.transform.position, other.GetComponent<CombatUnit>());
            MonoSingleton<SoundManager>.Instance.PlaySingle("Lightning");
            other.MarkAsDefending(other);
            other.GetComponent<CombatUnit>().Shake(transform.position, .15f, 4, 0.1f);
            yield return new WaitForSeconds(.3f);

            VFXManager.Instance.Play("Lightning", other.transform.position, other.GetComponent<CombatUnit>());
            MonoSingleton<SoundManager>.Instance.PlaySingle("Lightning");
            other.MarkAsDefending(other);
            other.GetComponent<CombatUnit>().Shake(transform.position, .15f, 4, 0.1f);

            other.GetComponent<CombatUnit>().DealSpellDamange((int)(.5f * GetMaxDamageFactor()));

            if (UnityEngine.Random.Range(1, 11) < 8)
            {
                if (skill != null)
                {
                    other.GetComponent<CombatUnit>().SetDazed(skill);
                }
            }

            isMoving = false;
            UpdateStateIfFinished();
        }
        #endregion
        #region Ice Bolt

        /// <summary>
        /// The projectile carries the target list. UpdateStateIfFinished runs at once rather than
        /// on impact.
        /// </summary>
        public void IceBolt(Skill skill, Cell targetCell, List<Unit> targets)
        {
            if (isMoving) { return; }

            VFXManager.Instance.Shoot(
                "FrostMissile",
                Cell.transform.position,
                new ProjectileParams(targetCell.transform.position, skill, targets, this)
            );

            MonoSingleton<SoundManager>.Instance.PlaySingle("Ice Cast");
            UpdateStateIfFinished();
        }
        #endregion
        #region Fireball
        /// <summary>
        /// The missile starts at world x of -2, 10 units above the hero, at the hero's z. The
        /// finish check runs right after launch.
        /// </summary>
        public void Fireball(Skill skill, Unit other)
        {
            if (isMoving) { return; }

            Shake(transform.position + new UnityEngine.Vector3(-2.0f, 0, 0), .15f, 4, 0.1f);

            UnityEngine.Vector3 missileStart = new UnityEngine.Vector3(
                -2f,
                transform.position.y + 10,
                transform.position.z
            );

            VFXManager.Instance.Shoot(
                "FireballMissile",
                missileStart,
                new ProjectileParams(other.transform.position, skill, other, this)
            );
            MonoSingleton<SoundManager>.Instance.PlaySingle("Fire Spell 02");

            UpdateStateIfFinished();
        }
        /// <summary>
        /// Runs when a fireball hits this hero: a fixed 4 spell damage, a camera shake and a burn.
        /// </summary>
        public override void OnFireballTargetHit(Skill skill)
        {
            float damage = 4.0f;
            DealSpellDamange((int)(damage));
            MonoSingleton<SoundManager>.Instance.PlaySingle("Fire Spell 18");
            CombatController.Instance.CameraShake();
            SetBurned();
            UpdateStateIfFinished();
        }
        /// <summary>
        /// A repeat burn adds 4 turns to the existing buff. A new burn is bound to this unit and
        /// started with PreApply rather than Apply.
        /// </summary>
        public override void SetBurned()
        {
            MarkAsBurned();
            BurnBuff bruning = new BurnBuff(4, 2);
            Buff buff = bruning.Clone();
            Buff existingBuff = FindBuffOfType<BurnBuff>();

            if (existingBuff != null)
            {
                existingBuff.Duration += 4;
            }
            else
            {
                Buffs.Add(buff);
                (buff as BurnBuff).Unit = this;
                (buff as BurnBuff).PreApply(this);
            }
            CombatController.Instance.Log(MsgAppliedStatus(this, "Burned"));
            OnUnitBuffsUpdated(this, new EventArgs());
        }
        #endregion
        #endregion
        #region Summon Skills
        #region Animal Companion
        /// <summary>
        /// Instantiate copies the bear data, so the resilient_companion bonus of +4 to max damage,
        /// offence, defence and stamina changes only this summon, not the shared asset. isMoving
        /// covers the half second after spawning.
        /// </summary>
        public IEnumerator AnimalCompanion(Cell targetCell)
        {
            isMoving = true;

            UnitData data = Instantiate(wildBearData);
            if (gm.character.HasSkill("resilient_companion"))
            {
                data.maxDamage += 4;
                data.offence += 4;
                data.defence += 4;
                data.stamina += 4;
            }

            CombatController.Instance.SpawnAlly(targetCell, data);
            CombatController.Instance.Log(MsgSummon(this, data));

            VFXManager.Instance.Play("Smoke", targetCell.transform.position);
            MonoSingleton<SoundManager>.Instance.PlaySingle("Bear");
            yield return new WaitForSeconds(.5f);

            isMoving = false;
        }
        #endregion
        /// <summary>
        /// The trap is placed at once, and no busy flag is set.
        /// </summary>
        public void SetupTrap(Skill skill, Cell targetCell)
        {
            if (isMoving) { return; }

            VFXManager.Instance.Play("Smoke", targetCell.transform.position);
            CombatController.Instance.SpawnTrapTerrain(targetCell, trapTerrain);
            MonoSingleton<SoundManager>.Instance.PlaySingle("Metal Hit Metal");
            UpdateStateIfFinished();
        }

        /// <summary>
        /// When a trap fires on the hero, this only writes a log line.
        /// </summary>
        public override void OnTrapTriggered(Cell cell)
        {
            CombatController.Instance.Log(MsgMitigatedTrap(this));
        }
        /// <summary>
        /// Spawns from the serialized asset directly, whereas AnimalCompanion copies it first.
        /// </summary>
        public IEnumerator RaiseTheFallen(Cell targetCell)
        {
            isMoving = true;

            CombatController.Instance.SpawnAlly(targetCell, undeadData);
            CombatController.Instance.Log(MsgSummon(this, undeadData));

            VFXManager.Instance.Play("Smoke", targetCell.transform.position);
            MonoSingleton<SoundManager>.Instance.PlaySingle("Zombie Death_04");
            yield return new WaitForSeconds(.5f);

            isMoving = false;
        }
        public IEnumerator WaterSpirit(Cell targetCell)
        {
            isMoving = true;

            CombatController.Instance.SpawnAlly(targetCell, waterSpiritData);
            CombatController.Instance.Log(MsgSummon(this, waterSpiritData));

            VFXManager.Instance.Play("LiquidExplosionWater", targetCell.transform.position, this);
            MonoSingleton<SoundManager>.Instance.PlaySingle("Explosion Water");
            yield return new WaitForSeconds(.5f);

            isMoving = false;
        }
        #region Mark as pray
        /// <summary>
        /// The target's SetPray applies the mark, with the hero passed as the marker.
        /// </summary>
        public void MarkAsPrey(Skill skill, Unit other)
        {
            if (isMoving) { return; }

            VFXManager.Instance.Play("Circle", other.GetComponent<CombatUnit>());
            MonoSingleton<SoundManager>.Instance.PlaySingle("Mark as Prey");
            other.GetComponent<CombatUnit>().SetPray(this, skill);
        }
        #endregion
        #region Illusion
        /// <summary>
        /// Picks the array by the gender string and uses the entry whose id equals illusion_ plus
        /// the profession, with the last match winning. The copy then takes the hero's current
        /// attack cost, damage, range, factors, action totals, head position and portrait, so the
        /// illusion mirrors the hero at cast time.
        /// </summary>
        public IEnumerator Illusion(Cell targetCell)
        {
            isMoving = true;

            UnitData[] illusions = illusionFemale;
            if (gm.character.gender.ToString().Equals("male"))
            {
                illusions = illusionMale;
            }

            UnitData illusionData = null;
            string illusionID = $"illusion_{gm.character.profession.ToString()}";
            foreach (var data in illusions)
            {
                if (illusionID.Equals(data.id))
                {
                    illusionData = data;
                }
            }

            UnitData instance = Instantiate(illusionData);
            // The unarmed attack data is copied as well, so SetAttackData below rewrites only this
            // summon's copy.
            instance.basicAttackData = Instantiate(unarmedAttackData);

            Weapon equippedWeapon = inventoryController.inventory.GetEquippedWeapon();

            var icon = instance.basicAttackData.icon;

            if (equippedWeapon != null)
            {
                if (!IsUnitRanged())
                {
                    icon = meleeWeaponIcon;
                }
                else
                {
                    icon = rangeAttackIcon;
                }
            }

            if (equippedWeapon != null)
            {
                instance.basicAttackData.SetAttackData(
                equippedWeapon.name + " Attack",
                equippedWeapon.desc,
                icon,
                equippedWeapon.animationID,
                equippedWeapon.rangeType,
                equippedWeapon.sound
            );
            }

            instance.attackAPCost = AttackAPCost;
            instance.minDamage = (int)GetMinDamageFactor();
            instance.maxDamage = (int)GetMaxDamageFactor();
            instance.range = AttackRange;
            instance.offence = GetAttackFactor();
            instance.defence = GetDefenceFactor();
            instance.movementPoints = TotalActionPoints;
            instance.actionPoints = TotalActionPoints;
            instance.headPosition = HeadPosition;
            instance.avatar = GetPlayerAvatar();

            CombatController.Instance.SpawnAlly(targetCell, instance);
            CombatController.Instance.Log(MsgSummon(this, instance));

            VFXManager.Instance.Play("Smoke", targetCell.transform.position);
            MonoSingleton<SoundManager>.Instance.PlaySingle("Illusion");
            yield return new WaitForSeconds(.5f);

            isMoving = false;
        }
        #endregion
        #region Enchanting Preformance
        /// <summary>
        /// Waits 2 seconds for the performance effect, then buffs each non-null target.
        /// </summary>
        public IEnumerator EnchantingPerformance(Skill skill, List<Unit> targets)
        {
            isMoving = true;
            VFXManager.Instance.Play("MusicalNotes", this);
            MonoSingleton<SoundManager>.Instance.PlaySingle("Harp");
            yield return new WaitForSeconds(2);
            foreach (Unit other in targets)
            {
                if (other != null)
                {
                    other.GetComponent<CombatUnit>().SetEnchantingPerformanceBuff(skill);
                }

            }
            MonoSingleton<SoundManager>.Instance.PlaySingle("Harp Buff Defense");
            isMoving = false;
            UpdateStateIfFinished();
        }
        #endregion
        #region Sonic Boom
        /// <summary>
        /// Charges for 2 seconds, then hits the targets 0.1 seconds apart with the full max damage
        /// each. Range(0, 99) values 0..70, which is 71 of 99, daze a target before its damage
        /// lands.
        /// </summary>
        public IEnumerator SonicBoom(Skill skill, List<Unit> targets)
        {
            if (isMoving) { yield return null; }
            isMoving = true;

            VFXManager.Instance.Play("MagicCharge", transform.position, GetComponent<CombatUnit>());
            MonoSingleton<SoundManager>.Instance.PlaySingle("Arcane Spell 09");

            yield return new WaitForSeconds(2);

            VFXManager.Instance.Play("Nova", transform.position, GetComponent<CombatUnit>());
            Shake(transform.position + new UnityEngine.Vector3(2.0f, 0, 0), .15f, 4, 0.1f);
            int damage = (int)GetMaxDamageFactor();

            foreach (Unit other in targets)
            {
                other.MarkAsDefending(other);
                other.GetComponent<CombatUnit>().Shake(transform.position, .15f, 4, 0.1f);
                yield return new WaitForSeconds(.1f);
                if (UnityEngine.Random.Range(0, 99) <= 70)
                {
                    other.GetComponent<CombatUnit>().SetDazed(skill);
                }
                other.GetComponent<CombatUnit>().DealSpellDamange(damage);

            }
            isMoving = false;

            UpdateStateIfFinished();
        }
        #endregion
        #region EveryoneIsACritic
        /// <summary>
        /// Uses the same timing as EnchantingPerformance, but each non-null target is shaken and
        /// given the critic debuff.
        /// </summary>
        public IEnumerator EveryoneIsACritic(Skill skill, List<Unit> targets)
        {
            isMoving = true;
            VFXManager.Instance.Play("MusicalNotesBad", this);
            MonoSingleton<SoundManager>.Instance.PlaySingle("Chaotic Harp Play");
            yield return new WaitForSeconds(2);
            foreach (Unit other in targets)
            {
                if (other != null)
                {
                    other.GetComponent<CombatUnit>().Shake(transform.position, .15f, 4, 0.1f);
                    other.GetComponent<CombatUnit>().SetEveryoneIsACriticBuff(skill);
                }

            }
            isMoving = false;

            UpdateStateIfFinished();
        }
        #endregion
        #endregion
    }
}
