// Stand-in for the hex-grid framework's HumanPlayer (the game's copy is not available): a slot of the human side
// (the hero, slot 0, and the summons); its turn waits for the player's input on the current unit.

public class HumanPlayer : Player
{
    public override void Play(CellGrid cellGrid)
    {
        cellGrid.CellGridState = new CellGridStateUnitSelected(cellGrid, cellGrid.CurrentUnit);
    }
}
