using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// The template of an enemy or a summoned ally: its combat stats (as CombatUnit.SetInitialStats takes them),
    /// its looks, and its bestiary entry.
    /// </summary>
    [CreateAssetMenu(fileName = "New Unit", menuName = "LorroRa/Unit Data")]
    public class UnitData : ScriptableObject
    {
        public string id;
        public string title;
        [TextArea]
        public string desc;

        [Header("Combat Stats")]
        public int stamina;
        public int range;
        public int offence;
        public int defence;
        public int minDamage;
        public int maxDamage;
        public int critHitChance;
        public int chanceToBlock;
        public int movementPoints;
        public int actionPoints;
        public int attackAPCost;
        public int movementSpeed;
        public bool isAflicting;
        public AttackData basicAttackData;

        [Header("Visuals")]
        public Color color;
        public Sprite avatar;
        public Sprite figure;
        public Vector3 headPosition;
        public string deathAnimationID;

        [Header("Bestiary")]
        public WorldmapArea area;
        public string locationName;
        public int rank;
        public int orderID;
    }
}
