/*
 * Shows a skill's remaining cooldown as the radial fill of the Image on the same GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    public class CooldownView : MonoBehaviour
    {
        Image cooldownImage;

        void Awake()
        {
            cooldownImage = GetComponent<Image>();
        }

        public void RefreshView(CastedSkill castedSkill)
        {
            // Both operands are cast to float, so the division keeps its fraction: a Cooldown of 2
            // with a MaxCooldown of 4 gives a fillAmount of 0.5.
            cooldownImage.fillAmount = (float)(castedSkill.Cooldown) / (float)castedSkill.MaxCooldown;
        }
    }
}
