/*
 * Shows a cursor-following combat tooltip during a human player's turn, giving the action-point
 * cost, hit chance and distance for the cell or enemy under the cursor. SetCellGrid must run
 * before Start, which subscribes to the grid's level-loaded and turn-ended events; once the level
 * loads, the current unit's skill clicks and every enemy's and cell's highlight events are routed
 * here. Each highlight handler checks the grid state, works out the cost, hit chance and distance,
 * and passes them to RefreshView, which fills three Text fields through one shared StringBuilder.
 * Visibility is toggled through CanvasGroup alpha, so Update keeps positioning the tooltip even
 * while it is hidden.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using LorroRa.Story.Combat;
namespace LorroRa
{
	public class TooltipActionPointsView : MonoBehaviour
	{
		public Text hitChanceText;

		public Text actionPointsText;

		public Text rangeText;

		private Vector3 offset = new Vector3(0.5f, -1.5f, 0f);

		private CellGrid _cellGrid;

		private CombatUnit _combatUnit;

		private Skill _skill;

		private Canvas UICanvas;

		private Vector2 pos;

		private CanvasGroup cg;

		private Color red = new Color32(236, 78, 46, byte.MaxValue);

		private Color defaultValueColor = new Color32(245, 232, 225, byte.MaxValue);

		/// <summary>
		/// Shared by all three RefreshView helpers; each one clears it before appending, so one
		/// helper's text never leaks into another's.
		/// </summary>
		private StringBuilder sb = new StringBuilder();

		private CombatController CombatController;

		private bool isGameEnded;

		private RectTransform rectTransform;

		public void SetUICanvas(Canvas canvas)
		{
			UICanvas = canvas;
		}

		public void SetCellGrid(CellGrid cellGrid)
		{
			_cellGrid = cellGrid;
		}

		private void Awake()
		{
			cg = GetComponent<CanvasGroup>();
			rectTransform = GetComponent<RectTransform>();
			CombatController = CombatController.Instance;
			// Starts invisible by alpha rather than by deactivating, so the Start and Update
			// callbacks still run.
			Hide();
		}

		private void Start()
		{
			// _cellGrid must already be set through SetCellGrid, because it is dereferenced here.
			_cellGrid.LevelLoadingDone += OnLevelLoadingDone;
			_cellGrid.TurnEnded += OnTurnEnded;
		}

		private void OnLevelLoadingDone(object sender, EventArgs e)
		{
			// Handlers are attached only if the unit that acts first belongs to a human player.
			if (CombatController.HumanPlayers.Contains(_cellGrid.CurrentUnit.PlayerNumber))
			{
				_combatUnit = CombatController.CellGrid.CurrentUnit.GetComponent<CombatUnit>();
				_combatUnit.SkillClicked += OnSkillClicked;
				foreach (Unit enemyUnit in CombatController.GetEnemyUnits())
				{
					enemyUnit.UnitHighlighted += OnEnemyHighlighted;
					enemyUnit.UnitDehighlighted += OnEnemyDehighlightaed;
					enemyUnit.UnitAttacked += OnCellDehighlighted;
					enemyUnit.UnitHovered += OnEnemyHighlighted;
				}
				foreach (Cell cell in _cellGrid.Cells)
				{
					cell.CellHighlighted += OnCellHighlighted;
					cell.CellDehighlighted += OnCellDehighlighted;
					cell.CellHovered += OnCellHighlighted;
				}
				RefreshView();
			}
		}

		private void OnDisable()
		{
			_cellGrid.LevelLoadingDone -= OnLevelLoadingDone;
			// Removes the same subscriptions made in OnLevelLoadingDone.
			_combatUnit.SkillClicked -= OnSkillClicked;
			foreach (Unit enemyUnit in CombatController.GetEnemyUnits())
			{
				enemyUnit.UnitHighlighted -= OnEnemyHighlighted;
				enemyUnit.UnitDehighlighted -= OnEnemyDehighlightaed;
				enemyUnit.UnitAttacked -= OnCellDehighlighted;
				enemyUnit.UnitHovered -= OnEnemyHighlighted;
			}
			foreach (Cell cell in _cellGrid.Cells)
			{
				cell.CellHighlighted -= OnCellHighlighted;
				cell.CellDehighlighted -= OnCellDehighlighted;
				cell.CellHovered -= OnCellHighlighted;
			}
		}

		private void OnGameEnded(object sender, EventArgs e)
		{
			isGameEnded = true;
		}

		private void OnTurnEnded(object sender, EventArgs e)
		{
			if (CombatController.HumanPlayers.Contains(_cellGrid.CurrentUnit.PlayerNumber))
			{
				// Moves the SkillClicked subscription to the new current unit, so only the acting
				// unit's skill choice feeds _skill.
				_combatUnit.SkillClicked -= OnSkillClicked;
				_combatUnit = CombatController.CellGrid.CurrentUnit.GetComponent<CombatUnit>();
				_combatUnit.SkillClicked += OnSkillClicked;
			}
		}

		private void Update()
		{
			// With no current unit the tooltip keeps its last visibility and position; an AI turn
			// or a finished game hides it.
			if (_cellGrid.CurrentUnit == null)
			{
				return;
			}
			if (!CombatController.HumanPlayers.Contains(_cellGrid.CurrentUnit.PlayerNumber))
			{
				Hide();
				return;
			}
			if (isGameEnded)
			{
				Hide();
				return;
			}
			if (UICanvas == null)
			{
				return;
			}
			if (!CursorManager.Instance.IsCursorVisible() && !CombatController.IsGamepadCursorActive())
			{
				Hide();
			}
			else if (LorroRa.CombatController.Instance.IsGamepadCursorActive())
			{
				// The gamepad cursor is in world space, so it is converted to a canvas-local
				// position.
				rectTransform.localPosition = CanvasPositionHelper.Instance.WorldToCanvasPosition(CombatController.GetGamepadCursorPosition(), CombatController.worldCamera);
			}
			else
			{
				// The mouse position is mapped to a local point on the canvas and then back to
				// world space, so the tooltip follows the pointer under any canvas camera.
				RectTransformUtility.ScreenPointToLocalPointInRectangle(UICanvas.transform as RectTransform, Input.mousePosition, UICanvas.worldCamera, out pos);
				base.transform.position = UICanvas.transform.TransformPoint(pos);
			}
		}

		private void OnSkillClicked(object sender, SkillEventArgs e)
		{
			_skill = e.Skill;
		}

		private void OnCellHighlighted(object sender, EventArgs e)
		{
			if (!(sender as Cell))
			{
				Hide();
				return;
			}
			// Occupied hexagons get no cell tooltip; the enemy handlers cover units.
			if ((sender as CombatHexagon).IsTaken)
			{
				Hide();
				return;
			}
			if (!IsValidState())
			{
				Hide();
				return;
			}
			int costByState = GetCostByState(sender);
			int distance = _combatUnit.Cell.GetDistance(sender as Cell);
			// Cells pass -1 for hit chance and 0 for attack range, so the hit line is hidden and
			// the melee label never appears. For example, a path cost of 2 to a cell 3 away shows
			// "2 Point(s) d'action" and "3 Case(s)".
			RefreshView(costByState, -1f, distance, 0, IsValidTarget(sender));
			Show();
		}

		private void OnCellDehighlighted(object sender, EventArgs e)
		{
			RefreshView();
			Hide();
		}

		private void OnEnemyHighlighted(object sender, EventArgs e)
		{
			Unit unit = (Unit)sender;
			if (_combatUnit == null)
			{
				Hide();
				return;
			}
			// Shown only while the acting unit is also the selected one.
			if (_combatUnit != CombatController.UnitSelected)
			{
				Hide();
				return;
			}
			if (!IsValidState())
			{
				Hide();
				return;
			}
			int costByState = GetCostByState(sender);
			int distance = _combatUnit.Cell.GetDistance(unit.Cell);
			int attackRange = _combatUnit.AttackRange;
			// The hit chance is floored, so 67.8 is displayed as 67.
			float chanceToHitByState = GetChanceToHitByState(unit);
			RefreshView(costByState, chanceToHitByState, distance, attackRange, IsValidTarget(sender));
			Show();
		}

		private void OnEnemyDehighlightaed(object sender, EventArgs e)
		{
			RefreshView();
			Hide();
		}

		/// <summary>
		/// The default arguments describe "nothing hovered": the hit and range lines are hidden and
		/// the cost is 0.
		/// </summary>
		private void RefreshView(int cost = 0, float chanceToHit = -1f, int range = -1, int attackRange = 0, bool isValidTarget = false)
		{
			RefreshViewHitChance(chanceToHit);
			RefreshViewCostAP(cost, range, attackRange, isValidTarget);
			RefreshViewRange(range, attackRange);
		}

		private void RefreshViewRange(int range, int attackRange)
		{
			if (rangeText != null)
			{
				rangeText.gameObject.SetActive(false);
				if (range >= 0)
				{
					rangeText.gameObject.SetActive(true);
					rangeText.color = defaultValueColor;
					// Distance is shown in red only in skill state, when it exceeds the skill's
					// maxRange.
					if (IsOutOfSkillRange(range))
					{
						rangeText.color = red;
					}
					sb.Clear();
					sb.Append(range);
					sb.Append(" ");
					sb.Append("Case(s)");
					// A distance of 1 with an attack range of 1 replaces the count with the melee
					// label.
					if (range == 1 && attackRange == 1)
					{
						sb.Clear();
						sb.Append("Portée en mêlée");
					}
					rangeText.text = sb.ToString();
				}
			}
		}

		/// <summary>
		/// Later checks override earlier ones, so the precedence is: invalid target, then zero cost
		/// within attack range, then zero cost, then cost above the unit's action points. For
		/// example, cost 0 on a cell at range 3 with attack range 0 shows "Inaccessible"; cost 0 on
		/// an enemy at range 1 with attack range 1 shows "Plus de PA".
		/// </summary>
		private void RefreshViewCostAP(int cost, int range, int attackRange, bool isValidTarget)
		{
			if (!(actionPointsText != null))
			{
				return;
			}
			sb.Clear();
			sb.Append(cost);
			sb.Append(" Point(s) d'action");
			actionPointsText.color = defaultValueColor;
			actionPointsText.text = sb.ToString();
			if (cost > _combatUnit.ActionPoints)
			{
				actionPointsText.color = red;
			}
			if (cost == 0)
			{
				actionPointsText.color = red;
				actionPointsText.text = "Inaccessible";
			}
			if (cost == 0 && range <= attackRange)
			{
				actionPointsText.color = red;
				actionPointsText.text = "Plus de PA";
			}
			if (!isValidTarget)
			{
				actionPointsText.color = red;
				actionPointsText.text = "Cible non valide";
			}
		}

		private void RefreshViewHitChance(float chanceToHit = -1f)
		{
			if (!(hitChanceText == null))
			{
				hitChanceText.gameObject.SetActive(false);
				// A negative value hides the line; any other value is printed as is, for example
				// "67% Hit Chance".
				if (!(chanceToHit < 0f))
				{
					hitChanceText.gameObject.SetActive(true);
					sb.Clear();
					sb.Append(chanceToHit);
					sb.Append("% Hit Chance");
					hitChanceText.text = sb.ToString();
				}
			}
		}

		private bool IsAttackState()
		{
			return _cellGrid.CellGridState is CellGridStateAttackSelected;
		}

		private bool IsSkillState()
		{
			// Skill state counts only after a skill has been clicked, since _skill is dereferenced
			// in that state.
			return _cellGrid.CellGridState is CellGridStateSkillSelected && !(_skill == null);
		}

		private bool IsDefaultState()
		{
			return _cellGrid.CellGridState is CellGridStateUnitSelected;
		}

		private bool IsValidState()
		{
			return IsAttackState() || IsSkillState() || IsDefaultState();
		}

		private bool IsOutOfSkillRange(int range)
		{
			if (IsSkillState() && range > _skill.maxRange)
			{
				return true;
			}
			return false;
		}

		private float GetChanceToHitByState(Unit enemy)
		{
			if (IsSkillState())
			{
				// Returning -1 hides the hit line while a skill is being aimed.
				return -1f;
			}
			return Mathf.Floor(_combatUnit.CalculateHitChance(enemy));
		}

		/// <summary>
		/// In unit-selected state, a cell costs the controller's current path cost and an
		/// attackable unit costs the attack cost. Skill state always uses the skill's AP, whatever
		/// the target. Attack state charges the attack cost only for attackable units. Any other
		/// case stays 0, which RefreshViewCostAP shows as a red label.
		/// </summary>
		private int GetCostByState(object highlightedObject)
		{
			int result = 0;
			if (IsDefaultState())
			{
				if (highlightedObject is Cell)
				{
					result = CombatController.GetCurrentPathCost();
				}
				if (highlightedObject is Unit && IsUnitAttackable(highlightedObject as Unit))
				{
					result = _combatUnit.AttackAPCost;
				}
			}
			if (IsSkillState())
			{
				result = _skill.AP;
			}
			else if (IsAttackState() && highlightedObject is Unit && IsUnitAttackable(highlightedObject as Unit))
			{
				result = _combatUnit.AttackAPCost;
			}
			return result;
		}

		private bool IsUnitAttackable(Unit enemy)
		{
			return _combatUnit.IsUnitAttackable(enemy, _combatUnit.Cell);
		}

		/// <summary>
		/// Unit-selected state accepts any target. Skill state accepts units for enemy-targeting
		/// skills, and cells without a modifier for cell-targeting skills. Attack state accepts
		/// units only.
		/// </summary>
		private bool IsValidTarget(object highlightedObject)
		{
			bool result = false;
			if (IsSkillState())
			{
				if (highlightedObject is Unit && _skill.targetType == TargetType.Enemies)
				{
					result = true;
				}
				else if (highlightedObject is Cell && _skill.target == Target.Cell && !(highlightedObject as Cell).HasModifier)
				{
					result = true;
				}
			}
			if (IsAttackState() && highlightedObject is Unit)
			{
				result = true;
			}
			if (IsDefaultState())
			{
				result = true;
			}
			return result;
		}

		private void Show()
		{
			cg.alpha = 1f;
		}

		private void Hide()
		{
			cg.alpha = 0f;
		}
	}
}
