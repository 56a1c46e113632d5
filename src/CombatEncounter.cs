/*
 * Editor asset defining one fight: its id, enemy units, props, terrain modifiers, a static or
 * dynamic backdrop and flags for special kinds of combat.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LorroRa
{
    [CreateAssetMenu(fileName = "Combat Encounter", menuName = "LorroRa/Combat Encounter")]
    public class CombatEncounter : ScriptableObject
    {
        public string id;
        public List<UnitData> enemies;
        public List<Obstacle> props;
        public List<TerrainModifier> terrainModifiers;

        [Header("Static Background Settings")]
        public List<Sprite> foregrounds;
        public Sprite background;

        [Header("Dynamic Background Settings")]
        public CombatBackground combatBackground;

        [Header("Flag Settings")]
        public bool isUnderwater;
        public bool isRatmen;

        [Header("Serpent King's Domain Settings")]
        public bool isSpiritCombat;
        public bool isHeatPenalty;

        /// <summary>
        /// Counts distinct enemy ids, so enemies with ids a, a and b give 2; throws if enemies is
        /// null.
        /// </summary>
        public int GetUniqueEnemies() 
        {
            return enemies.Select(x => x.id).Distinct().Count();
        }
    }
}
