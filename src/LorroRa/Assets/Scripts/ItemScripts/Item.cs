/*
 * Holds the shared data of every item asset made from the editor menu: display text, icon, rarity
 * frame, type, prices, stack limit, sound and the two groups of flags below. GetLabelByType turns
 * the type into a French category label. IsItemRemovable uses the id checks at the end to decide
 * whether an item may be taken from the player.
 */
using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// Class used to store item base info.
    /// </summary>
    [CreateAssetMenu(fileName = "New Item", menuName = "LorroRa/Item")]
    public class Item : ScriptableObject
    {
        /// <summary>
        /// Hides the inherited Object.name, so the shown name is kept apart from the asset's own
        /// name.
        /// </summary>
        public new string name; // display name
        public string id; // ink id
        [TextArea(3, 10)]
        public string desc; //display desc
        public Sprite icon;
        public FrameType rarity;
        [TextArea]
        public string requirements;
        public ItemType type;
        public DisplayData[] displayData;
        /// <summary>
        /// Both prices are hidden from the inspector and reset to zero in Awake, so any value
        /// stored on the asset is cleared when the instance awakes.
        /// </summary>
        [HideInInspector] public int sellValue;
        [HideInInspector] public int buyValue;
        [HideInInspector] public CurrencyType currency;
        /// <summary>
        /// A stack holds between 1 and 9999 of this item, and 1 means it does not stack.
        /// </summary>
        [Range(1, 9999)] public int maximumStacks = 1;
        public AudioClip inventorySound;
        [Header("DLC flags")]
        public bool isAkatsurai;
        public bool isFeatheredLands;
        public bool isVioletOcean;
        public bool isCastleOfLostSouls;

        [Header("Serpent King's Domain Properties")]
        public bool isSpiritItem;
        public bool isHeatResistant;
        public bool isMetal;

        private void Awake()
        {
            sellValue = 0;
            buyValue = 0;
        }

        public string GetLabelByType()
        {
            // Fallback for any type that has no case below.
            var label = "Bateau";

            switch (type)
            {
                case ItemType.Weapon:
                    label = "Arme";
                    break;
                case ItemType.Armor:
                    label = "Armure";
                    break;
                case ItemType.Jewellery:
                    label = "Gemmes & bijoux";
                    break;
                case ItemType.Equipment:
                    label = "Équipement";
                    break;
                case ItemType.Trinket:
                    label = "Accessoire";
                    break;
                case ItemType.Alchemy:
                    label = "Alchimie";
                    break;
                case ItemType.Consumable:
                    label = "Consommable";
                    break;
                case ItemType.Scroll:
                    label = "Livres et parchemins";
                    break;
                case ItemType.Trophy:
                    label = "Trophée";
                    break;
                case ItemType.Cargo:
                    label = "Cargaison";
                    break;
                case ItemType.Ammunition:
                    label = "Munitions";
                    break;
            }

            return label;
        }


        /// <summary>
        /// The white sword is never removable. The Aeonian flute is removable only when the roll
        /// comes out below 6. Every other item is always removable.
        /// </summary>
        public bool IsItemRemovable()
        {
            // we do not want the player to lose white sword if lost.
            if (IsWhiteSword())
                return false;

            // aeonian_flute_quest - the player should have a 1/6 chance to keep the Flute of Aeon after being robbed of their items.
            return !IsAeonianFlute() || DiceProbabilityHelper.Roll(1) < 6; //using balance is damn hard
        }

        /// <summary>
        /// Each check is an exact, case-sensitive ordinal match on id, so id must be set, since
        /// Equals is called on it.
        /// </summary>
        public bool IsYrindiSpear()
        {
            return id.Equals("yrindi_spear");
        }

        public bool IsWhiteSword()
        {
            return id.Equals("white_sword");
        }

        public bool IsAeonianFlute()
        {
            return id.Equals("aeonian_flute");
        }
    }
}
