// Stand-in for the CellGridState of the hex-grid turn-based framework (global namespace) in the game's edited copy,
// which is not available. Written from its subclasses in src (CellGridStateAttackSelected, CellGridStateSkillSelected)
// and CombatController: the state of the board that the CellGrid forwards the player's input to.
using LorroRa;

public abstract class CellGridState
{
    protected CellGrid _cellGrid;

    protected CellGridState(CellGrid cellGrid)
    {
        _cellGrid = cellGrid;
    }

    public virtual void OnUnitClicked(Unit unit)
    {
    }

    public virtual void OnUnitHighlighted(Unit unit)
    {
    }

    public virtual void OnUnitDehighlighted(Unit unit)
    {
    }

    public virtual void OnCellClicked(Cell cell)
    {
    }

    public virtual void OnCellSelected(Cell cell)
    {
        cell.MarkAsHighlighted();
    }

    public virtual void OnCellDeselected(Cell cell)
    {
        cell.UnMark();
    }

    public virtual void OnSkillClicked(Skill skill)
    {
    }

    public virtual void OnNormalAttackClicked()
    {
    }

    public virtual void OnStateEnter()
    {
    }

    public virtual void OnStateExit()
    {
    }
}
