// Stand-in for the ActionPointsEventArgs of the game's edited copy of the hex-grid framework (not available):
// Unit.ActionPointsUpdated, raised whenever the unit's pool changes.
using System;

public class ActionPointsEventArgs : EventArgs
{
    public Unit Unit;

    public ActionPointsEventArgs(Unit unit)
    {
        Unit = unit;
    }
}
