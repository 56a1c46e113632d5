// Stand-in for the hex-grid framework's CellGridStateUnitSelected as the game's edited copy had it (not available):
// the default state of a human turn, written from its callers in src (CombatController, the HUD views, the other
// CellGrid states and CombatUnit). It marks the hexes the unit can reach with its pool, previews the path under the
// cursor (CombatController.currentPath, whose cost the HUD shows), moves the unit there through CombatUnit.AttemptMove
// with the attackers of opportunity (adjacent, not stunned, melee enemy units, unless the unit has disengaged), attacks
// a clicked enemy in range, and hands over to CellGridStateAttackSelected / CellGridStateSkillSelected.
// Set for an AI unit (CombatController resets the state to this one when a dialog closes, even on an AI turn), it
// leaves the board alone and ignores the input: the AI plays on.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LorroRa;

public class CellGridStateUnitSelected : CellGridState
{
    private Unit _unit;
    private HashSet<Cell> _pathsInRange = new HashSet<Cell>();
    private List<Unit> _unitsInRange = new List<Unit>();
    private List<Cell> _currentPath = new List<Cell>();
    private bool _isMoveOrdered;
    private bool _isAiUnit;

    public CellGridStateUnitSelected(CellGrid cellGrid, Unit unit) : base(cellGrid)
    {
        _unit = unit;
    }

    private bool IsBusy
    {
        get { return _unit == null || _isAiUnit || _unit.isMoving || _isMoveOrdered; }
    }

    public override void OnCellClicked(Cell cell)
    {
        if (IsBusy || !_pathsInRange.Contains(cell))
        {
            return;
        }

        List<Cell> path = _unit.FindPath(_cellGrid.Cells, cell);
        if (path.Count == 0 || path.Sum(c => c.MovementCost) > _unit.MovementPoints)
        {
            // the board changed since the hexes were marked (an obstacle or a terrain modifier came): mark them again
            _cellGrid.CellGridState = new CellGridStateUnitSelected(_cellGrid, _unit);
            return;
        }
        List<CombatUnit> attackers = GetAttackersOfOpportunity();

        _isMoveOrdered = true;
        UnMarkOpportunity();
        SetCurrentPath(new List<Cell>());
        foreach (Cell c in _cellGrid.Cells)
        {
            c.UnMark();
        }

        CombatUnit combatUnit = _unit as CombatUnit;
        if (combatUnit != null)
        {
            combatUnit.AttemptMove(cell, path, attackers);
        }
        else
        {
            _unit.Move(cell, path);
        }
        _cellGrid.StartCoroutine(SelectAgainWhenMoved(attackers.Count));
    }

    /// <summary>
    /// Once the attacks of opportunity are over and the unit has walked, the state starts again from its new hex.
    /// </summary>
    private IEnumerator SelectAgainWhenMoved(int attackersCount)
    {
        yield return new WaitForSeconds(0.5f * attackersCount);
        yield return null;
        while (_unit != null && _unit.isMoving)
        {
            yield return null;
        }
        if (_unit != null && _cellGrid.CellGridState == this)
        {
            _cellGrid.CellGridState = new CellGridStateUnitSelected(_cellGrid, _unit);
        }
    }

    public override void OnUnitClicked(Unit unit)
    {
        if (IsBusy || unit == _unit)
        {
            return;
        }

        if (_unitsInRange.Contains(unit) && _unit.ActionPoints > 0)
        {
            _unit.Attack(unit);
            _cellGrid.CellGridState = new CellGridStateUnitSelected(_cellGrid, _unit);
        }
    }

    public override void OnUnitHighlighted(Unit unit)
    {
        if (_isAiUnit)
        {
            return;
        }
        if (unit == _unit)
        {
            SetCursor(CursorType.Default);
            return;
        }

        if (!_unitsInRange.Contains(unit))
        {
            SetCursor(CursorType.Invalid);
            return;
        }

        if (CursorManager.Instance != null)
        {
            CursorManager.Instance.SetCursorBasedOnRange(_unit.GetComponent<CombatUnit>().GetRangeType());
        }
        unit.GetComponent<CombatUnit>().MarkAsValidTarget(_unit);
    }

    public override void OnUnitDehighlighted(Unit unit)
    {
        if (_unitsInRange.Contains(unit) && unit != null)
        {
            unit.GetComponent<CombatUnit>().MarkAsDefault();
        }
    }

    public override void OnCellSelected(Cell cell)
    {
        if (_isAiUnit)
        {
            return;
        }
        base.OnCellSelected(cell);
        if (IsBusy)
        {
            return;
        }

        if (!_pathsInRange.Contains(cell))
        {
            SetCursor(CursorType.Invalid);
            SetCurrentPath(new List<Cell>());
            return;
        }

        SetCursor(CursorType.Move);
        SetCurrentPath(_unit.FindPath(_cellGrid.Cells, cell));
        foreach (Cell c in _currentPath)
        {
            c.MarkAsPath();
        }
        MarkOpportunity();
    }

