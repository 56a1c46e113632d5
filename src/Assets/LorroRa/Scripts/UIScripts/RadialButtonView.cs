/*
 * Switches a button between an enabled and a disabled look. Disabling makes it non-interactable,
 * greys its label, and sets greyscale shader properties on its icon, and enabling reverses all
 * three.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    public class RadialButtonView : MonoBehaviour
    {
        private Button button;
        [SerializeField] private Image icon;
        private Text label;
        private Color textOrange = new Color32(232, 168, 116, 255);
        private Color textGrey = new Color32(181, 181, 181, 255);

        void Awake()
        {
            button = GetComponent<Button>();
            label = GetComponentInChildren<Text>();
            // Each button gets its own copy of the icon material, so changing shader values here
            // leaves other icons that share the original material unchanged.
            icon.material = new Material(icon.material);
        }

        public void SetIconGreyColor()
        {
            // The grey look sets the greyscale blend to 1, and the normal look sets the blend and
            // luminosity back to 0.
            icon.material.SetFloat("_GreyscaleLuminosity", -0.01f);
            icon.material.SetColor("_GreyscaleTintColor", Color.white);
            icon.material.SetFloat("_GreyscaleBlend", 1f);
        }

        public void SetIconNormalColor()
        {
            icon.material.SetFloat("_GreyscaleLuminosity", 0f);
            icon.material.SetColor("_GreyscaleTintColor", Color.white);
            icon.material.SetFloat("_GreyscaleBlend", 0f);
        }

        public void SetTextGreyColor()
        {
            label.color = textGrey;
        }

        public void SetTextNormalColor()
        {
            label.color = textOrange;
        }

        public void SetDisabled(bool isDisabled)
        {
            // Interactability, text colour and icon look are changed together, so they stay in
            // step.
            button.interactable = !isDisabled;

            if (isDisabled)
            {
                SetTextGreyColor();
                SetIconGreyColor();
            }
            else
            {
                SetTextNormalColor();
                SetIconNormalColor();
            }
        }
    }
}
