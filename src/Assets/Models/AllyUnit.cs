/*
 * Combat companion built on CombatUnit. Its attack range type, animation, sound, title,
 * description and icon all come from unarmedAttackData, so IsUnitRanged, AttackAnimation and
 * GetBasicAttack stay consistent only while that one source is set. Illusion allies get a
 * separate, recoloured highlighter, and the resilience buff stacks by extending its duration.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using TMPro;

using LorroRa.Story.UI;

namespace LorroRa.Story
{
    /// <summary>
    /// A class for the companion units
    /// </summary>
    /// Inherits from CombatUnit
    public class AllyUnit : CombatUnit
    {
        /// <summary>
        /// Read only by GetPlayerFigure, which finds the figure of the current gamebook character.
        /// </summary>
        public CharacterList charactersDB;
        public string allyID;

        public int UnarmedAttackAPCost = 3;

        public void SetAllyUnitInitialStats(string allyID)
        {
            this.allyID = allyID;

            // Init unit highlighter
            if (allyID.Contains("illusion"))
            {
                unitHighlighter.gameObject.SetActive(false);
                unitHighlighter = CharacterController.Instance.InitCharacterUnit(transform);
                unitHighlighter.SetIllusoryColor();
            }
        }

        public override IEnumerator AttackAnimation(Unit other)
        {
            // isMoving stays true through the fixed half-second wait below, while the jerk
            // coroutine runs alongside it.
            isMoving = true;
            StartCoroutine(unitHighlighter.Jerk(other, 0.25f));

            //VFX
            string animationID = unarmedAttackData.animationID;

            // Ranged attacks fire a projectile from this unit to the target and play the attack
            // sound. Melee attacks play the effect at the target, facing the horizontal direction,
            // with no sound played here.
            if (IsUnitRanged())
            {
                VFXManager.Instance.Shoot(animationID, transform.position, new ProjectileParams(other.transform.position, null, other, this), 0, 0f);
                MonoSingleton<SoundManager>.Instance.PlaySingle(unarmedAttackData.audioID);
            }
            else
            {
                VFXManager.Instance.Play(animationID, other.transform.position, other.GetComponent<CombatUnit>(), 0, GetHorizontalDirection(other));
            }

            yield return new WaitForSeconds(0.5f);
            isMoving = false;
        }

        public override bool IsUnitRanged()
        {
            if (unarmedAttackData.rangeType == RangeType.Ranged)
            {
                return true;
            }
            return false;
        }

        public override void ReduceHitPoints(int damage)
        {
            HitPoints -= damage;
            // Keeps HitPoints within 0..TotalHitPoints: 5 HP taking 8 damage ends at 0, and
            // negative damage heals but stops at the maximum.
            HitPoints = Mathf.Clamp(HitPoints, 0, TotalHitPoints);
            OnUnitDamaged();
        }

        public override void MarkAsDestroyed()
        {
            VFXManager.Instance.Play(DeathAnimationID, this, 0, 0f);
        }

        public override Skill GetBasicAttack()
        {
            // A new Skill instance is made on every call, and its description appends the range
            // from GetMinDamageFactor and GetMaxDamageFactor.
            Skill attack = (Skill)ScriptableObject.CreateInstance(typeof(Skill));

            string title = unarmedAttackData.title;
            string desc = unarmedAttackData.desc + "\n\nThis attack deals <color=\"white\">" + GetMinDamageFactor().ToString() + "-" + GetMaxDamageFactor().ToString() + " Damge</color>";

            Sprite icon = unarmedAttackData.icon;
            int apCost = this.AttackAPCost;
            int damageMod = 0;
            int cooldown = 1;
            int range = AttackRange;
            int aoe = 0;
            int maxCharges = -1;
            int type = 0;

            attack.SetSkillData(title, desc, icon, apCost, damageMod, cooldown, range, aoe, maxCharges, type);

            return attack;
        }

        public void SetResilientStatus()
        {
            ResilientCompanionBuff resilientBuff = new ResilientCompanionBuff(100);
            Buff newBuff = resilientBuff.Clone();

            // Only one resilience buff is kept. An existing one gains 100 duration; otherwise the
            // clone is added and applied. Buff listeners are notified in both cases.
            Buff currentBuff = FindBuffOfType<ResilientCompanionBuff>();

            if (currentBuff != null)
            {
                currentBuff.Duration += 100;
            }
            else
            {
                Buffs.Add(newBuff);
                newBuff.Apply(this);
            }

            OnUnitBuffsUpdated(this, new EventArgs());
        }

        private CharacterFigure GetPlayerFigure()
        {
            return charactersDB.FindCharFigureByCharacter(MonoSingleton<GamebookManager>.Instance.character);
        }

    }
}
