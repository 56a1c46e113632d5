/*
 * Runs one enemy in hex combat: the enemyID string picks which extra effects fire when it deals
 * damage, when its turn or a round starts, and which statuses its hits leave on the target.
 * SetEnemyInitialStats must run first, because it stores enemyID and reads story flags and
 * codewords from GamebookManager to override starting hit points, weaken or stun the unit, and
 * swap its highlighter. Skills that hit several units or take time run as coroutines, and the
 * animated ones hold isMoving true for a half-second effect. Targets come from CombatController,
 * which also receives the log lines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LorroRa.Story.Combat;

namespace LorroRa
{
	public class EnemyUnit : CombatUnit
	{
		/// <summary>
		/// Effect object shown only while the combat controller reports a spirit combat; Start sets
		/// its active state once.
		/// </summary>
		[SerializeField]
		private GameObject _spiritualCombatVFX;

		/// <summary>
		/// Unit data that SummonBadgerCompanion spawns on the chosen cell.
		/// </summary>
		public UnitData badgerData;

		/// <summary>
		/// When true, ApplyStatuses adds the is_wounded story flag each time this enemy's statuses
		/// are applied to a hero.
		/// </summary>
		public bool isAflicting;

		/// <summary>
		/// Every per-enemy behaviour below is chosen by an exact string comparison on this value,
		/// so it must be non-null before any hook that compares it runs, because Equals is called
		/// on it directly.
		/// </summary>
		public string enemyID;

		private int counter;

		/// <summary>
		/// Without a combat controller the method returns right after base setup, leaving the
		/// effect object in whatever active state it already had.
		/// </summary>
		protected override void Start()
		{
			base.Start();
			if (CombatController.Instance == null)
			{
				return;
			}
			_spiritualCombatVFX.gameObject.SetActive(CombatController.Instance.IsSpiritCombat());
		}

		/// <summary>
		/// Left empty, so the calls to it at the end of DragonBreath, CastEntanglingBolas and
		/// CastVenomousJab do nothing in this class.
		/// </summary>
		protected override void UpdateStateIfFinished()
		{
		}

		/// <summary>
		/// Runs the base damage handling first, then adds on-hit effects chosen by enemyID; the
		/// hangman and nyar_tracker effects only reach heroes, while lightning_bird treats the
		/// defender as a CombatUnit and strikes at difficulty 14.
		/// </summary>
		protected override void OnAttackDamageDealt(Unit defender)
		{
			base.OnAttackDamageDealt(defender);
			if ((enemyID.Equals("hangman") && defender is HeroUnit))
			{
				((defender as HeroUnit)).OnShadowbaneHit();
			}
			if (enemyID.Equals("lightning_bird"))
			{
				((defender as CombatUnit)).OnLightningStrikeHit(this, 14);
			}
			// A nyar_tracker rolls once per damaging hit on a hero: 3 or 4 entangles, 2 or 5
			// poisons, and 1 or any result without a case adds nothing.
			if ((enemyID.Equals("nyar_tracker") && defender is HeroUnit))
			{
				switch (RollDice(1))
				{
				case 1:
					break;
				case 3:
				case 4:
					CastEntanglingBolas((defender as HeroUnit));
					break;
				case 2:
				case 5:
					CastVenomousJab((defender as HeroUnit));
					break;
				}
			}
		}

		/// <summary>
		/// Passes this enemy to the hero as the source of the effect; OnRoundStart calls it with
		/// the player unit.
		/// </summary>
		public void ShadowFall(Unit other)
		{
			(other as HeroUnit).OnShadowfallHit(this);
		}

		public void WaterTorrent(Unit other)
		{
			(other as HeroUnit).OnWaterTorrentHit(this);
		}

		public void StunningBlow()
		{
		}

		/// <summary>
		/// Shakes the unit, then fires a fireball projectile from four units above its position at
		/// the target, using the fireball skill for the projectile parameters.
		/// </summary>
		public void DragonBreath(Unit other)
		{
			Shake(transform.position + new Vector3(2f, 0f, 0f), 0.15f, 4f, 0.1f);
			Vector3 vector = new Vector3(transform.position.x, transform.position.y + 4f, transform.position.z);
			VFXManager.Instance.Shoot("FireballMissile", vector, new ProjectileParams(other.transform.position, MonoSingleton<GamebookManager>.Instance.GetSkillByID("fireball"), other, this));
			MonoSingleton<SoundManager>.Instance.PlaySingle("Fire Spell 02");
			UpdateStateIfFinished();
		}

		/// <summary>
		/// Starts the coroutine and returns at once, so the hits land over time after the caller
		/// has moved on.
		/// </summary>
		public void CracklingArmour(int difficulty)
		{
			StartCoroutine(CastCracklingArmour(difficulty));
		}

		/// <summary>
		/// Hits each unit from GetAllyUnits in list order with 0.2 s between hits; with five units
		/// the last hit lands 0.8 s after the first.
		/// </summary>
		private IEnumerator CastCracklingArmour(int difficulty)
		{
			List<Unit> list = CombatController.Instance.GetAllyUnits();
			foreach (Unit item in list)
			{
				if (item == null)
				{
					yield return 0;
				}
				(item as CombatUnit).OnCracklingArmourHit(this, difficulty);
				yield return new WaitForSeconds(0.2f);
			}
		}

		public void MinorLightningStrike(int difficulty)
		{
			StartCoroutine(CastMinorLightningStrike(difficulty));
		}

		/// <summary>
		/// Spaces hits the same way as CastCracklingArmour but applies a lightning strike of the
		/// given difficulty; the scholar calls it at 14 at each turn start.
		/// </summary>
		private IEnumerator CastMinorLightningStrike(int difficulty)
		{
			List<Unit> list = CombatController.Instance.GetAllyUnits();
			foreach (Unit item in list)
			{
				if (item == null)
				{
					yield return 0;
				}
				(item as CombatUnit).OnLightningStrikeHit(this, difficulty);
				yield return new WaitForSeconds(0.2f);
			}
		}

		public void Pacify(Unit defender)
		{
		}

		/// <summary>
		/// Summons only when the enemy AI player is available, on a free neighbouring cell found
		/// opposite the direction (-1, 0) from this unit's cell; if there is no such cell, nothing
		/// happens.
		/// </summary>
		public void SummonUnit()
		{
			if (!CombatController.Instance.IsEnemyAIPlayerAvailable())
			{
				return;
			}
			List<Cell> neighbours = Cell.GetNeighbours(CombatController.Instance.CellGrid.Cells);
			Cell freeCellOppositeOfDirection = Cell.GetComponent<CombatHexagon>().GetFreeCellOppositeOfDirection(neighbours, Cell, new Vector3(-1f, 0f));
			if (!(freeCellOppositeOfDirection == null))
			{
				StartCoroutine(SummonBadgerCompanion(freeCellOppositeOfDirection));
			}
		}

		/// <summary>
		/// Spawns badgerData on the target cell, logs the summon and plays smoke and a sound;
		/// isMoving stays true for the 0.5 s that follows, so the unit counts as busy meanwhile.
		/// </summary>
		public IEnumerator SummonBadgerCompanion(Cell targetCell)
		{
			isMoving = true;
			CombatController.Instance.SpawnEnemy(targetCell, badgerData);
			CombatController.Instance.Log(MsgSummon(this, badgerData));
			VFXManager.Instance.Play("Smoke", targetCell.transform.position);
			MonoSingleton<SoundManager>.Instance.PlaySingle("Bear");
			yield return new WaitForSeconds(0.5f);
			isMoving = false;
		}

		public override void OnTurnStart()
		{
			base.OnTurnStart();
			if (enemyID.Equals("scholar"))
			{
				MinorLightningStrike(14);
			}
		}

		/// <summary>
		/// Fires round-start abilities by enemyID after the base handling, and does nothing when
		/// the player unit is missing or not a HeroUnit. Most branches are skipped while the unit
		/// is stunned, but the storm_demon_v and thunder_beast armour is cast even then.
		/// </summary>
		public override void OnRoundStart(int currentRound)
		{
			base.OnRoundStart(currentRound);
			HeroUnit heroUnit = CombatController.Instance.GetPlayerUnit() as HeroUnit;
			if (heroUnit == null)
			{
				return;
			}
			if (enemyID.Equals("hangman_crags") && !IsStunned())
			{
				ShadowFall(heroUnit);
			}
			if (enemyID.Equals("water_drake_lake") && !IsStunned())
			{
				WaterTorrent(heroUnit);
			}
			if (enemyID.Equals("storm_demon_v"))
			{
				CracklingArmour(12);
			}
			// Dragons breathe only when the round number is a multiple of four: rounds 0, 4, 8 and
			// so on.
			if ((enemyID.Equals("dragon") || enemyID.Equals("blue_dragon")) && !IsStunned() && currentRound % 4 == 0)
			{
				DragonBreath(heroUnit);
			}
			// currentRound + 1 == 1 matches round 0 and (currentRound + 1) % 2 == 0 matches odd
			// rounds, so the vial is thrown on rounds 0, 1, 3, 5 and so on; serpent and tsuchigumo
			// below follow the same schedule.
			if (enemyID.Equals("toad_demon") && !IsStunned() && (currentRound + 1 == 1 || (currentRound + 1) % 2 == 0))
			{
				Skill poisonousVial = MonoSingleton<GamebookManager>.Instance.GetSkillByID("poisonous_vial");
				PoisonousVial(poisonousVial, heroUnit);
			}
			if (enemyID.Equals("serpent") && !IsStunned() && (currentRound + 1 == 1 || (currentRound + 1) % 2 == 0))
			{
				Skill poisonousVial = MonoSingleton<GamebookManager>.Instance.GetSkillByID("poisonous_vial");
				PoisonousVial(poisonousVial, heroUnit);
			}
			if (enemyID.Equals("tsuchigumo") && !IsStunned() && (currentRound + 1 == 1 || (currentRound + 1) % 2 == 0))
			{
				Skill poisonousVial = MonoSingleton<GamebookManager>.Instance.GetSkillByID("poisonous_vial");
				PoisonousVial(poisonousVial, heroUnit);
			}
			if (enemyID.Equals("thunder_beast"))
			{
				CracklingArmour(20);
			}
			// Mujina curses on round 0 and then whenever currentRound + 1 is a multiple of five,
			// that is rounds 0, 4, 9, 14, passing -6 to Curse.
			if (enemyID.Equals("mujina") && !IsStunned() && (currentRound + 1 == 1 || (currentRound + 1) % 5 == 0))
			{
				Skill curse = MonoSingleton<GamebookManager>.Instance.GetSkillByID("curse");
				Curse(curse, heroUnit, -6);
			}
			// One roll: 1 or 2 casts armour at 20, 3 or 4 restores 4 to itself but only when below
			// full hit points, 5 burns the hero but only within the cleansing flame skill's range,
			// and any other result does nothing.
			if (enemyID.Equals("the_enemy") && !IsStunned())
			{
				switch (RollDice(1))
				{
				case 1:
				case 2:
					CracklingArmour(20);
					break;
				case 3:
				case 4:
					if (HitPoints < TotalHitPoints)
					{
						Skill restore = MonoSingleton<GamebookManager>.Instance.GetSkillByID("restore");
						StartCoroutine(Restore(restore, new List<Unit> { this }, 4));
					}
					break;
				case 5:
				{
					Skill cleansingFlame = MonoSingleton<GamebookManager>.Instance.GetSkillByID("cleansing_flame");
					if (IsUnitWithinSkillRange(heroUnit, Cell, cleansingFlame.minRange, cleansingFlame.maxRange))
					{
						CleansingFlame(cleansingFlame, heroUnit);
					}
					break;
				}
				}
			}
			if (enemyID.Equals("baron_moonshine") && !IsStunned())
			{
				switch (RollDice(1))
				{
				case 1:
					CastWeakanedAssault(heroUnit);
					break;
				case 2:
					SetObfuscationBlessingStatus();
					break;
				case 3:
				case 4:
					CastVitalityDrain(heroUnit);
					break;
				case 5:
					CastRejuvination();
					break;
				}
			}
			if (enemyID.Equals("namagal_human") && !IsStunned())
			{
				switch (RollDice(1))
				{
				case 2:
					SetObfuscationBlessingStatus();
					break;
				case 5:
					CastRejuvination();
					break;
				}
			}
			if ((enemyID.Equals("morituri") || enemyID.Equals("morituri_forest")) && !IsStunned())
			{
				ShadowFall(heroUnit);
			}
			// Tries a summon every round; SummonUnit itself decides whether a free cell exists.
			if (enemyID.Equals("badger_spectral") && !IsStunned())
			{
				SummonUnit();
			}
		}

		/// <summary>
		/// Heals this unit through the restore skill's coroutine by a RollDice(2) amount, where
		/// the_enemy's roll passes a fixed 4.
		/// </summary>
		private void CastRejuvination()
		{
			CombatController.Instance.Log(MsgUsedSkill(this, null, "Rejuvination"));
			Skill restore = MonoSingleton<GamebookManager>.Instance.GetSkillByID("restore");
			StartCoroutine(Restore(restore, new List<Unit> { this }, RollDice(2)));
		}

		/// <summary>
		/// Deals RollDice(2) as spell damage to the hero, then plays the shadow effect and sound.
		/// </summary>
		private void CastVitalityDrain(HeroUnit other)
		{
			CombatController.Instance.Log(MsgUsedSkill(this, other, "Vitality Drain"));
			other.DealSpellDamange(RollDice(2));
			VFXManager.Instance.Play("ShadowExplosion", other.transform.position, this);
			MonoSingleton<SoundManager>.Instance.PlaySingle("Shadow Attack 4");
		}

		private void CastWeakanedAssault(HeroUnit other)
		{
			if (other == null)
			{
				return;
			}
			CombatController.Instance.Log(MsgUsedSkill(this, other, "Weakened Assault"));
			VFXManager.Instance.Play("CurseBuff", other.transform.position, other.GetComponent<CombatUnit>());
			MonoSingleton<SoundManager>.Instance.PlaySingle("Curse");
			other.SetWeakened(1, 20, true);
		}

		private void CastEntanglingBolas(HeroUnit other)
		{
			if (other == null)
			{
				return;
			}
			CombatController.Instance.Log(MsgUsedSkill(this, other, "Entangling Bolas"));
			VFXManager.Instance.Play("StarsExplosion", other.transform.position, other.GetComponent<CombatUnit>());
			MonoSingleton<SoundManager>.Instance.PlaySingle("Whoosh 05");
			other.SetWeakened(4, 20);
			UpdateStateIfFinished();
		}

		/// <summary>
		/// Poisons for the duration set on the poisonous_vial skill, so changing that skill also
		/// changes this jab.
		/// </summary>
		private void CastVenomousJab(HeroUnit other)
		{
			if (other == null)
			{
				return;
			}
			CombatController.Instance.Log(MsgUsedSkill(this, other, "Poisonous Jab"));
			VFXManager.Instance.Play("PoisonExplosion", other);
			MonoSingleton<SoundManager>.Instance.PlaySingle("Poison");
			other.OnPoisoned(MonoSingleton<GamebookManager>.Instance.GetSkillByID("poisonous_vial").duration);
			UpdateStateIfFinished();
		}

		/// <summary>
		/// Ranged units shoot a projectile from their own position, built from a throwaway Skill
		/// whose id is the animation id; melee units play the effect on the target, facing its
		/// horizontal direction. Either way isMoving is held for 0.5 s.
		/// </summary>
		public override IEnumerator AttackAnimation(Unit other)
		{
			isMoving = true;
			StartCoroutine(unitHighlighter.Jerk(other));
			if (IsUnitRanged())
			{
				Skill skill = new Skill();
				skill.id = unarmedAttackData.animationID;
				VFXManager.Instance.Shoot(unarmedAttackData.animationID, transform.position, new ProjectileParams(other.transform.position, skill, other, this));
				MonoSingleton<SoundManager>.Instance.PlaySingle(unarmedAttackData.audioID);
			}
			else
			{
				VFXManager.Instance.Play(unarmedAttackData.animationID, other.GetComponent<CombatUnit>(), 0, GetHorizontalDirection(other));
			}
			yield return new WaitForSeconds(0.5f);
			isMoving = false;
		}

		/// <summary>
		/// Ranged only when the unarmed attack data says so; any other range type counts as melee.
		/// </summary>
		public override bool IsUnitRanged()
		{
			if (unarmedAttackData.rangeType == RangeType.Ranged)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Only plays the death effect; the base method is not called.
		/// </summary>
		public override void MarkAsDestroyed()
		{
			VFXManager.Instance.Play(DeathAnimationID, this);
		}

		/// <summary>
		/// Subtracts, then clamps to the range 0 to TotalHitPoints before OnUnitDamaged runs: 5 hit
		/// points taking 8 damage end at 0, and a negative damage value heals no higher than the
		/// total.
		/// </summary>
		public override void ReduceHitPoints(int damage)
		{
			HitPoints -= damage;
			HitPoints = Mathf.Clamp(HitPoints, 0, TotalHitPoints);
			OnUnitDamaged();
		}

		/// <summary>
		/// Stores the id and the affliction flag, then applies story overrides: a nonzero stamina
		/// replaces HitPoints without changing TotalHitPoints, and story statuses follow. the_enemy
		/// and the_living_rage get a new character highlighter in a darkened or raging colour, and
		/// the living rage takes the player unit's total hit points as both its current and total
		/// values.
		/// </summary>
		public void SetEnemyInitialStats(string enemyID, bool isAflicting)
		{
			this.enemyID = enemyID;
			this.isAflicting = isAflicting;
			int enemyStaminaBasedOnStory = GetEnemyStaminaBasedOnStory(enemyID);
			if (enemyStaminaBasedOnStory != 0)
			{
				HitPoints = enemyStaminaBasedOnStory;
			}
			SetEnemyInitialStatusBasedOnStory(enemyID);
			if (enemyID.Equals("the_enemy"))
			{
				unitHighlighter.gameObject.SetActive(false);
				unitHighlighter = CharacterController.Instance.InitCharacterUnit(base.transform);
				unitHighlighter.SetDarkenColor();
			}
			if (enemyID.Equals("the_living_rage"))
			{
				unitHighlighter.gameObject.SetActive(false);
				unitHighlighter = CharacterController.Instance.InitCharacterUnit(base.transform);
				unitHighlighter.SetRagingColor();
				HitPoints = CombatController.Instance.GetPlayerUnit().TotalHitPoints;
				TotalHitPoints = HitPoints;
			}
		}

		/// <summary>
		/// The affliction is applied before the hero check, so ApplyAfliction sees any defender;
		/// the per-id effects after it only reach heroes, with bleed difficulties from 14 to 22.
		/// </summary>
		public override void ApplyStatuses(Unit defender)
		{
			if (isAflicting)
			{
				ApplyAfliction(defender);
			}
			if (!(defender is HeroUnit))
			{
				return;
			}
			if (enemyID.Equals("irmak_spectre"))
			{
				(defender as HeroUnit).OnPacifyHit(this);
			}
			if (enemyID.Equals("kaschuf"))
			{
				(defender as HeroUnit).OnStunningBlowHit(this, 14);
			}
			if (enemyID.Equals("vampire_uttaku"))
			{
				(defender as HeroUnit).SetWeakened(1, 20, true);
			}
			if (enemyID.Equals("big_boy"))
			{
				(defender as HeroUnit).OnStunningBlowHit(this, 16);
			}
			if (enemyID.Equals("bull"))
			{
				(defender as HeroUnit).OnBleedAttackHit(this, 14);
			}
			if (enemyID.Equals("flying_head"))
			{
				(defender as HeroUnit).OnBleedAttackHit(this, 14);
			}
			if (enemyID.Equals("chon_chon"))
			{
				(defender as HeroUnit).OnBleedAttackHit(this, 17);
			}
			if (enemyID.Equals("snow_wolf"))
			{
				(defender as HeroUnit).OnBleedAttackHit(this, 14);
			}
			if (enemyID.Equals("demon_salakar"))
			{
				(defender as HeroUnit).OnBleedAttackHit(this, 22);
			}
		}

		/// <summary>
		/// Adds the is_wounded flag only for hero defenders; an exception from AddFlag is caught
		/// and logged as a warning, so the hit goes on.
		/// </summary>
		private void ApplyAfliction(Unit defender)
		{
			string text = "is_wounded";
			try
			{
				if (defender is HeroUnit)
				{
					MonoSingleton<GamebookManager>.Instance.AddFlag(text);
				}
			}
			catch
			{
				Debug.LogWarning("Warning! Trying to set Is Wounded By by an enemy that is non-existing in INK as a flag!");
			}
		}

		/// <summary>
		/// Stunned exactly when a StunBuff is present.
		/// </summary>
		public override bool IsStunned()
		{
			if (FindBuffOfType<StunBuff>() != null)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns 0 to mean no override. Most ids set a fixed value only when their dmg_ flag is
		/// present. Tsuchigumo gets 33 minus Unity's integer Random.Range(3, 19), which excludes
		/// 19, so 15 to 30. Slank always overrides: 66, or 55 with the maiden codeword, then 4 less
		/// with its flag, for example 62 or 51. Salakar checks dmg_salakar_traitors instead.
		/// </summary>
		private int GetEnemyStaminaBasedOnStory(string enemyID)
		{
			int num = 0;
			if (enemyID.Equals("sir_leo"))
			{
				if (MonoSingleton<GamebookManager>.Instance.HasFlag("dmg_" + enemyID))
				{
					num = 6;
				}
			}
			else if (enemyID.Equals("snake_demon"))
			{
				if (MonoSingleton<GamebookManager>.Instance.HasFlag("dmg_" + enemyID))
				{
					num = 10;
				}
			}
			else if (enemyID.Equals("tsuchigumo"))
			{
				if (MonoSingleton<GamebookManager>.Instance.HasFlag("dmg_" + enemyID))
				{
					num = 33 - UnityEngine.Random.Range(3, 19);
				}
			}
			else if (enemyID.Equals("blue_dragon"))
			{
				if (MonoSingleton<GamebookManager>.Instance.HasFlag("dmg_" + enemyID))
				{
					num = 40;
				}
			}
			else if (enemyID.Equals("slank"))
			{
				num = 66;
				if (MonoSingleton<GamebookManager>.Instance.HasCodeword("maiden"))
				{
					num = 55;
				}
				if (MonoSingleton<GamebookManager>.Instance.HasFlag("dmg_" + enemyID))
				{
					num -= 4;
				}
			}
			else if (enemyID.Equals("giant"))
			{
				if (MonoSingleton<GamebookManager>.Instance.HasFlag("dmg_" + enemyID))
				{
					num = 10;
				}
			}
			else if (enemyID.Equals("salakar") && MonoSingleton<GamebookManager>.Instance.HasFlag("dmg_salakar_traitors"))
			{
				num = 10;
			}
			return num;
		}

		/// <summary>
		/// Sets story-driven starting statuses: dmg_ flags weaken several ids by 2, the maiden
		/// codeword weakens slank by 5, and surprise flags stun salakar, assassin or ogre for 2.
		/// Salakar and ogre also remove the flag they checked, so it counts for one fight only.
		/// </summary>
		private void SetEnemyInitialStatusBasedOnStory(string enemyID)
		{
			if (enemyID.Equals("snake_demon"))
			{
				if (MonoSingleton<GamebookManager>.Instance.HasFlag("dmg_" + enemyID))
				{
					GetComponent<CombatUnit>().SetWeakened(2);
				}
			}
			else if (enemyID.Equals("chameleon"))
			{
				if (MonoSingleton<GamebookManager>.Instance.HasFlag("dmg_" + enemyID))
				{
					GetComponent<CombatUnit>().SetWeakened(2);
				}
			}
			else if (enemyID.Equals("warrior_maid"))
			{
				if (MonoSingleton<GamebookManager>.Instance.HasFlag("dmg_" + enemyID))
				{
					GetComponent<CombatUnit>().SetWeakened(2);
				}
			}
			else if (enemyID.Equals("blue_dragon"))
			{
				if (MonoSingleton<GamebookManager>.Instance.HasFlag("dmg_" + enemyID))
				{
					GetComponent<CombatUnit>().SetWeakened(2);
				}
			}
			else if (enemyID.Equals("morituri"))
			{
				if (MonoSingleton<GamebookManager>.Instance.HasFlag("dmg_" + enemyID))
				{
					GetComponent<CombatUnit>().SetWeakened(2);
				}
			}
			else if (enemyID.Equals("slank"))
			{
				if (MonoSingleton<GamebookManager>.Instance.HasCodeword("maiden"))
				{
					GetComponent<CombatUnit>().SetWeakened(5);
				}
			}
			else if (enemyID.Equals("salakar"))
			{
				if (MonoSingleton<GamebookManager>.Instance.HasFlag("surprised_" + enemyID))
				{
					MonoSingleton<GamebookManager>.Instance.RemoveFlag("surprised_" + enemyID);
					GetComponent<CombatUnit>().SetStunBuff(2);
				}
				if (MonoSingleton<GamebookManager>.Instance.HasFlag("dmg_" + enemyID))
				{
					GetComponent<CombatUnit>().SetWeakened(2);
				}
			}
			else if (enemyID.Equals("assassin"))
			{
				if (MonoSingleton<GamebookManager>.Instance.HasFlag("surprised_assassins"))
				{
					MonoSingleton<GamebookManager>.Instance.RemoveFlag("surprised_" + enemyID);
					GetComponent<CombatUnit>().SetStunBuff(2);
				}
			}
			else if (enemyID.Equals("ogre") && MonoSingleton<GamebookManager>.Instance.HasFlag("surprised_garl"))
			{
				MonoSingleton<GamebookManager>.Instance.RemoveFlag("surprised_garl");
				GetComponent<CombatUnit>().SetStunBuff(2);
			}
		}
	}
}
