using UnityEngine;
using UnityEngine.UI;
using LorroRa.Helpers;


namespace LorroRa{
//pas de doc pour cette classe
    public class PlayerView : MonoBehaviour
    {
        //put here thoose visual effect, 
        public SpriteRenderer characterModel;
        PlayerController playerController;

        void Start()
        {
            playerController = GetComponentInParent<PlayerController>();
            SetTestSpriteTransparent();
        
        }
        /* Apply the character's physical traits to the appropriate
         * gameobjects in the scene.
         */
        public void RefreshImage(PlayerCharacter cs){
            TransformHelper.RemoveChildren(transform);
            CharacterController.Instance.InitCharacterUnit(transform).SetScale(Vector3.one);
        
        }

        /* Responds to clicks on the character sprite. */
        public void OnMouseDown(){
            playerController.OnPlayerFigureClicked();
        }

        private void SetTestSpriteTransparent()
        {
            characterModel.color = new Color(characterModel.color.r, characterModel.color.g, characterModel.color.b, 0);
        }

    }
}
