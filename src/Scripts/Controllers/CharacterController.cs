/*
 * Shows the current story character in UI containers. A figure prefab is looked up in charactersDB
 * by the GamebookManager's character, instantiated under a container after the container is
 * cleared, and then dressed from four story values. While a MenuController exists, the
 * story-driven refresh is skipped and the container at index 1 instead of 0 counts as current.
 * UpdateCharacterCreationView fills each container with its own figure. Awake must run before
 * Start so that gm is set when RefreshUIView reads the character.
 */
using System.Collections.Generic;
using UnityEngine;
using LorroRa.Helpers;

namespace LorroRa
{
    public class CharacterController : MonoBehaviour
    {
        /// <summary>
        /// Singleton reference; a second instance destroys its GameObject in Awake.
        /// </summary>
        public static CharacterController Instance;

        public Transform[] characterContainerViews;
        public CharacterList charactersDB;
        private GamebookManager gm;

        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }

            gm = MonoSingleton<GamebookManager>.Instance;
        }

        void Start()
        {
            RefreshUIView();
        }

        private void UpdateCharacterModelFromStory(CharacterFigure charFigInstance)
        {
            // The four values are read and cast in order. Any exception from reading or casting is
            // caught and logged, so setters after the failing one are not called.
            try
            {
                charFigInstance.SetHeadActive((int) gm.GetValue("prop1"));
                charFigInstance.SetItemActive((int) gm.GetValue("prop2"));
                charFigInstance.SetClothingActive((int) gm.GetValue("prop3"));
                charFigInstance.SetPropActive((int) gm.GetValue("prop4"));
            }
            catch
            {
                Debug.Log("Props are not set in Story file.");
            }
        }

        private void InitCharacterUIView(CharacterFigure charFig, Transform characterContainerViewTransform)
        {
            if (charFig == null) return;

            //need to remove previous character models
            TransformHelper.RemoveChildren(characterContainerViewTransform);

            CharacterFigure charFigInstance =
                Instantiate(charFig, characterContainerViewTransform) as CharacterFigure;
            // UI views pass false to SetFigure, while InitCharacterUnit passes true.
            charFigInstance.SetFigure(false);

            // In menu scenes the figure keeps its prefab look instead of the story props.
            if (MenuController.Instance != null) return;
            UpdateCharacterModelFromStory(charFigInstance);
        }

        public CharacterFigure InitCharacterUnit(Transform container)
        {
            // Unlike the UI views, the container is not cleared first, so each call adds one more
            // figure under it.
            CharacterFigure charFigInstance =
                Instantiate(charactersDB.FindCharFigureByCharacter(this.gm.character), container);
            charFigInstance.SetFigure(true);
            UpdateCharacterModelFromStory(charFigInstance);
            return charFigInstance;
        }

        public void RefreshUIView()
        {
            if (MenuController.Instance != null) return;
            // With no containers there is nowhere to place the figure.
            if (characterContainerViews.Length == 0) return;

            InitCharacterUIView(charactersDB.FindCharFigureByCharacter(this.gm.character),
                this.characterContainerViews[0]);
        }

        public Sprite GetPortrait()
        {
            return GetCurrentlCharacterFigure().GetPortrait();
        }

        public void UpdateCharacterCreationView(List<CharacterFigure> charFig)
        {
            // One figure per container is required; on any mismatch nothing is instantiated.
            if (charFig.Count != characterContainerViews.Length)
            {
                Debug.LogError("Character Figures length was different from available Character container views!");
                return;
            }

            for (int i = 0; i < characterContainerViews.Length; i++)
            {
                InitCharacterUIView(charFig[i], characterContainerViews[i]);
            }
        }

        public CharacterFigure GetCurrentlCharacterFigure()
        {
            int index = 0;
            // Menu scenes treat the second container as the current figure; elsewhere the first is
            // used.
            if (MenuController.Instance != null) index = 1;

            return characterContainerViews[index].GetComponentInChildren<CharacterFigure>();
        }
    }
}
