/*
 * Keeps a UI arrow over the gamepad cursor object every frame. Update first sets visibility
 * through the CanvasGroup alpha, then converts the cursor's world position to canvas space with
 * CanvasPositionHelper and the combat world camera. The arrow shows only while the cell cursor is
 * active, no dialogue is visible and the battle has not ended.
 */
using UnityEngine;

namespace LorroRa
{
    public class GamepadArrow : MonoBehaviour
    {
        private RectTransform rectTransform;
        private CanvasGroup canvasGroup;
        private CombatController CombatController;
        public GamepadController gamepadController;

        private void Awake()
        {
            CombatController = CombatController.Instance;
            canvasGroup = GetComponent<CanvasGroup>();
            rectTransform = GetComponent<RectTransform>();
        }

        private void Update()
        {
            SetVisible();
            SetPosition();
        }

        private void SetPosition()
        {
            float canvasScaleFactor = CanvasPositionHelper.Instance.GetCanvasScaleFactor();
            Vector3 pos = CanvasPositionHelper.Instance.WorldToCanvasPosition(gamepadController.transform.position, CombatController.Instance.worldCamera);
            rectTransform.localPosition = pos;

            // The sprite's bounds size goes through the same world-to-canvas conversion as a
            // point.
            Vector2 gamepadSpriteSize = CanvasPositionHelper.Instance.WorldToCanvasPosition(gamepadController.transform.GetComponent<SpriteRenderer>().bounds.size, CombatController.Instance.worldCamera);

            // The negated y, halved, is added to y together with half the arrow's unscaled height
            // and one scale-factor unit.
            float height = -1 * gamepadSpriteSize.y;
            // Rect sizes are divided by the canvas scale factor before being added to the
            // position.
            float gamepadArrowWidth = rectTransform.rect.width / canvasScaleFactor;
            float gamepadArrowHeight = rectTransform.rect.height / canvasScaleFactor;

            pos.y += height / 2 + gamepadArrowHeight / 2 + canvasScaleFactor;
            rectTransform.localPosition = pos;

            Vector3[] corners = new Vector3[4];
            GetComponent<RectTransform>().GetWorldCorners(corners);

            rectTransform.localPosition = pos;
        }

        private void SetVisible()
        {
            // Alpha is used instead of deactivating the object, because an inactive object gets no
            // Update and could never show itself again.
            if (gamepadController.IsCellCursorActive() && CombatController.IsDialogueVisible() == false && CombatController.HasBattleEndend() == false)
            {
                canvasGroup.alpha = 1.0f; // Set alpha to 1 to make it visible
            }
            else
            {
                canvasGroup.alpha = 0.0f; // Set alpha to 0 to make it invisible
            }
        }
    }
}
