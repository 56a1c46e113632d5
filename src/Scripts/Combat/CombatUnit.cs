/*
 * Gives a grid unit its combat behaviour: stats, turn-end cooldowns, buff ticking, attack
 * resolution, spell damage, skill dispatch, status effects, highlight visuals and coloured
 * combat-log text. A melee attack runs Attack on the attacker and then Defend on the target.
 * Defend rolls the dice, decides hit or miss and critical, and calls DealAttackDamage, which runs
 * CalculateDamage and ReduceHitPoints. A ranged attack reaches Defend later through OnArrowHit.
 * Shared state is the Buffs list, the two skill lists, the isMoving flag that blocks new actions,
 * and one StringBuilder reused by every Msg method. SetInitialStats must run before any skill or
 * turn-end code, because it creates the skill lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Serialization;
using LorroRa.Helpers;
using LorroRa.Story.Combat;

namespace LorroRa
{
    public class CombatUnit : Unit
    {
        /// <summary>
        /// Raised only by OnUnitDamaged; nothing else in this class invokes it.
        /// </summary>
        public event EventHandler UnitDamaged;
        /// <summary>
        /// Null until SetInitialStats. CastSkill adds one entry per cast, OnTurnEnd counts entries
        /// down and removes them, and IsSkillInCooldown matches entries by skill id.
        /// </summary>
        public List<CastedSkill> SkillsInCooldown { get; private set; }
        /// <summary>
        /// Holds at most one entry per skill id with charges above zero. CastSkill adds it on the
        /// first cast and decrements charges on each cast after that.
        /// </summary>
        public List<CastedSkill> SkillsWithCharges { get; private set; }
        /// <summary>
        /// Shared by every Msg method. Each one clears it, appends its text and returns ToString,
        /// so a Msg method must never call another Msg method part way through building.
        /// </summary>
        protected StringBuilder sb = new StringBuilder();
        public string Label;
        /// <summary>
        /// MinDamage and MaxDamage are the inclusive base damage range used by CalculateDamage,
        /// unless spirit combat replaces them (see GetMinDamageFactor).
        /// </summary>
        public int MinDamage;
        public int MaxDamage;
        /// <summary>
        /// Attack subtracts this from both ActionPoints and MovementPoints. IsUnitAttackable
        /// refuses an attack while ActionPoints is below it.
        /// </summary>
        public int AttackAPCost;
        /// <summary>
        /// Used by Defend on the attacking unit. A roll from 0 to 98 that is at or below this value
        /// is a critical. For example, 10 succeeds on 11 of the 99 possible rolls.
        /// </summary>
        public int CritHitChance;
        /// <summary>
        /// Checked by DealAttackDamage against a roll from 0 to 98 and only when above zero. For
        /// example, 20 blocks on 21 of the 99 possible rolls.
        /// </summary>
        public int ChanceToBlock;
        public Color UnitColor;
        public Sprite Avatar;
        public Sprite Figure;
        public Sprite Highlighted;
        public Vector3 HeadPosition;
        public string DeathAnimationID;
        public string Description;
        /// <summary>
        /// The attribute keeps values that were serialized under the field's former name.
        /// PlayMeleeHitSound reads the audio id from this field.
        /// </summary>
        [FormerlySerializedAs("basicAttackData")] public AttackData unarmedAttackData;

        /// <summary>
        /// Hex tint states: default, selected and attackable.
        /// </summary>
        public HexHighlighter hexHighlighter;
        /// <summary>
        /// Provides the unit-level effects used below: highlight, colour tint, glow, jerk, tremor
        /// and the opportunity and flee VFX.
        /// </summary>
        public UnitHighlighter unitHighlighter;

        /// <summary>
        /// Source for the basic defend, disengage, use-item and swap-weapons skills, looked up by
        /// string id.
        /// </summary>
        [SerializeField] private SkillList skillList;

        /// <summary>
        /// Sets each current value and its total from the same argument, so points and speed start
        /// full. HitPoints and TotalHitPoints come from separate arguments, so a unit can start
        /// wounded. The method also creates both skill lists, which OnTurnEnd, CastSkill and
        /// IsSkillInCooldown use.
        /// </summary>
        public void SetInitialStats(int stamina, int max_stamina, int attackRange, int offence, int defence, int minDamage, int maxDamage, int critHitChance, int chanceToBlock, int movementPoints, int actionPoints, int attackAPCost, int movementSpeed, Color color, string label, Sprite avatar)
        {
            HitPoints = stamina;
            TotalHitPoints = max_stamina;
            AttackRange = attackRange;
            AttackFactor = offence;
            DefenceFactor = defence;
            MinDamage = minDamage;
            MaxDamage = maxDamage;
            CritHitChance = critHitChance;
            ChanceToBlock = chanceToBlock;
            MovementPoints = movementPoints;
            TotalMovementPoints = movementPoints;
            ActionPoints = actionPoints;
            TotalActionPoints = actionPoints;
            AttackAPCost = attackAPCost;
            MovementSpeed = movementSpeed;
            TotalMovementSpeed = movementSpeed;
            UnitColor = color;
            Label = label;
            Avatar = avatar;
            SkillsInCooldown = new List<CastedSkill>();
            SkillsWithCharges = new List<CastedSkill>();
        }

        /// <summary>
        /// Walks the list backwards so RemoveAt never skips the next entry. For example, a skill
        /// cast with cooldown 2 drops to 1 at the first turn end and is removed at the second.
        /// </summary>
        public override void OnTurnEnd()
        {
            for (var i = SkillsInCooldown.Count - 1; i >= 0 ; i--)
            {
                SkillsInCooldown[i].Cooldown--;
                if (SkillsInCooldown[i].Cooldown <= 0)
                {
                    SkillsInCooldown.RemoveAt(i);
                }
            }
            base.OnTurnEnd();
        }

        /// <summary>
        /// The order decides which effects fire. A bleed with Duration 1 still applies this turn
        /// before it is removed. Any other over-time buff with Duration 1 is undone and removed in
        /// step 2 before step 3 could apply it. Only buffs that reach exactly 0 are removed.
        /// </summary>
        public override void ManageBuffs()
        {
            // 1. first do all the bleeding effects
            Buffs.FindAll(b => b.IsOverTime && b is BleedBuff)
            .ForEach(b => { b.Apply(this); });

            // 2. then remove all the elapsed effects
           Buffs.ForEach(b => { b.Duration--; });
           // Undo runs before RemoveAll, so each expiring buff reverts its changes to the unit
           // before it leaves the list.
           Buffs.FindAll(b => b.Duration == 0)
           .ForEach(b => { b.Undo(this); });
           Buffs.RemoveAll(b => b.Duration == 0);

            // 3. do all effects not bleeding related now
            Buffs.FindAll(b => b.IsOverTime && !(b is BleedBuff))
            .ForEach(b => { b.Apply(this); });
            // Raised once, after all three steps, so listeners see the final buff list.
            OnUnitBuffsUpdated(this, new EventArgs());
            
            // Child VFX durations count down in step with the buffs. Only a view that reaches
            // exactly 0 is destroyed. One that starts at 0 goes to -1 and is never destroyed by
            // this loop.
            foreach (var vfx in GetComponentsInChildren<VFXParticlesView>())
            {
                vfx.duration--;
                if (vfx.duration == 0f)
                {
                    Destroy(vfx.transform.gameObject, 0.01f);
                }
            }
        }

        /// <summary>
        /// The side is taken from the player whose turn it is, not from this unit's PlayerNumber,
        /// and any unit on that side is refused. Range is measured from sourceCell, which may be a
        /// cell the unit is not on yet. Example: AttackRange 1, ActionPoints 2 and AttackAPCost 2
        /// make a target one cell away attackable.
        /// </summary>
        public override bool IsUnitAttackable(Unit other, Cell sourceCell)
        {
            var combatScene = CombatController.Instance;
            var players = new List<int>();
            if (combatScene.HumanPlayers.Contains(combatScene.CellGrid.CurrentPlayerNumber))
            {
                players = combatScene.HumanPlayers;
            }
            else
            {
                players = combatScene.AIPlayers;
            }

            if (players.Contains(other.PlayerNumber))
            {
                return false;
            }

            if (sourceCell.GetDistance(other.Cell) <= AttackRange && ActionPoints >= AttackAPCost)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Every CombatUnit subscribes to the one shared skill bar. OnSkillSlotClicked and
        /// OnNormalAttackClicked each filter out units that are not acting. The position is pushed
        /// one unit along z.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            transform.position = transform.position + new Vector3(0f, 0f, -1);
            CombatController.Instance.skillBar.OnSkillClick += OnSkillSlotClicked;
            CombatController.Instance.skillBar.OnNormalAttack += OnNormalAttackClicked;
        }

        /// <summary>
        /// Removes the handlers that Initialize added, so a disabled unit no longer receives
        /// skill-bar clicks.
        /// </summary>
        void OnDisable()
        {
            CombatController.Instance.skillBar.OnSkillClick -= OnSkillSlotClicked;
            CombatController.Instance.skillBar.OnNormalAttack -= OnNormalAttackClicked;
        }

        protected virtual void Start()
        {
            hexHighlighter.SetDefault();
        }

        /// <summary>
        /// Returns null in this class; overriding types supply a basic attack.
        /// </summary>
        public virtual Skill GetBasicAttack()
        {
            return null;
        }

        /// <summary>
        /// The four lookups below depend on skillList having entries with these exact ids.
        /// </summary>
        public virtual Skill GetBasicDefend()
        {
            return skillList.FindSkillByID("defend");
        }

        public virtual Skill GetBasicDisengage()
        {
            return skillList.FindSkillByID("disengage");
        }

        public virtual Skill GetBasicUseItem()
        {
            return skillList.FindSkillByID("use_item");
        }

        public virtual Skill GetBasicSwapWeapons()
        {
            return skillList.FindSkillByID("swap_weapons");
        }

        /// <summary>
        /// Keeps cells that pass IsCellMovableTo and lie inside an inclusive distance band from the
        /// unit's current Cell. When hasModifiers is false, cells that have a modifier are also
        /// dropped. Example: minRange 2 and maxRange 3 drop the adjacent ring.
        /// </summary>
        public List<Cell> GetCellsWithinAttackRange(int minRange, int maxRange, bool hasModifiers = true)
        {
            var cells = new List<Cell>();
            foreach (Cell cell in CombatController.Instance.CellGrid.Cells)
            {
                if (IsCellMovableTo(cell))
                {
                    if (hasModifiers || !cell.HasModifier)
                    {
                        if (minRange <= Cell.GetDistance(cell) && Cell.GetDistance(cell) <= maxRange)
                        {
                            cells.Add(cell);
                        }
                    }
                }
            }

            return cells;
        }

        /// <summary>
        /// An inclusive band measured from sourceCell rather than the unit's own cell. Example:
        /// with range 1 to 1, only adjacent targets pass.
        /// </summary>
        public bool IsUnitWithinSkillRange(Unit other, Cell sourceCell, int minRange, int maxRange)
        {
            if (minRange <= sourceCell.GetDistance(other.Cell) && sourceCell.GetDistance(other.Cell) <= maxRange)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// All units receive the bar's click, so only the unit the grid marks as current forwards
        /// it.
        /// </summary>
        public virtual void OnSkillSlotClicked(Skill skill)
        {
            if (CombatController.Instance.CellGrid.CurrentUnit != this)
            {
                return;
            }

            OnSkillClicked(this, new SkillEventArgs(skill));
        }

        /// <summary>
        /// Filters by player number, so every unit of the current player runs this. OnMouseDown
        /// uses this class's override, so while a joystick is active the base click handling is
        /// skipped before OnAttackClicked fires.
        /// </summary>
        public void OnNormalAttackClicked()
        {
            if (CombatController.Instance.CellGrid.CurrentPlayerNumber != PlayerNumber)
            {
                return;
            }

            OnMouseDown();
            OnAttackClicked(this, new EventArgs());
        }

        #region Movement
        /// <summary>
        /// The this == null check uses Unity's overloaded equality, which is true for a destroyed
        /// object. With no attackers the move starts at once; otherwise the opportunity attacks
        /// play first.
        /// </summary>
        public void AttemptMove(Cell destinationCell, List<Cell> path, List<CombatUnit> attackers)
        {
            if (this == null)
            {
                return;
            }
            
            if (isMoving)
            {
                return;
            }

            if (attackers == null || attackers.Count == 0)
            {
                Move(destinationCell, path);
                return;
            }

            StartCoroutine(MoveDelayed(destinationCell, path, attackers));
        }

        /// <summary>
        /// Each attacker strikes in list order with 0.5 s between strikes, so three attackers delay
        /// the move by 1.5 s. The move happens only if this unit still exists afterwards, since an
        /// attack may have destroyed it.
        /// </summary>
        IEnumerator MoveDelayed(Cell destinationCell, List<Cell> path, List<CombatUnit> attackers)
        {
            foreach (var attacker in attackers)
            {
                attacker.OpportunityAttack(this);
                yield return new WaitForSeconds(0.5f);
            }

            if (this != null)
            {
                Move(destinationCell, path);
            }
        }

        /// <summary>
        /// Skips every check that Attack makes and spends no points. The target's Defend runs even
        /// when MarkAsAttacking skips its animation because this unit is already moving.
        /// </summary>
        public void OpportunityAttack(Unit other)
        {
            if (this == null)
            {
                return;
            }
            CombatController.Instance.Log(MsgOpporunityAttack(this));
            MarkAsAttacking(other);
            other.GetComponent<CombatUnit>()
                .Defend(this, GetAttackFactor());
        }

        /// <summary>
        /// The cost is taken from both pools. If ActionPoints reaches exactly 0, the unit is marked
        /// finished and its movement is zeroed. Example: 3 AP with cost 2 leaves 1 AP and the unit
        /// still active. A ranged unit only sets isMoving here, and the target's Defend comes later
        /// through OnArrowHit.
        /// </summary>
        public override void Attack(Unit other)
        {
            if (isMoving)
            {
                return;
            }

            if (ActionPoints == 0)
            {
                return;
            }

            if (!IsUnitAttackable(other, Cell))
            {
                return;
            }

            // MarkAsAttacking starts AttackAnimation, which sets isMoving at once and clears it
            // after 0.5 s, blocking further actions meanwhile.
            MarkAsAttacking(other);
            ActionPoints -= AttackAPCost;
            MovementPoints -= AttackAPCost;
            OnActionPointsUpdated(this, new ActionPointsEventArgs(this));

            if (ActionPoints == 0)
            {
                SetState(new UnitStateMarkedAsFinished(this));
                MovementPoints = 0;
            }

            if (IsUnitRanged())
            {
               isMoving = true;
            }
            else
            {
                other.GetComponent<CombatUnit>().Defend(this, GetAttackFactor());
            }            
        }

        /// <summary>
        /// Returns false in this class, so units count as melee unless an override says otherwise.
        /// </summary>
        public virtual bool IsUnitRanged()
        {
            return false;
        }

        public RangeType GetRangeType()
        {
            if (IsUnitRanged())
            {
                return RangeType.Ranged;
            }
            return RangeType.Melee;
        }

        /// <summary>
        /// Passes the target's DefenceFactor minus this unit's attack factor to the dice helper. It
        /// only reports the chance and does not resolve an attack.
        /// </summary>
        public float CalculateHitChance(Unit other)
        {
            float hitChance = DiceProbabilityHelper.ChanceToHitAbove(other.DefenceFactor - GetAttackFactor());
            return hitChance;
        }

        /// <summary>
        /// Called on the defender. The AttackFactor parameter hides the inherited property, so the
        /// attacker's value is used while DefenceFactor is the defender's. Example: attack 5, roll
        /// 7, defence 10 gives 2; attack 3, roll 4, defence 9 is clamped to 0, a miss. Defend only
        /// tests the result against 0.
        /// </summary>
        public virtual int CalculateHitRate(Unit other, int AttackFactor, int roll)
        {
            var hitRate = Mathf.Clamp(AttackFactor + roll - DefenceFactor, 0, AttackFactor + roll);
            if (IsLightningBirdAttackingAnIllusionWithMetalArmour(other))
            {
                hitRate = 1;
            }
            return hitRate;
        }

        /// <summary>
        /// True only when all of these hold: the attacker is an EnemyUnit with enemyID
        /// "lightning_bird", this unit's Label lowercased equals "illusion", and the inventory
        /// reports metal armour equipped.
        /// </summary>
        private bool IsLightningBirdAttackingAnIllusionWithMetalArmour(Unit other)
        {
            var result = false;
            if (other is EnemyUnit && Label.ToLower().Equals("illusion") && InventoryController.Instance.HasMetalArmourEquipped() && (other as EnemyUnit).enemyID.Equals("lightning_bird"))
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Runs on the defender, with other as the attacker. The roll, hit rate and critical roll
        /// are all taken first, and the daze and critical rules may then override them. Damage is
        /// measured as the change in HitPoints, so a block or negated hit reports 0 to
        /// OnUnitAttacked. The destroyed event is raised here, not in DealAttackDamage.
        /// </summary>
        protected override void Defend(Unit other, int AttackFactor)
        {
            var combatScene = CombatController.Instance;
            MarkAsDefending(this);
            Shake(other.transform.position, 0.15f, 4, 0.1f);
            var isCritHitSuccessful = false;
            var damage = 0;
            // RollDice runs on this defender, so its Clarity adjustment depends on the defender's
            // buffs and type, not the attacker's.
            var roll = RollAttackDice(other);
            var hitRate = CalculateHitRate(other, AttackFactor, roll);
            var critHitRoll = UnityEngine.Random.Range(0, 99);

            // if attacked by a dazed enemy, 
            // one in two chance for the attack to miss
            if (other.FindBuffOfType<DazeBuff>() != null)
            {
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    // Forcing roll to 1 only affects the miss message; hitRate 0 is what makes the
                    // attack miss.
                    roll = 1;
                    hitRate = 0;
                }
            }

            // Roll a critical hit and if it is attributed,
            // do set minimun damage to 1
            if (critHitRoll <= (other as CombatUnit).CritHitChance)
            {
                // The critical is checked after the daze rule, so a critical turns a forced miss
                // back into a hit.
                isCritHitSuccessful = true;
                if (hitRate == 0)
                {
                    hitRate = 1;
                }
                combatScene.CameraShake();
            }

            if (hitRate == 0)
            {
                if (other.GetComponent<CombatUnit>().IsUnitMelee())
                {
                    SoundManager.Instance.PlaySingle("Miss");
                }
                // DefenceFactor - AttackFactor is the threshold MsgMissedAttack turns into the
                // roll that was needed.
                combatScene.Log(MsgMissedAttack(other, roll, DefenceFactor - AttackFactor));
            }
            else
            {
                if (other.GetComponent<CombatUnit>().IsUnitMelee())
                {
                    other.GetComponent<CombatUnit>().PlayMeleeHitSound();
                }
                var hitPointsBefore = HitPoints;
                DealAttackDamage(other, isCritHitSuccessful);
                damage = hitPointsBefore - HitPoints;
            }

            OnUnitAttacked(this, new AttackEventArgs(other, this, damage));
            if (HitPoints <= 0)
            {
                OnUnitDestroyed(this, new EventArgs());
            }
        }

        /// <summary>
        /// The attacker normally rolls two dice. A HeroUnit attacker rolls one when the gamebook
        /// reports either of the two listed conditions. RollDice may still add or remove a die for
        /// Clarity.
        /// </summary>
        protected virtual int RollAttackDice(Unit attacker)
        {
            int diceCount = 2;
            var gamebookMgr = GamebookManager.Instance;
            if (gamebookMgr.HasTyrnaiBane() || gamebookMgr.HasDizziness())
            {
                if (attacker is HeroUnit)
                {
                    diceCount = 1;
                }
            }
            return RollDice(diceCount);
        }

        /// <summary>
        /// Empty hook. DealAttackDamage calls it on the attacker after ApplyStatuses and before
        /// damage is calculated.
        /// </summary>
        protected virtual void OnAttackDamageDealt(Unit defender)
        {
        }

        /// <summary>
        /// Runs on the defender. Integer Random.Range excludes its upper bound, so +1 makes the
        /// base inclusive; a critical takes the maximum instead. The modifiers then apply in code
        /// order, and the order matters. Example: attacker range 2 to 6 with a critical gives 6;
        /// MarkPray adds (int)(0.5 × 6) = 3 for 9, and ColdBlooded adds 2 for 11.
        /// </summary>
        protected virtual int CalculateDamage(Unit attacker, bool isCriticalHit = false)
        {
            int damage = UnityEngine.Random.Range((int)attacker.GetComponent<CombatUnit>().GetMinDamageFactor(), (int)attacker.GetComponent<CombatUnit>().GetMaxDamageFactor() + 1);
            if (isCriticalHit)
            {
                damage = (int)attacker.GetComponent<CombatUnit>().GetMaxDamageFactor();
            }
            if (FindBuffOfType<MarkPrayBuff>() != null)
            {
                // The cast truncates, so 7 becomes 7 + 3 = 10.
                damage += (int)(0.5f * damage);
            }

            if (FindBuffOfType<ColdBloodedBuff>() != null)
            {
                damage += 2;
            }

            // Requires a HeroUnit attacker, but the weapon tested is the inventory's equipped
            // weapon and the name tested is this defender's Label.
            if (attacker as HeroUnit != null && IsHittingSpiderWithSpiderWeapon())
            {
                damage += 5;
            }

            if (attacker as HeroUnit != null && attacker.FindBuffOfType<ClarityBuff>() != null && CombatController.Instance.IsSpiritCombat())
            {
                damage += UnityEngine.Random.Range(1, 7);
            }

            // A Clarity defender in spirit combat against an enemy loses 1 to 6 damage, floored at
            // 0.
            if (attacker as EnemyUnit != null && FindBuffOfType<ClarityBuff>() != null && CombatController.Instance.IsSpiritCombat())
            {
                damage -= UnityEngine.Random.Range(1, 7);
                if (damage < 0)
                {
                    damage = 0;
                }
            }

            if (this is HeroUnit && GamebookManager.Instance.HasBloodThinning())
            {
                damage += 1;
            }
            if (this is HeroUnit && GamebookManager.Instance.HasCrazedVimCurse())
            {
                // Doubling comes after the +1, so a hero defender with both conditions taking a
                // base 4 receives (4 + 1) × 2 = 10.
                damage *= 2;
            }

            // A 5 or 6 on a die, a one-in-three chance, halves damage against this enemy with
            // truncation, so 9 becomes 4.
            if (this is EnemyUnit && (this as EnemyUnit).enemyID.Equals("rauchworm") && UnityEngine.Random.Range(1, 7) >= 5)
            {
                damage = (int)(0.5f * damage);
                CombatController.Instance.Log(MsgTangibilityReduction(this));
            }

            return damage;
        }

        protected virtual void DealAttackDamage(Unit attacker, bool isCriticalHit = false)
        {
            if (isCriticalHit)
            {
                CombatController.Instance.Log(MsgCriticalHit(attacker));
                VFXManager.Instance.Play("BloodExplosion", this, 0, 0);
            }

            // Eternal Vigor effect makes hero immune for two turn once hit.
            var gamebookMgr = GamebookManager.Instance;
            if (this is HeroUnit && gamebookMgr.HasEternalVigor())
            {
                CombatController.Instance.Log("Damage negated!");
                return;
            }

            // Golden weapon
            if (this is EnemyUnit && (this as EnemyUnit).enemyID.Equals("spectral_warrior") && !gamebookMgr.HasGoldenWeapon())
            {
                CombatController.Instance.Log("Damage negated!");
                return;
            }

            if (UnityEngine.Random.Range(0, 99) <= ChanceToBlock && ChanceToBlock > 0)
            {
                CombatController.Instance.Log(MsgBlocked(this));
            }
            else
            {
                var buff = FindBuffOfType<ObfuscationBuff>();
                if (buff != null)
                {
                    RemoveBuff(buff);
                    CombatController.Instance.Log("Damage negated!");
                    return;
                }

                (attacker as CombatUnit).ApplyStatuses(this);
                (attacker as CombatUnit).OnAttackDamageDealt(this);
                // Damage is calculated only after the attacker's statuses are applied, so a status
                // such as ColdBloodedBuff applied here already counts in CalculateDamage.
                int damage = CalculateDamage(attacker, isCriticalHit);
                ReduceHitPoints(damage);
                CombatController.Instance.Log(MsgDamaged(this, damage));
            }

        }

        /// <summary>
        /// True only with the spider_slayer_club equipped and a target whose lowercased Label
        /// contains "spider" or equals "tsuchigumo".
        /// </summary>
        private bool IsHittingSpiderWithSpiderWeapon()
        {
            var weapon = InventoryController.Instance.inventory.GetEquippedWeapon();
            if (weapon != null && weapon.id.Equals("spider_slayer_club"))
            {
                if (Label.ToLower().Contains("spider") || Label.ToLower().Equals("tsuchigumo"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// These getters return the raw fields; overrides can change them, and combat code reads
        /// attack through GetAttackFactor.
        /// </summary>
        public virtual int GetAttackAPCost()
        {
            return AttackAPCost;
        }

        public virtual int GetAttackFactor()
        {
            return AttackFactor;
        }

        public virtual int GetDefenceFactor()
        {
            return DefenceFactor;
        }

        /// <summary>
        /// Returns (attack + 2 - defender defence), clamped to 1 to 100, and 0 when there is no
        /// defender. Example: attack 6 and defence 5 give 3.
        /// </summary>
        public float GetMinDamageSpiritual(CombatUnit defender)
        {
            if (defender == null)
            {
                return 0f;
            }
            return Mathf.Clamp(GetAttackFactor() + 2 - defender.GetDefenceFactor(), 1, 100);
        }

        /// <summary>
        /// Same formula with +12 instead of +2. Example: attack 6 and defence 5 give 13, so the
        /// spiritual range is 3 to 13.
        /// </summary>
        public float GetMaxDamageSpiritual(CombatUnit defender)
        {
            if (defender == null)
            {
                return 0f;
            }
            return Mathf.Clamp(GetAttackFactor() + 12 - defender.GetDefenceFactor(), 1, 100);
        }

        /// <summary>
        /// Uses MinDamage unless spirit combat is active and the controller finds a defender for
        /// this unit. In that case the spiritual minimum replaces it.
        /// </summary>
        public virtual float GetMinDamageFactor()
        {
            int minDamage = MinDamage;
            if (CombatController.Instance.IsSpiritCombat())
            {
                var defender = CombatController.Instance.GetDefenderUnit(this);
                if (defender != null)
                {
                    minDamage = (int)GetMinDamageSpiritual(defender);
                }
            }
            return minDamage;
        }

        /// <summary>
        /// Mirrors GetMinDamageFactor for the upper bound; CalculateDamage also uses this value for
        /// critical hits.
        /// </summary>
        public virtual float GetMaxDamageFactor()
        {
            int maxDamage = MaxDamage;
            if (CombatController.Instance.IsSpiritCombat())
            {
                var defender = CombatController.Instance.GetDefenderUnit(this);
                if (defender != null)
                {
                    maxDamage = (int)GetMaxDamageSpiritual(defender);
                }
            }
            return maxDamage;
        }

        /// <summary>
        /// Empty hook. DealAttackDamage calls it on the attacker with the defender, just before
        /// damage is calculated.
        /// </summary>
        public virtual void ApplyStatuses(Unit defender)
        {
        }

        public virtual void PlayMeleeHitSound()
        {
            SoundManager.Instance.PlaySingle(unarmedAttackData.audioID);
        }

        /// <summary>
        /// Runs on the target when a ranged hit lands. The 0.02 s wait defers Defend to a later
        /// frame, using the attacker's current attack factor.
        /// </summary>
        public void OnArrowHit(Unit other)
        {
            StartCoroutine(RangedDefend(other));
        }

        IEnumerator RangedDefend(Unit other)
        {
            yield return new WaitForSeconds(0.02f);
            Defend(other, other.GetComponent<CombatUnit>().GetAttackFactor());
        }
        #endregion

        public void DealSpellDamange(int Damage)
        {
            if (Damage == 0)
            {
                Damage = 1; // minimum damage is 1 no matter what.
            }
            
            var buff = FindBuffOfType<ObfuscationBuff>();
            if (buff != null)
            {
                RemoveBuff(buff);
                CombatController.Instance.Log("Damage negated!");
                return;
            }

            // Eternal Vigor effect makes hero immune for two turn once hit.
            var gamebookMgr = GamebookManager.Instance;
            if (this is HeroUnit && gamebookMgr.HasEternalVigor())
            {
                CombatController.Instance.Log("Damage negated!");
                return;
            }

            // Golden weapon
            if (this is EnemyUnit && (this as EnemyUnit).enemyID.Equals("spectral_warrior") && !gamebookMgr.HasGoldenWeapon())
            {
                CombatController.Instance.Log("Damage negated!");
                return;
            }

            if (FindBuffOfType<ColdBloodedBuff>() != null)
            {
                Damage++;
            }

            if (this is HeroUnit && gamebookMgr.HasCrazedVimCurse())
            {
                Damage *= 2;
            }

            ReduceHitPoints(Damage);
            // The destroyed event is raised before the damage line is logged.
            if (HitPoints <= 0)
            {
                OnUnitDestroyed(this, new EventArgs());
            }
            CombatController.Instance.Log(MsgDamaged(this, Damage));
        }

        /// <summary>
        /// The exact inverse of IsUnitRanged, so overriding IsUnitRanged also changes this.
        /// </summary>
        public bool IsUnitMelee()
        {
            return !IsUnitRanged();
        }

        /// <summary>
        /// Moves the unit without spending points or raising the moved event. The destination is
        /// marked taken before the animation starts, so the cell is reserved at once.
        /// </summary>
        public void Shift(Cell destinationCell, List<Cell> path)
        {
            Cell = destinationCell;
            destinationCell.IsTaken = true;
            StartCoroutine(MovementAnimation(path, destinationCell));
        }

        /// <summary>
        /// All buffs are undone before base destruction runs, so no buff effect stays on the unit.
        /// </summary>
        protected override void OnDestroyed()
        {
            RemoveAllBuffs();
            base.OnDestroyed();
        }

        #region skillsAbilityFunctions
        /// <summary>
        /// Each buff's Undo runs before Clear, and listeners get a single update afterwards.
        /// </summary>
        public virtual void RemoveAllBuffs()
        {
            Buffs.ForEach(b => {
                b.Undo(this);
            });

            Buffs.Clear();
            OnUnitBuffsUpdated(this, new EventArgs());
        }

        /// <summary>
        /// Only a HeroUnit can summon; other units return without spending anything. The cost is
        /// paid even when the id matches no branch. UpdateStateIfFinished runs at once, before the
        /// summon coroutines finish.
        /// </summary>
        public void SummonUnit(Skill skill, Cell targetCell)
        {
            var hero = GetComponent<HeroUnit>();
            if (hero == null)
            {
                return;
            }

            CastSkill(skill);
            if (skill.id.Equals("animal_companion"))
            {
                hero.StartCoroutine(hero.AnimalCompanion(targetCell));
            }
            else if (skill.id.Equals("illusory_clone"))
            {
                hero.StartCoroutine(hero.Illusion(targetCell));
            }
            else if (skill.id.Equals("raise_the_fallen"))
            {
                hero.StartCoroutine(hero.RaiseTheFallen(targetCell));
            }
            else if (skill.id.Equals("water_spirit"))
            {
                hero.StartCoroutine(hero.WaterSpirit(targetCell));
            }


            UpdateStateIfFinished();
        }

        /// <summary>
        /// Adds a new DefenceBuff with factor 2 on every cast, with no merging. DefenceAnimation
        /// calls UpdateStateIfFinished after its 0.5 s delay.
        /// </summary>
        public virtual void DefensiveStance(Skill skill)
        {
            var effect = new DefenceBuff(skill.duration, 2);
            var buff = effect.Clone();
            Buffs.Add(buff);
            buff.Apply(this);
            OnUnitBuffsUpdated(this, new EventArgs());
            StartCoroutine(DefenceAnimation());
        }

        /// <summary>
        /// Adds a DisengageBuff on every cast and sets the inherited isDisengaged flag.
        /// </summary>
        public void Disengage(Skill skill)
        {
            var effect = new DisengageBuff(skill.duration);
            var buff = effect.Clone();
            Buffs.Add(buff);
            buff.Apply(this);
            OnUnitBuffsUpdated(this, new EventArgs());
            VFXManager.Instance.Play("Disengage", this);
            isDisengaged = true;
        }

        /// <summary>
        /// Shift updates Cell to knockbackCell before OnUnitMoved is raised, so Cell already holds
        /// the new position when the event is built. The stun merges with any existing stun.
        /// </summary>
        public void KnockbackAndStun(Unit other, Cell knockbackCell, int duration)
        {
            MarkAsDefending(this);
            Shift(knockbackCell, new List<Cell>() { knockbackCell });
            SetStunBuff(duration);
            OnUnitMoved(this, new MovementEventArgs(Cell, knockbackCell, new List<Cell>() { knockbackCell }));
            UpdateStateIfFinished();
        }

        /// <summary>
        /// True while any StunBuff remains in Buffs; ManageBuffs removes the buff when its duration
        /// runs out.
        /// </summary>
        public virtual bool IsStunned()
        {
            var buff = FindBuffOfType<StunBuff>();
            if (buff != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A one-cell shift with no stun, no event and no state update.
        /// </summary>
        public void Knockback(Unit other, Cell knockbackCell)
        {
            Shift(knockbackCell, new List<Cell>() { knockbackCell });
        }

        public virtual void RemoveBuff(Buff buff)
        {
            Buffs.FindAll(b => b == buff).ForEach(b => { b.Undo(this); });
            Buffs.RemoveAll(b => b == buff);

            if (buff is ObfuscationBuff)
            {
                RemoveVfx(ObfuscationBuff.OBFUSCATION_BUFF_VFX_ID);
            }

            OnUnitBuffsUpdated(this, new EventArgs());
        }

        /// <summary>
        /// Destroys every child particle view whose id matches, after a 0.01 s delay.
        /// </summary>
        public virtual void RemoveVfx(string id)
        {
            foreach (var vfx in GetComponentsInChildren<VFXParticlesView>())
            {
                if (vfx.id.Equals(id))
                {
                    Destroy(vfx.transform.gameObject, 0.01f);
                }
            }
        }

        /// <summary>
        /// When a DamageBuff already exists, the new one is discarded and its duration and factor
        /// are added to the existing one. Example: duration 2 and factor 3, then a cast of 2 and
        /// +2, gives duration 4 and factor 5. Apply runs only for a new buff.
        /// </summary>
        public virtual void SetDamageBuff(Skill skill, int damageIncrease)
        {
            var effect = new DamageBuff(this, skill.duration, damageIncrease);
            var buff = effect.Clone();
            Buff sameTypeOfBuff = FindBuffOfType<DamageBuff>();
            if (sameTypeOfBuff != null)
            {
                sameTypeOfBuff.Duration += skill.duration;
                (sameTypeOfBuff as DamageBuff).Factor += damageIncrease;
            }
            else
            {
                Buffs.Add(buff);
                buff.Apply(this);
            }
            OnUnitBuffsUpdated(this, new EventArgs());
        }

        /// <summary>
        /// Does nothing in this class; it exists for overrides.
        /// </summary>
        public virtual void SetHeatPenaltiesBuff(int factor)
        {
            return;
        }

        /// <summary>
        /// Follows the merge pattern used by most Set methods: an existing buff of the same type
        /// only gains duration, and only a new buff is added and applied. The visual follows the
        /// same rule, so the Stunned VFX counts down with the buff in ManageBuffs.
        /// </summary>
        public virtual void SetStunBuff(int duration)
        {
            var effect = new StunBuff(duration);
            var buff = effect.Clone();

            Buff sameTypeOfBuff = FindBuffOfType<StunBuff>();
            if (sameTypeOfBuff != null)
            {
                sameTypeOfBuff.Duration += duration;
            }
            else
            {
                Buffs.Add(buff);
                buff.Apply(this);
            }

            OnUnitBuffsUpdated(this, new EventArgs());
            CombatController.Instance.Log(MsgAppliedStatus(this, "Stunned"));
            if (sameTypeOfBuff != null)
            {
                IncreaseExistingBuffDuration("Stunned", duration);
            }
            else
            {
                VFXManager.Instance.Play("Stunned", transform.position, GetComponent<CombatUnit>(), duration);
            }
        }
        /// <summary>
        /// Adds the duration to every child VFX with a matching id, keeping them in step with a
        /// merged buff.
        /// </summary>
        protected void IncreaseExistingBuffDuration(string id, int duration)
        {
            foreach (var vfx in GetComponentsInChildren<VFXParticlesView>())
            {
                if (vfx.id == id)
                {
                    vfx.duration += duration;
                }
            }
        }

        /// <summary>
        /// Damage is half of the gamebook character's maxDamage, truncated, so 7 gives 3.
        /// UpdateStateIfFinished runs on the unit that was hit.
        /// </summary>
        public void OnIceBoltTargetHit(Skill skill)
        {
            float damage = 0.5f * GamebookManager.Instance.character.maxDamage.Value;
            DealSpellDamange((int)damage);
            SoundManager.Instance.PlaySingle("Ice Blast");
            this.SetFrostBite();
            UpdateStateIfFinished();
        }

        /// <summary>
        /// Deals the gamebook character's full maxDamage through DealSpellDamange, then applies
        /// Burned to this unit.
        /// </summary>
        public virtual void OnFireballTargetHit(Skill skill)
        {
            float damage = GamebookManager.Instance.character.maxDamage.Value;
            DealSpellDamange((int)damage);
            SoundManager.Instance.PlaySingle("Fire Spell 18");
            CombatController.Instance.CameraShake();
            this.SetBurned();
            UpdateStateIfFinished();
        }

        /// <summary>
        /// Only burns; no damage is dealt.
        /// </summary>
        public virtual void OnFireBulletTargetHit()
        {
            SoundManager.Instance.PlaySingle("Fire Spell 18");
            this.SetBurned();
        }

        /// <summary>
        /// Random.Range(1, 11) gives 1 to 10, so crippling happens on 6 of 10 results. Damage
        /// equals the gamebook character's maxDamage, and the trap's terrain modifier is removed
        /// afterwards.
        /// </summary>
        public virtual void OnTrapTriggered(Cell cell)
        {
            VFXManager.Instance.Play("BloodExplosion", this, 0, 0);
            VFXManager.Instance.Play("Smoke", transform.position, this);
            SoundManager.Instance.PlaySingle("Backstab");

            if (UnityEngine.Random.Range(1, 11) <= 6)
            {
                SetCrippled();
            }
            float damage = GamebookManager.Instance.character.maxDamage.Value;
            DealSpellDamange((int)damage);
            cell.GetComponent<CombatHexagon>().DestroyTerrainModifier();
        }

        /// <summary>
        /// knockbackCell is set to null first so every return leaves it defined. Random.Range(1,
        /// 10) gives 1 to 9, so 7 to 9, a one-in-three chance, end with no slip and null. Otherwise
        /// the modifier is removed and a free cell opposite a random direction is returned. Callers
        /// must handle null.
        /// </summary>
        public virtual void OnOilSpillTriggered(Cell cell, out Cell knockbackCell)
        {
            knockbackCell = null;
            SoundManager.Instance.PlaySingle("Poison Missile");
            var neighbours = cell.GetNeighbours(CombatController.Instance.CellGrid.Cells);
            Vector3 dir = (cell as CombatHexagon).GetRandomDirection();
            if (UnityEngine.Random.Range(1, 10) > 6)
            {
                return;
            }

            isMoving = false;
            cell.GetComponent<CombatHexagon>().DestroyTerrainModifier();
            VFXManager.Instance.Play("Smoke", cell.transform.position);
            SoundManager.Instance.PlaySingle("HitHammer");
            knockbackCell = cell.GetComponent<CombatHexagon>().GetFreeCellOppositeOfDirection(neighbours, cell, dir);
        }

        /// <summary>
        /// The target resists when the character's magic plus 2d6 exceeds difficulty. Example:
        /// magic 4 and difficulty 10 resist on a roll of 7 or more, and MsgResisted gets threshold
        /// 6. Damage is 4 to 6. The this == null check after the effects stops work on a unit
        /// destroyed in the meantime.
        /// </summary>
        public void OnCracklingArmourHit(CombatUnit other, int difficulty)
        {
            int percepion = (int)GamebookManager.Instance.character.magic.Value;
            int roll = UnityEngine.Random.Range(1, 7) + UnityEngine.Random.Range(1, 7);
            bool isResisted = percepion + roll > difficulty;
            CombatController.Instance.Log(MsgUsedSkill(other, null, "Crackling Armour"));
            CombatController.Instance.Log(MsgResisted(this, roll, difficulty - percepion));
            if (isResisted)
            {
                return;
            }

            var damage = UnityEngine.Random.Range(4, 7);
            VFXManager.Instance.Play("Lightning", this.transform.position, this);
            SoundManager.Instance.PlaySingle("Lightning");
            if (this == null)
            {
                return;
            }

            MarkAsDefending(this);
            Shake(other.transform.position, 0.15f, 4, 0.1f);
            DealSpellDamange(damage);
        }

        /// <summary>
        /// Same resistance test as OnCracklingArmourHit, with the character's magic, but damage is
        /// 1 to 6.
        /// </summary>
        public void OnLightningStrikeHit(CombatUnit other, int difficulty)
        {
            int magic = (int)GamebookManager.Instance.character.magic.Value;
            int roll = UnityEngine.Random.Range(1, 7) + UnityEngine.Random.Range(1, 7);

            bool isResisted = magic + roll > difficulty;
            CombatController.Instance.Log(MsgUsedSkill(other, null, "Lightning Strike"));
            CombatController.Instance.Log(MsgResisted(this, roll, difficulty - magic));
            if (isResisted)
            {
                return;
            }

            var damage = UnityEngine.Random.Range(1, 7);
            VFXManager.Instance.Play("Lightning", this.transform.position, this);
            SoundManager.Instance.PlaySingle("Lightning");
            if (this == null)
            {
                return;
            }

            MarkAsDefending(this);
            Shake(other.transform.position, 0.15f, 4, 0.1f);
            DealSpellDamange(damage);
        }

        /// <summary>
        /// Uses the character's combat stat for resistance. A failed resistance only adds bleeding;
        /// the splash VFX faces away from the attacker's side.
        /// </summary>
        public void OnBleedAttackHit(CombatUnit other, int difficulty)
        {
            int combat = (int)GamebookManager.Instance.character.combat.Value;
            int roll = UnityEngine.Random.Range(1, 7) + UnityEngine.Random.Range(1, 7);
            bool isResisted = combat + roll > difficulty;
            CombatController.Instance.Log(MsgUsedSkill(other, null, "Bleed"));
            CombatController.Instance.Log(MsgResisted(this, roll, difficulty - combat));
            if (isResisted)
            {
                return;
            }

            SetBleed();
            VFXManager.Instance.Play("BloodSplatHead", transform.position, GetComponent<CombatUnit>(), 0, -1 * GetHorizontalDirection(other));
            SoundManager.Instance.PlaySingle("Backstab");
        }

        /// <summary>
        /// Chill lasts 2 turns, and a repeat adds 2 more. With the listed character skills this
        /// unit also becomes ColdBlooded, so it takes +2 attack damage and +1 spell damage, and
        /// gets NumbingTraps.
        /// </summary>
        public void SetFrostBite()
        {
            MarkAsChilled();
            var effect = new ChillBuff(2);
            var buff = effect.Clone();

            Buff sameTypeOfBuff = FindBuffOfType<ChillBuff>();
            if (sameTypeOfBuff != null)
            {
                sameTypeOfBuff.Duration += 2;
            }
            else
            {
                Buffs.Add(buff);
                buff.Apply(this);
            }

            var gamebookMgr = GamebookManager.Instance;
            if (gamebookMgr.character.HasSkill("cold_blooded"))
            {
                SetColdBlooded(2);
            }

            if (gamebookMgr.character.HasSkill("numbing_traps"))
            {
                SetNumbingTraps(2);
            }
            CombatController.Instance.Log(MsgAppliedStatus(this, "Frostbitten"));
            OnUnitBuffsUpdated(this, new EventArgs());
        }

        /// <summary>
        /// BurnBuff(4, 2) is added with PreApply instead of Apply. A repeat burn only adds 4 to the
        /// existing duration.
        /// </summary>
        public virtual void SetBurned()
        {
            MarkAsBurned();
            var effect = new BurnBuff(4, 2);
            var buff = effect.Clone();
            Buff sameTypeOfBuff = FindBuffOfType<BurnBuff>();
            if (sameTypeOfBuff != null)
            {
                sameTypeOfBuff.Duration += 4;
            }
            else
            {
                Buffs.Add(buff);
                (buff as BurnBuff).PreApply(this);
            }
            CombatController.Instance.Log(MsgAppliedStatus(this, "Burned"));
            OnUnitBuffsUpdated(this, new EventArgs());
        }

        /// <summary>
        /// Uses the same glow as burning. Stacking raises the existing bleed's factor, not its
        /// duration. The new buff is only added, not applied; ManageBuffs applies over-time bleed
        /// buffs in its first step. A non-hero target takes 2 per stack when the character has
        /// blood_for_blood.
        /// </summary>
        public virtual void SetBleed()
        {
            var gamebookMgr = GamebookManager.Instance;
            MarkAsBurned();
            int damage = 1;
            if (!(this is HeroUnit) && gamebookMgr.character.HasSkill("blood_for_blood"))
            {
                damage += 1;
            }

            var effect = new BleedBuff(this, 1, damage);
            var buff = effect.Clone();

            Buff sameTypeOfBuff = FindBuffOfType<BleedBuff>();
            if (sameTypeOfBuff != null)
            {
                (sameTypeOfBuff as BleedBuff).IncrementFactor(damage);
            }
            else
            {
                Buffs.Add(buff);
            }
            CombatController.Instance.Log(MsgAppliedStatus(this, "Bleeding"));
            OnUnitBuffsUpdated(this, new EventArgs());
        }

        /// <summary>
        /// Merge pattern; ColdBlooded raises damage this unit takes in CalculateDamage and
        /// DealSpellDamange.
        /// </summary>
        public void SetColdBlooded(int duration)
        {
            var effect = new ColdBloodedBuff(duration);
            var buff = effect.Clone();
            Buff sameTypeOfBuff = FindBuffOfType<ColdBloodedBuff>();
            if (sameTypeOfBuff != null)
            {
                sameTypeOfBuff.Duration += duration;
            }
            else
            {
                Buffs.Add(buff);
                buff.Apply(this);
            }
            OnUnitBuffsUpdated(this, new EventArgs());
        }

        /// <summary>
        /// Merge pattern with a caller-given duration, used by the frostbite, daze, poison and
        /// curse paths.
        /// </summary>
        public void SetNumbingTraps(int duration)
        {
            var effect = new NumbingTrapsBuff(duration);
            var buff = effect.Clone();
            Buff sameTypeOfBuff = FindBuffOfType<NumbingTrapsBuff>();
            if (sameTypeOfBuff != null)
            {
                sameTypeOfBuff.Duration += duration;
            }
            else
            {
                Buffs.Add(buff);
                buff.Apply(this);
            }
            OnUnitBuffsUpdated(this, new EventArgs());
        }

        /// <summary>
        /// A dazed attacker misses half the time in Defend. Numbing traps follows whenever the
        /// character has the skill, whatever this unit's type.
        /// </summary>
        public void SetDazed(Skill skill)
        {
            var effect = new DazeBuff(skill.duration);
            var buff = effect.Clone();
            Buff sameTypeOfBuff = FindBuffOfType<DazeBuff>();
            if (sameTypeOfBuff != null)
            {
                sameTypeOfBuff.Duration += skill.duration;
            }
            else
            {
                Buffs.Add(buff);
                buff.Apply(this);
            }

            var gamebookMgr = GamebookManager.Instance;
            CombatController.Instance.Log(MsgAppliedStatus(this, "Dazed"));
            if (gamebookMgr.character.HasSkill("numbing_traps"))
            {
                SetNumbingTraps(skill.duration);
            }

            OnUnitBuffsUpdated(this, new EventArgs());
        }

        /// <summary>
        /// Clarity changes dice counts in RollDice and damage in CalculateDamage, but only during
        /// spirit combat.
        /// </summary>
        public void SetClarity(int duration)
        {
            var effect = new ClarityBuff(duration);
            var buff = effect.Clone();
            Buff sameTypeOfBuff = FindBuffOfType<ClarityBuff>();
            if (sameTypeOfBuff != null)
            {
                sameTypeOfBuff.Duration += duration;
            }
            else
            {
                Buffs.Add(buff);
                buff.Apply(this);
            }

            CombatController.Instance.Log(MsgAppliedStatus(this, "with Spiritual Clarity"));
            OnUnitBuffsUpdated(this, new EventArgs());
        }

        /// <summary>
        /// Crippling lasts 3 turns; a repeat adds 3.
        /// </summary>
        public void SetCrippled()
        {
            var effect = new CrippledBuff(3);
            var buff = effect.Clone();
            Buff sameTypeOfBuff = FindBuffOfType<CrippledBuff>();
            if (sameTypeOfBuff != null)
            {
                sameTypeOfBuff.Duration += 3;
            }
            else
            {
                Buffs.Add(buff);
                buff.Apply(this);
            }
            CombatController.Instance.Log(MsgAppliedStatus(this, "Crippled"));
            OnUnitBuffsUpdated(this, new EventArgs());
        }
        /// <summary>
        /// A repeat only extends the existing buff's duration; its factor is left as it was.
        /// </summary>
        public virtual void SetWeakened(int factor = 2, int duration = 20, bool stackable = false)
        {
            var effect = new WeakenBuff(duration, factor);
            var buff = effect.Clone();
            Buff sameTypeOfBuff = FindBuffOfType<WeakenBuff>();
            if (sameTypeOfBuff != null)
            {
                sameTypeOfBuff.Duration += duration;
            }
            else
            {
                Buffs.Add(buff);
                buff.Apply(this);
            }
            CombatController.Instance.Log(MsgAppliedStatus(this, "Weakened"));
            OnUnitBuffsUpdated(this, new EventArgs());
        }

        /// <summary>
        /// Does not stack: if a BindedBuff is present, it returns before logging or raising the
        /// update.
        /// </summary>
        public virtual void SetBinded()
        {
            var effect = new BindedBuff();
            var buff = effect.Clone();
            if (FindBuffOfType<BindedBuff>() != null)
            {
                return;
            }

            Buffs.Add(buff);
            buff.Apply(this);
            CombatController.Instance.Log(MsgAppliedStatus(this, "Binded"));
            OnUnitBuffsUpdated(this, new EventArgs());
        }

        /// <summary>
        /// Duration 100; a repeat adds another 100.
        /// </summary>
        public virtual void SetUnderwaterStatus()
        {
            var effect = new UnderwaterBuff(this, 100);
            var buff = effect.Clone();
            Buff sameTypeOfBuff = FindBuffOfType<UnderwaterBuff>();
            if (sameTypeOfBuff != null)
            {
                sameTypeOfBuff.Duration += 100;
            }
            else
            {
                Buffs.Add(buff);
                buff.Apply(this);
            }
            CombatController.Instance.Log(MsgAppliedStatus(this, "combattre sous l'eau subit une pénalité aux jets d'attaque"));
            OnUnitBuffsUpdated(this, new EventArgs());
        }

        public virtual void SetObfuscationBlessingStatus()
        {
            var ObfuscationBuff = new ObfuscationBuff(this, 100);
            var buff = ObfuscationBuff.Clone();
            Buff sameTypeOfBuff = FindBuffOfType<ObfuscationBuff>();
            if (sameTypeOfBuff != null)
            {
                sameTypeOfBuff.Duration += 100;
            }
            else
            {
                VFXManager.Instance.Play(global::ObfuscationBuff.OBFUSCATION_BUFF_VFX_ID, this, 100);
                SoundManager.Instance.PlaySingle("Harp Buff Defense");
                Buffs.Add(buff);
                buff.Apply(this);
            }
            CombatController.Instance.Log(MsgAppliedStatus(this, "protected by a Blessing of Obfuscation"));
            OnUnitBuffsUpdated(this, new EventArgs());
        }

        /// <summary>
        /// The MarkPrayBuff makes CalculateDamage add half again to attack damage this unit takes.
        /// </summary>
        public void SetPray(Unit other, Skill skill)
        {
            var effect = new MarkPrayBuff(skill.duration);
            var buff = effect.Clone();
            Buff sameTypeOfBuff = FindBuffOfType<MarkPrayBuff>();
            if (sameTypeOfBuff != null)
            {
                sameTypeOfBuff.Duration += skill.duration;
            }
            else
            {
                Buffs.Add(buff);
                buff.Apply(this);
            }
            CombatController.Instance.Log(MsgAppliedStatus(this, "Marked as pray"));
            OnUnitBuffsUpdated(this, new EventArgs());
        }

        /// <summary>
        /// Adds a new shield on every cast, with no merging. On a hero the hero variant is applied
        /// to the gamebook character, not to this unit.
        /// </summary>
        public void SetEnchantingPerformanceBuff(Skill skill)
        {
            VFXManager.Instance.Play("PurpleShield", this, skill.duration);
            Buff effect = new ShieldBuff(skill.duration, 3);
            if (this is HeroUnit)
            {
                effect = new ShieldHeroBuff(this, skill.duration, 3);
            }

            var buff = effect.Clone();
            Buffs.Add(buff);
            if (this is HeroUnit)
            {
                buff.Apply(GamebookManager.Instance.character);
            }
            else
            {
                buff.Apply(this);
            }

            OnUnitBuffsUpdated(this, new EventArgs());
        }

        /// <summary>
        /// Merge pattern with a fixed factor of 6; the VFX plays on every cast, including merges.
        /// </summary>
        public void SetEveryoneIsACriticBuff(Skill skill)
        {

            VFXManager.Instance.Play("DefenceCrack", this);
            var effect = new EveryoneIsACriticBuff(skill.duration, 6);
            var buff = effect.Clone();
            Buff sameTypeOfBuff = FindBuffOfType<EveryoneIsACriticBuff>();
            if (sameTypeOfBuff != null)
            {
                sameTypeOfBuff.Duration += skill.duration;
            }
            else
            {
                Buffs.Add(buff);
                buff.Apply(this);
            }

            OnUnitBuffsUpdated(this, new EventArgs());
        }

        /// <summary>
        /// Added only once; a second call returns without changes. Its duration of 1000 keeps it
        /// for the fight.
        /// </summary>
        public virtual void SetSpiritCombatBuff()
        {
            if (FindBuffOfType<SpiritualCombatBuff>() != null)
            {
                return;
            }

            var effect = new SpiritualCombatBuff(1000);
            var buff = effect.Clone();
            Buffs.Add(buff);
            buff.Apply(this);
            OnUnitBuffsUpdated(this, new EventArgs());
        }
        #endregion
        #region animations
        /// <summary>
        /// UpdateStateIfFinished runs only after the 0.5 s delay, so the unit's state changes once
        /// both visuals have started.
        /// </summary>
        public IEnumerator DefenceAnimation()
        {
            VFXManager.Instance.Play("Shield", transform.position, this);
            SoundManager.Instance.PlaySingle("Defence");

            yield return new WaitForSeconds(0.5f);
            VFXManager.Instance.Play("Armor", transform.position, this);
            UpdateStateIfFinished();
        }
        #endregion
        #region skills
        /// <summary>
        /// Matches by skill id, so any live cooldown entry for that id counts.
        /// </summary>
        public bool IsSkillInCooldown(Skill skill)
        {
            if (SkillsInCooldown.FindAll(b => b.Skill.id == skill.id).Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds a cooldown entry on every cast without checking for an existing one. The AP cost
        /// comes off both pools, with no sufficiency check and no state change; callers use
        /// UpdateStateIfFinished for that. Example: 2 AP, 2 MP and skill.AP 2 leave both at 0.
        /// </summary>
        protected virtual void CastSkill(Skill skill)
        {
            SkillsInCooldown.Add(new CastedSkill(skill));
            if(skill.charges > 0)
            {
                if(SkillsWithCharges.FindAll(b => b.Skill.id == skill.id).Count == 0)
                {
                    SkillsWithCharges.Add(new CastedSkill(skill));
                }

                SkillsWithCharges.FindAll(b => b.Skill.id == skill.id).ForEach(b => b.Skill.charges--);
            }
            ActionPoints -= skill.AP;
            MovementPoints -= skill.AP;
            OnActionPointsUpdated(this, new ActionPointsEventArgs(this));
        }

        /// <summary>
        /// Only an exact MovementPoints of 0 finishes the unit. Because costs come off both pools
        /// together, that is usually when AP runs out too.
        /// </summary>
        protected virtual void UpdateStateIfFinished()
        {
            if (MovementPoints == 0)
            {
                SetState(new UnitStateMarkedAsFinished(this));
                ActionPoints = 0;
            }
        }

        /// <summary>
        /// Empty hook for overrides.
        /// </summary>
        public virtual void UpdateStats() { }

        /// <summary>
        /// The cost is always paid and the use always logged, even for ids that match no case. The
        /// hero cases assume a HeroUnit component.
        /// </summary>
        public void CastSpellOnSelf(Skill skill)
        {
            CastSkill(skill);
            switch (skill.id)
            {
                case "defend":
                    {
                        DefensiveStance(skill);
                        break;
                    }
                case "disengage":
                    {
                        Disengage(skill);
                        break;
                    }
                case "farsight":
                    {
                        GetComponent<HeroUnit>().Farsight(skill);
                        break;
                    }
                case "tactical_assessment":
                    {
                        GetComponent<HeroUnit>().TacticalAssessment(skill);
                        break;
                    }
                case "adrenaline_rush":
                    {
                        GetComponent<HeroUnit>().AdrenalineRush(skill);
                        break;
                    }
                default:
                    break;
            }
            CombatController.Instance.Log(MsgUsedSkill(this, null, skill));
        }

        /// <summary>
        /// Same order as CastSpellOnSelf: pay, dispatch to the HeroUnit routine, then log. Some
        /// routines run as coroutines started on this unit.
        /// </summary>
        public void CastSpellOnMultipleTargets(Skill skill, List<Unit> targets)
        {
            CastSkill(skill);
            switch (skill.id)
            {
                case "song_of_swiftness":
                    {
                        StartCoroutine(GetComponent<HeroUnit>().EnchantingPerformance(skill, targets));
                        break;
                    }
                case "whirlwind":
                    {
                        GetComponent<HeroUnit>().Whirlwind(skill, targets);
                        break;
                    }
                case "sonic_boom":
                    {
                        StartCoroutine(GetComponent<HeroUnit>().SonicBoom(skill, targets));
                        break;
                    }
                case "restore":
                    {
                        StartCoroutine(GetComponent<HeroUnit>().Restore(skill, targets, 4));
                        break;
                    }
                case "shout":
                    {
                        GetComponent<HeroUnit>().Shout(skill, targets);
                        break;
                    }
                case "everyone_is_critic":
                    {
                        StartCoroutine(GetComponent<HeroUnit>().EveryoneIsACritic(skill, targets));
                        break;
                    }
                default:
                    break;
            }
            CombatController.Instance.Log(MsgUsedSkill(this, null, skill));
        }

        /// <summary>
        /// Same order, but the log names the target. An unknown id still pays and logs.
        /// </summary>
        public void CastSpellOnSingleTarget(Skill skill, Unit other, List<Cell> cells)
        {
            CastSkill(skill);
            switch (skill.id)
            {
                case "stunning_blow":
                    {
                        GetComponent<HeroUnit>().StunningBlow(skill, other, cells);
                        break;
                    }
                case "curse":
                    {
                        GetComponent<HeroUnit>().Curse(skill, other);
                        break;
                    }
                case "cleansing_flame":
                    {
                        GetComponent<HeroUnit>().CleansingFlame(skill, other);
                        break;
                    }
                case "shadow_dash":
                    {
                        GetComponent<HeroUnit>().Backstab(skill, other, cells);
                        break;
                    }
                case "poisonous_vial":
                    {
                        GetComponent<HeroUnit>().PoisonousVial(skill, other);
                        break;
                    }
                case "fireball":
                    {
                        GetComponent<HeroUnit>().Fireball(skill, other);
                        break;
                    }
                case "lightning_strike":
                    {
                        GetComponent<HeroUnit>().LightningStrike(skill, other);
                        break;
                    }
                case "mark_prey":
                    {
                        GetComponent<HeroUnit>().MarkAsPrey(skill, other);
                        break;
                    }
            }
            CombatController.Instance.Log(MsgUsedSkill(this, other, skill));
        }

        /// <summary>
        /// Same order for cell-targeted skills; unitsInRange is passed only to the ice bolt
        /// routine.
        /// </summary>
        public void CastSpellOnGroundCell(Skill skill, Cell targetCell, List<Unit> unitsInRange = null)
        {
            CastSkill(skill);
            switch (skill.id)
            {
                case "ice_bolt":
                    {
                        GetComponent<HeroUnit>().IceBolt(skill, targetCell, unitsInRange);
                        break;
                    }
                case "trap":
                    {
                        GetComponent<HeroUnit>().SetupTrap(skill, targetCell);
                        break;
                    }
                case "oil_spill":
                    {
                        GetComponent<HeroUnit>().OilSpill(skill, targetCell);
                        break;
                    }
            }
            CombatController.Instance.Log(MsgUsedSkill(this, null, skill));
        }

        /// <summary>
        /// Refused while moving. The state check runs at once, before the projectile lands.
        /// </summary>
        public void PoisonousVial(Skill skill, Unit other)
        {
            if (isMoving)
            {
                return;
            }

            VFXManager.Instance.Shoot("PoisonMissle", transform.position, new ProjectileParams(other.transform.position, skill, other, this));
            SoundManager.Instance.PlaySingle("Poison Missile");
            UpdateStateIfFinished();
        }

        /// <summary>
        /// A non-hero target gets +1 duration for each of the two listed conditions, so a base of 3
        /// becomes 5. NumbingTraps still uses the base duration.
        /// </summary>
        public virtual void OnPoisonousVialHit(Skill skill)
        {
            VFXManager.Instance.Play("PoisonExplosion", this);
            SoundManager.Instance.PlaySingle("Poison");
            var gamebookMgr = GamebookManager.Instance;
            var duration = skill.duration;
            if (!(this is HeroUnit) && gamebookMgr.character.HasSkill("bad_medicine"))
            {
                duration += 1;
            }

            if (!(this is HeroUnit) && gamebookMgr.HasItem("rainbow_tunic"))
            {
                duration += 1;
            }

            OnPoisoned(duration);
            if (!(this is HeroUnit) && gamebookMgr.character.HasSkill("numbing_traps"))
            {
                SetNumbingTraps(skill.duration);
            }
        }

        /// <summary>
        /// A new buff is given its unit and PreApplied. A repeat only adds duration.
        /// </summary>
        public void OnPoisoned(int duration)
        {
            MarkAsPoisoned();
            var effect = new PoisonBuff(duration);
            var buff = effect.Clone();

            Buff sameTypeOfBuff = FindBuffOfType<PoisonBuff>();
            if (sameTypeOfBuff != null)
            {
                sameTypeOfBuff.Duration += duration;
            }
            else
            {
                Buffs.Add(buff);
                (buff as PoisonBuff).Unit = this;
                (buff as PoisonBuff).PreApply(this);
            }
            CombatController.Instance.Log(MsgAppliedStatus(this, "Poisoned"));
            OnUnitBuffsUpdated(this, new EventArgs());
        }

        /// <summary>
        /// Defaults to a -3 factor. The target receives the curse, and the caster's own state is
        /// then checked.
        /// </summary>
        public void Curse(Skill skill, Unit other, int factor = -3)
        {
            other.GetComponent<CombatUnit>().SetCursed(this, skill, factor);
            VFXManager.Instance.Play("CurseBuff", other.transform.position, other.GetComponent<CombatUnit>());
            SoundManager.Instance.PlaySingle("Curse");

            UpdateStateIfFinished();
        }

        /// <summary>
        /// Merge pattern, then NumbingTraps whenever the character has that skill.
        /// </summary>
        public void SetCursed(Unit other, Skill skill, int factor)
        {
            var effect = new CurseBuff(skill.duration, factor);
            var buff = effect.Clone();
            Buff sameTypeOfBuff = FindBuffOfType<CurseBuff>();
            if (sameTypeOfBuff != null)
            {
                sameTypeOfBuff.Duration += skill.duration;
            }
            else
            {
                Buffs.Add(buff);
                buff.Apply(this);
            }
            CombatController.Instance.Log(MsgAppliedStatus(this, "Cursed"));
            OnUnitBuffsUpdated(this, new EventArgs());
            var gamebookMgr = GamebookManager.Instance;
            if (gamebookMgr.character.HasSkill("numbing_traps"))
            {
                SetNumbingTraps(skill.duration);
            }
        }

        /// <summary>
        /// Base damage is the caster's GetMaxDamageFactor, which may be the spiritual value. A
        /// curse on the target adds 20%, assigned rather than summed, so several curses count once.
        /// Example: 7 gives 1.4, truncated to 1, for 8. DealSpellDamange then applies its own
        /// modifiers.
        /// </summary>
        public void CleansingFlame(Skill skill, Unit other)
        {
            float bonusDamage = 0f;
            float baseDamage = GetMaxDamageFactor();
            foreach (var buff in other.Buffs)
            {
                if (buff is CurseBuff)
                {
                    bonusDamage = baseDamage * 0.2f;
                }
            }

            int damage = (int)baseDamage + (int)bonusDamage;
            other.MarkAsDefending(other);
            other.GetComponent<CombatUnit>().DealSpellDamange(damage);
            other.GetComponent<CombatUnit>().Shake(this.transform.position, 0.15f, 4, 0.1f);
            StartCoroutine(unitHighlighter.Jerk(other, 0.25f));
            VFXManager.Instance.Play("CleansingFlame", other.transform.position, other.GetComponent<CombatUnit>(), 0, GetHorizontalDirection(other));
            SoundManager.Instance.PlaySingle("Cleansing Flame");
            UpdateStateIfFinished();
        }

        /// <summary>
        /// Heals by passing a negative amount to ReduceHitPoints. Destroyed targets are skipped
        /// without a delay. isMoving stays set for 0.6 s per healed target, which blocks other
        /// actions until the end.
        /// </summary>
        public IEnumerator Restore(Skill skill, List<Unit> targets, int amount)
        {
            isMoving = true;
            foreach (var other in targets)
            {
                if (other != null)
                {
                    (other as CombatUnit).ReduceHitPoints(-amount);
                    CombatController.Instance.Log(MsgHealed(other, amount));
                    VFXManager.Instance.Play("GreenBuff", other.transform.position, other as CombatUnit);
                    SoundManager.Instance.PlaySingle("Buff Attack");
                    yield return new WaitForSeconds(0.6f);
                }
            }
            isMoving = false;
            UpdateStateIfFinished();
        }

        /// <summary>
        /// Adds d6 rolls. In spirit combat, Clarity removes a die for a hero and adds one for an
        /// enemy. The do-while always rolls at least once, so a hero at n = 1 with Clarity still
        /// rolls one die. An enemy at n = 2 rolls three dice, for 3 to 18.
        /// </summary>
        public int RollDice(int n)
        {
            int total = 0;
            int count = 0;

            if (FindBuffOfType<ClarityBuff>() != null && CombatController.Instance.IsSpiritCombat())
            {
                if (this is HeroUnit)
                {
                    n -= 1;
                }
                else if (this is EnemyUnit)
                {
                    n += 1;
                }
            }

            do
            {
                int roll = UnityEngine.Random.Range(1, 7);
                total += roll;
                count++;
            } while (count < n);

            return total;
        }
        #endregion

        public void OnUnitDamaged()
        {
            UnitDamaged?.Invoke(this, new EventArgs());
        }

        #region highlights
        #region general
        /// <summary>
        /// Runs the unit highlighter's Tremor coroutine with originPos as its origin.
        /// </summary>
        public void Shake(Vector3 originPos, float movementTime = 0.15f, float appliedForce = 4, float waitTime = 0.1f)
        {
            StartCoroutine(unitHighlighter.Tremor(originPos, 0.15f, 4f, 0.1f));
        }

        /// <summary>
        /// Skipped while moving, which also keeps overlapping attack animations from starting.
        /// </summary>
        public override void MarkAsAttacking(Unit other)
        {
            if (isMoving)
            {
                return;
            }
            StartCoroutine(AttackAnimation(other));
        }

        /// <summary>
        /// Runs synchronously up to the yield, so isMoving is set before the caller continues. It
        /// is cleared 0.5 s later.
        /// </summary>
        public virtual IEnumerator AttackAnimation(Unit other)
        {
            isMoving = true;
            StartCoroutine(unitHighlighter.Jerk(other as Unit));
            yield return new WaitForSeconds(0.5f);
            isMoving = false;
        }

        public void MarkAsValidTarget(Unit other)
        {
            unitHighlighter.Highlight();
        }

        public void MarkAsDefault()
        {
            unitHighlighter.Dehighlight();
        }

        /// <summary>
        /// Defending, burned and bleeding share the same light-red glow; chilled is blue and
        /// poisoned is green. Each glow lasts 1 s.
        /// </summary>
        public override void MarkAsDefending(Unit other)
        {
            StartCoroutine(unitHighlighter.Glow(new Color(1f, 0.5f, 0.5f), 1f));
        }

        public void MarkAsChilled()
        {
            StartCoroutine(unitHighlighter.Glow(new Color(0f, 0f, 1f), 1f));
        }

        public void MarkAsPoisoned()
        {
            StartCoroutine(unitHighlighter.Glow(new Color(0f, 1f, 0f), 1f));
        }

        public void MarkAsBurned()
        {
            StartCoroutine(unitHighlighter.Glow(new Color(1f, 0.5f, 0.5f), 1f));
        }

        /// <summary>
        /// The extra sound and VFX play only while a BleedBuff is present.
        /// </summary>
        public void MarkAsBleeding()
        {
            StartCoroutine(unitHighlighter.Glow(new Color(1f, 0.5f, 0.5f), 1f));
            if (FindBuffOfType<BleedBuff>() != null)
            {
                SoundManager.Instance.PlaySingle("Popping bloody Sac 1");
                VFXManager.Instance.Play("BloodExplosion", this, 0, 0);
            }
        }

        public override void MarkAsDestroyed()
        {
            VFXManager.Instance.Play("Death", this, 0, 0);
        }

        public void UnmarkOpportunityAttacker()
        {
            unitHighlighter.RemoveOpportunityVFX();
        }

        public void MarkAsOpportunityAttacker()
        {
            unitHighlighter.AddOpportunityVFX(this);
        }

        public void MarkAsDisengaging()
        {
            unitHighlighter.AddFleeVFX(this);
        }

        public void UnMarkOpportunityReceiver()
        {
            hexHighlighter.SetSelected();
        }

        public void MarkAsOpporunityReceiver()
        {
            hexHighlighter.SetAttackable();
        }
        #endregion
        /// <summary>
        /// Tints the unit grey and resets its hex so finished units stand out.
        /// </summary>
        public override void MarkAsFinished()
        {
            unitHighlighter.SetColor(new Color(0.5f, 0.5f, 0.5f, 0.95f));
            hexHighlighter.SetDefault();
        }

        public override void MarkAsFriendly()
        {
            hexHighlighter.SetSelected();
        }

        public override void MarkAsReachableEnemy()
        {
            hexHighlighter.SetAttackable();
        }

        public override void MarkAsSelected()
        {
            hexHighlighter.SetSelected();
        }

        /// <summary>
        /// Clears highlight, tint, hex state and the opportunity VFX in one call.
        /// </summary>
        public override void UnMark()
        {
            unitHighlighter.Dehighlight();
            unitHighlighter.SetColor(Color.white);
            hexHighlighter.SetDefault();
            UnmarkOpportunityAttacker();
        }
        #endregion

        #region feedback
        /// <summary>
        /// Every Msg method wraps names in rich-text colour tags built from
        /// ColorUtility.ToHtmlStringRGB, which gives RRGGBB without alpha.
        /// </summary>
        protected string MsgEnteredSpiritualCombat(Unit caster)
        {
            sb.Clear();
            sb.Append("Engaged in <color=white>spiritual combat</color>!");
            return sb.ToString();
        }

        /// <summary>
        /// The skill name is coloured by the frame colour for the skill's school; the target part
        /// appears only when other is not null.
        /// </summary>
        protected string MsgUsedSkill(Unit caster, Unit other, Skill skill)
        {
            sb.Clear();

            sb.Append("<color=\"#");
            sb.Append(ColorUtility.ToHtmlStringRGB(caster.GetComponent<CombatUnit>().UnitColor));
            sb.Append("\">");
            sb.Append(caster.GetComponent<CombatUnit>().Label);
            sb.Append("</color>");

            sb.Append(" ");
            sb.Append("used ");

            sb.Append("<color=\"#");
            sb.Append(ColorUtility.ToHtmlStringRGB(FrameHelper.Instance.Colors[skill.GetTypeBySchool()]));
            sb.Append("\">");
            sb.Append(skill.name);
            sb.Append("</color>");

            if (other != null)
            {
                sb.Append(" on ");

                sb.Append("<color=\"#");
                sb.Append(ColorUtility.ToHtmlStringRGB(other.GetComponent<CombatUnit>().UnitColor));
                sb.Append("\">");
                sb.Append(other.GetComponent<CombatUnit>().Label);
                sb.Append("</color>");
            }
            sb.Append(".");
            return sb.ToString();
        }

        /// <summary>
        /// For named powers without a Skill object; the name always uses the Mythical frame colour.
        /// </summary>
        protected string MsgUsedSkill(Unit caster, Unit other, string skillName)
        {
            sb.Clear();

            sb.Append("<color=\"#");
            sb.Append(ColorUtility.ToHtmlStringRGB(caster.GetComponent<CombatUnit>().UnitColor));
            sb.Append("\">");
            sb.Append(caster.GetComponent<CombatUnit>().Label);
            sb.Append("</color>");

            sb.Append(" ");
            sb.Append("used ");

            sb.Append("<color=\"#");
            sb.Append(ColorUtility.ToHtmlStringRGB(FrameHelper.Instance.Colors[FrameType.Mythical]));
            sb.Append("\">");
            sb.Append(skillName);
            sb.Append("</color>");

            if (other != null)
            {
                sb.Append(" on ");

                sb.Append("<color=\"#");
                sb.Append(ColorUtility.ToHtmlStringRGB(other.GetComponent<CombatUnit>().UnitColor));
                sb.Append("\">");
                sb.Append(other.GetComponent<CombatUnit>().Label);
                sb.Append("</color>");
            }
            sb.Append(".");
            return sb.ToString();
        }

        protected string MsgCriticalHit(Unit unit)
        {
            sb.Clear();

            sb.Append("<color=\"#");
            sb.Append(ColorUtility.ToHtmlStringRGB(unit.GetComponent<CombatUnit>().UnitColor));
            sb.Append("\">");
            sb.Append(unit.GetComponent<CombatUnit>().Label);
            sb.Append("</color>");

            sb.Append(" rolled a <color=white>critical hit!</color>");
            sb.Append(".");
            return sb.ToString();
        }

        protected string MsgBlocked(Unit unit)
        {
            sb.Clear();

            sb.Append("<color=\"#");
            sb.Append(ColorUtility.ToHtmlStringRGB(unit.GetComponent<CombatUnit>().UnitColor));
            sb.Append("\">");
            sb.Append(unit.GetComponent<CombatUnit>().Label);
            sb.Append("</color>");

            sb.Append(" <color=white>blocked</color> the hit!");
            return sb.ToString();
        }

        protected string MsgOutOfAmmo(Unit unit)
        {
            sb.Clear();

            sb.Append("<color=\"#");
            sb.Append(ColorUtility.ToHtmlStringRGB(unit.GetComponent<CombatUnit>().UnitColor));
            sb.Append("\">");
            sb.Append(unit.GetComponent<CombatUnit>().Label);
            sb.Append("</color>");

            sb.Append(" n'a <color=white>plus de</color> munition !");
            return sb.ToString();
        }

        protected string MsgAppliedStatus(Unit unit, string statusEffect)
        {
            sb.Clear();

            sb.Append("<color=\"#");
            sb.Append(ColorUtility.ToHtmlStringRGB(unit.GetComponent<CombatUnit>().UnitColor));
            sb.Append("\">");
            sb.Append(unit.GetComponent<CombatUnit>().Label);
            sb.Append("</color>");

            sb.Append(" ");
            sb.Append("est ");
            sb.Append(statusEffect);
            sb.Append(".");
            return sb.ToString();
        }

        protected string MsgOpporunityAttack(Unit unit)
        {
            sb.Clear();

            sb.Append("<color=\"#");
            sb.Append(ColorUtility.ToHtmlStringRGB(unit.GetComponent<CombatUnit>().UnitColor));
            sb.Append("\">");
            sb.Append(unit.GetComponent<CombatUnit>().Label);
            sb.Append("</color>");

            sb.Append(" ");
            sb.Append("lance une attaque d'opportunité");
            sb.Append("!");
            return sb.ToString();
        }

        protected string MsgSummon(Unit unit, UnitData summon)
        {
            sb.Clear();

            sb.Append("<color=\"#");
            sb.Append(ColorUtility.ToHtmlStringRGB(unit.GetComponent<CombatUnit>().UnitColor));
            sb.Append("\">");
            sb.Append(unit.GetComponent<CombatUnit>().Label);
            sb.Append("</color>");

            sb.Append(" ");
            sb.Append("convoque");

            if (TextHelper.StartWithVowel(summon.title))
            {
                sb.Append(" an ");
            }
            else
            {
                sb.Append(" a ");
            }

            sb.Append("<color=\"#");
            sb.Append(ColorUtility.ToHtmlStringRGB(summon.color));
            sb.Append("\">");
            sb.Append(summon.title);
            sb.Append("</color>");

            sb.Append(" sur le champ de bataille.");
            return sb.ToString();
        }

        /// <summary>
        /// The printed roll needed is treshhold + 1, and thresholds above 11 or at 0 or below print
        /// the word for critical. Example: defence 10 and attack 3 give threshold 7, printed as 8.
        /// </summary>
        protected string MsgMissedAttack(Unit attacker, int roll, int treshhold)
        {
            sb.Clear();

            sb.Append("<color=\"#");
            sb.Append(ColorUtility.ToHtmlStringRGB(attacker.GetComponent<CombatUnit>().UnitColor));
            sb.Append("\">");
            sb.Append(attacker.GetComponent<CombatUnit>().Label);
            sb.Append("</color>");

            sb.Append(" ");

            sb.Append("<color=yellow>rate</color> son attaque.");
            sb.Append(" Un jet de ");
            sb.Append(roll);
            sb.Append(", est nécessaire ");
            if (treshhold > 11)
            {
                sb.Append("critique");
            }
            else if (treshhold <= 0)
            {
                sb.Append("critique");
            }
            else
            {
                sb.Append(treshhold + 1);
            }
            sb.Append(".");
            return sb.ToString();
        }

        /// <summary>
        /// Callers pass difficulty minus the stat, so roll &gt; treshhold matches their resistance
        /// test. On a failure it prints treshhold + 1.
        /// </summary>
        protected string MsgResisted(Unit defender, int roll, int treshhold)
        {
            sb.Clear();

            sb.Append("<color=\"#");
            sb.Append(ColorUtility.ToHtmlStringRGB(defender.GetComponent<CombatUnit>().UnitColor));
            sb.Append("\">");
            sb.Append(defender.GetComponent<CombatUnit>().Label);
            sb.Append("</color>");

            sb.Append(" ");
            if (roll > treshhold)
            {
                sb.Append("<color=\"yellow\">résiste</color> au pouvoir");
            }
            else
            {
                sb.Append("<color=\"yellow\">échoue</color> au pouvoir.");
                sb.Append(" Un jet de ");
                sb.Append(roll);
                sb.Append(", est nécessaire ");
                sb.Append(treshhold + 1);
            }
            sb.Append(".");
            return sb.ToString();
        }

        /// <summary>
        /// Builds the coloured damage line logged by DealAttackDamage and DealSpellDamange after
        /// hit points are reduced.
        /// </summary>
        protected string MsgDamaged(Unit defender, int damage)
        {
            sb.Clear();

            sb.Append("<color=\"#");
            sb.Append(ColorUtility.ToHtmlStringRGB(defender.GetComponent<CombatUnit>().UnitColor));
            sb.Append("\">");
            sb.Append(defender.GetComponent<CombatUnit>().Label);
            sb.Append("</color>");

            sb.Append(" ");
            sb.Append("reçoit : ");
            sb.Append("<color=\"red\">");
            sb.Append(damage);
            sb.Append(" de dommage.");
            sb.Append("</color>");

            return sb.ToString();
        }

        /// <summary>
        /// Uses this unit's own colour and label. The heal suffix appears only for a medical item
        /// whose healValue is above 0.
        /// </summary>
        protected string MsgItemConsumed(Item item)
        {
            sb.Clear();

            sb.Append("<color=\"#");
            sb.Append(ColorUtility.ToHtmlStringRGB(UnitColor));
            sb.Append("\">");
            sb.Append(Label);
            sb.Append("</color>");

            sb.Append(" consomme ");
            sb.Append("<color=\"yellow\">");
            sb.Append(item.name);
            sb.Append(". ");
            sb.Append("</color>");

            if (item is ItemMedical && (item as ItemMedical).healValue > 0)
            {
                sb.Append("Guéri ");
                sb.Append((item as ItemMedical).healValue);
                sb.Append(" de santé.");
            }

            return sb.ToString();
        }

        protected string MsgItemUsed(Item item)
        {
            sb.Clear();

            sb.Append("<color=\"#");
            sb.Append(ColorUtility.ToHtmlStringRGB(UnitColor));
            sb.Append("\">");
            sb.Append(Label);
            sb.Append("</color>");

            sb.Append(" utilise ");
            sb.Append("<color=\"yellow\">");
            sb.Append(item.name);
            sb.Append(". ");
            sb.Append("</color>");
            return sb.ToString();
        }

        protected string MsgSwappedWeapons(Unit caster, Item item)
        {
            sb.Clear();

            sb.Append("<color=\"#");
            sb.Append(ColorUtility.ToHtmlStringRGB(caster.GetComponent<CombatUnit>().UnitColor));
            sb.Append("\">");
            sb.Append(caster.GetComponent<CombatUnit>().Label);
            sb.Append("</color>");

            sb.Append(" ");
            sb.Append("utilise ");

            sb.Append("<color=\"#");
            sb.Append(ColorUtility.ToHtmlStringRGB(FrameHelper.Instance.Colors[FrameType.Junk]));
            sb.Append("\">");
            sb.Append(item.name);
            sb.Append("</color>");
            sb.Append(" l'autre arme.");

            return sb.ToString();
        }

        protected string MsgSwappedToHandCombat(Unit caster)
        {
            sb.Clear();

            sb.Append("<color=\"#");
            sb.Append(ColorUtility.ToHtmlStringRGB(caster.GetComponent<CombatUnit>().UnitColor));
            sb.Append("\">");
            sb.Append(caster.GetComponent<CombatUnit>().Label);
            sb.Append("</color>");

            sb.Append(" ");
            sb.Append("utilise ");

            sb.Append("<color=\"#");
            sb.Append(ColorUtility.ToHtmlStringRGB(FrameHelper.Instance.Colors[FrameType.Junk]));
            sb.Append("\">");
            sb.Append("ses poings");
            sb.Append("</color>");
            sb.Append(".");
            return sb.ToString();
        }

        /// <summary>
        /// The AP count in the text is fixed at 2.
        /// </summary>
        protected string MsgGainedAP(Unit caster)
        {
            sb.Clear();

            sb.Append("<color=\"#");
            sb.Append(ColorUtility.ToHtmlStringRGB(caster.GetComponent<CombatUnit>().UnitColor));
            sb.Append("\">");
            sb.Append(caster.GetComponent<CombatUnit>().Label);
            sb.Append("</color>");

            sb.Append(" ");
            sb.Append("gagne <color=yellow>2 points d'action</color> en lançant un sort.");
            return sb.ToString();
        }

        protected string MsgMitigatedTrap(Unit caster)
        {
            sb.Clear();

            sb.Append("<color=\"#");
            sb.Append(ColorUtility.ToHtmlStringRGB(caster.GetComponent<CombatUnit>().UnitColor));
            sb.Append("\">");
            sb.Append(caster.GetComponent<CombatUnit>().Label);
            sb.Append("</color>");

            sb.Append(" ");
            sb.Append("a neutralisé un piège.");
            return sb.ToString();
        }

        protected string MsgDamagedAbillity(Unit defender, int damage, string ability)
        {
            sb.Clear();

            sb.Append("<color=\"#");
            sb.Append(ColorUtility.ToHtmlStringRGB(defender.GetComponent<CombatUnit>().UnitColor));
            sb.Append("\">");
            sb.Append(defender.GetComponent<CombatUnit>().Label);
            sb.Append("</color>");

            sb.Append(" perd ");
            sb.Append("<color=\"red\">");
            sb.Append(damage);
            sb.Append(" point</color> of ");
            sb.Append(ability.ToUpper());
            sb.Append(" de façon permanente.");

            return sb.ToString();
        }

        protected string MsgHealed(Unit defender, int damage)
        {
            sb.Clear();

            sb.Append("<color=\"#");
            sb.Append(ColorUtility.ToHtmlStringRGB(defender.GetComponent<CombatUnit>().UnitColor));
            sb.Append("\">");
            sb.Append(defender.GetComponent<CombatUnit>().Label);
            sb.Append("</color>");

            sb.Append(" récupère ");
            sb.Append("<color=\"green\">");
            sb.Append(damage);
            sb.Append(" points</color> de santé.");

            return sb.ToString();
        }

        protected string MsgFarsightDisabled(Unit caster)
        {
            sb.Clear();

            sb.Append("<color=\"#");
            sb.Append(ColorUtility.ToHtmlStringRGB(FrameHelper.Instance.Colors[FrameType.Atypique]));
            sb.Append("\">");
            sb.Append("Vision lointaine");
            sb.Append("</color>");

            sb.Append(" échoue en raison d'un manque d'arme à distance.");
            return sb.ToString();
        }

        public string MsgAutoHitMetalArmor(Unit attacker)
        {
            sb.Clear();

            sb.Append("<color=\"#");
            sb.Append(ColorUtility.ToHtmlStringRGB(attacker.GetComponent<CombatUnit>().UnitColor));
            sb.Append("\">");
            sb.Append(attacker.GetComponent<CombatUnit>().Label);
            sb.Append("</color>");

            sb.Append(" ");

            sb.Append("L'attaque réussit grâce à l'armure métallique.");
            return sb.ToString();
        }

        /// <summary>
        /// The damage shown is fixed at 1.
        /// </summary>
        protected string MsgRottenTouch(Unit unit)
        {
            sb.Clear();

            sb.Append("<color=\"#");
            sb.Append(ColorUtility.ToHtmlStringRGB(unit.GetComponent<CombatUnit>().UnitColor));
            sb.Append("\">");
            sb.Append(unit.GetComponent<CombatUnit>().Label);
            sb.Append("</color>");

            sb.Append(", une poigne corrompue provoque ");
            sb.Append("<color=\"red\">");
            sb.Append(1);
            sb.Append(" de dommage</color>.");
            return sb.ToString();
        }

        /// <summary>
        /// The phrase comes before the unit's name, so the name follows the opening phrase.
        /// </summary>
        protected string MsgTangibilityReduction(Unit unit)
        {
            sb.Clear();

            sb.Append("a touché un point sensible");

            sb.Append("<color=\"#");
            sb.Append(ColorUtility.ToHtmlStringRGB(unit.GetComponent<CombatUnit>().UnitColor));
            sb.Append("\">");
            sb.Append(unit.GetComponent<CombatUnit>().Label);
            sb.Append("</color>");

            sb.Append(" - dommages <color=yellow>réduits de moitié</color>!");
            return sb.ToString();
        }

        /// <summary>
        /// Returns 1 when other's cell has a greater x than this unit's cell, and -1 otherwise,
        /// including equal x.
        /// </summary>
        protected float GetHorizontalDirection(Unit other)
        {
            return other.Cell.transform.position.x > this.Cell.transform.position.x ? 1 : -1;
        }
        /// <summary>
        /// Same rule on y: 1 only when other's cell is strictly higher.
        /// </summary>
        protected float GetVerticalDirection(Unit other)
        {
            return other.Cell.transform.position.y > this.Cell.transform.position.y ? 1 : -1;
        }
        #endregion
        #region touchscreen
        /// <summary>
        /// The mouse handlers pass to the base only while no joystick is active, and the GamePad
        /// methods act only while one is. So exactly one input path drives selection at a time.
        /// </summary>
        protected override void OnMouseDown()
        {
            if (!SettingsManager.Instance.IsJoystickActive())
            {
                base.OnMouseDown();
            }
        }

        protected override void OnMouseEnter()
        {
            if (!SettingsManager.Instance.IsJoystickActive())
            {
                base.OnMouseEnter();
            }
        }

        protected override void OnMouseExit()
        {
            if (!SettingsManager.Instance.IsJoystickActive())
            {
                base.OnMouseExit();
            }
        }

        /// <summary>
        /// Called for gamepad input; does nothing unless a joystick is active.
        /// </summary>
        public void GamePadDown()
        {
            if (SettingsManager.Instance.IsJoystickActive())
            {
                CursorDown();
            }
        }
        protected override void CursorDown()
        {
            base.CursorDown();
        }
        public void GamePadOver()
        {
            if (SettingsManager.Instance.IsJoystickActive())
            {
                CursorEnter();
            }
        }
        protected override void CursorEnter()
        {
            base.CursorEnter();
        }
        public void GamePadExit()
        {
            if (SettingsManager.Instance.IsJoystickActive())
            {
                CursorExit();
            }
        }
        protected override void CursorExit()
        {
            base.CursorExit();
        }
        #endregion
    }
}
