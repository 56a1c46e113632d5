// Stand-in for the CellGrid of the hex-grid turn-based framework (global namespace) in the game's edited copy, which
// is not available. Written from its callers in src (CombatController, the CellGrid states, CombatUnit, FLUnitGenerator,
// FLRandomObstacleGenerator and the HUD views). The rules:
// - One unit per player: PlayerNumber is the unit's turn slot. Turns go by increasing PlayerNumber, skipping the slots
//   with no living unit; when the numbers wrap a new round starts (rounds count from 0).
// - Sides decide the game: it is over when the human side (units of HumanPlayers) or the AI side (units of the other
//   players) has no unit left. GameEnded is raised once.
// - Start: a frame later (after the HUD views have run Start and subscribed), LevelLoading, then the grid gathers its
//   players, cells and the units of every IUnitGenerator on its object, then LevelLoadingDone (the game spawns the
//   enemies there), then GameStarted, the first unit's turn and round 0.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CellGrid : MonoBehaviour
{
    public event EventHandler LevelLoading;
    public event EventHandler LevelLoadingDone;
    public event EventHandler GameStarted;
    public event EventHandler TurnEnded;
    public event EventHandler GameEnded;
    public event EventHandler TargetAcquired;
    public event EventHandler<UnitCreatedEventArgs> UnitAdded;

    /// <summary>
    /// The parent of the Player objects (one per turn slot).
    /// </summary>
    public Transform PlayersParent;

    private CellGridState _cellGridState;
    private Cell _nearestTargetCell;
    private bool _isGameStarted;
    private bool _isGameOver;

    /// <summary>
    /// The state that receives the board's input. Setting it leaves the old state and enters the new one;
    /// once the game is over it stays in CellGridStateGameOver.
    /// </summary>
    public CellGridState CellGridState
    {
        get { return _cellGridState; }
        set
        {
            if (_isGameOver && !(value is CellGridStateGameOver))
            {
                return;
            }
            if (_cellGridState != null)
            {
                _cellGridState.OnStateExit();
            }
            _cellGridState = value;
            _cellGridState.OnStateEnter();
        }
    }

    public List<Player> Players { get; private set; }
    public List<Cell> Cells { get; private set; }
    public List<Unit> Units { get; private set; }

    public int CurrentPlayerNumber { get; private set; }

    /// <summary>
    /// The round in progress, from 0.
    /// </summary>
    public int CurrentRound { get; private set; }

    /// <summary>
    /// The unit whose turn it is.
    /// </summary>
    public Unit CurrentUnit
    {
        get { return Units == null ? null : Units.Find(u => u.PlayerNumber == CurrentPlayerNumber); }
    }

    /// <summary>
    /// The player's hero (null once it has fallen).
    /// </summary>
    public Unit HeroUnit
    {
        get { return Units == null ? null : Units.Find(u => u is LorroRa.HeroUnit); }
    }

    /// <summary>
    /// The cell a gamepad cursor should jump to; setting it to a cell raises TargetAcquired.
    /// </summary>
    public Cell NearestTargetCell
    {
        get { return _nearestTargetCell; }
        set
        {
            _nearestTargetCell = value;
            if (value != null)
            {
                TargetAcquired?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    private IEnumerator Start()
    {
        // the HUD views set themselves up (the announcement that LevelLoading plays) and subscribe to LevelLoadingDone
        // and GameStarted in their Start
        yield return null;

        LevelLoading?.Invoke(this, EventArgs.Empty);
        Initialize();
        LevelLoadingDone?.Invoke(this, EventArgs.Empty);
        StartGame();
    }

    private void Initialize()
    {
        Players = new List<Player>();
        if (PlayersParent != null)
        {
            for (int i = 0; i < PlayersParent.childCount; i++)
            {
                Player player = PlayersParent.GetChild(i).GetComponent<Player>();
                if (player != null)
                {
                    Players.Add(player);
                }
            }
        }

        ICellGridGenerator gridGenerator = GetComponent<ICellGridGenerator>();
        Transform cellsParent = gridGenerator != null && gridGenerator.CellsParent != null ? gridGenerator.CellsParent : transform;
        Cells = cellsParent.GetComponentsInChildren<Cell>().ToList();
        foreach (Cell cell in Cells)
        {
            cell.CellClicked += OnCellClicked;
            cell.CellHighlighted += OnCellHighlighted;
            cell.CellDehighlighted += OnCellDehighlighted;
        }

        Units = new List<Unit>();
        foreach (IUnitGenerator unitGenerator in GetComponents<IUnitGenerator>())
        {
            foreach (Unit unit in unitGenerator.SpawnUnits(Cells))
            {
                AddUnit(unit.transform);
            }
        }

        CurrentPlayerNumber = Units.Count > 0 ? Units.Min(u => u.PlayerNumber) : Players.Select(p => p.PlayerNumber).DefaultIfEmpty(0).Min();
    }

    private void StartGame()
    {
        _isGameStarted = true;
        GameStarted?.Invoke(this, EventArgs.Empty);
        if (CheckGameOver())
        {
            return;
        }

        CurrentRound = 0;
        Unit currentUnit = CurrentUnit;
        if (currentUnit != null)
        {
            currentUnit.OnTurnStart();
        }
        foreach (Unit unit in Units.ToList())
        {
            unit.OnRoundStart(CurrentRound);
        }
        PlayCurrentPlayer();
    }

    /// <summary>
    /// Registers a unit (placed on its cell and initialized by its generator) and raises UnitAdded.
    /// </summary>
    public void AddUnit(Transform unitTransform)
    {
        Unit unit = unitTransform.GetComponent<Unit>();
        if (Units.Contains(unit))
        {
            return;
        }
        Units.Add(unit);

        unit.UnitClicked += OnUnitClicked;
        unit.UnitHighlighted += OnUnitHighlighted;
        unit.UnitDehighlighted += OnUnitDehighlighted;
        unit.UnitDestroyed += OnUnitDestroyed;
        unit.SkillClicked += OnSkillClicked;
        unit.AttackClicked += OnAttackClicked;

        UnitAdded?.Invoke(this, new UnitCreatedEventArgs(unitTransform));
    }

    /// <summary>
    /// Ends the current unit's turn and starts the next one's (a new round when the turn order wraps).
    /// </summary>
    public void EndTurn()
    {
        if (_isGameOver || !_isGameStarted)
        {
            return;
        }

        CellGridState = new CellGridStateTurnChanging(this);

        Unit endingUnit = CurrentUnit;
        if (endingUnit != null)
        {
            endingUnit.OnTurnEnd();
        }

        List<int> slots = Players.Select(p => p.PlayerNumber)
            .Where(n => Units.Exists(u => u.PlayerNumber == n))
            .Distinct()
            .OrderBy(n => n)
            .ToList();
        if (slots.Count == 0)
        {
            return;
        }

        bool isNewRound = !slots.Exists(n => n > CurrentPlayerNumber);
        CurrentPlayerNumber = isNewRound ? slots[0] : slots.First(n => n > CurrentPlayerNumber);
        if (isNewRound)
        {
            CurrentRound++;
        }

        TurnEnded?.Invoke(this, EventArgs.Empty);

        Unit currentUnit = CurrentUnit;
        if (currentUnit != null)
        {
            currentUnit.OnTurnStart();
        }
        if (isNewRound)
        {
            foreach (Unit unit in Units.ToList())
            {
                unit.OnRoundStart(CurrentRound);
            }
        }
        PlayCurrentPlayer();
    }

    /// <summary>
    /// Back to the plain selection of the current unit (right click), on a human turn.
    /// </summary>
    public void ResetState()
    {
        Unit currentUnit = CurrentUnit;
        if (_isGameOver || currentUnit == null || !IsHumanSide(currentUnit))
        {
            return;
        }
        CellGridState = new CellGridStateUnitSelected(this, currentUnit);
    }

    public Cell GetCellByCoordinates(int x, int y)
    {
        if (Cells == null)
        {
            return null;
        }
        return Cells.Find(c => c.OffsetCoord == new Vector2(x, y));
    }

    /// <summary>
    /// Whether the unit is on the human side (its player is a HumanPlayer).
    /// </summary>
    public bool IsHumanSide(Unit unit)
    {
        return Players.Find(p => p.PlayerNumber == unit.PlayerNumber) is HumanPlayer;
    }

    private void PlayCurrentPlayer()
    {
        if (_isGameOver || CurrentUnit == null)
        {
            return;
        }
        Player player = Players.Find(p => p.PlayerNumber == CurrentPlayerNumber);
        if (player != null)
        {
            player.Play(this);
        }
    }

    /// <summary>
    /// Ends the game when one side has no unit left: GameOver state, then GameEnded (once).
    /// </summary>
    private bool CheckGameOver()
    {
        if (_isGameOver)
        {
            return true;
        }
        if (!_isGameStarted)
        {
            return false;
        }
        bool hasHumanUnits = Units.Exists(u => IsHumanSide(u));
        bool hasAiUnits = Units.Exists(u => !IsHumanSide(u));
        if (hasHumanUnits && hasAiUnits)
        {
            return false;
        }

        CellGridState = new CellGridStateGameOver(this);
        _isGameOver = true;
        GameEnded?.Invoke(this, EventArgs.Empty);
        return true;
    }

    private void OnUnitDestroyed(object sender, EventArgs e)
    {
        Unit unit = sender as Unit;
        Units.Remove(unit);
        if (CheckGameOver())
        {
            return;
        }
        if (unit.PlayerNumber == CurrentPlayerNumber)
        {
            StartCoroutine(EndTurnOfFallenUnit(CurrentPlayerNumber));
        }
    }

    /// <summary>
    /// A unit that falls during its own turn ends it (on the next frame, once the blow has been dealt).
    /// </summary>
    private IEnumerator EndTurnOfFallenUnit(int playerNumber)
    {
        yield return null;
        if (CurrentPlayerNumber == playerNumber && CurrentUnit == null)
        {
            EndTurn();
        }
    }

    private void OnCellClicked(object sender, EventArgs e)
    {
        CellGridState?.OnCellClicked(sender as Cell);
    }

    private void OnCellHighlighted(object sender, EventArgs e)
    {
        CellGridState?.OnCellSelected(sender as Cell);
    }

    private void OnCellDehighlighted(object sender, EventArgs e)
    {
        CellGridState?.OnCellDeselected(sender as Cell);
    }

    private void OnUnitClicked(object sender, EventArgs e)
    {
        CellGridState?.OnUnitClicked(sender as Unit);
    }

    private void OnUnitHighlighted(object sender, EventArgs e)
    {
        CellGridState?.OnUnitHighlighted(sender as Unit);
    }

    private void OnUnitDehighlighted(object sender, EventArgs e)
    {
        CellGridState?.OnUnitDehighlighted(sender as Unit);
    }

    private void OnSkillClicked(object sender, SkillEventArgs e)
    {
        CellGridState?.OnSkillClicked(e.Skill);
    }

    private void OnAttackClicked(object sender, EventArgs e)
    {
        CellGridState?.OnNormalAttackClicked();
    }
}
