/*
 * Extends the base figure's clothing switch so the cloak and scarf visuals take the same clothing
 * index as the rest of the figure.
 */
using UnityEngine;
using LorroRa.Story;

namespace LorroRa
{
    public class PriestFemaleFigure : CharacterFigure
    {
        [Header("Priest Female Props")]
        public CharacterVisual cloak;
        public CharacterVisual scarf;

        public override void SetClothingActive(int index)
        {
            base.SetClothingActive(index);
            cloak.SetCharacterVisualActive(index);
            scarf.SetCharacterVisualActive(index);
        }
    }
}
