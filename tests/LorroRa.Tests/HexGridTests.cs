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
            Engine.Reset();
            prefabs = new GameObject("Prefabs");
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
            hexagon.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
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
            return cells.Find(c => c.OffsetCoord == new Vector2(x, y));
        }

        // Grid geometry. Neighbours are the hexes that touch on the board as laid out (both row parities), and the
        // distance is the number of steps from neighbour to neighbour.
        [Theory]
        [InlineData(4)]
        [InlineData(3)]
        public void NeighboursAreTheTouchingHexesAndDistanceCountsSteps(int height)
        {
            BuildBoard(5, height);

            foreach (Cell a in cells)
            {
                List<Cell> neighbours = a.GetNeighbours(cells);
                foreach (Cell b in cells)
                {
                    bool touching = a != b && Vector3.Distance(a.transform.position, b.transform.position) < 1.2f;
                    Assert.Equal(touching, neighbours.Contains(b));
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
            Cell destination = At(2, 1);
            if (middle == "mud")
            {
                FLRandomObstacleGenerator terrain = board.AddComponent<FLRandomObstacleGenerator>();
                terrain.TerrainPrefab = Child(prefabs, "Terrain");
                terrain.TerrainPrefab.AddComponent<SpriteRenderer>();
                terrain.TerrainModifierParent = board.transform;
                TerrainModifier mud = ScriptableObject.CreateInstance<TerrainModifier>();
                mud.movementSpeedCost = 3;
                terrain.SpawnTerrain(At(1, 1), mud);
            }
            At(1, 1).IsTaken = middle == "taken";
            CombatUnit unit = Walker(At(0, 1), cost - 1);

            List<Cell> path = unit.FindPath(cells, destination);

            Assert.Same(destination, path.Last());
            Assert.Equal(cost, path.Sum(c => c.MovementCost));
            Assert.DoesNotContain(path, c => c.IsTaken);
            Assert.DoesNotContain(destination, unit.GetAvailableDestinations(cells));
            unit.MovementPoints = cost;
            Assert.Contains(destination, unit.GetAvailableDestinations(cells));
        }

        [Fact]
        public void AMoveSpendsItsCostFromTheOnePoolAndMovesTheTakenHex()
        {
            BuildBoard(5, 4);
            Cell start = At(0, 1);
            Cell destination = At(2, 1);
            CombatUnit unit = Walker(start, 6);

            unit.Move(destination, unit.FindPath(cells, destination));

            Assert.Equal(2, unit.MovementPoints);
            Assert.Equal(2, unit.ActionPoints);
            Assert.Same(destination, unit.Cell);
            Assert.False(start.IsTaken);
            Assert.True(destination.IsTaken);

            unit.Move(At(4, 1), unit.FindPath(cells, At(4, 1)));

            Assert.Same(destination, unit.Cell);
            Assert.Equal(2, unit.MovementPoints);
        }

        // A unit of the framework's own (the game's units need the whole combat scene), for the grid's turn rules.
        class Soldier : Unit
        {
            public int LastRound = -1;

            public override void OnRoundStart(int currentRound)
            {
                LastRound = currentRound;
            }

            public void Fall()
            {
                OnUnitDestroyed(this, System.EventArgs.Empty);
            }

            public override void MarkAsAttacking(Unit other) { }
            public override void MarkAsDefending(Unit other) { }
            public override void MarkAsDestroyed() { }
            public override void MarkAsFinished() { }
            public override void MarkAsFriendly() { }
            public override void MarkAsReachableEnemy() { }
            public override void MarkAsSelected() { }
            public override void UnMark() { }
        }

        // One turn slot per letter: H a human player with its unit, A an AI player with its unit, a an AI player
        // whose unit is gone. The units stand in the top row, in slot order; the battle starts on the first frame.
        CellGrid Battle(string slots, out List<Soldier> soldiers)
        {
            BuildBoard(5, 4);
            CellGrid grid = board.AddComponent<CellGrid>();
            grid.PlayersParent = Child(board, "Players").transform;
            CustomUnitGenerator generator = board.AddComponent<CustomUnitGenerator>();
            generator.UnitsParent = Child(board, "Units").transform;
            soldiers = new List<Soldier>();
            for (int slot = 0; slot < slots.Length; slot++)
            {
                GameObject player = Child(grid.PlayersParent.gameObject, "Player");
                (slots[slot] == 'H' ? (Player)player.AddComponent<HumanPlayer>() : player.AddComponent<NaiveAiPlayer>()).PlayerNumber = slot;
                if (slots[slot] == 'a')
                {
                    continue;
                }
                Soldier soldier = Child(generator.UnitsParent.gameObject, "Soldier").AddComponent<Soldier>();
                soldier.transform.position = At(slot, 0).transform.position;
                soldier.PlayerNumber = slot;
                soldier.HitPoints = 10;
                soldier.MovementPoints = 6;
                soldier.ActionPoints = 6;
                soldiers.Add(soldier);
            }
            Engine.RunFrame(0.02f);
            Engine.RunFrame(0.02f);
            return grid;
        }

        // Turn and round order. Turns go by slot, skipping a slot with no unit; when they wrap a new round starts, for
        // every unit, and the unit whose turn begins has its pool refilled.
        [Fact]
        public void TurnsGoBySlotSkippingEmptyOnesAndWrapIntoANewRound()
        {
            CellGrid grid = Battle("HAaA", out List<Soldier> soldiers);
            Assert.Equal((0, 0), (grid.CurrentPlayerNumber, grid.CurrentRound));
            soldiers[0].MovementPoints = 0;
            soldiers[0].ActionPoints = 0;

            var order = new List<(int, int)>();
            for (int i = 0; i < 3; i++)
            {
                grid.EndTurn();
                order.Add((grid.CurrentPlayerNumber, grid.CurrentRound));
            }

            Assert.Equal(new[] { (1, 0), (3, 0), (0, 1) }, order);
            Assert.All(soldiers, s => Assert.Equal(1, s.LastRound));
            Assert.Equal(6, soldiers[0].MovementPoints);
            Assert.Equal(6, soldiers[0].ActionPoints);
        }

        // Game over by side. The game ends, once, when the human side (hero and ally) or the AI side has no unit left,
        // whichever unit falls.
        [Theory]
        [InlineData(new[] { 0 }, false)]
        [InlineData(new[] { 2, 3, 0 }, true)]
        [InlineData(new[] { 1, 0 }, true)]
        public void TheGameEndsOnceWhenASideHasNoUnitLeft(int[] fallen, bool isOver)
        {
            CellGrid grid = Battle("HHAA", out List<Soldier> soldiers);
            int gameEnded = 0;
            grid.GameEnded += (sender, e) => gameEnded++;

            foreach (int slot in fallen)
            {
                soldiers[slot].Fall();
            }

            Assert.Equal(isOver ? 1 : 0, gameEnded);
            Assert.Equal(isOver, grid.CellGridState is CellGridStateGameOver);
        }
    }
}
