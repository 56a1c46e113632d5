/*
 * Displays the current human unit's action points as a "current/total" label and a fill bar. It
 * previews spending by subtracting the cost of the hovered path, attack target, skill slot or
 * skill target. Start hooks the grid and skill bar, OnLevelLoadingDone binds the current unit,
 * every enemy and every cell, and OnTurnEnded rebinds to the next human-controlled unit. The main
 * bar eases toward its target through a tween advanced in Update, while the hidden bar jumps
 * straight to the unit's real AP.
 */
namespace LorroRa
{
    using UnityEngine;
    using UnityEngine.UI;
    using System;
    using System.Text;
    using LorroRa.Story.Combat;

    public class ActionPointsView : MonoBehaviour
    {

        private CellGrid CellGrid;
        private StringBuilder sb = new StringBuilder();

        /* Header */
        public Image apBar;
        public Image apBarHidden;
        public Text ap;

        /* Private */
        private CombatUnit combatUnit;
        private Skill selectedSkill;

        /// <summary>
        /// Advanced only from Update while tweening; each step writes apBar.fillAmount through
        /// OnChange.
        /// </summary>
        FloatTween tween = new FloatTween();


        /* Mono */

        void Awake()
        {

            // Hooked in Awake so the handler is in place before any RefreshView starts a tween.
            tween.OnChange += OnChange;
        }

        void Start()
        {
            CellGrid = CombatController.Instance.CellGrid;

            CellGrid.LevelLoadingDone += OnLevelLoadingDone;
            CellGrid.TurnEnded += OnTurnEnded;

            CombatController.Instance.skillBar.OnSkillHighlighted += OnSkillSlotHighlighted;
            CombatController.Instance.skillBar.OnSkillDehighlighted += OnSkillSlotDehighlighted;
        }

        void OnChange(float currentValue)
        {
            apBar.fillAmount = currentValue;
        }

        void OnSkillClicked(object sender, SkillEventArgs e)
        {
            selectedSkill = e.Skill;
        }

        /// <summary>
        /// Turns of non-human players are ignored. Handlers are moved off the previous unit before
        /// binding the new one, so only one unit drives the view. ForceRefreshView snaps the bar
        /// rather than easing from the last unit's level.
        /// </summary>
        void OnTurnEnded(object sender, System.EventArgs e)
        {
            if (!CombatController.Instance.HumanPlayers.Contains(CellGrid.CurrentUnit.PlayerNumber))
            {
                return;
            }

            combatUnit.ActionPointsUpdated -= OnActionPointsUpdated;
            combatUnit.SkillClicked -= OnSkillClicked;
            combatUnit = CombatController.Instance.CellGrid.CurrentUnit.GetComponent<CombatUnit>();
            combatUnit.SkillClicked += OnSkillClicked;
            ForceRefreshView();
            combatUnit.ActionPointsUpdated += OnActionPointsUpdated;
        }

        void OnLevelLoadingDone(object sender, System.EventArgs e)
        {
            if (!CombatController.Instance.HumanPlayers.Contains(CellGrid.CurrentUnit.PlayerNumber))
            {
                return;
            }

            combatUnit = CombatController.Instance.CellGrid.CurrentUnit.GetComponent<CombatUnit>();
            combatUnit.SkillClicked += OnSkillClicked;
            combatUnit.ActionPointsUpdated += OnActionPointsUpdated;

            foreach (Unit u in CombatController.Instance.GetEnemyUnits())
            {
                u.UnitHighlighted += OnEnemyHighlightedForAttack;
                u.UnitDehighlighted += OnEnemyDehighlightaedForAttack;
            }

            foreach (Cell c in CellGrid.Cells)
            {
                c.CellHighlighted += OnCellHighlighted;
                c.CellDehighlighted += OnCellDehighlighted;
                // Hovering a cell is handled the same way as highlighting it.
                c.CellHovered += OnCellHighlighted;
            }

            RefreshView();
            RefreshHiddenView();
        }

        void OnDisable()
        {
            // Unhooks every bound unit, enemy, cell and skill bar event; combatUnit must already
            // be bound here.
            combatUnit.ActionPointsUpdated -= OnActionPointsUpdated;
            combatUnit.SkillClicked -= OnSkillClicked;
            CellGrid.LevelLoadingDone -= OnLevelLoadingDone;

            CombatController.Instance.skillBar.OnSkillHighlighted -= OnSkillSlotHighlighted;
            CombatController.Instance.skillBar.OnSkillDehighlighted -= OnSkillSlotDehighlighted;

            foreach (Unit enemy in CombatController.Instance.GetEnemyUnits())
            {
                enemy.UnitHighlighted -= OnEnemyHighlightedForAttack;
                enemy.UnitDehighlighted -= OnEnemyDehighlightaedForAttack;
            }

            foreach (Cell c in CellGrid.Cells)
            {
                c.CellHighlighted -= OnCellHighlighted;
                c.CellDehighlighted -= OnCellDehighlighted;
                c.CellHovered -= OnCellHighlighted;
            }
        }

