/*
 * Runs the grid state in which a selected unit aims a basic attack. On entry it highlights the
 * cells in the unit's attack range. If the unit has action points, it also marks each attackable
 * enemy, collects those enemies in _unitsInRange and points the grid's nearest target cell at the
 * first one. A click on a collected enemy attacks it. A click on an occupied cell, a friendly unit
 * or a skill replaces the grid's state, and the exit step then resets enemy states and all cell
 * marks. Hover handlers choose the cursor by checking membership in these lists.
 */
using LorroRa;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LorroRa.Story.Combat;

public class CellGridStateAttackSelected : CellGridState
{
    private Unit _unit;
    private CombatUnit _combatUnit;
    /// <summary>
    /// Filled on entry from the combat unit's attack range and used both to restore cell highlights
    /// and to choose the hover cursor.
    /// </summary>
    private List<Cell> _cellsInRange = new List<Cell>();
    /// <summary>
    /// Enemies attackable from the unit's current cell. It is filled only when action points are
    /// above zero, so with none left no click attacks and hovered units show the invalid cursor.
    /// </summary>
    private List<Unit> _unitsInRange = new List<Unit>();
    private List<Unit> _unitsInAttackRange = new List<Unit>();

    /// <summary>
    /// Indicates in which Cell concerning the Grid the Unit is located.
    /// </summary>
    private Cell _unitCell;
    public CellGridStateAttackSelected(CellGrid cellGrid, Unit unit) : base(cellGrid)
    {
        _unit = unit;
        // Fetched once here because OnStateEnter reads the attack range from this component.
        _combatUnit = _unit.GetComponent<CombatUnit>();
    }

    public override void OnCellClicked(Cell cell)
    {
        // Input is ignored while the unit moves, so no state change can start mid-move.
        if (_unit.isMoving) return;

        // Any occupied cell cancels aiming and returns to plain selection, while empty cells do
        // nothing.
        if (cell.IsTaken)
        {
            _cellGrid.CellGridState = new CellGridStateUnitSelected(_cellGrid, _unit);
            return;
        }
    }

    public override void OnUnitClicked(Unit unit)
    {
        if (unit.Equals(_unit) || _unit.isMoving) return;

        // An enemy outside the collected list is ignored, and a collected one is attacked only
        // while action points remain.
        if (_unitsInRange.Contains(unit) && _unit.ActionPoints > 0)
        {
            _unit.Attack(unit);
            _cellGrid.CellGridState = new CellGridStateUnitSelected(_cellGrid, _unit);
        }

        // Clicking a friendly unit moves the selection to that unit.
        if(unit.PlayerNumber.Equals(_unit.PlayerNumber))
        {
            _cellGrid.CellGridState = new CellGridStateUnitSelected(_cellGrid, unit);
        }
    }

    public override void OnCellDeselected(Cell cell)
    {
        base.OnCellDeselected(cell);
        cell.GetComponent<CombatHexagon>().HideTooltip();

        // Leaving an in-range cell restores its range highlight rather than clearing it, so the
        // range stays visible as the cursor passes.
        if (_cellsInRange.Contains(cell))
        {
            cell.GetComponent<CombatHexagon>().MarkAsInAttackRange();
        }
        else
        {
            cell.UnMark();
        }

        UnMarkOpportunity();
    }

    public override void OnCellSelected(Cell cell)
    {
        base.OnCellSelected(cell);

        cell.GetComponent<CombatHexagon>().ShowTooltip();
        // Cells outside the range get the invalid cursor.
        if (!_cellsInRange.Contains(cell))
        {
            CursorManager.Instance.SetCursor(CursorType.Invalid);
            return;
        }
    }

    public override void OnSkillClicked(Skill skill)
    {
        base.OnSkillClicked(skill);
        _cellGrid.CellGridState = new CellGridStateSkillSelected(_cellGrid, skill);
    }

    public override void OnUnitHighlighted(Unit unit)
    {
        base.OnUnitHighlighted(unit);

        // Hovering the attacker itself shows the default cursor rather than the invalid one.
        if (_unit == unit)
        {
            CursorManager.Instance.SetCursor(CursorType.Default);
            return;
        }

        if (!_unitsInRange.Contains(unit))
        {
            CursorManager.Instance.SetCursor(CursorType.Invalid);
            return;
        }

        // The cursor shape follows the attacker's range type, and the hovered enemy shows it is a
        // valid target.
        CursorManager.Instance.SetCursorBasedOnRange(_unit.GetComponent<CombatUnit>().GetRangeType());
        unit.GetComponent<CombatUnit>().MarkAsValidTarget(_unit);
    }

