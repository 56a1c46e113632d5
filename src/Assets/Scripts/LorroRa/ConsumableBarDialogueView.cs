/*
 * A dialogue that opens the consumable bar found among its parents and fills it from the backpack
 * on Show. It closes again when the skill bar reports a normal attack or a skill, when an item is
 * consumed, when the turn ends, or when a cancel input arrives. Show and Hide raise
 * OnConsumableBarShown and OnConsumableBarHidden for other views.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace LorroRa
{
	public class ConsumableBarDialogueView: DialogueView
	{
		/*
		 * Variables
		 */
		[SerializeField]
		private CanvasGroup canvasGroup;
		public Action OnConsumableBarShown;
		public Action OnConsumableBarHidden;
		private SkillBarView skillBarView;
		private ConsumableBarView consumableBar;
		/*
		 * Methods
		 */
		protected override void Awake()
		{
			base.Awake();
			skillBarView = GetComponentInParent<SkillBarView>();
			consumableBar = GetComponentInParent<ConsumableBarView>();
		}
		private void Start()
		{
			CombatController.Instance.CellGrid.TurnEnded += OnTurnEnded;
		}
		protected override void OnEnable()
		{
			base.OnEnable();
			skillBarView.OnNormalAttack += OnSkillBarNormalAttackClicked;
			skillBarView.OnSkillClick += OnSkillBarSkillClick;
			consumableBar.OnItemConsumed += Hide;
		}
		protected override void OnDisable()
		{
			base.OnDisable();
			CombatController.Instance.CellGrid.TurnEnded -= OnTurnEnded;
			skillBarView.OnNormalAttack -= OnSkillBarNormalAttackClicked;
			skillBarView.OnSkillClick -= OnSkillBarSkillClick;
			consumableBar.OnItemConsumed -= Hide;
		}

		public override void Show()
		{
			base.Show();

			consumableBar.SetInventory();
			OnConsumableBarShown?.Invoke();
			// Makes the first inventory slot the default selection, so InventorySlots needs at
			// least one entry; SelectUIDelayed applies the selection after a 0.35 delay.
			SetDefaultSelectUI(consumableBar.InventorySlots[0].GetUISelectable().gameObject);
            StartCoroutine(SelectUIDelayed(0.35f));
		}
		public override void Hide()
		{
			base.Hide();
			OnConsumableBarHidden?.Invoke();
		}
		public void OnSkillBarSkillClick(Skill skill)
		{
			if (isVisible)
				Hide();
		}
		public void OnSkillBarNormalAttackClicked()
		{
			if (isVisible)
				Hide();
		}
		private void OnTurnEnded(object sender, EventArgs e)
		{
			if (isVisible)
				Hide();
		}
		protected override void Update()
		{
			base.Update();
			
			if (isVisible == false)
				return;

			// Escape, the right mouse button or the Cancel button close the bar, and Update checks
			// them only while it is visible.
			if (Input.GetKeyDown(KeyCode.Escape) || Input.GetMouseButtonDown(1) || InputManager.GetButtonDown("Cancel"))
				Hide();
		}
	}
}
