using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using TMPro;
using LorroRa.Story.Combat;

namespace LorroRa
{
    public class GamepadController : MonoBehaviour
    {
        public CellGrid CellGrid;
        private Cell currentCell;
        private Unit currentUnit;
        private int directionX;
        private int directionZ;
        private bool buttonDelayer;
        private CombatController CombatController; // Add a reference to CombatController
        private SpriteRenderer spriteRenderer; // Add a reference to the SpriteRenderer component
        private bool isTransitioning;
        private float buttonSpeed = 0.15f;

        private void Awake()
        {
            // Get the SpriteRenderer component from the cell cursor
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        private void Start()
        {
            if (!SettingsManager.Instance.IsJoystickActive())
            {
                gameObject.SetActive(false);
            }

            CombatController = CombatController.Instance;

            // Subscribe to the GameStarted and TurnEnded events
            CellGrid.GameStarted += OnGameStarted;
            CellGrid.TurnEnded += OnTurnEnded;
        }

        private void OnDisable()
        {
            // Unsubscribe from the GameStarted and TurnEnded events
            CellGrid.GameStarted -= OnGameStarted;
            CellGrid.TurnEnded -= OnTurnEnded;
        }

        private void OnGameStarted(object sender, EventArgs e)
        {
            if (!SettingsManager.Instance.IsJoystickActive())
            {
                return;
            }

            StartCoroutine(SelectDefaultCellDelayed(CombatController.Instance.GetBottomRowCellBySkillBarIndex(7), 0.25f));
        }

        private void OnTurnEnded(object sender, EventArgs e)
        {
            if (!SettingsManager.Instance.IsJoystickActive())
            {
                return;
            }

            if (!CombatController.Instance.HumanPlayers.Contains(CellGrid.CurrentUnit.PlayerNumber))
            {
                return;
            }

            if (currentCell == null)
            {
                return;
            }

            (currentCell as CombatHexagon).GamePadExit();
            StartCoroutine(SelectDefaultCellDelayed(currentCell, 0.25f));
        }

        private IEnumerator SelectDefaultCellDelayed(Cell cell, float time = 0.25f)
        {
            // Set the transitioning status
            isTransitioning = true;

            // Deselect the previously selected cell
            if (currentCell != null)
            {
                (currentCell as CombatHexagon).GamePadExit();
            }

            // Wait for x seconds
            yield return new WaitForSeconds(time);

            // Select the cell
            currentCell = cell;
            (currentCell as CombatHexagon).GamePadEnter();

            // Reset the transitioning status
            isTransitioning = false;

            // Check if there's a unit in the selected cell
            currentUnit = (currentCell as CombatHexagon).GetCurrentUnit(CellGrid.Units, currentCell);

            // If there's a unit, select it
            if (currentUnit != null)
            {
                SelectUnit();
            }
        }

        private void Update()
        {
            if (!SettingsManager.Instance.IsJoystickActive())
            {
                return;
            }

            if (CombatController == null)
            {
                return;
            }

            if (CombatController.IsDialogueVisible())
            {
                return;
            }

            if (CombatController.IsStackedDialogueVisible())
            {
                return;
            }

            if (CombatController.IsSkillBarSelected)
            {
                spriteRenderer.enabled = false;
                return;
            }

            directionX = Mathf.RoundToInt(InputManager.GetAxis("Horizontal"));
            directionZ = Mathf.RoundToInt(InputManager.GetAxis("Vertical"));

            Vector2 direction = new Vector2(directionX, directionZ);

            direction *= -1;

            if (direction != Vector2.zero && !buttonDelayer)
            {
                buttonDelayer = true;
                OnStickMove(direction);
                Invoke("ReleaseButtonDelay", buttonSpeed);
            }

            if (InputManager.GetButtonDown("JoystickA") && !buttonDelayer)
            {
                buttonDelayer = true;
                OnButtonAPress();
                Invoke("ReleaseButtonDelay", buttonSpeed);
            }

            HighlightSelectedCell();
        }

        private void HighlightSelectedCell()
        {
            // Check if currentCell is null
            if (currentCell == null)
            {
                // Disable the SpriteRenderer component
                spriteRenderer.enabled = false;
                return; // Exit the method early
            }

            // Check if we're transitioning
            if (isTransitioning)
            {
                // Disable the SpriteRenderer component
                spriteRenderer.enabled = false;
                return; // Exit the method early
            }

            // Enable the SpriteRenderer component
            spriteRenderer.enabled = true;

            // Highlight the currently selected cell
            transform.position = currentCell.transform.position;
        }

        private bool IsOutOfCellGridBounds(Cell sourceCell, int direction)
        {
            if (sourceCell.OffsetCoord.y == 3 && direction < 0)
            {
                return true;
            }
            return false;
        }

        private void SelectSkillBar(Cell sourceCell)
        {
            CombatController.Instance.SelectSkillBar(sourceCell);
        }

        private void OnStickMove(Vector2 direction)
        {

            if (currentCell == null)
            {
                return;
            }

            // Check if the currently selected cell is at the bottom row and moving outside the grid
            if (IsOutOfCellGridBounds(currentCell, directionZ))
            {
                SelectSkillBar(currentCell);

                // Deselect the previously selected cell
                DeselectCell();
                return;
            }

            // Find the next cell based on the stick movement
            Cell nextCell = CellGrid.Cells.FirstOrDefault(c => c.OffsetCoord == currentCell.OffsetCoord + direction);

            // If there's no next cell, return early
            if (nextCell == null)
            {
                return;
            }

            // Deselect the previously selected cell
            DeselectCell();

            // Select the next cell
            SelectCell(nextCell);

            // Deselect the currently selected fighter unit
            DeselectUnit();

            // Check if there's a unit in the selected cell
            currentUnit = (nextCell as CombatHexagon).GetCurrentUnit(CellGrid.Units, nextCell);

            // If there's a unit, select it
            if (currentUnit != null)
            {
                SelectUnit();
            }
        }

        private void SelectCell(Cell nextCell)
        {
            if (nextCell == null)
            {
                return;
            }
            currentCell = nextCell;
            (currentCell as CombatHexagon).GamePadEnter();
        }

        private void DeselectCell()
        {
            if (currentCell == null)
            {
                return;
            }
            (currentCell as CombatHexagon).GamePadExit();
            currentCell = null;
        }

        private void SelectUnit()
        {
            if (currentUnit == null)
            {
                return;
            }
            (currentUnit as CombatUnit).GamePadOver();
        }

        private void DeselectUnit()
        {
            if (currentUnit == null)
            {
                return;
            }
            (currentUnit as CombatUnit).GamePadExit();
            currentUnit = null;
        }

        private void OnButtonAPress()
        {

            // Early return to prevent selecting cells if a story dialogue is visible
            if (CombatController.Instance.IsStackedDialogueVisible())
            {
                return;
            }

            if (currentCell == null)
            {
                return;
            }

            if (isTransitioning)
            {
                return;
            }

            // Check if there's a unit in the selected cell
            currentUnit = (currentCell as CombatHexagon).GetCurrentUnit(CellGrid.Units, currentCell);

            if (currentUnit != null)
            {
                (currentUnit as CombatUnit).GamePadDown();
                return;
            }

            (currentCell as CombatHexagon).GamePadDown();
        }

        private void ReleaseButtonDelay()
        {
            buttonDelayer = false;
        }

        public void SelectDefaultCell(Cell cell)
        {
            if (cell == null)
            {
                return;
            }

            StartCoroutine(SelectDefaultCellDelayed(cell, 0.01f));
        }

        public Unit GetCurrentUnit()
        {
            return currentUnit;
        }

        public bool IsCellCursorActive()
        {
            if (!SettingsManager.Instance.IsJoystickActive())
            {
                return false;
            }

            return spriteRenderer.enabled;
        }
    }
}
