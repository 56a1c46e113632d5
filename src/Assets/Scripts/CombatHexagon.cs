/*
 * A hex cell of the combat board. It holds terrain-modifier and obstacle state, drives a child
 * HexHighlighter for each highlight state, and offers neighbour and free-cell searches over cube
 * coordinates. Highlight calls all forward to the highlighter found in Start, so they need Start
 * to have run first. Gamepad entry points reach the same cursor handlers as the mouse only while a
 * joystick is active, and on Nintendo Switch a press is dropped while a combat dialogue is open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa.Story.Combat
{
    /// <summary>
    /// A class for the hexagons of the combat map board
    /// </summary>
    /// Inherits from Hexagon
    public class CombatHexagon : Hexagon
    {
        /// <summary>
        /// Cube offsets of the six neighbours, each summing to zero. They are indexed 0 to 5 by the
        /// neighbour and free-cell searches.
        /// </summary>
        protected static readonly Vector3[] directions = {
            new Vector3(+1, -1, 0),
            new Vector3(+1, 0, -1),
            new Vector3(0, +1, -1),
            new Vector3(-1, +1, 0),
            new Vector3(-1, 0, +1),
            new Vector3(0, -1, +1)
        };

        //Terrain Modifier data
        [HideInInspector]
        public TerrainModifier TerrainModifier;

        [HideInInspector]
        public GameObject TerrainModifierGameObject;

        //Obstacle it is taken by
        [HideInInspector]
        public Obstacle Obstacle;

        public bool IsTrapped { get; private set; }
        public bool IsOilled { get; private set; }

        public HexHighlighter Highlighter { get; private set; }


        //This function provides the full dimensions of the hexagon cell by using the sprite boundaries
        public override Vector3 GetCellDimensions()
        {
            // The reported size is 98% of the sprite bounds, so a sprite 1.0 unit wide reports
            // 0.98.
            return GetComponent<SpriteRenderer>().bounds.size * 0.98f;
        }

        private void Start()
        {
            // Highlighter is assigned only here, and every Mark and Is method below dereferences
            // it.
            Highlighter = GetComponentInChildren<HexHighlighter>();
            Highlighter.SetDefault();
        }

        /// <summary>
        /// This function shows the Terrain Modifier or Obstacle tooltip based on what is taking the hexagon
        /// </summary>
        public void ShowTooltip()
        {
            // A terrain modifier takes priority over an obstacle. With neither, no tooltip is
            // shown.
            if (HasModifier)
            {
                CombatController.Instance.GetComponent<TooltipController>().ShowTerrainModifierTooltip(TerrainModifier, transform);
                return;
            }

            if (IsTaken && Obstacle != null)
            {
                CombatController.Instance.GetComponent<TooltipController>().ShowObstacleTooltip(Obstacle, transform);
                return;
            }
        }

        public void HideTooltip()
        {
            CombatController.Instance.GetComponent<TooltipController>().OnPointerExit();
        }

        /// <summary>
        /// Changes the terrain modifier type
        /// </summary>
        public void SetModifierType(TerrainType terrainType)
        {
            // Both flags are cleared first, so at most one of trap or oil is set. Any other
            // terrain type leaves both false.
            IsTrapped = false;
            IsOilled = false;

            switch (terrainType)
            {
                case TerrainType.Trap:
                    IsTrapped = true;
                    break;
                case TerrainType.Oil:
                    IsOilled = true;
                    break;
                default:
                    IsTrapped = false;
                    IsOilled = false;
                    break;
            }
        }

        /// <summary>
        /// Separates the current Terrain Modifier GameObject and destroys it
        /// </summary>
        public void DestroyTerrainModifier()
        {
            // Clearing HasModifier and TerrainModifier stops ShowTooltip from showing the terrain
            // tooltip. The modifier's GameObject is destroyed after a 0.01 second delay.
            IsTrapped = false;
            IsOilled = false;
            MovementCost = 2;
            HasModifier = false;
            TerrainModifier = null;
            Destroy(TerrainModifierGameObject, 0.01f);
        }

        /// <summary>
        /// Marks the hexagon as highligher
        /// </summary>
        public override void MarkAsHighlighted()
        {
            Highlighter.SetHighlighted();
        }

        public override void MarkAsPath()
        {
            Highlighter.SetMovementPath();
        }

        public override void MarkAsReachable()
        {
            Highlighter.SetWithinMovementRange();
        }

        public void MarkAsReachableSkill()
        {
            Highlighter.SetWithinSkillRange();
        }

        public void MarkAsSkillTarget()
        {
            Highlighter.SetSkillPath();
        }

        public void MarkAsInAttackRange()
        {
            Highlighter.SetWithinAttackRange();
        }

        public override void UnMark()
        {
            Highlighter.SetDefault();
        }

        public bool IsHighlighted()
        {
            return Highlighter.IsHighlighted();
        }

        public bool IsPath()
        {
            return Highlighter.IsPath();
        }


        public Cell GetNeighbourByDirectionIndex(List<Cell> cells, int directionIndex)
        {
            // Adds the chosen cube offset to this cell's cube coordinate, converts the result to
            // offset coordinates, and returns the matching cell or null. An index outside 0..5
            // throws.
            return cells.Find(c => c.OffsetCoord == this.CubeToOffsetCoords(this.CubeCoord + directions[directionIndex]));
        }

        public Vector3 GetRandomDirection()
        {
            // Each component is uniform in -1..1 and z is 0, so the vector is not normalised and
            // can be near zero.
            float xDir = Random.Range(-1f, 1f);
            float yDir = Random.Range(-1f, 1f);

            return new Vector3(xDir, yDir, 0);
        }

        public Cell GetFreeCellOppositeOfDirection(List<Cell> cells, Cell originCell, Vector3 direction)
        {
            int[] angles = { 0, 1, 2, 3, 4, 5 };

            int[] angleDifference = new int[6];

            // Positive x adds 5 to directions 2, 3 and 4; any other x adds 5 to 0, 1 and 5. Then y
            // adds 2 to 3 and 0 when zero, 1 to 1 and 2 when positive, or 1 to 4 and 5 when
            // negative.
            if (direction.x > 0)
            {
                angleDifference[3] += 5;
                angleDifference[4] += 5;
                angleDifference[2] += 5;
            }
            else if (direction.x <= 0)
            {
                angleDifference[0] += 5;
                angleDifference[5] += 5;
                angleDifference[1] += 5;
            }

            if (direction.y == 0)
            {
                angleDifference[3] += 2;
                angleDifference[0] += 2;
            }
            else if (direction.y > 0)
            {
                angleDifference[1] += 1;
                angleDifference[2] += 1;
            }
            else if (direction.y < 0)
            {
                angleDifference[4] += 1;
                angleDifference[5] += 1;
            }


            // Exchange sort into descending weight. For direction (1, 0.5) the weights
            // [0,1,6,5,5,0] give the try order 2, 3, 4, 1, 0, 5. Equal weights do not keep their
            // index order.
            for (int i = 0; i < angleDifference.Length - 1; i++)
            {
                for (int j = i + 1; j < angleDifference.Length; j++)
                {
                    if (angleDifference[i] < angleDifference[j])
                    {
                        int temp = angles[i];
                        int diffTemp = angleDifference[i];
                        angles[i] = angles[j];
                        angleDifference[i] = angleDifference[j];
                        angles[j] = temp;
                        angleDifference[j] = diffTemp;
                    }
                }
            }


            // cells must be non-empty because of this read. If no neighbour is free, the result is
            // the last looked-up cell, which may be taken or null.
            Cell freeCell = cells[0];
            for (int i = 0; i < angles.Length; i++)
            {
                freeCell = originCell.GetComponent<CombatHexagon>().GetNeighbourByDirectionIndex(cells, angles[i]);

                if (freeCell == null)
                    continue;

                if (!freeCell.IsTaken)
                    break;
            }

            return freeCell;
        }

        public Unit GetCurrentUnit(List<Unit> units, Cell cell)
        {
            // Returns the first unit whose Cell equals the given cell, or null if none matches.
            Unit currentUnit = null;

            foreach (Unit unit in units)
            {
                if (unit.Cell.Equals(cell))
                {
                    currentUnit = unit;
                    break;
                }
            }

            return currentUnit;
        }

        public void GamePadDown()
        {
            if (MonoSingleton<SettingsManager>.Instance.IsJoystickActive())
            {
                CursorDown();
            }
        }

        protected override void CursorDown()
        {
            // Only on Nintendo Switch is the press dropped, when CombatController is missing or
            // any dialogue is visible. On other platforms it always reaches the base handler.
            if (MonoSingleton<SettingsManager>.Instance.IsNintendoSwitch())
            {
                if (CombatController.Instance == null)
                    return;

                if (CombatController.Instance.IsDialogueVisible())
                {
                    return;
                }

                if (CombatController.Instance.IsStackedDialogueVisible())
                {
                    return;
                }
            }

            base.CursorDown();
        }

        public void GamePadEnter()
        {
            if (MonoSingleton<SettingsManager>.Instance.IsJoystickActive())
            {
                CursorEnter();
            }
        }

        protected override void CursorEnter()
        {
            base.CursorEnter();
        }

        public void GamePadExit()
        {
            if (MonoSingleton<SettingsManager>.Instance.IsJoystickActive())
            {
                CursorExit();
            }
        }

        protected override void CursorExit()
        {
            base.CursorExit();
        }

    }
}
