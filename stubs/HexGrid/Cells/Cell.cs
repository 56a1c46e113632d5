// Stand-in for the Cell of the hex-grid turn-based framework (global namespace) in the game's edited copy, which is
// not available. Written from its callers and subclasses in src (Hexagon -> CombatHexagon, the CellGrid states,
// FLHexGridGenerator, FLRandomObstacleGenerator, the HUD views and GamepadController).
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class Cell : MonoBehaviour, IGraphNode
{
    public event EventHandler CellClicked;
    public event EventHandler CellHighlighted;
    public event EventHandler CellDehighlighted;
    public event EventHandler CellHovered;

    [SerializeField]
    private Vector2 _offsetCoord;

    /// <summary>
    /// The cell's (column, row) on the board.
    /// </summary>
    public Vector2 OffsetCoord
    {
        get { return _offsetCoord; }
        set { _offsetCoord = value; }
    }

    /// <summary>
    /// A unit or an obstacle stands on the cell.
    /// </summary>
    public bool IsTaken;

    /// <summary>
    /// A terrain modifier (mud, trap, oil...) lies on the cell.
    /// </summary>
    public bool HasModifier;

    /// <summary>
    /// The cost of entering the cell, in the points of the unit's pool: 2 for a plain hex, as the game's generator
    /// and CombatHexagon.DestroyTerrainModifier set it; a terrain modifier sets its own.
    /// </summary>
    public int MovementCost = 2;

    public abstract int GetDistance(Cell other);

    int IGraphNode.GetDistance(IGraphNode other)
    {
        return GetDistance(other as Cell);
    }

    /// <summary>
    /// The cells of the given list that are adjacent to this one.
    /// </summary>
    public abstract List<Cell> GetNeighbours(List<Cell> cells);

    public abstract Vector3 GetCellDimensions();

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
        CellHovered?.Invoke(this, EventArgs.Empty);
    }

    protected virtual void CursorDown()
    {
        CellClicked?.Invoke(this, EventArgs.Empty);
    }

    protected virtual void CursorEnter()
    {
        CellHighlighted?.Invoke(this, EventArgs.Empty);
    }

    protected virtual void CursorExit()
    {
        CellDehighlighted?.Invoke(this, EventArgs.Empty);
    }

    public abstract void MarkAsReachable();
    public abstract void MarkAsPath();
    public abstract void MarkAsHighlighted();
    public abstract void UnMark();
}
