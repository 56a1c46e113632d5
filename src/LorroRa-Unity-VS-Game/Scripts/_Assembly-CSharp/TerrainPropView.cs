/*
 * Switches a sprite's grass-sway shader on or off; Awake caches the renderer's material and starts
 * the prop still.
 */
using UnityEngine;
namespace LorroRa
{
	public class TerrainPropView : MonoBehaviour
	{
		private SpriteRenderer spriteRenderer;

		private Material material;

		private void Awake()
		{
			spriteRenderer = GetComponent<SpriteRenderer>();
			material = spriteRenderer.material;
			SetIdleAnimation(isActive: false);
		}

		public virtual void SetIdleAnimation(bool isActive)
		{
			// All three properties are reset first, so a call with false leaves the sprite
			// motionless.
			material.SetFloat("_GrassSpeed", 0f);
			material.SetFloat("_GrassWind", 0f);
			material.SetFloat("_GrassRadialBend", 0f);
			if (isActive)
			{
				material.SetFloat("_GrassSpeed", 2f);
				material.SetFloat("_GrassWind", 0.7f);
				material.SetFloat("_GrassRadialBend", 0.1f);
			}
		}
	}
}
