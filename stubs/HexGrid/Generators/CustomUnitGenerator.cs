// Stand-in for the hex-grid framework's CustomUnitGenerator (the game's copy is not available): an IUnitGenerator for
// units placed in the scene beforehand (the hero). On the CellGrid's object, it puts each unit under UnitsParent that
// has no cell yet on the free cell nearest to it, and initializes it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CustomUnitGenerator : MonoBehaviour, IUnitGenerator
{
    public Transform UnitsParent;

    public List<Unit> SpawnUnits(List<Cell> cells)
    {
        var units = new List<Unit>();
        for (int i = 0; i < UnitsParent.childCount; i++)
        {
            Unit unit = UnitsParent.GetChild(i).GetComponent<Unit>();
            if (unit == null || unit.Cell != null)
            {
                continue;
            }

            Cell cell = cells.Where(c => !c.IsTaken)
                .OrderBy(c => (c.transform.position - unit.transform.position).magnitude)
                .FirstOrDefault();
            if (cell == null)
            {
                Debug.LogError("No free cell for " + unit.name);
                continue;
            }

            cell.IsTaken = true;
            unit.Cell = cell;
            unit.transform.position = cell.transform.position;
            unit.Initialize();
            units.Add(unit);
        }
        return units;
    }
}
