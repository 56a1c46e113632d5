/*
 * Places an encounter's obstacles and terrain modifiers at random on the combat cell grid. Start
 * runs both coroutines only when the controller has an encounter, and each waits until
 * CellGrid.Cells exists. Obstacles mark their cells IsTaken. Terrain placement waits a further 0.1
 * s and so runs after SpawnObstacles, which finishes in the frame the cells appear, and it
 * therefore skips the taken cells.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LorroRa.Story.Combat;

namespace LorroRa
{
	public class FLRandomObstacleGenerator : MonoBehaviour
	{
		public int Amount;

		public Transform ObstaclesParent;

		public GameObject ObstaclePrefab;

		public Transform TerrainModifierParent;

		public GameObject TerrainPrefab;

		public CellGrid CellGrid;

		/// <summary>
		/// Random keys from this generator shuffle the candidate cells in both coroutines.
		/// </summary>
		private System.Random _rnd = new System.Random();

		public void Start()
		{
			if (CombatController.Instance.CombatEncounter != null)
			{
				StartCoroutine(SpawnObstacles(CombatController.Instance.CombatEncounter.props));
				StartCoroutine(SpawnTerrainModifiers(CombatController.Instance.CombatEncounter.terrainModifiers));
			}
		}

		public IEnumerator SpawnObstacles(List<Obstacle> props)
		{
			while (CellGrid.Cells == null)
			{
				yield return 0;
			}
			List<Cell> cells = CellGrid.Cells;
			List<GameObject> list = new List<GameObject>();
			// Obstacles already under ObstaclesParent snap to the nearest cell and claim it; one
			// whose nearest cell is taken is destroyed. Unity defers Destroy to the end of the
			// frame, so childCount and the child indexes stay stable during the loop.
			if (ObstaclesParent.childCount != 0)
			{
				for (int k = 0; k < ObstaclesParent.childCount; k++)
				{
					Transform obstacle = ObstaclesParent.GetChild(k);
					Vector3 bounds = getBounds(obstacle);
					Cell cell3 = cells.OrderBy((Cell h) => Math.Abs((h.transform.position - obstacle.transform.position).magnitude)).First();
					if (!cell3.IsTaken)
					{
						cell3.IsTaken = true;
						obstacle.localPosition = cell3.transform.localPosition + new Vector3(0f, bounds.y);
					}
					else
					{
						UnityEngine.Object.Destroy(obstacle.gameObject);
					}
				}
			}
			// Amount is overwritten with the prop count on each run.
			Amount = props.Count;
			// Holds the OffsetCoord.x of each placed obstacle cell, so a normal obstacle never
			// shares a column with an earlier one, and an oversized obstacle's second cell must
			// also be in an unused column.
			List<float> coordsOfOversizedobstacles = new List<float>();
			for (int l = 0; l < Amount; l++)
			{
				List<Cell> list2 = cells.FindAll((Cell h) => !h.GetComponent<Cell>().IsTaken);
				list2 = list2.OrderBy((Cell h) => _rnd.Next()).ToList();
				for (int i = 0; i < list2.Count; i++)
				{
					Cell cell = list2.ElementAt(i);
					// Cells with x of 0 or 6 are never chosen.
					if (cell.OffsetCoord.x == 0f)
					{
						Debug.Log("Was in the far right bounds!");
						continue;
					}
					if (cell.OffsetCoord.x == 6f)
					{
						Debug.Log("Was in the far left bounds!");
						continue;
					}
					// An oversized prop also claims the neighbour in its hexOffset direction,
					// which must be a free cell in the shuffled list; otherwise the next candidate
					// is tried. Only the main cell gets a sprite object.
					if (props[l].isOversized)
					{
						Cell neighbourByDirectionIndex = cell.GetComponent<CombatHexagon>().GetNeighbourByDirectionIndex(list2, (int)props[l].hexOffset);
						if (neighbourByDirectionIndex == null || neighbourByDirectionIndex.IsTaken || coordsOfOversizedobstacles.Contains(neighbourByDirectionIndex.OffsetCoord.x))
						{
							continue;
						}
						neighbourByDirectionIndex.GetComponent<Cell>().IsTaken = true;
						neighbourByDirectionIndex.GetComponent<CombatHexagon>().Obstacle = UnityEngine.Object.Instantiate(props[l]);
						coordsOfOversizedobstacles.Add(neighbourByDirectionIndex.OffsetCoord.x);
					}
					if (!props[l].isOversized && coordsOfOversizedobstacles.Contains(cell.OffsetCoord.x))
					{
						continue;
					}
					cell.GetComponent<Cell>().IsTaken = true;
					coordsOfOversizedobstacles.Add(cell.OffsetCoord.x);
					GameObject gameObject = UnityEngine.Object.Instantiate(ObstaclePrefab, cell.transform.position, Quaternion.identity, ObstaclesParent);
					gameObject.GetComponent<SpriteRenderer>().sprite = props[l].image;
					gameObject.GetComponent<TerrainPropView>().SetIdleAnimation(props[l].isAnimated);
					cell.GetComponent<CombatHexagon>().Obstacle = UnityEngine.Object.Instantiate(props[l]);
					list.Add(gameObject);
					// At most one placement per prop; if every candidate is rejected, the prop is
					// not placed.
					break;
				}
			}
		}

		public IEnumerator SpawnTerrainModifiers(List<TerrainModifier> terrain)
		{
			while (CellGrid.Cells == null)
			{
				yield return 0;
			}
			yield return new WaitForSeconds(0.1f);
			List<Cell> cells = CellGrid.Cells;
			// For each modifier, the first shuffled cell that is free and unmodified and has at
			// least amount such neighbours becomes the centre. The centre is appended last and the
			// loop walks backwards, so it is filled first: with amount 3 the centre and two
			// neighbours change. If no cell qualifies, the modifier is skipped.
			for (int j = 0; j < terrain.Count; j++)
			{
				List<Cell> list = cells.FindAll((Cell h) => !h.GetComponent<Cell>().IsTaken && !h.GetComponent<Cell>().HasModifier);
				list = list.OrderBy((Cell h) => _rnd.Next()).ToList();
				for (int i = 0; i < list.Count; i++)
				{
					Cell cell = list![i];
					List<Cell> neighbours = cell.GetComponent<CombatHexagon>().GetNeighbours(list);
					if (neighbours.Count < terrain[j].amount)
					{
						continue;
					}
					neighbours.Add(cell);
					int placed = 0;
					for (int k = neighbours.Count - 1; k >= 0; k--)
					{
						if (!neighbours[k].IsTaken && !neighbours[k].HasModifier)
						{
							neighbours[k].MovementCost = terrain[j].movementSpeedCost;
							neighbours[k].HasModifier = true;
							neighbours[k].GetComponent<CombatHexagon>().TerrainModifier = terrain[j];
							GameObject gameObject = UnityEngine.Object.Instantiate(TerrainPrefab, neighbours[k].transform.position, Quaternion.identity, TerrainModifierParent);
							gameObject.GetComponent<SpriteRenderer>().sprite = terrain[j].image;
							gameObject.GetComponent<TerrainPropView>().SetIdleAnimation(terrain[j].isAnimated);
							placed++;
							if (placed == terrain[j].amount)
							{
								break;
							}
						}
					}
					break;
				}
			}
		}

		/// <summary>
		/// Applies one modifier to one given cell and keeps the created object on the hexagon;
		/// unlike the coroutine, it sets no idle animation.
		/// </summary>
		public void SpawnTerrain(Cell cell, TerrainModifier terrain)
		{
			cell.MovementCost = terrain.movementSpeedCost;
			cell.HasModifier = true;
			cell.GetComponent<CombatHexagon>().TerrainModifier = terrain;
			GameObject gameObject = UnityEngine.Object.Instantiate(TerrainPrefab, cell.transform.position, Quaternion.identity, TerrainModifierParent);
			gameObject.GetComponent<SpriteRenderer>().sprite = terrain.image;
			cell.GetComponent<CombatHexagon>().TerrainModifierGameObject = gameObject;
		}

		/// <summary>
		/// Linear search by offset coordinate; returns null when no cell matches.
		/// </summary>
		private Cell? GetCellByCoordinates(int x, int y)
		{
			foreach (Cell cell in CellGrid.Cells)
			{
				if (cell.OffsetCoord == new Vector2(x, y))
				{
					return cell;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the size of the combined bounds of the root Renderer and all child renderers, so
		/// the root must have a Renderer; SpawnObstacles lifts obstacles by the height component.
		/// </summary>
		private Vector3 getBounds(Transform transform)
		{
			Renderer component = transform.GetComponent<Renderer>();
			Bounds bounds = component.bounds;
			Renderer[] componentsInChildren = transform.GetComponentsInChildren<Renderer>();
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				if (componentsInChildren[i] != component)
				{
					bounds.Encapsulate(componentsInChildren[i].bounds);
				}
			}
			return bounds.size;
		}
	}
}
