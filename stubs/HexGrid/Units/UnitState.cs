// Stand-in for the hex-grid framework's unit states (the game's copy is absent): how a unit is marked on the board.
// A unit marked as finished stays so until its turn ends (only the normal state replaces it), and raises UnitFinished.

public abstract class UnitState
{
    protected Unit _unit;

    public UnitState(Unit unit)
    {
        _unit = unit;
    }

    public abstract void Apply();

    public virtual void MakeTransition(UnitState state)
    {
        state.Apply();
        _unit.UnitState = state;
    }
}

public class UnitStateNormal : UnitState
{
    public UnitStateNormal(Unit unit) : base(unit)
    {
    }

    public override void Apply()
    {
        _unit.UnMark();
    }
}

public class UnitStateMarkedAsFriendly : UnitState
{
    public UnitStateMarkedAsFriendly(Unit unit) : base(unit)
    {
    }

    public override void Apply()
    {
        _unit.MarkAsFriendly();
    }
}

public class UnitStateMarkedAsSelected : UnitState
{
    public UnitStateMarkedAsSelected(Unit unit) : base(unit)
    {
    }

    public override void Apply()
    {
        _unit.MarkAsSelected();
    }
}

public class UnitStateMarkedAsReachableEnemy : UnitState
{
    public UnitStateMarkedAsReachableEnemy(Unit unit) : base(unit)
    {
    }

    public override void Apply()
    {
        _unit.MarkAsReachableEnemy();
    }
}

public class UnitStateMarkedAsFinished : UnitState
{
    public UnitStateMarkedAsFinished(Unit unit) : base(unit)
    {
    }

    public override void Apply()
    {
        _unit.MarkAsFinished();
        _unit.OnUnitFinished();
    }

    public override void MakeTransition(UnitState state)
    {
        if (state is UnitStateNormal || state is UnitStateMarkedAsFinished)
        {
            base.MakeTransition(state);
        }
    }
}
