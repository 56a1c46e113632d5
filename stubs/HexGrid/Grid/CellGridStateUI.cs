// Stand-in for the game's CellGridStateUI (part of its edited copy of the hex-grid framework, which is not available):
// set by CombatController while a window or dialog is open; the board ignores the player's input.

public class CellGridStateUI : CellGridState
{
    public CellGridStateUI(CellGrid cellGrid) : base(cellGrid)
    {
    }

    public override void OnCellSelected(Cell cell)
    {
    }

    public override void OnCellDeselected(Cell cell)
    {
    }
}
