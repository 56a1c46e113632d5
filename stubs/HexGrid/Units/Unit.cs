// Stand-in for the Unit of the hex-grid turn-based framework (global namespace) in the game's edited copy, which is
// not available. Written from its callers and subclasses in src (CombatUnit, HeroUnit, EnemyUnit, AllyUnit, the buffs,
// the CellGrid states and the HUD views), with the rules they rely on:
// - one pool for actions and movement: every spend (move, attack, skill, item) takes the same amount from
//   ActionPoints and MovementPoints; both are refilled at the start of the unit's turn;
// - a move costs the sum of the MovementCost of the hexes entered (the start hex is free).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LorroRa;
using LorroRa.Story.Combat;

public abstract class Unit : MonoBehaviour
{
    public event EventHandler UnitClicked;
    public event EventHandler UnitSelected;
    public event EventHandler UnitDeselected;
    public event EventHandler UnitHighlighted;
    public event EventHandler UnitDehighlighted;
    public event EventHandler UnitHovered;
    public event EventHandler UnitFinished;
    public event EventHandler UnitDestroyed;
    public event EventHandler UnitStatsUpdated;
    public event EventHandler UnitBuffsUpdated;
    public event EventHandler AttackClicked;
    public event EventHandler<AttackEventArgs> UnitAttacked;
    public event EventHandler<MovementEventArgs> UnitMoved;
    public event EventHandler<ActionPointsEventArgs> ActionPointsUpdated;
    public event EventHandler<SkillEventArgs> SkillClicked;

    public UnitState UnitState { get; set; }

    public List<Buff> Buffs { get; private set; } = new List<Buff>();

    public int HitPoints;
    public int AttackRange;
    public int AttackFactor;
    public int DefenceFactor;
    public int MovementPoints;
    public int ActionPoints;
    public float MovementSpeed;
    public int PlayerNumber;

    public int TotalHitPoints { get; set; }
    public int TotalMovementPoints { get; set; }
    public int TotalActionPoints { get; set; }
    public float TotalMovementSpeed { get; set; }

    /// <summary>
    /// The action points the unit starts its turn with (read by the HUD as a property).
    /// </summary>
    public int GetTotalActionPoints
    {
        get { return TotalActionPoints; }
    }

    public Cell Cell { get; set; }

    public bool isMoving { get; set; }

    /// <summary>
    /// Set by the Disengage skill: the unit's moves draw no attack of opportunity until its turn ends.
    /// </summary>
    public bool isDisengaged;

    private bool _isDestroyed;

    /// <summary>
    /// Called by the unit generators once Cell and PlayerNumber are set.
    /// </summary>
    public virtual void Initialize()
    {
        Buffs = new List<Buff>();
        UnitState = new UnitStateNormal(this);
        TotalHitPoints = HitPoints;
        TotalMovementPoints = MovementPoints;
        TotalActionPoints = ActionPoints;
        TotalMovementSpeed = MovementSpeed;
    }

    public void SetState(UnitState state)
    {
        if (UnitState == null)
        {
            state.Apply();
            UnitState = state;
            return;
        }
        UnitState.MakeTransition(state);
    }

    public T FindBuffOfType<T>() where T : Buff
    {
        return Buffs.OfType<T>().FirstOrDefault();
    }

    #region Turns
    /// <summary>
    /// Refills the pool, then lets the buffs act (they may change the refilled points).
    /// </summary>
    public virtual void OnTurnStart()
    {
        MovementPoints = TotalMovementPoints;
        ActionPoints = TotalActionPoints;

        ManageBuffs();

        SetState(new UnitStateNormal(this));
        SetState(new UnitStateMarkedAsFriendly(this));
        OnActionPointsUpdated(this, new ActionPointsEventArgs(this));
    }

    public virtual void OnTurnEnd()
    {
        isDisengaged = false;
        SetState(new UnitStateNormal(this));
    }

    /// <summary>
    /// Once a turn, from OnTurnStart: counts the buffs down, undoes the elapsed ones and applies the lasting ones.
    /// </summary>
    public virtual void ManageBuffs()
    {
        Buffs.ForEach(b => { b.Duration--; });
        Buffs.FindAll(b => b.Duration == 0).ForEach(b => { b.Undo(this); });
        Buffs.RemoveAll(b => b.Duration == 0);
        Buffs.FindAll(b => b.IsOverTime).ForEach(b => { b.Apply(this); });
        OnUnitBuffsUpdated(this, EventArgs.Empty);
    }

    /// <summary>
    /// Called on every unit when a round starts (rounds count from 0).
    /// </summary>
    public virtual void OnRoundStart(int currentRound)
    {
    }
    #endregion

