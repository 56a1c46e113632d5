/*
 * Editor asset describing one playable profession: names, per-gender figures, portraits and head
 * positions, eight stat values, background text, money, skills and starting items.
 */
using UnityEngine;

namespace LorroRa
{
    [CreateAssetMenu(fileName = "New Character", menuName = "LorroRa/Character")]
    public class Character : ScriptableObject
    {
        public string[] names;
        
        public string profession;

        /// <summary>
        /// Lowercased profession used as the lookup key by CharacterList, e.g. "Warrior" gives
        /// "warrior"; throws if profession is null.
        /// </summary>
        public string profession_id => profession.ToLower();

        /// <summary>
        /// CharacterList indexes this and headPosition by the Gender value cast to int.
        /// </summary>
        public CharacterFigure[] characterFigure;
        public Sprite[] portrait;
        public Vector3[] headPosition;

        public int charisma;
        public int combat;
        public int magic;
        public int sanctity;
        public int scouting;
        public int thievery;
        public int stamina;
        public int defence;

        [TextArea]
        public string background;

        public int money;
        public Skill[] startingSkills;
        public Item[] startingInventory;
        public Item[] startingBackpack;
    }
}