    public override void OnStateEnter()
    {
        base.OnStateEnter();

        if (_unit == null) return;

        _unit.OnUnitSelected();

        _unitCell = _unit.Cell;

        _cellsInRange = _combatUnit.GetCellsWithinAttackRange(1, _combatUnit.AttackRange, true);

        // Marks left by an earlier state on cells outside the new range are cleared first.
        foreach(var cell in _cellGrid.Cells.Except(_cellsInRange))
        {
            cell.UnMark();
        }

        foreach (var cell in _cellsInRange)
        {
            cell.GetComponent<CombatHexagon>().MarkAsInAttackRange();
        }


        // With no action points this returns early, so the enemy list stays empty and the finished
        // check below is skipped.
        if(_unit.ActionPoints <= 0)
        {
            return;
        }
        // Compute all enemy units that are attackable until the end of the map in the unit's direction. They will be marked
        // in the Unit's prefab as possible targets.
        foreach (var enemy in _cellGrid.Units)
        {
            if (enemy.PlayerNumber.Equals(_unit.PlayerNumber)) continue;
            if (_unit.IsUnitAttackable(enemy, _unit.Cell))
            {
                enemy.SetState(new UnitStateMarkedAsReachableEnemy(enemy));

                _unitsInRange.Add(enemy);
            }
        }
        HandleJoystickInput();

        // This line is reached only with action points above zero, so in practice it fires when
        // movement points are zero.
        if (_unit.ActionPoints == 0 || _unit.MovementPoints == 0) _unit.SetState(new UnitStateMarkedAsFinished(_unit));
    }

    private void HandleJoystickInput()
    {
        // Reset first so a stale target from an earlier state is not kept when no enemy qualifies.
        _cellGrid.NearestTargetCell = null;
        if (_unitsInRange.Count > 0)
        {
            _cellGrid.NearestTargetCell = _unitsInRange[0].Cell;
        }
    }

    public override void OnStateExit()
    {
        if (_unit == null) return;
        // We set the units within range to a normal unit state because they're no longer within valid
        // range to being attacked by the selected unit
        _unit.OnUnitDeselected();
        foreach (var unit in _unitsInRange)
        {
            // Entries that compare equal to null, such as destroyed units, are skipped.
            if (unit == null) continue;
            unit.SetState(new UnitStateNormal(unit));
        }

        // We make all the cells reachable by the selected unit as neutral.
        foreach (var cell in _cellGrid.Cells)
        {
            cell.UnMark();
        }

        UnMarkOpportunity();
    }

    private void MarkOpportunity()
    {
        var opportunityAttackers = GetAttackersOfOpporunity();
        if (opportunityAttackers == null) return;
        foreach (var opportunityAttacker in opportunityAttackers)
        {
            opportunityAttacker.MarkAsOpportunityAttacker();
        }

        if (opportunityAttackers.Count > 0 && _unit != null)
        {
            _unit.GetComponent<CombatUnit>().MarkAsOpporunityReceiver();
        }
    }

    /// <summary>
    /// Clears opportunity-attacker marks on every unit and the receiver mark on the selected unit,
    /// and is called on every cell deselection as well as on exit.
    /// </summary>
    private void UnMarkOpportunity()
    {
        var units = _cellGrid.Units;
        if (units == null) return;
        foreach (var unit in _cellGrid.Units)
        {
            unit.GetComponent<CombatUnit>().UnmarkOpportunityAttacker();
        }

        if (units.Count > 0 && _unit != null)
        {
            _unit.GetComponent<CombatUnit>().UnMarkOpportunityReceiver();
        }
    }

    private List<CombatUnit> GetAttackersOfOpporunity()
    {
        if (_unit == null) return null;
        if (_unit.isDisengaged) return null;

        List<CombatUnit> opportunityAttackers = new List<CombatUnit>();
        foreach (var unit in _cellGrid.Units)
        {
            if (unit is EnemyUnit && unit.FindBuffOfType<StunBuff>() == null && _unit.Cell.GetDistance(unit.Cell) <= 1 && !unit.GetComponent<CombatUnit>().IsUnitRanged())
            {
                opportunityAttackers.Add(unit.GetComponent<CombatUnit>());
            }
        }

        return opportunityAttackers;
    }
}