    #region Combat
    public virtual bool IsUnitAttackable(Unit other, Cell sourceCell)
    {
        return other.PlayerNumber != PlayerNumber && sourceCell.GetDistance(other.Cell) <= AttackRange && ActionPoints > 0;
    }

    public virtual void Attack(Unit other)
    {
        if (isMoving || ActionPoints <= 0 || !IsUnitAttackable(other, Cell))
        {
            return;
        }

        MarkAsAttacking(other);
        ActionPoints--;
        MovementPoints--;
        OnActionPointsUpdated(this, new ActionPointsEventArgs(this));
        other.Defend(this, AttackFactor);

        if (ActionPoints == 0)
        {
            SetState(new UnitStateMarkedAsFinished(this));
        }
    }

    protected virtual void Defend(Unit other, int attackFactor)
    {
        MarkAsDefending(other);
        int damage = Mathf.Clamp(attackFactor - DefenceFactor, 1, Math.Max(attackFactor, 1));
        ReduceHitPoints(damage);
        OnUnitAttacked(this, new AttackEventArgs(other, this, damage));
        if (HitPoints <= 0)
        {
            OnUnitDestroyed(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A negative amount heals, up to TotalHitPoints.
    /// </summary>
    public virtual void ReduceHitPoints(int damage)
    {
        HitPoints = Mathf.Clamp(HitPoints - damage, 0, Math.Max(TotalHitPoints, HitPoints));
    }

    /// <summary>
    /// Frees the unit's hex and removes it from the scene (after UnitDestroyed has been raised).
    /// </summary>
    protected virtual void OnDestroyed()
    {
        if (Cell != null)
        {
            Cell.IsTaken = false;
        }
        MarkAsDestroyed();
        Destroy(gameObject);
    }
    #endregion

    #region Movement
    public virtual bool IsCellMovableTo(Cell cell)
    {
        return !cell.IsTaken;
    }

    public virtual bool IsCellTraversable(Cell cell)
    {
        return !cell.IsTaken;
    }

    /// <summary>
    /// Moves along path (the hexes entered, in order, ending with destinationCell), spending its cost from the pool.
    /// </summary>
    public virtual void Move(Cell destinationCell, List<Cell> path)
    {
        if (isMoving || path == null || path.Count == 0)
        {
            return;
        }

        int totalMovementCost = path.Sum(c => c.MovementCost);
        if (MovementPoints < totalMovementCost)
        {
            return;
        }

        MovementPoints -= totalMovementCost;
        ActionPoints = Math.Max(ActionPoints - totalMovementCost, 0);
        OnActionPointsUpdated(this, new ActionPointsEventArgs(this));

        Cell originCell = Cell;
        if (Cell != null)
        {
            Cell.IsTaken = false;
        }
        Cell = destinationCell;
        destinationCell.IsTaken = true;

        StartCoroutine(MovementAnimation(path, destinationCell));
        OnUnitMoved(this, new MovementEventArgs(originCell, destinationCell, path));
    }

    /// <summary>
    /// Walks the unit hex by hex. A CombatHexagon entered springs its trap, or its oil, which may knock the unit
    /// back to another hex (the move then ends there).
    /// </summary>
    protected virtual IEnumerator MovementAnimation(List<Cell> path, Cell destinationCell)
    {
        isMoving = true;
        CombatUnit combatUnit = this as CombatUnit;

        foreach (Cell cell in path)
        {
            Vector3 destination = new Vector3(cell.transform.localPosition.x, transform.localPosition.y, cell.transform.localPosition.z);
            while (MovementSpeed > 0 && transform.localPosition != destination)
            {
                transform.localPosition = Vector3.MoveTowards(transform.localPosition, destination, Time.deltaTime * MovementSpeed);
                yield return 0;
            }
            transform.localPosition = destination;

            CombatHexagon hexagon = cell.GetComponent<CombatHexagon>();
            if (combatUnit == null || hexagon == null)
            {
                continue;
            }

            if (hexagon.IsTrapped)
            {
                combatUnit.OnTrapTriggered(cell);
                if (HitPoints <= 0)
                {
                    isMoving = false;
                    yield break;
                }
            }
            else if (hexagon.IsOilled)
            {
                combatUnit.OnOilSpillTriggered(cell, out Cell knockbackCell);
                if (knockbackCell != null)
                {
                    Cell.IsTaken = false;
                    combatUnit.Knockback(this, knockbackCell);
                    yield break;
                }
            }
        }

        isMoving = false;
    }

    public HashSet<Cell> GetAvailableDestinations(List<Cell> cells)
    {
        var destinations = new HashSet<Cell>();
        foreach (KeyValuePair<Cell, List<Cell>> path in FindAllPaths(cells))
        {
            if (IsCellMovableTo(path.Key) && path.Value.Sum(c => c.MovementCost) <= MovementPoints)
            {
                destinations.Add(path.Key);
            }
        }
        return destinations;
    }

    /// <summary>
    /// The cheapest path to destination: the hexes entered in order, ending with destination; empty if none.
    /// </summary>
    public List<Cell> FindPath(List<Cell> cells, Cell destination)
    {
        return new DijkstraPathfinding().FindPath(GetGraphEdges(cells), Cell, destination);
    }

    private Dictionary<Cell, List<Cell>> FindAllPaths(List<Cell> cells)
    {
        return new DijkstraPathfinding().FindAllPaths(GetGraphEdges(cells), Cell);
    }

    /// <summary>
    /// The hexes the unit can walk through (and its own), each linked to its walkable neighbours,
    /// at the neighbour's MovementCost.
    /// </summary>
    private Dictionary<Cell, Dictionary<Cell, int>> GetGraphEdges(List<Cell> cells)
    {
        var edges = new Dictionary<Cell, Dictionary<Cell, int>>();
        foreach (Cell cell in cells)
        {
            if (!IsCellTraversable(cell) && !cell.Equals(Cell))
            {
                continue;
            }
            edges[cell] = new Dictionary<Cell, int>();
            foreach (Cell neighbour in cell.GetNeighbours(cells))
            {
                if (IsCellTraversable(neighbour))
                {
                    edges[cell][neighbour] = neighbour.MovementCost;
                }
            }
        }
        return edges;
    }
    #endregion

    #region Selection and input
    public virtual void OnUnitSelected()
    {
        SetState(new UnitStateMarkedAsSelected(this));
        UnitSelected?.Invoke(this, EventArgs.Empty);
    }

    public virtual void OnUnitDeselected()
    {
        SetState(new UnitStateMarkedAsFriendly(this));
        UnitDeselected?.Invoke(this, EventArgs.Empty);
    }

    protected virtual void OnMouseDown()
    {
        CursorDown();
    }

    protected virtual void OnMouseEnter()
    {
        CursorEnter();
    }

    protected virtual void OnMouseExit()
    {
        CursorExit();
    }

    protected virtual void OnMouseOver()
    {
        UnitHovered?.Invoke(this, EventArgs.Empty);
    }

    protected virtual void CursorDown()
    {
        UnitClicked?.Invoke(this, EventArgs.Empty);
    }

    protected virtual void CursorEnter()
    {
        UnitHighlighted?.Invoke(this, EventArgs.Empty);
    }

    protected virtual void CursorExit()
    {
        UnitDehighlighted?.Invoke(this, EventArgs.Empty);
    }
    #endregion

    #region Event raisers
    protected virtual void OnUnitMoved(object sender, MovementEventArgs e)
    {
        UnitMoved?.Invoke(sender, e);
    }

    protected virtual void OnUnitPositionChanged(object sender, EventArgs e)
    {
    }

    protected void OnUnitAttacked(object sender, AttackEventArgs e)
    {
        UnitAttacked?.Invoke(sender, e);
    }

    /// <summary>
    /// Raises UnitDestroyed (the grid drops the unit and decides whether the game is over), then removes the unit.
    /// Only the first call counts: a unit may be reported dead twice by one blow.
    /// </summary>
    protected void OnUnitDestroyed(object sender, EventArgs e)
    {
        if (_isDestroyed)
        {
            return;
        }
        _isDestroyed = true;
        UnitDestroyed?.Invoke(sender, e);
        OnDestroyed();
    }

    protected void OnUnitBuffsUpdated(object sender, EventArgs e)
    {
        UnitBuffsUpdated?.Invoke(sender, e);
    }

    protected void OnUnitStatsUpdated(object sender, EventArgs e)
    {
        UnitStatsUpdated?.Invoke(sender, e);
    }

    protected void OnActionPointsUpdated(object sender, ActionPointsEventArgs e)
    {
        ActionPointsUpdated?.Invoke(sender, e);
    }

    protected void OnSkillClicked(object sender, SkillEventArgs e)
    {
        SkillClicked?.Invoke(sender, e);
    }

    protected void OnAttackClicked(object sender, EventArgs e)
    {
        AttackClicked?.Invoke(sender, e);
    }

    internal void OnUnitFinished()
    {
        UnitFinished?.Invoke(this, EventArgs.Empty);
    }
    #endregion

    #region Markers
    public abstract void MarkAsAttacking(Unit other);
    public abstract void MarkAsDefending(Unit other);
    public abstract void MarkAsDestroyed();
    public abstract void MarkAsFinished();
    public abstract void MarkAsFriendly();
    public abstract void MarkAsReachableEnemy();
    public abstract void MarkAsSelected();
    public abstract void UnMark();
    #endregion
}
