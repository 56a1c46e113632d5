/*
 * Replaces the base panel setup so the inventory, skills and menu buttons call the combat
 * controller's character sheet, spells and main menu handlers.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
	public class CombatControlPanelView : ControlPanelView
	{
		CombatController CombatController;

		/// <summary>
		/// Caches the combat controller that the Start listeners call.
		/// </summary>
		protected override void Awake() {
			CombatController = LorroRa.CombatController.Instance;
		}
		protected override void Start() {
			inventory.onClick.AddListener(delegate { CombatController.OnShowCharacterSheetButtonClick(); });
			skills.onClick.AddListener(delegate { CombatController.OnShowSpellsButtonClick(); });
			menu.onClick.AddListener(delegate { CombatController.OnMainMenuButtonClick(); });
		}
	}
}