        void Update()
        {
            if (tween.tweening) tween.Loop();
        }

        void OnActionPointsUpdated(object sender, ActionPointsEventArgs arg)
        {
            RefreshView();
            RefreshHiddenView();
        }

        void OnCellHighlighted(object sender, EventArgs e)
        {
            // With a unit selected, the preview cost is the current path cost. A cost of zero
            // leaves the display as it is, and a cell off the path previews cost 0, which restores
            // the full figure.
            if (CellGrid.CellGridState is CellGridStateUnitSelected)
            {
                int apCost = CombatController.Instance.GetCurrentPathCost();
                if (apCost == 0)
                {
                    return;
                }

                if ((sender as Cell) != null && !(sender as Cell).GetComponent<CombatHexagon>().IsPath())
                {
                    apCost = 0;
                }

                RefreshView(apCost);

            }
            else if (CellGrid.CellGridState is CellGridStateSkillSelected)
            {
                // With a skill selected, only cell-targeted skills preview their AP cost.
                if (selectedSkill == null) return;
                if (selectedSkill.target == Target.Cell) RefreshView(selectedSkill.AP);
            }
        }

        void OnCellDehighlighted(object sender, EventArgs e)
        {
            RefreshView();
        }

        void OnSkillSlotDehighlighted()
        {
            RefreshView();
        }

        void OnEnemyHighlightedForAttack(object sender, EventArgs e)
        {
            Unit enemyUnit = (Unit)sender;

            // Only the selected unit previews, and only against enemies it can attack from its
            // current cell; skills preview only when they target enemies.
            if (combatUnit == null) return;

            if (combatUnit != CombatController.Instance.UnitSelected) return;

            if (CellGrid.CellGridState is CellGridStateUnitSelected || CellGrid.CellGridState is CellGridStateAttackSelected)
            {

                if (!combatUnit.GetComponent<CombatUnit>().IsUnitAttackable(enemyUnit, combatUnit.Cell))
                {
                    return;
                }
                int attackCost = combatUnit.GetComponent<CombatUnit>().AttackAPCost;

                RefreshView(attackCost);

            }
            else if (CellGrid.CellGridState is CellGridStateSkillSelected)
            {
                if (selectedSkill == null) return;
                if (selectedSkill.targetType == TargetType.Enemies) RefreshView(selectedSkill.AP);
            }
        }

        void OnSkillSlotHighlighted(Skill skill)
        {
            if (skill != null)
                RefreshView(skill.AP);
        }

        void OnEnemyDehighlightaedForAttack(object sender, EventArgs e)
        {
            RefreshView();
        }

        /// <summary>
        /// A cost above the unit's AP returns early and keeps the last display. Otherwise, with 6
        /// AP out of 10 and a cost of 2, the label reads 4/10 and the bar eases from its current
        /// fill to 0.4 over 0.6 seconds.
        /// </summary>
        void RefreshView(int cost = 0)
        {
            if (combatUnit.ActionPoints < cost) return;

            int ap = Mathf.Clamp(combatUnit.ActionPoints - cost, 0, combatUnit.ActionPoints);
            sb.Clear();
            sb.Append(ap);
            sb.Append("/");
            sb.Append(combatUnit.GetTotalActionPoints);
            this.ap.text = sb.ToString();

            tween.Tween(apBar.fillAmount, (float)ap / (float)combatUnit.GetTotalActionPoints, 0.6f, AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f));
        }

        /// <summary>
        /// Same label as RefreshView, but without the affordability check or the tween: the fill is
        /// set at once.
        /// </summary>
        void ForceRefreshView(int cost = 0)
        {
            int ap = Mathf.Clamp(combatUnit.ActionPoints - cost, 0, combatUnit.ActionPoints);
            sb.Clear();
            sb.Append(ap);
            sb.Append("/");
            sb.Append(combatUnit.GetTotalActionPoints);
            this.ap.text = sb.ToString();

            apBar.fillAmount = (float)ap / (float)combatUnit.GetTotalActionPoints;
        }

        /// <summary>
        /// Always shows the unit's real AP, so while a cost is previewed the gap between this bar
        /// and apBar equals that cost.
        /// </summary>
        void RefreshHiddenView()
        {
            apBarHidden.fillAmount = (float)combatUnit.ActionPoints / (float)combatUnit.GetTotalActionPoints;
        }
    }
}
