/*
 * Creates combat units from prefabs on grid cells. SpawnEnemies shuffles free cells in the first
 * two offset columns and hands each to SpawnUnit with a player index popped from
 * CombatController's AI stack. SpawnUnit builds the unit through CreateUnit, copies stats from
 * UnitData and raises UnitCreated. SpawnUnits fills random free cells with EnemyPrefab units for a
 * fixed number of players. Every placement marks its cell taken so later calls skip it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LorroRa
{
    public class FLUnitGenerator : MonoBehaviour, IUnitGenerator
    {
        public Transform UnitsParent;

        public GameObject EnemyPrefab;
        public GameObject AllyPrefab;

        public int NumberOfPlayers;
        public int UnitsPerPlayer;

        private Vector2 enemiesStartingLoc = new Vector2(2, 1);

        private System.Random _rnd = new System.Random();

        /// <summary>
        /// Raised after SpawnUnit configures a unit; SpawnUnits does not raise it.
        /// </summary>
        public EventHandler<CombatUnitCreatedEventArgs> UnitCreated;

        public List<Unit> SpawnEnemies(List<Cell> cells, List<UnitData> enemies)
        {
            var units = new List<Unit>();            
            // Only free cells with an offset x of 0 or 1 are candidates.
            var activeCells = cells.FindAll(h => !h.GetComponent<Cell>().IsTaken && h.GetComponent<Cell>().OffsetCoord.x <= 1 && h.GetComponent<Cell>().OffsetCoord.x >= 0);
            activeCells = activeCells.OrderBy(h => _rnd.Next()).ToList();
            for (int i = 0; i < enemies.Count; i++)
            {
                // Spawning stops early when cells or AI player indexes run out, so fewer units
                // than enemies can be returned. Each popped index is consumed from the shared
                // stack.
                if (activeCells.Count == 0 || CombatController.Instance.AIPlayersIndexes.Count == 0) break;
                var cell = activeCells.ElementAt(0);
                activeCells.RemoveAt(0);
                Unit unit = SpawnUnit(cell, enemies[i], CombatController.Instance.AIPlayersIndexes.Pop(), UnitType.Enemy);
                units.Add(unit);
            }
            return units;
        }

        public Unit SpawnUnit(Cell targetCell, UnitData unitData, int playerNumber, UnitType unitType)
        {
            Unit unit = CreateUnit(targetCell, unitType);
            unit.GetComponent<CombatUnit>().unitHighlighter.SetSprite(unitData.figure);
            unit.GetComponent<CombatUnit>().SetInitialStats(unitData.stamina, unitData.stamina, unitData.range, unitData.offence, unitData.defence, unitData.minDamage, unitData.maxDamage, unitData.critHitChance, unitData.chanceToBlock,
                unitData.movementPoints, unitData.actionPoints, unitData.attackAPCost, unitData.movementSpeed, unitData.color, unitData.title, unitData.avatar);
            unit.GetComponent<CombatUnit>().HeadPosition = unitData.headPosition;
            unit.GetComponent<CombatUnit>().PlayerNumber = playerNumber;
            // Instantiate gives each unit its own copy of the attack data rather than sharing the
            // one referenced by UnitData.
            unit.GetComponent<CombatUnit>().unarmedAttackData = Instantiate(unitData.basicAttackData);
            unit.GetComponent<CombatUnit>().DeathAnimationID = unitData.deathAnimationID;
            unit.GetComponent<CombatUnit>().Description = unitData.desc;

            if (unitType == UnitType.Enemy)
            {
                // EnemyUnit setup runs only for enemies, which CreateUnit builds from EnemyPrefab.
                unit.GetComponent<EnemyUnit>().SetEnemyInitialStats(unitData.id, unitData.isAflicting);
            }

            UnitCreated?.Invoke(this, new CombatUnitCreatedEventArgs(unit.GetComponent<CombatUnit>()));

            return unit;
        }

        public List<Unit> SpawnUnits(List<Cell> cells)
        {
            var units = new List<Unit>();
            var activeCells = cells.FindAll(h => !h.GetComponent<Cell>().IsTaken);
            activeCells = activeCells.OrderBy(h => _rnd.Next()).ToList();
            // Needs NumberOfPlayers × UnitsPerPlayer free cells. With 2 players and 3 units each,
            // six cells are taken, and ElementAt throws if fewer exist. Players are numbered from
            // 0.
            for (int i = 0; i < NumberOfPlayers; i++)
            {
                for (int x = 0; x < UnitsPerPlayer; x++)
                {
                    var cell = activeCells.ElementAt(0);
                    activeCells.RemoveAt(0);
                    cell.GetComponent<Cell>().IsTaken = true;
                    var unitObject = Instantiate(EnemyPrefab, cell.transform.position, Quaternion.identity, UnitsParent);
                    unitObject.GetComponent<Unit>().PlayerNumber = i;
                    unitObject.GetComponent<Unit>().Cell = cell.GetComponent<Cell>();
                    unitObject.GetComponent<Unit>().Initialize();
                    unitObject.transform.parent = UnitsParent;
                    units.Add(unitObject.GetComponent<Unit>());
                }
            }
            return units;
        }

        private Unit CreateUnit(Cell cell, UnitType type)
        {
            GameObject prefab = type == UnitType.Ally ? AllyPrefab : EnemyPrefab;

            var unitObject = Instantiate(prefab, cell.transform.position, Quaternion.identity, UnitsParent);
            // SpawnUnit overwrites this PlayerNumber with its own argument right after.
            unitObject.GetComponent<Unit>().PlayerNumber = 1;
            unitObject.GetComponent<Unit>().Cell = cell.GetComponent<Cell>();
            unitObject.GetComponent<Unit>().Initialize();
            // Marking the cell taken keeps later spawns from choosing it.
            cell.IsTaken = true;
            return unitObject.GetComponent<Unit>();
        }
    }
}
