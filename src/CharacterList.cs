/*
 * Looks up Character assets by profession and returns portraits, figures, head positions and
 * starting items for them. Each lookup is a linear scan that stops at the first match; figure,
 * portrait and head-position lookups then index per-gender arrays with a Gender value parsed from
 * the player's gender text. A miss gives null or Vector3.zero rather than an exception.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorroRa
{
    [CreateAssetMenu(fileName = "Character List", menuName = "LorroRa/Character List")]
    public class CharacterList : ScriptableObject
    {
        /// <summary>
        /// Fallback used only by FindCharFigureByCharacter when the profession text is null or
        /// empty.
        /// </summary>
        private const string DEFAULT_CHARACTER_PROFESSION = "warrior";
        
        public List<Character> characters;

        /// <summary>
        /// Compares with profession_id, which is lowercased, so the argument must be lowercase too:
        /// profession "Warrior" matches "warrior" but not "Warrior". Returns the shared asset
        /// itself, or null.
        /// </summary>
        public Character FindCharacterByProfession(string id)
        {            
            Character foundChar = null;
            foreach (Character character in characters)
            {
                if (character.profession_id.Equals(id))
                {
                    foundChar = character;
                    break;
                }
            }

            return foundChar;
        }

        public Sprite FindPortraitByCharacter(PlayerCharacter character)
        {
            Sprite portrait = null;
            foreach (Character nChar in characters)
            {
                if (nChar.profession_id == character.profession.ToString())
                {
                    Gender gndr;
                    // When parsing fails TryParse leaves gndr at its default value, so the lookup
                    // uses index 0 instead of failing; an index past the end of characterFigure
                    // throws.
                    System.Enum.TryParse(character.gender.ToString(), out gndr);
                    portrait = nChar.characterFigure[(int)gndr].GetPortrait();

                    break;
                }
            }

            return portrait;
        }

        public Vector3 FindHeadPositionByCharacter(PlayerCharacter character)
        {
            // Returned unchanged when no profession matches, so a miss looks the same as a real
            // zero position.
            Vector3 headPosition = Vector3.zero;
            foreach (Character nChar in characters)
            {
                if (nChar.profession_id == character.profession.ToString())
                {
                    Gender gndr;
                    System.Enum.TryParse(character.gender.ToString(), out gndr);
                    headPosition = nChar.headPosition[(int)gndr];

                    break;
                }
            }

            return headPosition;
        }

        public Sprite FindPortraitBySpriteName(string name)
        {
            Sprite portrait = null;

            // The break only leaves the innermost loop, so the scan goes on through the remaining
            // figures and characters and a later sprite with the same name replaces an earlier
            // match.
            foreach (Character character in characters)
            {
                foreach (CharacterFigure charFigure in character.characterFigure)
                {
                    foreach (Sprite currentPortrait in charFigure.portraitsList)
                    {
                        if (currentPortrait.name.Equals(name))
                        {
                            portrait = currentPortrait;
                            break;
                        }
                    }
                }
            }

            return portrait;
        }

        public CharacterFigure FindCharFigureByCharacter(PlayerCharacter character)
        {
            CharacterFigure charFig = null;
            
            string profession = character.profession.ToString();
            // Only this lookup falls back to the default profession; the other lookups have no
            // such fallback.
            if (string.IsNullOrEmpty(profession))
            {
                profession = DEFAULT_CHARACTER_PROFESSION;
            }
            
            foreach (Character nChar in characters)
            {
                if (nChar.profession_id == profession)
                {
                    Gender gndr;
                    System.Enum.TryParse(character.gender.ToString(), out gndr);
                    charFig = nChar.characterFigure[(int)gndr];

                    break;
                }
            }

            return charFig;
        }

        public Item[] GetStartingEquipmentByCharacter(PlayerCharacter character)
        {
            foreach (Character nChar in characters)
            {
                if (nChar.profession_id == character.profession.ToString())
                {
                    // Returns the asset's own array, so changing its elements changes the
                    // Character asset's data.
                    return nChar.startingInventory;
                }
            }
            return null;
        }

        public Item[] GetStartingBackpackByCharacter(PlayerCharacter character)
        {
            foreach (Character nChar in characters)
            {
                if (nChar.profession_id == character.profession.ToString())
                {
                    return nChar.startingBackpack;
                }
            }
            return null;
        }
    }
}
