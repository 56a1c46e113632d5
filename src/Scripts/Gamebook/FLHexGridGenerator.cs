/*
 * Builds a Width by Height grid of hexagon cells from a prefab, placing each under CellsParent and
 * returning them row by row.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorroRa
{
	[ExecuteInEditMode]
	public class FLHexGridGenerator : ICellGridGenerator
	{
		public GameObject HexagonPrefab;

		public int Height;

		public int Width;

		public override List<Cell> GenerateGrid()
		{
			// An odd Height uses the even_r layout, an even one odd_r.
			HexGridType hexGridType = ((Height % 2 != 0) ? HexGridType.even_r : HexGridType.odd_r);
			List<Cell> list = new List<Cell>();
			if (HexagonPrefab.GetComponent<Hexagon>() == null)
			{
				Debug.LogError("Invalid hexagon prefab provided");
				return list;
			}
			for (int i = 0; i < Height; i++)
			{
				for (int j = 0; j < Width; j++)
				{
					GameObject gameObject = Object.Instantiate(HexagonPrefab);
					Vector3 cellDimensions = gameObject.GetComponent<Cell>().GetCellDimensions();
					// Columns step 0.85 cell widths apart and rows 0.9 depths apart, with odd rows
					// shifted right by 0.43 of a width.
					gameObject.transform.position = new Vector3(j * cellDimensions.x * 0.85f + ((i % 2 != 0) ? (cellDimensions.x * 0.43f) : 0), 0f, i * cellDimensions.z * 0.9f);
					// Offset coordinates run backwards, so with Width 7 column 0 gets x 6.
					gameObject.GetComponent<Hexagon>().OffsetCoord = new Vector2(Width - j - 1, Height - i - 1);
					gameObject.GetComponent<Hexagon>().HexGridType = hexGridType;
					gameObject.GetComponent<Hexagon>().MovementCost = 2;
					list.Add(gameObject.GetComponent<Cell>());
					gameObject.transform.parent = CellsParent;
				}
			}
			return list;
		}
	}
}
