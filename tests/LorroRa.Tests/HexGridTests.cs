using System.Collections.Generic;
using System.Linq;
using LorroRa.Story.Combat;
using UnityEngine;
using Xunit;

namespace LorroRa.Tests
{
    /// <summary>
    /// The rules combat rests on, on the board the game's FLHexGridGenerator builds from a CombatHexagon prefab
    /// (a hex lying on the XZ plane, with its highlighter child).
    /// </summary>
    [Collection("Engine")]
    public class HexGridTests : System.IDisposable
    {
        readonly GameObject prefabs;
        readonly GameObject board;
        List<Cell> cells;

        public HexGridTests()
        {
            // Every test starts from an empty engine. The "Engine" collection makes xUnit run
            // these tests one after another, so no two of them share the engine at once.
            Engine.Reset();
            prefabs = new GameObject("Prefabs");
            // The templates sit under an inactive parent, so they take no part in the scene. The
            // board is built from the generator's copies of them.
            prefabs.SetActive(false);
            board = new GameObject("CellGrid");
        }

        public void Dispose()
        {
            Engine.Reset();
        }

        static GameObject Child(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            return child;
        }

        void BuildBoard(int width, int height)
        {
            GameObject hexagon = Child(prefabs, "Hexagon");
            // A 90° turn about X lays the sprite flat on the XZ plane, where the generator places
            // the cells.
            hexagon.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            // Sprite.Create defaults to 100 pixels per unit, so this 100-pixel sprite makes each
            // hex one unit across.
            hexagon.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f));
            hexagon.AddComponent<CombatHexagon>();
            GameObject highlighter = Child(hexagon, "Highlighter");
            highlighter.AddComponent<SpriteRenderer>();
            highlighter.AddComponent<HexHighlighter>().hexSprites = new Sprite[9];

            FLHexGridGenerator generator = board.AddComponent<FLHexGridGenerator>();
            generator.HexagonPrefab = hexagon;
            generator.Width = width;
            generator.Height = height;
            generator.CellsParent = Child(board, "Cells").transform;
            cells = generator.GenerateGrid();
        }

        Cell At(int x, int y)
        {
            // Null when no cell has that offset coordinate, so a coordinate off the board shows up
            // later as a null reference.
            return cells.Find(c => c.OffsetCoord == new Vector2(x, y));
        }

        // Grid geometry. Neighbours are the hexes that touch on the board as laid out (both row parities), and the
        // distance is the number of steps from neighbour to neighbour.
        [Theory]
        [InlineData(4)]
        [InlineData(3)]
        public void NeighboursAreTheTouchingHexesAndDistanceCountsSteps(int height)
        {
            // A height of 4 and a height of 3 give boards whose last row has each row parity.
            BuildBoard(5, height);

            foreach (Cell a in cells)
            {
                List<Cell> neighbours = a.GetNeighbours(cells);
                foreach (Cell b in cells)
                {
                    // 1.2 lies between the spacing of touching hex centres and the gap to the next
                    // nearest ones. This test therefore fails if the cell size or the layout
                    // changes.
                    bool touching = a != b && Vector3.Distance(a.transform.position, b.transform.position) < 1.2f;
                    Assert.Equal(touching, neighbours.Contains(b));
                    // Distance is 0 to itself and otherwise one more than the nearest neighbour's
                    // distance. Min throws on an empty list, so every cell here must have at least
                    // one neighbour.
                    Assert.Equal(a == b ? 0 : 1 + neighbours.Min(n => n.GetDistance(b)), a.GetDistance(b));
                }
            }
        }

        CombatUnit Walker(Cell cell, int points)
        {
            CombatUnit unit = new GameObject("Walker").AddComponent<CombatUnit>();
            // stamina, max stamina, range, offence, defence, damage, crit, block, movement and action points, AP cost, speed
            unit.SetInitialStats(10, 10, 1, 5, 0, 1, 2, 0, 0, points, points, 1, 0, Color.white, "walker", null);
            unit.Cell = cell;
            // The start hex is marked taken, as a placed unit would leave it, so paths treat it as
            // occupied.
            cell.IsTaken = true;
            return unit;
        }

        // Path cost. A path costs the MovementCost of each hex entered (2 on plain ground); a terrain modifier sets its
        // own cost; a taken hex is walked around. A destination is available when its cheapest path fits the pool.
        [Theory]
        [InlineData("plain", 4)]
        [InlineData("mud", 5)]
        [InlineData("taken", 6)]
        public void APathCostsTheHexesItEntersAndMustFitThePool(string middle, int cost)
        {
            BuildBoard(5, 4);
            // The walker starts at (0,1) and aims at (2,1), with (1,1) between them. Plain ground
            // costs 2+2 = 4, mud costs 3+2 = 5, and walking round a taken (1,1) enters three plain
            // hexes, 3×2 = 6.
            Cell destination = At(2, 1);
            if (middle == "mud")
            {
                FLRandomObstacleGenerator terrain = board.AddComponent<FLRandomObstacleGenerator>();
                terrain.TerrainPrefab = Child(prefabs, "Terrain");
                terrain.TerrainPrefab.AddComponent<SpriteRenderer>();
                terrain.TerrainModifierParent = board.transform;
                TerrainModifier mud = ScriptableObject.CreateInstance<TerrainModifier>();
                mud.movementSpeedCost = 3;
                // The mud's cost of 3 replaces the plain 2 on the middle hex.
                terrain.SpawnTerrain(At(1, 1), mud);
            }
            At(1, 1).IsTaken = middle == "taken";
            // The pool starts one point short of the cheapest path, so the destination must not be
            // offered yet.
            CombatUnit unit = Walker(At(0, 1), cost - 1);

            List<Cell> path = unit.FindPath(cells, destination);

            Assert.Same(destination, path.Last());
            Assert.Equal(cost, path.Sum(c => c.MovementCost));
            Assert.DoesNotContain(path, c => c.IsTaken);
            Assert.DoesNotContain(destination, unit.GetAvailableDestinations(cells));
            // A pool equal to the path cost is enough: the limit is inclusive.
            unit.MovementPoints = cost;
            Assert.Contains(destination, unit.GetAvailableDestinations(cells));
        }
    }
}