    public override void OnCellDeselected(Cell cell)
    {
        if (_isAiUnit)
        {
            return;
        }
        base.OnCellDeselected(cell);
        if (IsBusy)
        {
            return;
        }

        if (_pathsInRange.Contains(cell))
        {
            cell.MarkAsReachable();
        }
        foreach (Cell c in _currentPath)
        {
            if (_pathsInRange.Contains(c))
            {
                c.MarkAsReachable();
            }
            else
            {
                c.UnMark();
            }
        }
        SetCurrentPath(new List<Cell>());
        UnMarkOpportunity();
    }

    public override void OnSkillClicked(Skill skill)
    {
        if (IsBusy)
        {
            return;
        }
        _cellGrid.CellGridState = new CellGridStateSkillSelected(_cellGrid, skill);
    }

    public override void OnNormalAttackClicked()
    {
        if (IsBusy)
        {
            return;
        }
        _cellGrid.CellGridState = new CellGridStateAttackSelected(_cellGrid, _unit);
    }

    public override void OnStateEnter()
    {
        base.OnStateEnter();
        if (_unit == null)
        {
            return;
        }
        _isAiUnit = !_cellGrid.IsHumanSide(_unit);
        if (_isAiUnit)
        {
            return;
        }

        _unit.OnUnitSelected();

        _pathsInRange = _unit.GetAvailableDestinations(_cellGrid.Cells);
        foreach (Cell cell in _cellGrid.Cells.Except(_pathsInRange))
        {
            cell.UnMark();
        }
        foreach (Cell cell in _pathsInRange)
        {
            cell.MarkAsReachable();
        }

        if (_unit.ActionPoints > 0)
        {
            foreach (Unit other in _cellGrid.Units)
            {
                if (other.PlayerNumber == _unit.PlayerNumber)
                {
                    continue;
                }
                if (_unit.IsUnitAttackable(other, _unit.Cell))
                {
                    other.SetState(new UnitStateMarkedAsReachableEnemy(other));
                    _unitsInRange.Add(other);
                }
            }
        }

        if (_unit.ActionPoints <= 0 || _unit.MovementPoints <= 0)
        {
            _unit.SetState(new UnitStateMarkedAsFinished(_unit));
        }
    }

    public override void OnStateExit()
    {
        if (_unit == null || _isAiUnit)
        {
            return;
        }

        _unit.OnUnitDeselected();
        foreach (Unit unit in _unitsInRange)
        {
            if (unit == null)
            {
                continue;
            }
            unit.SetState(new UnitStateNormal(unit));
        }
        foreach (Cell cell in _cellGrid.Cells)
        {
            cell.UnMark();
        }
        UnMarkOpportunity();
        SetCurrentPath(new List<Cell>());
    }

    private void SetCursor(CursorType cursorType)
    {
        if (CursorManager.Instance != null)
        {
            CursorManager.Instance.SetCursor(cursorType);
        }
    }

    private void SetCurrentPath(List<Cell> path)
    {
        _currentPath = path;
        if (CombatController.Instance != null)
        {
            CombatController.Instance.currentPath = path;
        }
    }

    private List<CombatUnit> GetAttackersOfOpportunity()
    {
        var attackers = new List<CombatUnit>();
        if (_unit.isDisengaged)
        {
            return attackers;
        }

        foreach (Unit unit in _cellGrid.Units)
        {
            if (unit != _unit && unit is EnemyUnit && unit.FindBuffOfType<StunBuff>() == null && _unit.Cell.GetDistance(unit.Cell) <= 1 && !unit.GetComponent<CombatUnit>().IsUnitRanged())
            {
                attackers.Add(unit.GetComponent<CombatUnit>());
            }
        }
        return attackers;
    }

    private void MarkOpportunity()
    {
        List<CombatUnit> attackers = GetAttackersOfOpportunity();
        foreach (CombatUnit attacker in attackers)
        {
            attacker.MarkAsOpportunityAttacker();
        }
        if (attackers.Count > 0)
        {
            _unit.GetComponent<CombatUnit>().MarkAsOpporunityReceiver();
        }
    }

    private void UnMarkOpportunity()
    {
        if (_cellGrid.Units == null)
        {
            return;
        }
        foreach (Unit unit in _cellGrid.Units)
        {
            CombatUnit combatUnit = unit.GetComponent<CombatUnit>();
            if (combatUnit != null)
            {
                combatUnit.UnmarkOpportunityAttacker();
            }
        }
        if (_unit != null && _unit.GetComponent<CombatUnit>() != null)
        {
            _unit.GetComponent<CombatUnit>().UnMarkOpportunityReceiver();
        }
    }
}
