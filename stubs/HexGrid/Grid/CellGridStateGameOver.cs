// Stand-in for the hex-grid framework's CellGridStateGameOver (the game's copy is not available): the final state, set
// by the CellGrid when one side has no unit left; the board ignores the player's input.

public class CellGridStateGameOver : CellGridState
{
    public CellGridStateGameOver(CellGrid cellGrid) : base(cellGrid)
    {
    }

    public override void OnCellSelected(Cell cell)
    {
    }

    public override void OnCellDeselected(Cell cell)
    {
    }
}
