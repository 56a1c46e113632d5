// Stand-in for the hex-grid framework's CellGridStateAiTurn (the game's copy is not available): set while an AI player
// plays; the board ignores the player's input.

public class CellGridStateAiTurn : CellGridState
{
    public CellGridStateAiTurn(CellGrid cellGrid) : base(cellGrid)
    {
    }

    public override void OnCellSelected(Cell cell)
    {
    }

    public override void OnCellDeselected(Cell cell)
    {
    }
}
