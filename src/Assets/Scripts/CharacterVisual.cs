using UnityEngine;

namespace LorroRa.Story
{
    /// <summary>
    /// A class to visually represent characters in the story view
    /// </summary>
    public class CharacterVisual : MonoBehaviour
    {
        //The UI speaker name
        public string label;

        //The visuals
        public GameObject[] visualObject;

        //if the character has no visual
        public bool hasNone;

        /// <summary>
        /// Changes the sprite based on character face index
        /// </summary>
        public void SetCharacterVisualActive(int index)
        {
            DeactivateAllVisuals();

            if (index == 0 && hasNone)
            {
                return;
            }

            if (hasNone)
            {
                index--;
            }

            if (index >= visualObject.Length)
            {
                index = visualObject.Length - 1;
            }

            visualObject[index].SetActive(true);
        }

        public void DeactivateAllVisuals()
        {
            for (int i = 0; i < visualObject.Length; i++)
            {
                visualObject[i].SetActive(false);
            }
        }
    }
}
