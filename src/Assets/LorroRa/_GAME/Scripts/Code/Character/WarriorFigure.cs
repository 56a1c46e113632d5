/*
 * Picks the portrait at index prop1 * 3 + prop4 from the gamebook values; for example, prop1 2 and
 * prop4 1 give index 7.
 */
using UnityEngine;

namespace LorroRa
{
    public class WarriorFigure : CharacterFigure
    {
        public override Sprite GetPortrait()
        {
            int factor = (int)GamebookManager.Instance.GetValue("prop1") * 3 + (int)GamebookManager.Instance.GetValue("prop4");
            return portraitsList[factor];
        }
    }
}
