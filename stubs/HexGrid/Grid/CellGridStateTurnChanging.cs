// Stand-in for the hex-grid framework's CellGridStateTurnChanging (the game's copy is not available): set by
// CellGrid.EndTurn while one turn hands over to the next, so that the old turn's state is left first.

public class CellGridStateTurnChanging : CellGridState
{
    public CellGridStateTurnChanging(CellGrid cellGrid) : base(cellGrid)
    {
    }

    public override void OnCellSelected(Cell cell)
    {
    }

    public override void OnCellDeselected(Cell cell)
    {
    }
}
