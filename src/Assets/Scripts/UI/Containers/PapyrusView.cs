/*
 * Shows a papyrus entry: RefreshView looks the id up in papyrusDB, sets the title and sprite, and
 * sizes both the image and this panel from the sprite's pixel size.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    public class PapyrusView : DialogueView
    {        
    
        public PapyrusList papyrusDB;


        public Image image;
        public Text title;

        RectTransform rectTransform;
        RectTransform imageRectTransform;
        float downScale = 2f;

        protected override void Awake()
        {
            base.Awake();
            rectTransform = GetComponent<RectTransform>();
            imageRectTransform = image.GetComponent<RectTransform>();
        }


        public override void Show()
        {
            base.Show();
        }

        public void RefreshView(string id)
        {
            //find papyrus
            var papyrus = papyrusDB.FindPapyrusByID(id);

            //set the text
            title.text = papyrus.title;

            //set the parchemin and the tache
            image.overrideSprite = papyrus.icon;
            image.SetNativeSize();

            // Draws the image at half the sprite's size, replacing the native size just set.
            imageRectTransform.sizeDelta = new Vector2(image.overrideSprite.rect.width / 2f, image.overrideSprite.rect.height / 2f);
            
            //set the image position
            imageRectTransform.anchoredPosition = new Vector2(5f, 0f);

            // The panel is the sprite size divided by downScale, plus padding. A 400x300 sprite
            // gives a 200x150 image and a 259x265 panel.
            rectTransform.sizeDelta = new Vector2(image.overrideSprite.rect.width / downScale + 59, image.overrideSprite.rect.height / downScale + 115 );
            imageRectTransform.sizeDelta = new Vector2(imageRectTransform.rect.width, imageRectTransform.rect.height);

        }

    }

}
