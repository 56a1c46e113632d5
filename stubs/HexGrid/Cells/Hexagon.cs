// Stand-in for the Hexagon of the hex-grid turn-based framework (global namespace) in the game's edited copy, which
// is not available. Written from CombatHexagon (its only subclass) and FLHexGridGenerator.
//
// Coordinates. OffsetCoord is (column, row). HexGridType says which lines of the board are shifted by half a hex:
//   odd_r / even_r: rows are horizontal lines; the odd (even) rows sit half a hex towards the higher columns;
//   odd_q / even_q: columns are vertical lines; the odd (even) columns sit half a hex towards the higher rows.
// CubeCoord is the cube form (x, y, z) with x + y + z = 0, x = q and z = r of the axial form; its six directions are
// the ones CombatHexagon uses. FLHexGridGenerator builds row-shifted boards, mirrored in both axes: the row of world
// index i is OffsetCoord.y = Height - 1 - i and the odd world rows are shifted, so with an even Height the odd offset
// rows sit half a hex towards the higher columns (odd_r, the 7x4 board of the game), with an odd Height the even
// ones do (even_r).
using System.Collections.Generic;
using UnityEngine;

public abstract class Hexagon : Cell
{
    private static readonly Vector3[] _cubeDirections = {
        new Vector3(+1, -1, 0),
        new Vector3(+1, 0, -1),
        new Vector3(0, +1, -1),
        new Vector3(-1, +1, 0),
        new Vector3(-1, 0, +1),
        new Vector3(0, -1, +1)
    };

    /// <summary>
    /// Set by the grid generator; odd_r, the layout of the game's 7x4 board, unless told otherwise.
    /// </summary>
    public HexGridType HexGridType = HexGridType.odd_r;

    protected Vector3 CubeCoord
    {
        get
        {
            int col = Mathf.RoundToInt(OffsetCoord.x);
            int row = Mathf.RoundToInt(OffsetCoord.y);
            int q;
            int r;
            switch (HexGridType)
            {
                case HexGridType.odd_q:
                    q = col;
                    r = row - (col - (col & 1)) / 2;
                    break;
                case HexGridType.even_q:
                    q = col;
                    r = row - (col + (col & 1)) / 2;
                    break;
                case HexGridType.even_r:
                    q = col - (row + (row & 1)) / 2;
                    r = row;
                    break;
                default: // odd_r
                    q = col - (row - (row & 1)) / 2;
                    r = row;
                    break;
            }
            return new Vector3(q, -q - r, r);
        }
    }

    protected Vector2 CubeToOffsetCoords(Vector3 cubeCoords)
    {
        int q = Mathf.RoundToInt(cubeCoords.x);
        int r = Mathf.RoundToInt(cubeCoords.z);
        switch (HexGridType)
        {
            case HexGridType.odd_q:
                return new Vector2(q, r + (q - (q & 1)) / 2);
            case HexGridType.even_q:
                return new Vector2(q, r + (q + (q & 1)) / 2);
            case HexGridType.even_r:
                return new Vector2(q + (r + (r & 1)) / 2, r);
            default: // odd_r
                return new Vector2(q + (r - (r & 1)) / 2, r);
        }
    }

    public override int GetDistance(Cell other)
    {
        Vector3 a = CubeCoord;
        Vector3 b = (other as Hexagon).CubeCoord;
        return (int)(Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y) + Mathf.Abs(a.z - b.z)) / 2;
    }

    public override List<Cell> GetNeighbours(List<Cell> cells)
    {
        var neighbours = new List<Cell>();
        foreach (Vector3 direction in _cubeDirections)
        {
            Vector2 offset = CubeToOffsetCoords(CubeCoord + direction);
            Cell neighbour = cells.Find(c => c.OffsetCoord == offset);
            if (neighbour != null)
            {
                neighbours.Add(neighbour);
            }
        }
        return neighbours;
    }
}
