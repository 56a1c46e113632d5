/*
 * Connects a UI element to the shared TooltipController on the object tagged UIControllers.
 * Pointer enter and selection show the tooltip for this object, while pointer exit, click,
 * deselection and destruction hide it. If no tagged object exists at Awake, every handler does
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


namespace LorroRa.Story.UI
{
    /// <summary>
    /// This is a helper class for showing tooltips for Canvas UI elements such as text, images, etc.
    /// </summary>
    public class TooltipHelper : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, ISelectHandler, IDeselectHandler
    {
        private GameObject controllers;
        private TooltipController tooltipController;

        [HideInInspector]
        public InfoTextView textUI;
        [HideInInspector]
        public SkillView skillUI;

        [HideInInspector]
        public ItemSlotView itemUI;

        [HideInInspector]
        public Text title;

        [HideInInspector]
        public Text desc;

        void Awake()
        {
            controllers = GameObject.FindGameObjectWithTag("UIControllers");

            if (controllers != null)
            {
                tooltipController = controllers.GetComponent<TooltipController>();
            }

            // Views cached for the tooltip. The skill view is searched from the parent, so it may
            // be a sibling, and the object needs a parent or this throws.
            textUI = GetComponent<InfoTextView>();
            skillUI = transform.parent.GetComponentInChildren<SkillView>();
            itemUI = GetComponent<ItemSlotView>();
        }

        //Pointer enter will show the tooltip
        public void OnPointerEnter(PointerEventData data)
        {
            if (tooltipController != null)
            {
                tooltipController.RefreshUI(gameObject);
            }
        }

        public void OnPointerExit(PointerEventData data)
        {
            if (tooltipController != null)
            {
                tooltipController.OnPointerExit();
            }
        }

        public void OnPointerClick(PointerEventData data)
        {
            if (tooltipController != null)
            {
                tooltipController.OnPointerExit();
            }
        }

        /// <summary>
        /// Hiding here keeps a tooltip from staying up after its element is gone.
        /// </summary>
        void OnDestroy()
        {
            if (tooltipController != null)
            {
                tooltipController.OnPointerExit();
            }
        }

        public void OnSelect(BaseEventData eventData)
        {
            if (tooltipController != null)
            {
                tooltipController.RefreshUI(gameObject);
            }
        }

        public void OnDeselect(BaseEventData eventData)
        {
            if (tooltipController != null)
            {
                tooltipController.OnPointerExit();
            }
        }
    }
}
