/*
 * Shows the player's adventure sheet: a rich-text title line, ability and combat values colored
 * against their base values, and rebuilt lists of titles, blessings, resurrection arrangements,
 * curses and money. RefreshUI reads the character from GamebookManager and runs each section
 * refresher in turn. It runs on Show, after renouncing a god, and whenever the backpack or
 * inventory view raises its stats-update event while the sheet is enabled. Whether a fight is in
 * progress is captured in Start and then used by Show to lock tabs and item slots. Right-stick
 * input in Update scrolls the sheet, and selecting a stat row moves the scrollbar to match.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using LorroRa.Helpers;

namespace LorroRa
{
	public partial class CharacterSheetView : DialogueView
	{
		/// <summary>
		/// Starts at 2; assigning through Points clears confirmPoints, so after any new value the
		/// apply button has to be pressed again for confirmPoints to become true.
		/// </summary>
		int points = 2;
		public int Points {
			get {
				return points;
			}
			set {
				points = value;
				confirmPoints = false;
			}
		}

		BackpackView backpack;
		InventoryView inventory;

		public Text charismaValue;
		public Text combatValue;
		public Text magicValue;
		public Text sanctityValue;
		public Text scoutingValue;
		public Text thieveryValue;

		public Text offenceValue;
		public Text defenceValue;
		public Text staminaValue;

		public Text actionPoints;
		public Text damageValue;
		public Text critHitChanceValue;
		public Text chanceToBlockValue;

		public Text nahual;
		public Text entropy;

		public Transform statsContainer;

		public AttributeView blessingPrefab;

		public Transform blessingsContainer;

		public Transform resurrectionArrangementsContainer;

		public Transform cursesContainer;

		public StatusEffectList statusDB;

		public Transform titlesContainer;

		public Transform meleeTabRaycastBlocker;
		public Transform rangedTabRaycastBlocker;

		public Button meleeTab;
		public Button rangedTab;


		public Text shardsValue;
		public Text mithralsValue;

		/// <summary>
		/// Shared by RefreshGodAndGeneralState, which clears it before building the title so no
		/// text carries over between refreshes.
		/// </summary>
		StringBuilder sb = new StringBuilder();

		public Text title;

		public Text bokhValue;

		public Button removeGodBtn;
		public CustomScrollbar scrollbar;

		Color green = new Color32(104, 181, 99, 255);
		Color white = new Color32(202, 197, 196, 255);
		Color blue = new Color32(65, 162, 244, 255);
		Color red = new Color32(236, 78, 46, 255);
		Color golden = new Color32(232, 168, 116, 255);

		/// <summary>
		/// Every ability value and the offence and stamina values are reset to defaultLabelColor
		/// before a bonus or penalty color is applied.
		/// </summary>
		Color defaultLabelColor = new Color32(178, 178, 178, 255);
		Color defaultValueColor = new Color32(146, 129, 116, 255);
		/// <summary>
		/// Set true in Start if a CombatController instance exists at that moment.
		/// </summary>
		private bool isCombat;
		UISelectable[] selectables;
		UISelectable[] selectableStats;
		/// <summary>
		/// Set by OnApplyButtonClick and cleared by the Points setter.
		/// </summary>
		public bool confirmPoints;

		protected override void Awake() {
			base.Awake();

			// BackpackView and InventoryView must sit on this same GameObject, because OnEnable,
			// OnDisable and Show use both without null checks.
			backpack = GetComponent<BackpackView>();
			inventory = GetComponent<InventoryView>();

			// selectables holds every UISelectable under this view, selectableStats only those
			// under statsContainer; the order of selectableStats is the index used to position the
			// scrollbar.
			selectables = GetComponentsInChildren<UISelectable>();
			selectableStats = statsContainer.GetComponentsInChildren<UISelectable>();
		}

		void Start() {
			// Combat state is read once here, so Show relies on the value from when this component
			// started.
			if (CombatController.Instance != null) {
				isCombat = true;
			}
			ModalController.Instance.OnModalDialogueHidden += OnModalDialogueHide;
			InventoryController.Instance.UIController.tutorialView.OnDialogueHidden += OnModalDialogueHide;
			InventoryController.Instance.UIController.radialMenuView.OnDialogueHidden += OnModalDialogueHide;
		}

		protected override void OnEnable() {
			base.OnEnable();
			backpack.OnCharacterStatsUpdate += RefreshUI;
			inventory.OnCharacterStatsUpdate += RefreshUI;

			// Selecting a stat row moves the scrollbar to that row.
			foreach (var item in selectableStats) {
				item.OnSelected += OnSelectScrollLeftArea;
			}

			// Item slots are left out of the generic select and deselect handlers.
			foreach (var unit in selectables) {
				if (unit.GetComponent<ItemSlotView>() == null) {
					unit.OnSelected += OnSelect;
					unit.OnDeselected += OnDeselect;
				}
			}
		}

		protected override void OnDisable() {
			base.OnDisable();
			// Removes the same handlers OnEnable added, so a disabled sheet stops refreshing on
			// stats updates.
			backpack.OnCharacterStatsUpdate -= RefreshUI;
			inventory.OnCharacterStatsUpdate -= RefreshUI;

			foreach (var item in selectableStats) {
				item.OnSelected -= OnSelectScrollLeftArea;
			}

			foreach (var unit in selectables) {
				if (unit.GetComponent<ItemSlotView>() == null) {
					unit.OnSelected -= OnSelect;
					unit.OnDeselected -= OnDeselect;
				}
			}

			ModalController.Instance.OnModalDialogueHidden -= OnModalDialogueHide;
			InventoryController.Instance.UIController.tutorialView.OnDialogueHidden -= OnModalDialogueHide;
			InventoryController.Instance.UIController.radialMenuView.OnDialogueHidden -= OnModalDialogueHide;
		}

		public void OnHeroStatsUpdated(object sender, System.EventArgs e) {
			RefreshUI();
		}

		public void OnRemoveButtonClick() {
			MonoSingleton<SoundManager>.Instance.PlayBtnClick();

			// RemoveGod and the refresh run only inside the accept delegate.
			ModalController.Instance.Choice("Renounce Sage of Peace from your Adventure Sheet?", delegate {
				MonoSingleton<GamebookManager>.Instance.RemoveGod("Sage_of_Peace");
				RefreshUI();
			}, null);
		}

		public void OnApplyButtonClick() {
			MonoSingleton<SoundManager>.Instance.PlayBtnClick();
			confirmPoints = true;
		}

		public override void Show() {
			base.Show();
			RefreshUI();
			if (StoryController.Instance != null) {
				StoryController.Instance.Hint("hint_inventory_right_click", 0.6f);
			}

			// In combat the melee and ranged tab blockers are switched on; outside combat they are
			// switched off.
			meleeTabRaycastBlocker.gameObject.SetActive(isCombat);
			rangedTabRaycastBlocker.gameObject.SetActive(isCombat);


			// For joystick play in combat the tabs' Selectable components are disabled as well.
			if (isCombat && MonoSingleton<SettingsManager>.Instance.IsJoystickActive()) {
				meleeTab.GetComponent<Selectable>().enabled = false;
				rangedTab.GetComponent<Selectable>().enabled = false;
			}

			if (isCombat) {
				backpack.DisableAllSlotsWithItems();
				inventory.DisableAllSlotsWithItems();
			}

			// The first backpack slot becomes the default selection, and the selection itself is
			// made 0.4 seconds later by the coroutine.
			SetDefaultSelectUI(backpack.InventorySlots[0].GetUISelectable().gameObject);
			StartCoroutine(SelectUIDelayed(0.4f));
		}

		void OnScrollTopBtnClick() {
			scrollbar.OnScrollTopBtnClick(0.02f);
		}

		void OnScrollBotBtnClick() {
			scrollbar.OnScrollBotBtnClick(0.02f);
		}

		/// <summary>
		/// Returns the last backpack slot, which Update selects after a right-stick scroll;
		/// InventorySlots must be non-empty here and in Show.
		/// </summary>
		GameObject GetDefaultSelectUI() {
			return backpack.InventorySlots[backpack.InventorySlots.Length - 1].GetUISelectable().gameObject;
		}

		/// <summary>
		/// Maps the selected stat row to index divided by row count, snapping to 1 from 0.8 up:
		/// with 10 rows, row 3 gives 0.3 and row 8 gives 1. An object not in selectableStats gets
		/// an index equal to the count, so it also gives 1.
		/// </summary>
		void OnSelectScrollLeftArea(GameObject gameObject) {
			int maxStatSelectable = selectableStats.Length;
			int currentSelectedUI = GetCurrentSelectedUI(gameObject);

			// With no stat rows the division would be 0/0, so the scrollbar is left unchanged.
			if (maxStatSelectable == 0) {
				return;
			}

			float barValue = (float)currentSelectedUI / (float)maxStatSelectable;
			if (barValue >= 0.8f) {
				barValue = 1f;
			}

			scrollbar.UpdateScrollBarValue(barValue);
		}

		/// <summary>
		/// Linear search for the object's UISelectable in selectableStats, returning its position
		/// or selectableStats.Length when absent.
		/// </summary>
		int GetCurrentSelectedUI(GameObject gameObject) {

			int index = selectableStats.Length;

			for (int i = 0; i < selectableStats.Length; i++) {
				if (selectableStats[i].Equals(gameObject.GetComponent<UISelectable>())) {
					index = i;
					break;
				}
			}

			return index;
		}

		/// <summary>
		/// The order matters for the nahual field: RefreshAbilitiesUI sets its color and
		/// RefreshCombatUI then writes its text.
		/// </summary>
		void RefreshUI() {
			PlayerCharacter cs = MonoSingleton<GamebookManager>.Instance.character;

			RefreshGodAndGeneralState(cs);
			RefreshTitles(cs);
			RefreshAbilitiesUI(cs);
			RefreshCombatUI(cs);
			RefreshBlessingsUI(cs);
			RefreshResurrectionsUI(cs);
			RefreshCursesAndDiseases(cs);
			RefreshMoney(cs);
			RefreshOther(cs);
		}

		void RefreshOther(PlayerCharacter cs) {
			bokhValue.text = cs.bokh_mastery.ToString();
		}

		void RefreshMoney(PlayerCharacter cs) {
			shardsValue.text = TextHelper.EchoMoney(cs.money);
			mithralsValue.text = TextHelper.EchoMoney(cs.mithrals);
		}

		void RefreshGodAndGeneralState(PlayerCharacter cs) {
			bool showRemoveButton = false;

			sb.Clear();
			sb.Append(cs.name);

			// Each god name is matched by substring and replaced by a display name; a name
			// matching several checks takes the last match, so any name containing Sage becomes
			// Sage of Peace. Several gods are joined with " and ", so two gods give "Name,
			// Follower of A and B".
			if (cs.god.Count > 0) {
				sb.Append(", Follower of ");
				string[] god = GamebookManager.InkListToArray(cs.god);
				int index = 0;

				foreach (string g in god) {
					string godName = g;
					if (godName.Contains("Valmir")) {
						godName = "Alvir and Valmir";
					}
					if (godName.Contains("Fortunes")) {
						godName = "The Three Fortunes";
					}
					if (godName.Contains("Huanda_Inda")) {
						godName = "Huan-da and In-da";
					}
					// Only a Sage god shows the remove button that OnRemoveButtonClick handles.
					if (godName.Contains("Sage")) {
						godName = "Sage of Peace";
						showRemoveButton = true;
					}

					if (index > 0) {
						sb.Append(" and ");
					}

					sb.Append(godName);
					index++;
				}
			}

			removeGodBtn.gameObject.SetActive(showRemoveButton);

			// rank
			sb.Append("\n");
			// The second line starts with rank and profession inside a rich-text color tag, and
			// each later status is prefixed by a comma in that same color, followed by the status
			// in its own color tag.
			sb.Append("<color=#8eacbb>");
			sb.Append("Niveau ");
			sb.Append(cs.rank.Value);
			sb.Append(" ");
			sb.Append(TextHelper.FirstLetterToUpper(cs.profession.ToString()));
			sb.Append("</color>");

			// Disease titles are listed comma-separated inside parentheses.
			if (cs.diseases.Count > 0) {
				sb.Append("<color=#8eacbb>");
				sb.Append(", ");
				sb.Append("</color>");
				sb.Append("<color=#ec4e2e>");
				sb.Append(" infecté par une maladie  (");
				int index = 0;
				foreach (Disease disease in cs.diseases) {
					if (index > 0) {
						sb.Append(", ");
					}
					sb.Append(disease.title);
					index++;
				}
				sb.Append(")");
				sb.Append("</color>");
			}

			// One Maudit tag covers both curses and debuffs without listing them.
			if (cs.curses.Count > 0 || cs.GetDebuffs().Count > 0) {
				sb.Append("<color=#8eacbb>");
				sb.Append(", ");
				sb.Append("</color>");
				sb.Append("<color=#ec4e2e>");
				sb.Append("Maudit");
				sb.Append("</color>");
			}

			if (MonoSingleton<GamebookManager>.Instance.HasNoFace()) {
				sb.Append("<color=#8eacbb>");
				sb.Append(", ");
				sb.Append("</color>");
				sb.Append("<color=#e8a874>");
				sb.Append("Sans visage");
				sb.Append("</color>");
			}
			if (MonoSingleton<GamebookManager>.Instance.HasGoldenHair()) {
				sb.Append("<color=#8eacbb>");
				sb.Append(", ");
				sb.Append("</color>");
				sb.Append("<color=#e8a874>");
				sb.Append("Cheveux d'or");
				sb.Append("</color>");
			}
			if (MonoSingleton<GamebookManager>.Instance.HasStinkingClothes()) {
				sb.Append("<color=#8eacbb>");
				sb.Append(", ");
				sb.Append("</color>");
				sb.Append("<color=#e8a874>");
				sb.Append("Malodorant");
				sb.Append("</color>");
			}


			title.text = sb.ToString();
		}

		/// <summary>
		/// Each ability is reset to the default color, then turned green above its base value or
		/// red below it; a matching modifier check forces red even when the total is above base.
		/// </summary>
		void RefreshAbilitiesUI(PlayerCharacter cs) {
			charismaValue.text = cs.charisma.Value.ToString();

			// The asterisk marks charisma while HasNoFace is true; that condition, or stinking
			// clothes, also turns charisma golden, overriding green and red.
			if (MonoSingleton<GamebookManager>.Instance.HasNoFace()) {
				charismaValue.text += "*";
			}

			combatValue.text = cs.combat.Value.ToString();
			magicValue.text = cs.magic.Value.ToString();
			sanctityValue.text = cs.sanctity.Value.ToString();
			scoutingValue.text = cs.scouting.Value.ToString();
			thieveryValue.text = cs.thievery.Value.ToString();

			charismaValue.color = defaultLabelColor;
			combatValue.color = defaultLabelColor;
			magicValue.color = defaultLabelColor;
			sanctityValue.color = defaultLabelColor;
			scoutingValue.color = defaultLabelColor;
			thieveryValue.color = defaultLabelColor;

			if (cs.charisma.Value > cs.charisma.baseValue) {
				charismaValue.color = green;
			} else if (cs.charisma.Value < cs.charisma.baseValue) {
				charismaValue.color = red;
			}
			if (cs.charisma.ContainsNegativeOrZeroModifier()) {
				charismaValue.color = red;
			}

			if (MonoSingleton<GamebookManager>.Instance.HasNoFace() ||
				MonoSingleton<GamebookManager>.Instance.HasStinkingClothes()) {
				charismaValue.color = golden;
			}

			if (cs.combat.Value > cs.combat.baseValue) {
				combatValue.color = green;
			} else if (cs.combat.Value < cs.combat.baseValue) {
				combatValue.color = red;
			}
			// Combat checks ContainsNegativeModifier, while the other abilities check
			// ContainsNegativeOrZeroModifier.
			if (cs.combat.ContainsNegativeModifier()) {
				combatValue.color = red;
			}

			if (cs.magic.Value > cs.magic.baseValue) {
				magicValue.color = green;
			} else if (cs.magic.Value < cs.magic.baseValue) {
				magicValue.color = red;
			}
			if (cs.magic.ContainsNegativeOrZeroModifier()) {
				magicValue.color = red;
			}

			if (cs.sanctity.Value > cs.sanctity.baseValue) {
				sanctityValue.color = green;
			} else if (cs.sanctity.Value < cs.sanctity.baseValue) {
				sanctityValue.color = red;
			}
			if (cs.sanctity.ContainsNegativeOrZeroModifier()) {
				sanctityValue.color = red;
			}

			if (cs.scouting.Value > cs.scouting.baseValue) {
				scoutingValue.color = green;
			} else if (cs.scouting.Value < cs.scouting.baseValue) {
				scoutingValue.color = red;
			}
			if (cs.scouting.ContainsNegativeOrZeroModifier()) {
				scoutingValue.color = red;
			}

			if (cs.thievery.Value > cs.thievery.baseValue) {
				thieveryValue.color = green;
			} else if (cs.thievery.Value < cs.thievery.baseValue) {
				thieveryValue.color = red;
			}
			if (cs.thievery.ContainsNegativeOrZeroModifier()) {
				thieveryValue.color = red;
			}

			// Only the nahual color is set here; its text is written in RefreshCombatUI.
			if (cs.nahual.Value > cs.nahual.baseValue) {
				nahual.color = green;
			} else if (cs.nahual.Value < cs.nahual.baseValue) {
				nahual.color = red;
			}
			if (cs.nahual.ContainsNegativeOrZeroModifier()) {
				nahual.color = red;
			}
		}

		/// <summary>
		/// Starts from the character's offence, defence and damage, and switches to nahual values
		/// in spirit combat when the player unit has a defender.
		/// </summary>
		void RefreshCombatUI(PlayerCharacter cs) {
			int offence = cs.CalculateOffence();
			int defence = cs.CalculateDefence();
			float minDamage = cs.minDamage.Value;
			float maxDamage = cs.maxDamage.Value;

			// In spirit combat, damage is nahual offence plus 2 to 12, minus the defender's
			// DefenceFactor, with both ends raised to at least 1: nahual offence 4 against
			// DefenceFactor 8 gives min -2, raised to 1, and max 8.
			if (CombatController.Instance != null && CombatController.Instance.IsSpiritCombat()) {
				var playerUnit = CombatController.Instance.GetPlayerUnit();
				if (playerUnit != null) {
					var defenderUnit = CombatController.Instance.GetDefenderUnit(playerUnit as CombatUnit);
					if (defenderUnit != null) {
						offence = cs.CalculateNahualOffence();
						defence = cs.CalculateNahualDefence();
						minDamage = cs.CalculateNahualOffence() + 2 - defenderUnit.DefenceFactor;
						maxDamage = cs.CalculateNahualOffence() + 12 - defenderUnit.DefenceFactor;
						if (minDamage <= 0) {
							minDamage = 1;
						}
						if (maxDamage < 1) {
							maxDamage = 1;
						}
					}
				}
			}

			offenceValue.color = defaultLabelColor;
			int offenceFactorMin = 2;
			int offenceFactorMax = 12;
			// Tyrnai bane or dizziness shrinks the added range from 2-12 to 1-6 and marks offence
			// red; offence 5 shows "7 - 17" normally and "6 - 11" under either effect.
			if (MonoSingleton<GamebookManager>.Instance.HasTyrnaiBane() || MonoSingleton<GamebookManager>.Instance.HasDizziness()) {
				offenceFactorMin = 1;
				offenceFactorMax = 6;
				offenceValue.color = red;
			}
			offenceValue.text = (offence + offenceFactorMin) + " - " + (offence + offenceFactorMax);

			defenceValue.text = defence.ToString();
			staminaValue.text = cs.stamina.Value.ToString() + "/" + cs.max_stamina.Value.ToString();
			damageValue.text = minDamage.ToString() + " - " + maxDamage.ToString();

			actionPoints.text = cs.actionPoints.Value.ToString();
			critHitChanceValue.text = cs.critHitChance.Value.ToString() + "%";
			chanceToBlockValue.text = cs.chanceToBlock.Value.ToString() + "%";

			staminaValue.color = defaultLabelColor;
			if (cs.max_stamina.ContainsNegativeOrZeroModifier()) {
				staminaValue.color = red;
			}

			nahual.text = cs.nahual.Value.ToString();
			entropy.text = cs.entropy.Value.ToString();
		}

		/// <summary>
		/// The container is emptied and rebuilt on each refresh. The last blessing hides its
		/// separator unless the storm-resistance row follows it; that row comes last with no
		/// separator, and the placeholder appears only when neither kind exists.
		/// </summary>
		void RefreshBlessingsUI(PlayerCharacter cs) {
			TransformHelper.RemoveChildren(blessingsContainer);
			string[] blessings = GamebookManager.InkListToArray(cs.blessings);
			int totalCount = 0;

			foreach (string _ in blessings) {
				totalCount++;
				AttributeView obj = GameObject.Instantiate(blessingPrefab, blessingsContainer);
				obj.label.text = MonoSingleton<GamebookManager>.Instance.GetBlessingLabel(_);
				obj.value.gameObject.SetActive(false);

				if (totalCount == blessings.Length && !MonoSingleton<GamebookManager>.Instance.HasPermanentSaferyFromStormBlessing()) {
					obj.separator.gameObject.SetActive(false);
				}
			}

			if (MonoSingleton<GamebookManager>.Instance.HasPermanentSaferyFromStormBlessing()) {
				AttributeView obj = GameObject.Instantiate(blessingPrefab, blessingsContainer);
				obj.label.text = "Résistance aux tempêtes";
				obj.value.gameObject.SetActive(false);
				obj.separator.gameObject.SetActive(false);
			}

			if (totalCount == 0 && !MonoSingleton<GamebookManager>.Instance.HasPermanentSaferyFromStormBlessing()) {
				AttributeView obj = GameObject.Instantiate(blessingPrefab, blessingsContainer);
				obj.label.text = "Aucune bénédiction.";
				obj.value.gameObject.SetActive(false);
				obj.separator.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// One row per resurrection arrangement, with no separator on the last row and a
		/// placeholder row when the list is empty.
		/// </summary>
		void RefreshResurrectionsUI(PlayerCharacter cs) {
			TransformHelper.RemoveChildren(resurrectionArrangementsContainer);
			string[] blessings = GamebookManager.InkListToArray(cs.resurrections);
			int totalCount = 0;

			foreach (string _ in blessings) {
				totalCount++;
				AttributeView obj = GameObject.Instantiate(blessingPrefab, resurrectionArrangementsContainer);
				obj.label.text = MonoSingleton<GamebookManager>.Instance.GetResurrectionLabel(_);
				obj.value.gameObject.SetActive(false);

				if (totalCount == blessings.Length) {
					obj.separator.gameObject.SetActive(false);
				}
			}

			if (totalCount == 0) {
				AttributeView obj = GameObject.Instantiate(blessingPrefab, resurrectionArrangementsContainer);
				obj.label.text = "Aucune disposition de résurrection";
				obj.value.gameObject.SetActive(false);
				obj.separator.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// One row per entry in cs.titles, labelled from the key's itemName; the separator is
		/// hidden on the row where the running count reaches cs.titles.Count.
		/// </summary>
		public void RefreshTitles(PlayerCharacter cs) {
			TransformHelper.RemoveChildren(titlesContainer);
			int totalCount = 0;

			foreach (var title in cs.titles) {
				totalCount++;
				AttributeView obj = GameObject.Instantiate(blessingPrefab, titlesContainer);
				obj.label.text = MonoSingleton<GamebookManager>.Instance.GetTitleLabel(title.Key.itemName);
				obj.value.gameObject.SetActive(false);

				if (totalCount == cs.titles.Count) {
					obj.separator.gameObject.SetActive(false);
				}
			}

			if (totalCount == 0) {
				AttributeView obj = GameObject.Instantiate(blessingPrefab, titlesContainer);
				obj.label.text = "Aucun titre ni distinction";
				obj.value.gameObject.SetActive(false);
				obj.separator.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Input is ignored while a stacked dialogue is open or the sheet is hidden. Right-stick up
		/// or down scrolls one step, then moves the selection to the last backpack slot; only one
		/// direction is handled per frame.
		/// </summary>
		protected override void Update() {
			base.Update();

			if (UIController.IsStackedDialogueVisible()) {
				return;
			}

			if (!isVisible) {
				return;
			}

			if (InputManager.GetAxis("VerticalRight") > 0) {
				OnScrollTopBtnClick();
				SetDefaultSelectUI(GetDefaultSelectUI());
				SelectUI();
				return;
			}

			if (InputManager.GetAxis("VerticalRight") < 0) {
				OnScrollBotBtnClick();
				SetDefaultSelectUI(GetDefaultSelectUI());
				SelectUI();

				return;
			}
		}
	}
}
