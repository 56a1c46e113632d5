/*
 * Holds one skill bar slot and its child parts: skill view, active marker, error marker, cooldown
 * overlay, tooltip and overlay button. The active, error and cooldown states are stored only as
 * whether those child GameObjects are active, and the matching Is methods read them back.
 * Selection events from the ItemSlotSelect on the same GameObject drive the tooltip and the
 * selected flag. A joystick A press on a selected, ready and interactable slot raises
 * OnSkillSlotJoystickClick.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using LorroRa.Story.UI;

namespace LorroRa {
    public class SkillBarSlotView : MonoBehaviour {
        /// <summary>
        /// Raised with this slot when a joystick click passes the interactable check.
        /// </summary>
        public Action<SkillBarSlotView> OnSkillSlotJoystickClick;

        SkillView slot;
        SkillActiveView slotActive;
        SkillErrorView slotError;
        CooldownView cooldownView;
        Button overlayBtn;
        TooltipHelper tooltip;
        ItemSlotSelect itemSlotSelect;
        bool isSelected;
        
        void Awake() {
            // Each child part is cached only if found; a missing part stays null, and the methods
            // that use it would then fail.
            if(GetComponentInChildren<SkillView>() != null) {
                slot = GetComponentInChildren<SkillView>();
            }
            if(GetComponentInChildren<SkillActiveView>() != null) {
                slotActive = GetComponentInChildren<SkillActiveView>();
            }
            if(GetComponentInChildren<SkillErrorView>() != null) {
                slotError = GetComponentInChildren<SkillErrorView>();
            }
            if(GetComponentInChildren<SkillSlotOverlayView>() != null) {
                // The interactable state lives on the Button of the SkillSlotOverlayView child,
                // not on this GameObject.
                overlayBtn = GetComponentInChildren<SkillSlotOverlayView>().GetComponent<Button>();
            }
            if(GetComponentInChildren<CooldownView>() != null) {
                cooldownView = GetComponentInChildren<CooldownView>();
            }
            if(GetComponentInChildren<TooltipHelper>() != null) {
                tooltip = GetComponentInChildren<TooltipHelper>();
            }
            // ItemSlotSelect must be on this same GameObject, since OnEnable uses it without a
            // check.
            itemSlotSelect = GetComponent<ItemSlotSelect>();
        }

        private void OnEnable() {
            // Subscribed here and removed in OnDisable, so a disabled slot gets no selection
            // callbacks.
            itemSlotSelect.UISelectable.OnSelected += OnSelect;
            itemSlotSelect.UISelectable.OnDeselected += OnDeselect;
        }

        private void OnDisable() {
            itemSlotSelect.UISelectable.OnSelected -= OnSelect;
            itemSlotSelect.UISelectable.OnDeselected -= OnDeselect;
        }

        public void SetInteractable(bool isInteractable) {
            overlayBtn.interactable = isInteractable;
        }

        public bool IsInteractable() {
            return overlayBtn.interactable;
        }

        public void SetActive(bool isActive) {
            slotActive.gameObject.SetActive(isActive);
        }

        public bool IsSlotActive() {
            return slotActive.gameObject.activeSelf;
        }

        public void SetError(bool isActive) {
            slotError.gameObject.SetActive(isActive);
        }

        public bool IsSlotError() {
            return slotError.gameObject.activeSelf;
        }

        public void SetTooltipActive(bool isActive) {
            tooltip.enabled = isActive;
        }

        public void RefreshCooldownView(CastedSkill castedSkill) {
            // The overlay is visible only while Cooldown is above 0, and cooldownView.RefreshView
            // is called either way. For example, a Cooldown of 2 shows it and 0 hides it.
            if(castedSkill.Cooldown > 0) {
                SetCooldownVisible(true);
            }
            else {
                SetCooldownVisible(false);
            }
            cooldownView.RefreshView(castedSkill);
        }

        public void SetCooldownVisible(bool isVisible) {
            cooldownView.gameObject.SetActive(isVisible);
        }

        /// <summary>
        /// Cooldown is judged only by the overlay's visibility, which RefreshCooldownView or
        /// SetCooldownVisible set.
        /// </summary>
        public bool IsInCooldown() {
            return cooldownView.gameObject.activeSelf;
        }

        public UISelectable GetUISelectable() {
            return itemSlotSelect.UISelectable;
        }

        public void OnSelect(GameObject gameObject) {
            // Tooltips open and close with joystick selection; null is passed because no pointer
            // event exists.
            tooltip.OnSelect(null);
            isSelected = true;
        }

        public void OnDeselect(GameObject gameObject) {
            tooltip.OnDeselect(null);
            isSelected = false;
        }

        public void OnSlotClick() {
            if(!IsInteractable()) {
                return;
            }

            OnSkillSlotJoystickClick?.Invoke(this);
        }

        void Update() {
            if(!isSelected) {
                return;
            }

            // Joystick input on a selected slot is ignored while the cooldown overlay is shown;
            // OnSlotClick also checks interactability.
            if(IsInCooldown()) {
                return;
            }

            if(InputManager.GetButtonDown("JoystickA")) {
                OnSlotClick();
                return;
            }
        }
    }
}
