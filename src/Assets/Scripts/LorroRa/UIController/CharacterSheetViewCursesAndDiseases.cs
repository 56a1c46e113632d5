using UnityEngine;
using System.Collections.Generic;
using LorroRa.Helpers;

namespace LorroRa
{
	// The curses and diseases part of the character sheet: one line a disease, curse or special debuff
	// (kerep's touch, hangman, three fortunes: the sheet's title counts them as curses too).
	public partial class CharacterSheetView
	{
		void RefreshCursesAndDiseases(PlayerCharacter cs) {
			TransformHelper.RemoveChildren(cursesContainer);

			List<StatusEffect> effects = new List<StatusEffect>();
			effects.AddRange(cs.diseases);
			effects.AddRange(cs.curses);
			effects.AddRange(cs.GetDebuffs());
			int totalCount = 0;

			foreach (StatusEffect effect in effects) {
				totalCount++;
				StatusEffect effectDB = statusDB != null ? statusDB.FindStatusEffectByID(effect.id) : null;
				AttributeView obj = GameObject.Instantiate(blessingPrefab, cursesContainer);
				obj.label.text = effectDB != null ? effectDB.title : effect.title;
				obj.value.gameObject.SetActive(false);

				if (totalCount == effects.Count) {
					obj.separator.gameObject.SetActive(false);
				}
			}

			if (totalCount == 0) {
				AttributeView obj = GameObject.Instantiate(blessingPrefab, cursesContainer);
				obj.label.text = "Aucune malédiction ni maladie";
				obj.value.gameObject.SetActive(false);
				obj.separator.gameObject.SetActive(false);
			}
		}
	}
}
