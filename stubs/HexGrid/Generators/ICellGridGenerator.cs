// Stand-in for the hex-grid framework's ICellGridGenerator (the game's copy is not available): the base of the grid
// generators (FLHexGridGenerator), which build the cells under CellsParent.
using System.Collections.Generic;
using UnityEngine;

public abstract class ICellGridGenerator : MonoBehaviour
{
    public Transform CellsParent;

    public abstract List<Cell> GenerateGrid();
}
