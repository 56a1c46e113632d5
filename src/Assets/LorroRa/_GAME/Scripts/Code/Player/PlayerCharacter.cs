/*
 * Holds the player's character sheet: money, ability and stat objects, ink lists for profession,
 * skills, blessings and titles, and lists of buffs, diseases and curses. SetPlayer fills in a
 * fresh character and replaces the three effect lists with empty ones without calling Remove on
 * earlier effects. Adding an effect appends it to its list and calls its Apply on this character;
 * the RemoveAll methods call each effect's Remove before dropping it. The Calculate methods derive
 * combat values from abilities and stats, and GetStatByLabel maps string labels to the matching
 * Stat.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Ink.Runtime;

namespace LorroRa
{
    public class PlayerCharacter : MonoBehaviour
    {
        /// <summary>
        /// This field hides the inherited Object.name, so it stores the character's name, not the
        /// GameObject's.
        /// </summary>
        public string name;
        public int money;
        public int stash_money;
        public int mithrals;

        public InkList profession;
        public InkList gender;

        public Ability charisma;
        public Ability combat;
        public Ability magic;
        public Ability sanctity;
        public Ability scouting;
        public Ability thievery;
        
        public Stat nahual;
        public Stat nahualDefence;
        public Stat entropy;
        public Stat stamina;
        public MaxStamina max_stamina;
        public Stat defence;
        public Stat rank;
        /// <summary>
        /// Default bases are damage 1 to 1, six action points, crit chance 3, block 0 and range 1;
        /// SetPlayer resets only the damage, crit and block bases.
        /// </summary>
        public Ability minDamage = new Ability(1);
        public Ability maxDamage = new Ability(1);
        public Stat actionPoints = new Stat(6);
        public Stat attackAPCost = new Stat(0);
        public Stat critHitChance = new Stat(3);
        public Stat chanceToBlock = new Stat(0);
        public Stat range = new Stat(1);
        public int bokh_mastery;

        public InkList learnedSkills;
        public InkList skills;
        public InkList blessings;
        public InkList resurrections;
        
        public List<Disease> diseases;
        public List<BuffEffect> buffs;
        public List<Curse> curses;

        public InkList god;
        public InkList titles;
        
        public List<BuffEffect> GetDebuffs()
        {
            // A debuff is any buff whose id is in Constants.SPECIAL_DEBUFFS. The result is a new
            // list, so removing items from it does not change buffs.
            return buffs.Where(special_debuff => Constants.SPECIAL_DEBUFFS.Contains(special_debuff.id)).ToList();
        }

        public void SetBuff(BuffEffect buff)
        {
            // No duplicate check, so the same effect can be listed and applied twice; the other
            // Set methods behave the same way.
            buffs.Add(buff);
            buff.Apply(this);
        }

        public void RemoveAllBuffs()
        {
            // Walks backwards so RemoveAt never shifts an index still to be visited, and each
            // effect's Remove runs while it is still in the list; the disease and curse versions
            // do the same.
            for (int i = buffs.Count - 1; i >= 0; i--)
            {
                buffs[i].Remove(this);
                buffs.RemoveAt(i);
            }
        }
        
        public void SetDisease(Disease disease)
        {
            diseases.Add(disease);
            disease.Apply(this);
        }

        public void RemoveAllDiseases()
        {
            for (int i = diseases.Count - 1; i >= 0; i--)
            {
                diseases[i].Remove(this);
                diseases.RemoveAt(i);
            }
        }
        
        public void SetCurse(Curse curse)
        {
            curses.Add(curse);
            curse.Apply(this);
        }

        public void RemoveAllCurses()
        {
            for (int i = curses.Count - 1; i >= 0; i--)
            {
                curses[i].Remove(this);
                curses.RemoveAt(i);
            }
        }
        
        public bool HasDisease(string id)
        {
            // Returns true on the first exact id match and false for an empty list; search order
            // does not change the result.
            for (int i = diseases.Count - 1; i >= 0; i--)
            {
                if (diseases[i].id.Equals(id))
                    return true;
            }

            return false;
        }

        public bool HasCurse(string id)
        {
            for (int i = curses.Count - 1; i >= 0; i--)
            {
                if (curses[i].id.Equals(id))
                    return true;
            }

            return false;
        }

        public void SetPlayer(string name, InkList profession, InkList gender, int charisma, int combat, int magic, int sanctity, int scouting, int thievery, 
            int stamina, int defence, int rank, int money, InkList skills)
        {
            this.name = name;
            this.profession = profession;
            this.gender = gender;
            this.charisma = new Ability(charisma);
            this.combat = new Ability(combat);
            this.magic = new Ability(magic);
            this.sanctity = new Ability(sanctity);
            this.scouting = new Ability(scouting);
            this.thievery = new Ability(thievery);
            this.stamina = new Stat(stamina);
            // One starting value seeds both current and maximum stamina.
            this.max_stamina = new MaxStamina(stamina);
            this.defence = new Stat(defence);
            this.minDamage.baseValue = 1;
            this.maxDamage.baseValue = 1;
            this.critHitChance.baseValue = 3;
            this.chanceToBlock.baseValue = 0;
            this.rank = new Stat(rank);
            this.money = money;
            this.mithrals = 0;
            this.stash_money = 0;
            // Both fields get the same InkList reference, so until one of them is reassigned,
            // changes made through one show in the other.
            learnedSkills = skills;
            this.skills = skills;
            diseases = new List<Disease>();
            buffs = new List<BuffEffect>();
            curses = new List<Curse>();
            bokh_mastery = 0;
            nahual = new Stat(0);
            nahualDefence = new Stat(0);
            entropy = new Stat(0);
        }
        
        public int CalculateDefence()
        {
            // Combat is read through ValueWithNegatives, while defence uses Value.
            var defence = this.combat.ValueWithNegatives + this.defence.Value;
            
            return (int)defence;
        }

        public int CalculateOffence()
        {
            float offence = this.combat.Value;
            
            // Equipping the awakened baton switches the offence source from combat to magic; any
            // other weapon, or none, keeps combat.
            Weapon weapon = InventoryController.Instance.inventory.GetEquippedWeapon();
            if (weapon != null && weapon.id.Equals("nopaltis_baton_awakened")) {
                offence = this.magic.Value;
            }          
            
            return (int)offence;
        }
        
        public int CalculateNahualOffence()
        {
            return (int)this.nahual.Value;
        }
        
        public int CalculateNahualDefence()
        {
            // Takes the higher of sanctity and magic, then adds nahual's baseValue (not its Value)
            // and nahualDefence's Value; for example, sanctity 5, magic 7, nahual base 2 and
            // nahualDefence 1 give 10.
            int spiritualDefense = this.sanctity.ValueWithNegatives > this.magic.ValueWithNegatives ? (int)this.sanctity.ValueWithNegatives : (int)this.magic.ValueWithNegatives;
            
            return this.nahual.baseValue + spiritualDefense + (int)this.nahualDefence.Value;
        }

        public Stat GetStatByLabel(string label)
        {
            switch (label)
            {
                case "combat":
                    return combat;
                case "charisma":
                    return charisma;
                case "magic":
                    return magic;
                case "sanctity":
                    return sanctity;
                case "scouting":
                    return scouting;
                case "thievery":
                    return thievery;
                case "rank":
                    return rank;
                case "defence":
                    return defence;
                case "min_damage":
                    return minDamage;
                case "max_damage":
                    return maxDamage;
                // The label "ap" returns attackAPCost; the action point pool uses the
                // "actionPoints" label.
                case "ap":
                    return attackAPCost;
                case "range":
                    return range;
                case "stamina":
                    return stamina;
                case "max_stamina":
                    return max_stamina;
                case "chanceToBlock":
                    return chanceToBlock;
                case "critHitChance":
                    return critHitChance;
                case "nahual":
                    return nahual;
                case "nahualDefence":
                    return nahualDefence;
                case "actionPoints":
                    return actionPoints;
                default:
                    // Unknown labels log an error and return combat instead of null.
                    Debug.LogError("Function GetStatByLabel() got an unexpected switch case value!");
                    return combat;
            }
        }

        public bool HasSkill(string skillID)
        {
            // Checks the current skills list, which SetPlayer starts as the same list as
            // learnedSkills.
            return skills.ContainsItemNamed(skillID);
        }

        public bool HasLearnedSkill(string skillID)
        {
            return learnedSkills.ContainsItemNamed(skillID);
        }

        // a skill the player has learned (memorized or not), as skill requirements ask
        public bool HasSkillById(string skillID)
        {
            return HasLearnedSkill(skillID);
        }

        public int GetMoney(CurrencyType type = CurrencyType.Shards)
        {
            // Any type other than Mithrals, including the default Shards, returns money.
            return type == CurrencyType.Mithrals ? mithrals : money;
        }

        public string GetAbilityLabelAtRandom()
        {
            var abilities = new List<string>()
            {
                "charisma", "combat", "magic", "sanctity", "scouting", "thievery",
            };
            
            // The int overload of Random.Range excludes the upper bound, so indices 0 to 5 are
            // equally likely.
            var randomIndex = Random.Range(0, abilities.Count);

            return abilities[randomIndex];
        }

        public bool IsPowerUnleashed()
        {
            var isPowerUnleashed = false;
            // Needs rank and all six abilities at 12 or more, reading only baseValue and not
            // Value.
            if (rank.baseValue >= 12 && charisma.baseValue >= 12 && thievery.baseValue >= 12 && 
                combat.baseValue >= 12 && sanctity.baseValue >= 12 && magic.baseValue >= 12 && scouting.baseValue >= 12)
                isPowerUnleashed = true;
            
            return isPowerUnleashed;
        }
    }
}
