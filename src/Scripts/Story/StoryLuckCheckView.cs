/*
 * Runs a luck check through three states: PreRoll waits for the button or a shortcut, Rolling
 * flickers random faces for one second, and PostRoll sums the shown faces plus the manager's
 * bonus. The roll is saved in the GamebookManager as die values, so a check whose roll is already
 * saved opens straight in PostRoll and redraws it. After a live roll, the coroutine sends the
 * total and the stored Choice to the story view.
 */
using UnityEngine;
using UnityEngine.UI;
using Ink.Runtime;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace LorroRa {

    [RequireComponent(typeof(CanvasGroup))]
    public class StoryLuckCheckView : StoryTextView {

        public Text ui_label;
        public Image[] dice;
        public Sprite[] diceSprites;
        public Button rollDice;
        public Text ui_diceResultValue;
        public Text ui_finalResultValue;
        public Text ui_bonuses;

        public Choice choice = null;
        int diceToRoll, diceResult = 0, bonus = 0;
        string specialBonuses = "";
        float _intervalTime;
        private RollState state;


        StringBuilder sb = new StringBuilder();
        GamebookManager gm;
        StoryView story;

        private enum RollState {
            PreRoll,
            Rolling,
            PostRoll
        }

        Dictionary<ColorCode, Color> Colors = new Dictionary<ColorCode, Color>() {
            { ColorCode.red, new Color32(220, 25, 23, 255) },
            { ColorCode.green, new Color32(13, 167, 38, 255) },
            { ColorCode.black, new Color32(50, 50, 50, 255) } // Grisé pour être lisible sur fond blanc
        };

        protected override void Awake() {
            base.Awake();
            gm = GamebookManager.Instance;
            story = StoryController.Instance.GetStoryView();
        }

        /// <summary>
        /// Only the first diceToRoll images are shown, yet Rolling and SetDiceResult still use all
        /// four entries of dice, so the array needs at least four. A nonzero GetDice is treated as
        /// a saved roll.
        /// </summary>
        public void Init(Choice choice) {
            this.choice = choice;
            gm.SetDie(4, 0);
            bonus = gm.GetBonus();
            diceToRoll = gm.GetAmountOfDiceToRoll();
            for (int i = 0; i < dice.Length; i++) {
                if (i < diceToRoll) {
                    dice[i].gameObject.SetActive(true);
                } else {
                    dice[i].gameObject.SetActive(false);
                }
            }

            SetSpecialBonusesText();

            if (GamebookManager.Instance.GetDice() != 0) {
                ChangeState(RollState.PostRoll);
            } else {
                ChangeState(RollState.PreRoll);
            }
        }

        /// <summary>
        /// The state is set before the handler runs, and that is what ends the loop in RollingDice
        /// when it switches to PostRoll.
        /// </summary>
        void ChangeState(RollState state) {
            this.state = state;
            switch (state) {
                case RollState.PreRoll:
                    PreRoll();
                    break;
                case RollState.Rolling:
                    Rolling();
                    break;
                case RollState.PostRoll:
                    PostRoll();
                    break;
                default:
                    PreRoll();
                    break;
            }
        }

        void PreRoll() {
            rollDice.interactable = true;
            rollDice.GetComponentInChildren<Text>().text = "Lancer les dés";
            ui_finalResultValue.text = "0";
            ui_finalResultValue.color = Colors[ColorCode.black];
            ui_finalResultValue.GetComponent<Outline>().enabled = false;
            RefreshUI();
        }
        void Rolling() {
            rollDice.interactable = false;
            rollDice.GetComponentInChildren<Text>().text = "Lancement...";
            StartCoroutine(RollingDice());
        }
        /// <summary>
        /// After one second the switch to PostRoll computes the total; the loop then sees the new
        /// state and exits, and only after that is the story notified.
        /// </summary>
        IEnumerator RollingDice() {
            while (state == RollState.Rolling) {
                yield return new WaitForSeconds(1);
                ChangeState(RollState.PostRoll);
            }
            this.OnRollDiceStop();
        }
        void PostRoll() {
            SetDiceResult();
            rollDice.interactable = false;
            rollDice.GetComponentInChildren<Text>().text = "Les dés sont lancés.";
            ui_finalResultValue.text = CalculateLuckCheckResult().ToString();
            ui_finalResultValue.GetComponent<Outline>().enabled = true;
            ui_finalResultValue.color = Colors[ColorCode.black];
            RefreshUI();
        }

        public void RefreshUI() {
            sb.Clear();
            sb.Append("Tentez votre chance");
            sb.Append("!");
            ui_label.text = sb.ToString();
            sb.Clear();

            ui_bonuses.text = specialBonuses;
        }

        /// <summary>
        /// Only PreRoll advances, and Rolling makes the button non-interactable, so extra clicks or
        /// key presses during a roll are ignored.
        /// </summary>
        public void OnRollDiceClick() {
            if (!rollDice.interactable) return;
            SoundManager.Instance.PlayBtnClick();

            switch (state) {
                case RollState.PreRoll:
                    ChangeState(RollState.Rolling);
                    break;
            }
        }

        public void OnRollDiceStop() {
            SoundManager.Instance.PlaySingle("Dice");
            story.OnCompleteLuckCheck(CalculateLuckCheckResult(), choice); // Complete story piece
        }

        /// <summary>
        /// An empty bonus_label adds a fallback sentence after the prefix; the text is kept in
        /// specialBonuses and shown by RefreshUI.
        /// </summary>
        public void SetSpecialBonusesText() {
            sb.Clear();
            sb.Append("*Bonus spéciaux : ");
            sb.Append(gm.GetValue("bonus_label"));

            if (((string)gm.GetValue("bonus_label")).Equals("")) {
                sb.Append("Aucun bonus ne s'applique.");
            }

            specialBonuses = sb.ToString(); 

        }

        /// <summary>
        /// With no saved roll, the faces the animation last left on all four images are saved as
        /// dice 1 to 4; with a saved roll, the images are redrawn from it. The total sums only the
        /// first diceToRoll faces.
        /// </summary>
        void SetDiceResult() {
            if (gm.GetDice() != 0) {
                UpdateDiceSprite(dice[0], gm.GetDie(1));
                UpdateDiceSprite(dice[1], gm.GetDie(2));
                UpdateDiceSprite(dice[2], gm.GetDie(3));
                UpdateDiceSprite(dice[3], gm.GetDie(4));
            } else {
                gm.SetDie(1, GetDiceResultFromSprite(dice[0].overrideSprite));
                gm.SetDie(2, GetDiceResultFromSprite(dice[1].overrideSprite));
                gm.SetDie(3, GetDiceResultFromSprite(dice[2].overrideSprite));
                gm.SetDie(4, GetDiceResultFromSprite(dice[3].overrideSprite));
            }
            for (int i = 0; i < diceToRoll; i++) {
                diceResult += GetDiceResultFromSprite(dice[i].overrideSprite);
            }
        }

        /// <summary>
        /// For example, faces 3 and 5 with a bonus of 2 give 10.
        /// </summary>
        int CalculateLuckCheckResult() {
            return (diceResult + bonus);
        }

        /// <summary>
        /// Sprite names must parse as integers, or int.Parse throws; the parsed name is the value
        /// added to the total.
        /// </summary>
        int GetDiceResultFromSprite(Sprite dicePicture) {
            return (int.Parse(dicePicture.name));
        }


        /// <summary>
        /// Random.Range with ints excludes the upper bound, so index 0 to 5 is picked and
        /// diceSprites needs at least six entries.
        /// </summary>
        void UpdateDiceFace(Image diceImage) {
            diceImage.overrideSprite = diceSprites[UnityEngine.Random.Range(0, 6)];
        }

        /// <summary>
        /// Maps a saved face of 1 to 6 onto sprite index 0 to 5, so 4 shows diceSprites[3]; values
        /// below 1 fall back to index 0.
        /// </summary>
        void UpdateDiceSprite(Image diceImage, int result) {
            int actualResult = result - 1;
            if (actualResult < 0) {
                actualResult = 0;
            }
            diceImage.overrideSprite = diceSprites[actualResult];
        }

        protected override void Update() {
            base.Update();

            // The roll shortcut fires only while waiting, with shortcuts on, no stacked dialogue
            // and the story view visible.
            if (state == RollState.PreRoll) {
               if (!StoryController.Instance.KeyboardShortcutsActive) return;

                if (StoryController.Instance.IsStackedDialogueVisible()) return;

                if (!story.isVisible) return;

                if (Input.GetKeyDown(KeyCode.Space) || InputManager.GetButtonDown("JoystickY")) {
                    OnRollDiceClick();
                    return;
                }
            }

            if (state == RollState.Rolling) {
                _intervalTime += Time.deltaTime;

                // Faces change at most once per frame because only one 0.01 s step is subtracted,
                // so leftover time carries into later frames.
                if (_intervalTime >= 0.01f) {
                    this.UpdateDiceFace(dice[0]);
                    this.UpdateDiceFace(dice[1]);
                    this.UpdateDiceFace(dice[2]);
                    this.UpdateDiceFace(dice[3]);

                    _intervalTime -= 0.01f;
                }
            }
        }
    }
}
