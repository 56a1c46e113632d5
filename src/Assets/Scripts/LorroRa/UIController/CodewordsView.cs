/*
 * Fills a fixed grid of Text cells with every codeword from GamebookManager, marking the ones the
 * player holds in green.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace LorroRa
{
	public class CodewordsView : DialogueView
	{
		[SerializeField] Transform codewordsContainer;
		GamebookManager gm;
		string[] codewords;
		Text[] codewordCells;

		Color32 green = new Color32(104, 181, 99, 255);
		Color32 red = new Color32(236, 78, 46, 255);
		Color32 gold = new Color32(232, 168, 116, 255);
		Color32 default_color = new Color32(178, 178, 178, 255);


		protected override void Awake() {
			base.Awake();
			gm = MonoSingleton<GamebookManager>.Instance;
			codewordCells = codewordsContainer.GetComponentsInChildren<Text>();
		}

		public override void Show() {
			base.Show();
			FillGridWithCodewords();
		}

		/// <summary>
		/// Cells fill in order, with a gold capital letter inserted whenever a codeword's first
		/// character differs from the previous one, so ["ant","axe","bay"] fills A, ant, axe, B,
		/// bay. Filling stops when cells run out, and leftover cells are blanked.
		/// </summary>
		void FillGridWithCodewords() {
			codewords = gm.GetAllCodewords();
			char lastChar = ' ';
			int cellIndex = 0;

			foreach (var codeword in codewords) {
				if (cellIndex >= codewordCells.Length) {
					break;
				}

				// Indexing the first character requires every codeword to be non-empty.
				char firstChar = codeword[0];
				if (firstChar != lastChar) {
					lastChar = firstChar;
					SetCellTextAndColor(ref cellIndex, lastChar.ToString().ToUpper(), gold);
				}

				string codewordText = codeword.Equals("gully_codeword") ? "gully" : codeword;
				Color32 wordColor = gm.HasCodeword(codeword) ? green : default_color;

				SetCellTextAndColor(ref cellIndex, codewordText, wordColor);
			}

			for (int i = cellIndex; i < codewordCells.Length; i++) {
				codewordCells[i].text = "";
			}
		}

		/// <summary>
		/// Writes and advances the shared index only while a cell remains, so a letter cell near
		/// the end cannot overrun the array.
		/// </summary>
		void SetCellTextAndColor(ref int cellIndex, string text, Color32 color) {
			if (cellIndex < codewordCells.Length) {
				codewordCells[cellIndex].text = text;
				codewordCells[cellIndex].color = color;
				cellIndex++;
			}
		}
	}
}
