using UnityEngine;
using UnityEngine.UI;

namespace LorroRa {
    public class StoryImageView : StoryTextView {

        Image image;

        protected override void Awake() {
            image = GetComponent<Image>();
            base.Awake();
        }

        public void Init(string imageID) {

            // Load the image from the Resources folder
            Sprite loadedImage = Resources.Load<Sprite>("Images/" + imageID);

            if (loadedImage != null) {
                // Set the image to the UI component
                image.sprite = loadedImage;
            } else {
                // Handle missing image
                Debug.LogWarning("Image with ID '" + imageID + "' not found in Resources/Images/");
            }
        }
    }
}
