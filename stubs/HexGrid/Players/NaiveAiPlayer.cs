// Stand-in for the hex-grid framework's NaiveAiPlayer (the game's copy is not available): a slot of the AI side (the
// enemies and their summons). Its unit, unless stunned, attacks the human-side units in its reach while it can;
// if it could not attack, it walks as close as its pool allows to the nearest human-side unit and attacks from there
// if it can. Then it ends its turn.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LorroRa;

public class NaiveAiPlayer : Player
{
    private const float ActionDelay = 0.5f;
    private const float MaxAnimationTime = 5f;

    public override void Play(CellGrid cellGrid)
    {
        cellGrid.CellGridState = new CellGridStateAiTurn(cellGrid);
        StartCoroutine(PlayTurn(cellGrid, cellGrid.CurrentUnit));
    }

    private IEnumerator PlayTurn(CellGrid cellGrid, Unit unit)
    {
        yield return new WaitForSeconds(ActionDelay);

        CombatUnit combatUnit = unit as CombatUnit;
        if (IsPlaying(cellGrid, unit) && !(combatUnit != null && combatUnit.IsStunned()))
        {
            int actionPoints = unit.ActionPoints;
            yield return AttackWhileAble(cellGrid, unit);
            if (IsPlaying(cellGrid, unit) && unit.ActionPoints == actionPoints)
            {
                yield return MoveTowardNearestEnemy(cellGrid, unit);
                yield return AttackWhileAble(cellGrid, unit);
            }
        }

        yield return new WaitForSeconds(ActionDelay);
        if (IsPlaying(cellGrid, unit))
        {
            cellGrid.EndTurn();
        }
    }

    /// <summary>
    /// The unit is alive, its turn goes on and the game is not over.
    /// </summary>
    private bool IsPlaying(CellGrid cellGrid, Unit unit)
    {
        return !(cellGrid.CellGridState is CellGridStateGameOver) && cellGrid.Units.Contains(unit) && cellGrid.CurrentPlayerNumber == unit.PlayerNumber;
    }

    private IEnumerator AttackWhileAble(CellGrid cellGrid, Unit unit)
    {
        while (IsPlaying(cellGrid, unit))
        {
            Unit target = cellGrid.Units.FirstOrDefault(u => cellGrid.IsHumanSide(u) && unit.IsUnitAttackable(u, unit.Cell));
            if (target == null)
            {
                yield break;
            }

            int actionPoints = unit.ActionPoints;
            unit.Attack(target);
            if (unit.ActionPoints >= actionPoints)
            {
                yield break;
            }

            yield return WaitWhileMoving(unit);
            yield return new WaitForSeconds(ActionDelay);
        }
    }

    private IEnumerator MoveTowardNearestEnemy(CellGrid cellGrid, Unit unit)
    {
        Unit target = cellGrid.Units.Where(u => cellGrid.IsHumanSide(u)).OrderBy(u => unit.Cell.GetDistance(u.Cell)).FirstOrDefault();
        if (target == null)
        {
            yield break;
        }

        int bestDistance = unit.Cell.GetDistance(target.Cell);
        int bestCost = int.MaxValue;
        Cell bestCell = null;
        List<Cell> bestPath = null;
        foreach (Cell cell in unit.GetAvailableDestinations(cellGrid.Cells))
        {
            int distance = cell.GetDistance(target.Cell);
            if (distance > bestDistance)
            {
                continue;
            }
            List<Cell> path = unit.FindPath(cellGrid.Cells, cell);
            int cost = path.Sum(c => c.MovementCost);
            if (distance < bestDistance || (bestCell != null && cost < bestCost))
            {
                bestDistance = distance;
                bestCost = cost;
                bestCell = cell;
                bestPath = path;
            }
        }

        if (bestCell == null)
        {
            yield break;
        }

        unit.Move(bestCell, bestPath);
        yield return WaitWhileMoving(unit);
    }

    private IEnumerator WaitWhileMoving(Unit unit)
    {
        float end = Time.time + MaxAnimationTime;
        while (unit != null && unit.isMoving && Time.time < end)
        {
            yield return null;
        }
    }
}
