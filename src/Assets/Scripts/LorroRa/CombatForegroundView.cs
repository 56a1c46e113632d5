/*
 * Fills a row of foreground images from a sprite list and can sway their grass: each slot with a
 * sprite gets it as an override, slots whose sprite is null or past the list's end are hidden, and
 * an isAnimated flag at the same index sets the sway.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace LorroRa
{
	public class CombatForegroundView : MonoBehaviour
	{
		/*
		 * Variables
		 */
		public List<Image> foregroundImages;
		public List<bool> isAnimated;
		private Material material;
		/*
		 * Methods
		 */
		public virtual void SetIdleAnimation(bool isActive)
		{
			// Before RefreshUI has given any image a sprite there is no material, and the call
			// does nothing.
			if (material == null)
				return;

			// Acts on the material of the last image RefreshUI gave a sprite; the parameters are
			// zeroed first, so isActive false leaves the grass still.
			material.SetFloat("_GrassSpeed", 0f);
            material.SetFloat("_GrassWind", 0f);
            material.SetFloat("_GrassRadialBend", 0f);

            if (isActive)
            {
	            material.SetFloat("_GrassSpeed", 0.8f);
	            material.SetFloat("_GrassWind", 0.1f);
	            material.SetFloat("_GrassRadialBend", 0.1f);
            }
		}
		public void RefreshUI(List<Sprite> sprites)
		{
			for (int i=0; i<foregroundImages.Count; i++)
			{
				if (i < sprites.Count)
				{
					if (sprites[i] == null)
					{
						foregroundImages[i].gameObject.SetActive(false);
					}
					else
					{
						var foregroundImage = foregroundImages[i];
						foregroundImage.overrideSprite = sprites[i];
						material = foregroundImage.material;
						if(isAnimated.Count>i)
							SetIdleAnimation(isAnimated[i]);
					}
				}
				else
				{
					foregroundImages[i].gameObject.SetActive(false);
				}
			}
		}
	}
}
