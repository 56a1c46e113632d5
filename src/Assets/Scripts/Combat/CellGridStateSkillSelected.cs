/*
 * Grid input state that runs while the current unit has a skill chosen but not yet cast. On entry
 * it marks every cell in the skill's min–max range, collects the units that can be targeted
 * (enemies for TargetType.None, heroes and allies for TargetType.Allies) and picks a starting cell
 * for joystick input. Self and Multiple skills fire at once. Hover callbacks set the cursor and
 * preview the area, and click callbacks pass the choice to a CombatUnit casting method before
 * handing control back to CellGridStateUnitSelected. OnStateExit resets collected units, clears
 * every cell mark and flags a spent unit as finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorroRa;
using UnityEngine;
using LorroRa.Story.Combat;
using LorroRa.Story;

/// <summary>
/// State of the CellGrid when an user has selected a unit's skill.
/// </summary>
public class CellGridStateSkillSelected : CellGridState
{
    /// <summary>
    /// Taken from CellGrid.CurrentUnit at construction, so each new skill choice rebuilds the state
    /// for whoever is current then.
    /// </summary>
    private Unit _unit;
    private Skill _skill;

    /// <summary>
    /// Filled in OnStateEnter; it gates clicks, hover previews and which cells keep the
    /// reachable-skill mark.
    /// </summary>
    private List<Cell> _cellsInRange = new List<Cell>();
    /// <summary>
    /// Stays empty unless the unit has action points and targetType is None or Allies; while empty,
    /// Single clicks do nothing and Multiple casts hit no one.
    /// </summary>
    private List<Unit> _unitsInRange = new List<Unit>();

    /// <summary>
    /// Enemies attackable from the unit's cell, gathered on entry whatever the skill.
    /// </summary>
    private List<Unit> _unitsInAttackRange = new List<Unit>();

    /// <summary>
    /// Indicates in which Cell concerning the Grid the Unit is located.
    /// </summary>
    private Cell _unitCell;

    /// <summary>
    /// The ordered path of Cells from the Unit's current Cell location until the cell passed to the method UnitSelected.
    /// The first Cell within the list is the Unit's current cell while the last Cell member is the one clicked by the 
    /// user.
    /// </summary>
    private List<Cell> _currentPath = new List<Cell>();
    public CellGridStateSkillSelected(CellGrid cellGrid, Skill skill) : base(cellGrid)
    {
        _unit = cellGrid.CurrentUnit;
        _skill = skill;
    }

    /// <summary>
    /// Does nothing while the unit moves. An occupied or out-of-range cell cancels the skill. Only
    /// Target.Cell skills act on an empty cell; clicks for other targets leave the state unchanged.
    /// </summary>
    public override void OnCellClicked(Cell cell)
    {
        if (_unit.isMoving) return;

        // Occupied cells never cast here, even in range; units are aimed through OnUnitClicked.
        if (cell.IsTaken || !_cellsInRange.Contains(cell))
        {
            _cellGrid.CellGridState = new CellGridStateUnitSelected(_cellGrid, _unit);
            return;
        }


        if(_skill.target == Target.Cell)
        {
            if (_skill.targetType == TargetType.None)
            {
                // Area is the clicked cell plus its neighbours, and only enemy units inside it are
                // passed on.
                var cellsAoE = FindAreaOfEffectBySkill(_skill, cell);
                var unitsAoE = FindTargetsByAreaOfEffect(cellsAoE);
                _unit.GetComponent<CombatUnit>().CastSpellOnGroundCell(_skill, cell, unitsAoE);
            }
            else if(_skill.targetType == TargetType.All)
            {
                _unit.GetComponent<CombatUnit>().CastSpellOnGroundCell(_skill, cell);
            }
            else
            {
                // Any targetType other than None or All summons onto the cell.
                _unit.GetComponent<CombatUnit>().SummonUnit(_skill, cell);
            }
           
            _cellGrid.CellGridState = new CellGridStateUnitSelected(_cellGrid, _unit);
        }
       
    }

    /// <summary>
    /// Self ignores any unit but the caster. Single needs a collected target and action points
    /// left. Cell/None aimed at a unit strikes that unit's cell area. Multiple hits every collected
    /// unit whatever was clicked.
    /// </summary>
    public override void OnUnitClicked(Unit unit)
    {
        if (_unit.isMoving) return;

        if (_skill.target == Target.Self)
        {
            if (_unit.Equals(unit))
            {
                _unit.GetComponent<CombatUnit>().CastSpellOnSelf(_skill);
                _cellGrid.CellGridState = new CellGridStateUnitSelected(_cellGrid, _unit);
                return;
            }
        }
        else if(_skill.target == Target.Single)
        {
            if(_unitsInRange.Contains(unit) && _unit.ActionPoints > 0)
            {
                var neighbours = unit.Cell.GetNeighbours(_cellGrid.Cells);
                _unit.GetComponent<CombatUnit>().CastSpellOnSingleTarget(_skill, unit, neighbours);
                _cellGrid.CellGridState = new CellGridStateUnitSelected(_cellGrid, _unit);
            } 
        }
        else if (_skill.target == Target.Cell && _skill.targetType == TargetType.None)
        {
            // The caster cannot centre its own area skill on itself.
            if (_unit.Equals(unit) || !_unitsInRange.Contains(unit)) return;

            var cellsAoE = FindAreaOfEffectBySkill(_skill, unit.Cell);
            var unitsAoE = FindTargetsByAreaOfEffect(cellsAoE);
            _unit.GetComponent<CombatUnit>().CastSpellOnGroundCell(_skill, unit.Cell, unitsAoE);
            _cellGrid.CellGridState = new CellGridStateUnitSelected(_cellGrid, _unit);
        }
        else if(_skill.target == Target.Multiple)
        {
            _unit.GetComponent<CombatUnit>().CastSpellOnMultipleTargets(_skill, _unitsInRange);
            _cellGrid.CellGridState = new CellGridStateUnitSelected(_cellGrid, _unit);
        }
    }

    /// <summary>
    /// The shape does not depend on skill: a cell with six neighbours yields seven cells, the
    /// clicked one appended last.
    /// </summary>
    public List<Cell> FindAreaOfEffectBySkill(Skill skill, Cell cellClicked)
    {
        var neighbours = cellClicked.GetNeighbours(_cellGrid.Cells);
        neighbours.Add(cellClicked);

        return neighbours;
    }

    /// <summary>
    /// Skips the caster's own player and every AllyUnit, so area skills only hit enemies standing
    /// in one of the given cells.
    /// </summary>
    public List<Unit> FindTargetsByAreaOfEffect(List<Cell> cellsAoE)
    {
        var unitsAoE = new List<Unit>();
        foreach (var unit in _cellGrid.Units)
        {
            if (unit.PlayerNumber.Equals(_unit.PlayerNumber) || unit is AllyUnit) continue;
            if (cellsAoE.Contains(unit.Cell)) unitsAoE.Add(unit);
        }

        return unitsAoE;
    }

    /// <summary>
    /// A normal attack cancels the pending skill unless the unit is still moving.
    /// </summary>
    public override void OnNormalAttackClicked()
    {
        if (_unit.isMoving) return;
        _cellGrid.CellGridState = new CellGridStateUnitSelected(_cellGrid, _unit);
    }

    /// <summary>
    /// Out-of-range units and the caster get the invalid cursor. Area skills preview cells around
    /// the hovered unit; other skills mark the unit itself as a valid target.
    /// </summary>
    public override void OnUnitHighlighted(Unit unit)
    {
        base.OnUnitHighlighted(unit);

        if(!_unitsInRange.Contains(unit)) {
            CursorManager.Instance.SetCursor(CursorType.Invalid);
            return;
        }

        if (_cellGrid.CurrentUnit == unit)
        {
            CursorManager.Instance.SetCursor(CursorType.Invalid);
            return;
        }

        CursorManager.Instance.SetCursor(CursorType.Pointer);

        if (_skill.target == Target.Cell && _skill.targetType == TargetType.None)
        {
            var cellsAoE = FindAreaOfEffectBySkill(_skill, unit.Cell);
            MarkCellsAsSkillTargets(cellsAoE);
            return;
        }

        unit.GetComponent<CombatUnit>().MarkAsValidTarget(_unit);
    }

    /// <summary>
    /// Reverses the area preview: the two calls cover disjoint sets, restoring free in-range cells
    /// to reachable and clearing free out-of-range ones.
    /// </summary>
    public override void OnUnitDehighlighted(Unit unit)
    {
        base.OnUnitDehighlighted(unit);
        if (_cellGrid.CurrentUnit == unit) return;

        if (_skill.target == Target.Cell && _skill.targetType == TargetType.None)
        {
            var cellsAoE = FindAreaOfEffectBySkill(_skill, unit.Cell);
            MarkCellsAsReachableSkill(cellsAoE);
            UnMarkCells(cellsAoE);
        }
    }
    /// <summary>
    /// Occupied or out-of-range cells keep their current look.
    /// </summary>
    private void MarkCellsAsSkillTargets(List<Cell> cells)
    {
        foreach(var cell in cells)
        {
            if (!cell.IsTaken && _cellsInRange.Contains(cell))
                cell.GetComponent<CombatHexagon>().MarkAsSkillTarget();
        }
    }

    private void MarkCellsAsReachableSkill(List<Cell> cells)
    {
        foreach (var cell in cells)
        {
            if (!cell.IsTaken && _cellsInRange.Contains(cell))
                cell.GetComponent<CombatHexagon>().MarkAsReachableSkill();
        }
    }

    /// <summary>
    /// Only cells outside the range are cleared, so in-range marks set just before survive.
    /// </summary>
    private void UnMarkCells(List<Cell> cells)
    {
        foreach (var cell in cells)
        {
            if (!cell.IsTaken && !_cellsInRange.Contains(cell))
                cell.GetComponent<CombatHexagon>().UnMark();
        }
    }

    /// <summary>
    /// Restores the hovered cell first, then the area around it for area skills.
    /// </summary>
    public override void OnCellDeselected(Cell cell)
    {
        base.OnCellDeselected(cell);

        if (_cellsInRange.Contains(cell))
        {
            cell.GetComponent<CombatHexagon>().MarkAsReachableSkill();
        }
        else
        {
            cell.UnMark();
        }

        if (_skill.target == Target.Cell && _skill.targetType == TargetType.None)
        {
            var cellsAoE = FindAreaOfEffectBySkill(_skill, cell);
            MarkCellsAsReachableSkill(cellsAoE);
            UnMarkCells(cellsAoE);
        }
        
    }

    /// <summary>
    /// Single skills show the invalid cursor on cells because they must be aimed at a unit.
    /// </summary>
    public override void OnCellSelected(Cell cell)
    {
        base.OnCellSelected(cell);

        if (!_cellsInRange.Contains(cell))
        {
            CursorManager.Instance.SetCursor(CursorType.Invalid);
            return;
        }

        if (_skill.target == Target.Single)
        {
            CursorManager.Instance.SetCursor(CursorType.Invalid);
            return;
        }

        cell.GetComponent<CombatHexagon>().MarkAsSkillTarget();
        CursorManager.Instance.SetCursor(CursorType.Pointer);


        if (_skill.target == Target.Cell && _skill.targetType == TargetType.None)
        {
            var cellsAoE = FindAreaOfEffectBySkill(_skill, cell);
            MarkCellsAsSkillTargets(cellsAoE);
        }
    }

    /// <summary>
    /// Choosing another skill replaces this state with a fresh one for the same grid.
    /// </summary>
    public override void OnSkillClicked(Skill skill)
    {
       _cellGrid.CellGridState = new CellGridStateSkillSelected(_cellGrid, skill);
    }

    public override void OnStateEnter()
    {
        base.OnStateEnter();

        _unit.OnUnitSelected();

        _unitCell = _unit.Cell;

        // Cell skills pass false and all other skills pass true as the last range argument.
        if (_skill.target == Target.Cell)
        {
            _cellsInRange = _unit.GetComponent<CombatUnit>().GetCellsWithinAttackRange(_skill.minRange, _skill.maxRange, false);
        }
        else
        {
            _cellsInRange = _unit.GetComponent<CombatUnit>().GetCellsWithinAttackRange(_skill.minRange, _skill.maxRange, true);
        }

        // Clears marks left on every cell outside the new range before marking the range.
        foreach (var cell in _cellGrid.Cells.Except(_cellsInRange))
        {
            cell.UnMark();
        }

        foreach (var cell in _cellsInRange)
        {
            cell.GetComponent<CombatHexagon>().MarkAsReachableSkill();
        }

        // Compute all enemy units that are attackable until the end of the map in the unit's direction. They will be marked
        // in the Unit's prefab as possible targets.
        foreach (var enemy in _cellGrid.Units)
        {
            if (enemy.PlayerNumber.Equals(_unit.PlayerNumber)) continue;
            if (_unit.IsUnitAttackable(enemy, _unit.Cell))
            {
                _unitsInAttackRange.Add(enemy);
            }
        }

        // With no action points the unit has no targets, NearestTargetCell is left as it was, and
        // Self or Multiple skills do not fire.
        if (_unit.ActionPoints <= 0) return;

        // if target type is damage, we only need to check non ally units
        if (_skill.targetType == TargetType.None)
        {
            SetUnitsInRange();
        }
        else if(_skill.targetType == TargetType.Allies)
        {
            SetAllyUnitsInRange();
        }

        // Must run after targets are collected, since the first collected unit is preferred.
        HandleJoystickInput();

        // These skills need no pick, so a click on the caster is simulated; Self accepts it
        // because the clicked unit is the caster.
        if (_skill.target == Target.Self || _skill.target == Target.Multiple)
        {
            OnUnitClicked(_unit);
        } 
    }

    /// <summary>
    /// Chooses where joystick input starts: the first collected unit's cell; else the caster's
    /// first neighbour for Cell/None skills; else the middle range cell for Single/None, e.g. nine
    /// cells give index 4; otherwise the caster's own cell.
    /// </summary>
    private void HandleJoystickInput()
    {
        _cellGrid.NearestTargetCell = null;
        if (_unitsInRange.Count > 0)
        {
            _cellGrid.NearestTargetCell = _unitsInRange[0].Cell;
            return;
        }

        if (_skill.target == Target.Cell && _skill.targetType == TargetType.None)
        {
            _cellGrid.NearestTargetCell = _unit.Cell.GetNeighbours(_cellGrid.Cells)[0];
        }
        else if (_skill.target == Target.Single && _skill.targetType == TargetType.None)
        {
            _cellGrid.NearestTargetCell = _cellsInRange[_cellsInRange.Count / 2];
        }
        else
        {
            _cellGrid.NearestTargetCell = _unit.Cell;
        }

    }

    /// <summary>
    /// Units set to the reachable-enemy state are returned to normal, every grid cell is unmarked,
    /// and a unit with zero action or movement points is marked finished.
    /// </summary>
    public override void OnStateExit()
    {
        _unit.OnUnitDeselected();

        foreach (var unit in _unitsInRange)
        {
            // Entries comparing equal to null, which for Unity objects includes destroyed ones,
            // are skipped.
            if (unit == null) continue;
            unit.SetState(new UnitStateNormal(unit));
        }

        foreach (var cell in _cellGrid.Cells)
        {
            cell.UnMark();
        }

        if(_unit.ActionPoints == 0 || _unit.MovementPoints == 0)
        {
            _unit.SetState(new UnitStateMarkedAsFinished(_unit));
        }
    }

    /// <summary>
    /// Adds every HeroUnit or AllyUnit within the skill's min–max range of the caster, whatever its
    /// player number, so the caster can qualify. Unlike enemies, these units get no marked state.
    /// </summary>
    private void SetAllyUnitsInRange()
    {
        foreach (var unit in _cellGrid.Units)
        {
            if (unit is HeroUnit)
            {
                var range = _unit.GetComponent<CombatUnit>().IsUnitWithinSkillRange(unit, _unit.Cell, _skill.minRange, _skill.maxRange);
                if (range)
                {
                    _unitsInRange.Add(unit);
                }
            }

            else if (unit is AllyUnit)
            {
                var range = _unit.GetComponent<CombatUnit>().IsUnitWithinSkillRange(unit, _unit.Cell, _skill.minRange, _skill.maxRange);
                if (range)
                {
                    _unitsInRange.Add(unit);
                }
            }
        }
    }

    /// <summary>
    /// Collects enemies only, skipping the caster's player and every AllyUnit, and gives each
    /// in-range one the reachable-enemy state.
    /// </summary>
    private void SetUnitsInRange()
    {
        foreach (var unit in _cellGrid.Units)
        {
            if (unit.PlayerNumber.Equals(_unit.PlayerNumber)) continue;
            if (unit is AllyUnit) continue;
            var range = _unit.GetComponent<CombatUnit>().IsUnitWithinSkillRange(unit, _unit.Cell, _skill.minRange, _skill.maxRange);
            if (range)
            {
                // For this skill one free neighbour keeps an enemy selectable, e.g. five of six
                // taken; a cell with no neighbours counts as surrounded.
                if(_skill.id.Equals("stunning_blow"))
                {
                    var isTrapped = true;
                    foreach (var neighbour in unit.Cell.GetNeighbours(_cellGrid.Cells))
                    {
                        if (!neighbour.IsTaken) isTrapped = false;
                    }

                    // Cannot select an enemy that is surrounded.
                    if (isTrapped) continue;
                }

                unit.SetState(new UnitStateMarkedAsReachableEnemy(unit));
                _unitsInRange.Add(unit);
            }
        }
    }
}
