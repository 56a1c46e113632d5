using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

namespace LorroRa
{
    public class StoryMetaTextView : StoryTextView
    {

        public List<Sprite> icons_db;
        public Image icon;

        /**
         * Overriding parent's method as we need to handle instances of >>something>>
         * Otherwise, parent regular method handles <icon>
         */
        public override void SetIcon(string icon_name)
        {
            foreach(Sprite icon_sprite in icons_db)
            {
                if ((">>" + icon_sprite.name + ">>").Equals(icon_name))
                {
                    icon.overrideSprite = icon_sprite;
                }
            }
        }
    }
}
