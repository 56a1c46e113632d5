/*
 * Shows the status effects of one Unit as child views under this transform, rebuilt from scratch
 * on every refresh. Init moves the unit's event subscriptions from any previous unit to the new
 * one, then refreshes. The unit's buff-update and destroyed events, plus the gamebook manager's
 * status-effect event, trigger further refreshes; enabling and disabling the component adds and
 * removes these subscriptions. A refresh gathers effects from the unit's buffs and, for a hero
 * unit, the character's buffs, diseases and curses, then spawns one prefab per effect.
 */
using System.Linq;
using UnityEngine;
using LorroRa.Helpers;

namespace LorroRa {
    public class StatusEffectsCotainerView : MonoBehaviour {

        [SerializeField] StatusEffectList statusDB;
        [SerializeField] StatusEffectView statusEffectViewPrefab;

        Unit unit;

        /// <summary>
        /// Listeners must be removed before the unit field is replaced, because RemoveAllListeners
        /// unsubscribes from whatever unit is stored; otherwise the old unit would keep triggering
        /// refreshes.
        /// </summary>
        public void Init(Unit unit) {
            RemoveAllListeners();
            this.unit = unit;
            AssignListeners();
            RefreshView();
        }

        void OnUnitBuffed(object sender, System.EventArgs e) {
            // Only events from the tracked unit cause a refresh.
            if ((sender as Unit).Equals(unit)) {
                RefreshView();
            }
        }

        void OnUnitDestroyed(object sender, System.EventArgs e) {
            if ((sender as Unit).Equals(unit)) {
                RefreshView();
            }
        }

        private void Start() => RefreshView();

        void AssignListeners() {
            unit.UnitBuffsUpdated += OnUnitBuffed;
            unit.UnitDestroyed += OnUnitDestroyed;
        }

        void RemoveAllListeners() {
            if (unit != null) {
                unit.UnitBuffsUpdated -= OnUnitBuffed;
                unit.UnitDestroyed -= OnUnitDestroyed;
            }
        }

        private void OnEnable() {
            GamebookManager.Instance.OnStatusEffectsUpdated += RefreshView;
            // Removing before adding keeps the handlers from being subscribed twice.
            if (unit != null) {
                RemoveAllListeners();
                AssignListeners();
            }
        }

        private void OnDisable() {
            GamebookManager.Instance.OnStatusEffectsUpdated -= RefreshView;
            RemoveAllListeners();
        } 

        private void OnDestroy() => RemoveAllListeners();

        void RefreshView() {
            // Children are cleared first, so a null unit leaves an empty container.
            transform.RemoveChildren();
            if (unit == null) {
                return;
            }

            System.Collections.Generic.List<StatusEffect> statusEffects = new System.Collections.Generic.List<StatusEffect>();

            foreach (Buff buff in unit.Buffs) {                
                // A buff's class name serves as its status ID; buffs with no matching entry are
                // skipped.
                StatusEffect statusEffect = statusDB.FindStatusEffectByID(buff.GetType().Name);
                if (statusEffect != null) {
                    statusEffects.Add(statusEffect);
                }
            }

            if (unit.GetComponent<HeroUnit>() != null) {
                System.Collections.Generic.List<StatusEffect> heroBuffs = GamebookManager.Instance.character.buffs.Cast<StatusEffect>().ToList();
                statusEffects.AddRange(heroBuffs);

                System.Collections.Generic.List<StatusEffect> heroDiseases = GamebookManager.Instance.character.diseases.Cast<StatusEffect>().ToList();
                statusEffects.AddRange(heroDiseases);

                System.Collections.Generic.List<StatusEffect> heroCurses = GamebookManager.Instance.character.curses.Cast<StatusEffect>().ToList();
                statusEffects.AddRange(heroCurses);
            }

            foreach (StatusEffect statusEffect in statusEffects) {
                StatusEffectView buffView = Instantiate(statusEffectViewPrefab, transform);
                // Each effect is looked up again by id, so the view's image, title and description
                // come from the statusDB entry.
                StatusEffect statusEffectDB = statusDB.FindStatusEffectByID(statusEffect.id);
                if (statusEffectDB != null) {
                    buffView.Init(statusEffectDB.image, statusEffectDB.title, statusEffectDB.desc);
                }
            }
        }

    }
}
