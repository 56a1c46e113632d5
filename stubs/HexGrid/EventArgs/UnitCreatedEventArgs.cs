// Stand-in for the hex-grid framework's UnitCreatedEventArgs (the game's copy is not available): CellGrid.UnitAdded.
using System;
using UnityEngine;

public class UnitCreatedEventArgs : EventArgs
{
    public Transform unit;

    public UnitCreatedEventArgs(Transform unit)
    {
        this.unit = unit;
    }
}
