/*
 * Lists the character's buffs, diseases and curses as status effect views under this object. The
 * list is rebuilt in Start and each time the gamebook manager raises OnStatusEffectsUpdated while
 * the object is enabled. Each entry's image, title and text come from the status effect database
 * by id.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using LorroRa.Helpers;

namespace LorroRa
{
    public class DiseasesContainerView : MonoBehaviour
    {
        [SerializeField] StatusEffectList statusDB;
        [SerializeField] StatusEffectView statusEffectViewPrefab;

        private void Start()
        {
            RefreshView();
        }

        /// <summary>
        /// The subscription is removed in OnDisable, so a disabled list does not rebuild.
        /// </summary>
        private void OnEnable()
        {
            MonoSingleton<GamebookManager>.Instance.OnStatusEffectsUpdated += RefreshView;
        }

        private void OnDisable()
        {
            MonoSingleton<GamebookManager>.Instance.OnStatusEffectsUpdated -= RefreshView;
        }

        public void RefreshView()
        {
            // Deletes the old views first, so repeated refreshes do not stack duplicates.
            TransformHelper.RemoveChildren(transform);
            // Cast throws InvalidCastException if an entry is not a StatusEffect; ToList makes a
            // new list that can grow without changing the character's collections.
            List<StatusEffect> statusEffectList = MonoSingleton<GamebookManager>.Instance.character.buffs.Cast<StatusEffect>().ToList();
            List<StatusEffect> diseaseStatusEffectList = MonoSingleton<GamebookManager>.Instance.character.diseases.Cast<StatusEffect>().ToList();
            List<StatusEffect> curseList = MonoSingleton<GamebookManager>.Instance.character.curses.Cast<StatusEffect>().ToList();

            // The order is buffs, then diseases, then curses, and the views are created in that
            // order.
            statusEffectList.AddRange(diseaseStatusEffectList);
            statusEffectList.AddRange(curseList);

            // Buffs alone give no hint; one disease or curse is enough.
            if (diseaseStatusEffectList.Count > 0 || curseList.Count > 0)
            {
                if (StoryController.Instance != null)
                {
                    StoryController.Instance.Hint("hint_statuses", 0.6f);
                }
            }

            // Every effect gets a view, even one the lookup below does not find.
            foreach (var statusEffect in statusEffectList)
            {
                StatusEffectView statusEffectView = Instantiate(statusEffectViewPrefab, transform);
                // The displayed data comes from the database entry with the same id, not from the
                // character's copy.
                StatusEffect effect = statusDB.FindStatusEffectByID(statusEffect.id);

                // With no match the view stays un-initialized, showing whatever the prefab holds.
                if (effect != null)
                {
                    statusEffectView.Init(effect.image, effect.title, effect.desc);
                }
            }
        }
    }
}
