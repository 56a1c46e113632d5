/*
 * Runs one dice skill check for a story choice. Init reads the stat, difficulty and bonus from the
 * GamebookManager, shows one or two dice, and starts in PreRoll, or jumps straight to PostRoll
 * when a roll is already stored or the success chance reaches 100. OnRollDiceClick, also reached
 * from Space or JoystickY in Update, moves to Rolling, where Update flips random faces until
 * RollingDice switches to PostRoll after one second. PostRoll turns the faces currently shown into
 * the dice total and colors the final value green or red. The outcome and the stored Choice are
 * then passed to the StoryView through OnCompletedSkillCheck.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Ink.Runtime;
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
	[RequireComponent(typeof(CanvasGroup))]
	public class StorySkillCheckView : StoryTextView
	{
		private enum RollState
		{
			PreRoll,
			Rolling,
			PostRoll
		}

		// For UI
		public Text ui_label;
		public Image[] dice;
		public Sprite[] diceSprites;
		public Button rollDice;
		public Text ui_diceResultValue;
		public Text ui_statsLabel;
		public Text ui_statsValue;
		public Text ui_difficultyValue;
		public Text ui_finalResultValue;
		public Text ui_bonuses;

		// Ink Choice for passing mechanics to game
		[HideInInspector]
		public Choice choice;
		[HideInInspector]
		public Choice autoSuccessChoice;

		/// <summary>
		/// Init sets this to 1 under the three-fortunes curse; it decides how many dice are shown
		/// and summed, and which probability helper is used.
		/// </summary>
		private int diceToRoll = 2;
		// update interval for rolling dice
		private float _intervalTime = 0f;

		/// <summary>
		/// Read by Update: PreRoll listens for the shortcut keys, and Rolling animates the faces.
		/// </summary>
		private StorySkillCheckView.RollState state;
		// skill description
		private int difficulty = 0;
		private string statsLabel = "Stats Label";
		private int statsValue = 0;
		private int bonus = 0;
		/// <summary>
		/// SetDiceResult adds into this from the sprite names of the active dice.
		/// </summary>
		private int diceResult = 0;
		private string specialBonuses = "";

		// String Builder
		private StringBuilder sb = new StringBuilder();

		// Gamebook Manager instance
		private GamebookManager gm;
		private StoryView story;

		/// <summary>
		/// Final-value colors: black before the roll, green on success, red on failure.
		/// </summary>
		private Dictionary<ColorCode, Color> Colors = new Dictionary<ColorCode, Color>()
		{
			{ ColorCode.red, new Color32(220, 25, 23, 255) },
			{ ColorCode.green, new Color32(13, 167, 38, 255) },
			{ ColorCode.black, new Color32(50, 50, 50, 255) }
		};


		protected override void Awake()
		{
			base.Awake();
            // Cached here because Unity runs Awake before OnEnable, and OnEnable needs gm to
            // subscribe.
            this.gm = MonoSingleton<GamebookManager>.Instance;
			this.story = StoryController.Instance.GetStoryView();
		}

		private void OnEnable()
		{
			GamebookManager gm = this.gm;
			gm.OnStatusEffectsUpdated = (Action)Delegate.Combine(gm.OnStatusEffectsUpdated, new Action(this.CharStatsUpdated));
		}

		private void OnDisable()
		{
			GamebookManager gm = this.gm;
			// Removing a fresh Action works because delegates compare equal by target and method,
			// so this undoes the subscription made in OnEnable.
			gm.OnStatusEffectsUpdated = (Action)Delegate.Remove(gm.OnStatusEffectsUpdated, new Action(this.CharStatsUpdated));
		}

		public void Init(Choice choice, Choice autoSuccessChoice)
		{
			statsLabel = (string)this.gm.GetValue("stats_label");
			// The stat is looked up by the lowercased label, while the label as given is kept for
			// display.
			statsValue = (int)gm.character.GetStatByLabel(statsLabel.ToLower()).Value;
			difficulty = (int)this.gm.GetValue("difficulty");
			bonus = (int)this.gm.GetValue("bonus");
			this.SetSpecialBonusesText();
            this.choice = choice;
			this.autoSuccessChoice = autoSuccessChoice;

			if (this.gm.HasThreeFortunesCurse()) {
				diceToRoll = 1;
			}

			// Only the first diceToRoll images stay active, so under the curse only dice[0] is
			// shown.
			for (int i = 0; i < this.dice.Length; i++) {
				if (i < diceToRoll) {
					this.dice[i].gameObject.SetActive(true);
				}
				else {
					this.dice[i].gameObject.SetActive(false);
				}
			}

			// A nonzero stored roll means the check is being resumed, so PostRoll redraws the
			// stored dice instead of rolling again.
			if (MonoSingleton<GamebookManager>.Instance.GetDice() != 0)
			{
				this.ChangeState(StorySkillCheckView.RollState.PostRoll);
				return;
			}
			this.ChangeState(StorySkillCheckView.RollState.PreRoll);
			// When no roll can fail, the result is shown at once and the auto-success choice is
			// reported; PostRoll disables the button, so the shortcut cannot start a roll.
			if (this.GetSuccessProbabiltyChance() >= 100f)
			{
				this.PostRoll();
				base.StartCoroutine(this.AutoSucceed());
			}
		}

		private void ChangeState(StorySkillCheckView.RollState state)
		{
			// The state is set before the handler runs, so Update acts on the new state from the
			// next frame.
			this.state = state;
			switch (state)
			{
				case StorySkillCheckView.RollState.PreRoll:
					this.PreRoll();
					return;
				case StorySkillCheckView.RollState.Rolling:
					this.Rolling();
					return;
				case StorySkillCheckView.RollState.PostRoll:
					this.PostRoll();
					return;
				default:
					this.PreRoll();
					return;
			}
		}

		private void CharStatsUpdated()
		{
			this.statsValue = (int)this.gm.character.GetStatByLabel(this.statsLabel.ToLower()).Value;
			this.RefreshUI();
		}

		private void PreRoll()
		{
			StoryController.Instance.Hint("hint_ability_checks", 0.6f);
			this.rollDice.interactable = true;
			this.rollDice.GetComponentInChildren<Text>().text = "Lancer les dés";

			this.ui_finalResultValue.text = "0";
			this.ui_finalResultValue.color = this.Colors[ColorCode.black];
			this.ui_finalResultValue.GetComponent<Outline>().enabled = false;
			this.RefreshUI();
		}

		private void Rolling()
		{
			this.rollDice.interactable = false;
			this.rollDice.GetComponentInChildren<Text>().text = "Lancement...";
			base.StartCoroutine(this.RollingDice());
		}

		/// <summary>
		/// The roll is decided by whichever faces Update last drew before PostRoll reads them; the
		/// outcome is then reported.
		/// </summary>
		private IEnumerator RollingDice()
		{
			yield return new WaitForSeconds(1);
			this.ChangeState(StorySkillCheckView.RollState.PostRoll);

			while (this.state == StorySkillCheckView.RollState.Rolling)
			{
				yield return new WaitForSeconds(1);
			}

			this.OnRollDiceStop();
			yield break;
		}

		private void PostRoll()
		{
			// This must run first, because the success test and the final value below depend on
			// diceResult.
			SetDiceResult();
			this.rollDice.interactable = false;
			this.rollDice.GetComponentInChildren<Text>().text = "Réussi !";

			if (!IsAbilityCheckSuccessful()) {
				StoryController.Instance.Hint("hint_blessings", 0.6f);
				this.rollDice.GetComponentInChildren<Text>().text = "Échec.";
			}

			this.ui_finalResultValue.text = CalculateAbilityCheckResult().ToString();

			this.ui_finalResultValue.GetComponent<Outline>().enabled = true;
			this.ui_finalResultValue.color = this.Colors[ColorCode.green];

			if (!IsAbilityCheckSuccessful())
			{
				this.ui_finalResultValue.color = this.Colors[ColorCode.red];
			}

			this.RefreshUI();
		}

		public void RefreshUI()
		{
			this.sb.Clear();
			this.sb.Append("Faire un lancer de ");
			this.sb.Append(this.statsLabel);
			this.sb.Append(".");
			this.ui_label.text = this.sb.ToString();
			this.ui_diceResultValue.text = this.GetSuccessProbabiltyChance().ToString();

			this.sb.Clear();
			this.sb.Append(this.statsLabel);
			this.sb.Append(":");
			this.ui_statsLabel.text = this.sb.ToString();
			// Stat and bonus are shown together, e.g. stat 3 and bonus 1 display "+4".
			this.ui_statsValue.text = "+" + (this.statsValue + this.bonus).ToString();
			this.ui_difficultyValue.text = this.difficulty.ToString();

			this.ui_bonuses.text = specialBonuses;

		}

		public void SetSpecialBonusesText() {
			this.sb.Clear();
			this.sb.Append("*Bonus spéciaux : ");
			this.sb.Append(this.gm.GetValue("bonus_label"));
			// When the label is empty, the fallback text is appended in its place.
			if (((string)this.gm.GetValue("bonus_label")).Equals("")) {
				this.sb.Append("Aucun.");
			}
			specialBonuses = this.sb.ToString();
		}

		public void OnRollDiceClick()
		{
			if (!this.rollDice.interactable)
			{
				return;
			}
			MonoSingleton<SoundManager>.Instance.PlayBtnClick();

			if (this.state == StorySkillCheckView.RollState.PreRoll)
			{
				this.ChangeState(StorySkillCheckView.RollState.Rolling);
				return;
			}
		}

		public void OnRollDiceStop()
		{
			MonoSingleton<SoundManager>.Instance.PlaySingle("Dice");
			// Success is judged from the diceResult that PostRoll has just set.
			this.CompleteSkillCheck(this.IsAbilityCheckSuccessful());
		}

		private float GetSuccessProbabiltyChance()
		{
			if (diceToRoll == 2) {
				// The dice must beat difficulty minus stat and bonus: difficulty 10, stat 3, bonus
				// 1 asks for more than 6.
				return DiceProbabilityHelper.ChanceToHitAbove(this.difficulty - this.statsValue - this.bonus);
			} else {
				return DiceProbabilityHelper.ChanceToHitAboveWithOneDie(this.difficulty - this.statsValue - this.bonus);
			}	
		}

		private IEnumerator AutoSucceed()
		{
			// The yield moves the report to a later frame, after Init has returned.
			yield return new WaitForSeconds(0.01f);

			if (this.autoSuccessChoice == null)
			{
				yield break;
			}
			this.story.OnCompletedSkillCheck(true, this.autoSuccessChoice);
		}

		private void CompleteSkillCheck(bool succeeded)
		{
			this.story.OnCompletedSkillCheck(succeeded, this.choice);
		}

		private void SetDiceResult()
		{
			// If we come back from a more/less dialogue, we override the results
			if (this.gm.GetDice() != 0)
			{
				this.UpdateDiceSprite(this.dice[0], this.gm.GetDie(1));
				this.UpdateDiceSprite(this.dice[1], this.gm.GetDie(2));
			}
			else
			{
				// On a first roll, both shown faces are stored in the manager so that a resumed
				// check can redraw them.
				this.gm.SetDie(1, this.GetDiceResultFromSprite(this.dice[0].overrideSprite));
				this.gm.SetDie(2, this.GetDiceResultFromSprite(this.dice[1].overrideSprite));

			}

			// Only the active dice count: with one die, dice[1] is still stored but not added.
			for (int i = 0; i < diceToRoll; i++) {
				this.diceResult += this.GetDiceResultFromSprite(this.dice[i].overrideSprite);
			}
		}

		private bool IsAbilityCheckSuccessful()
		{
			// The comparison is strict: a total of 11 against difficulty 10 succeeds, and 10
			// against 10 fails.
			return CalculateAbilityCheckResult() > this.difficulty;
		}

		private int CalculateAbilityCheckResult()
		{
			return this.diceResult + this.statsValue + this.bonus;
		}

		private int GetDiceResultFromSprite(Sprite dicePicture)
		{
			// Sprite names must be the face number as text, such as "4"; int.Parse throws on
			// anything else.
			return int.Parse(dicePicture.name);
		}

		private void UpdateDiceFace(Image diceImage)
		{
			// The integer overload of Range excludes its upper bound, so indices 0 to 5 pick one
			// of six sprites.
			diceImage.overrideSprite = diceSprites[UnityEngine.Random.Range(0, 6)];
		}

		private void UpdateDiceSprite(Image diceImage, int result)
		{
			// Face 1 maps to diceSprites[0], and face 6 to diceSprites[5].
			diceImage.overrideSprite = diceSprites[result - 1];
		}

		protected override void Update()
		{
			base.Update();

			if (state == StorySkillCheckView.RollState.PreRoll)
			{
				// Don't trigger button if other scenarios popups are active
				if (!StoryController.Instance.KeyboardShortcutsActive || StoryController.Instance.IsStackedDialogueVisible() || !story.isVisible)
				{
					return;
				}

				if (Input.GetKeyDown(KeyCode.Space) || InputManager.GetButtonDown("JoystickY"))
				{
					this.OnRollDiceClick();
					return;
				}
			}

			if (state == StorySkillCheckView.RollState.Rolling) {
					this._intervalTime += Time.deltaTime;

					// Subtracting keeps the leftover time: a 0.016 s frame flips the faces once
					// and carries 0.006 s, with at most one flip per frame.
					if (this._intervalTime >= 0.01f) {
						this.UpdateDiceFace(this.dice[0]);
						// Both dice flicker even when only one is active, and PostRoll stores both
						// faces.
						this.UpdateDiceFace(this.dice[1]);

						this._intervalTime -= 0.01f;
					}
			}
		}
	}
}
