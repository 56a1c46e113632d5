using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// Converts world and screen positions to positions on the scene's UI canvas (tooltips, gamepad arrow, context menu).
    /// </summary>
    public class CanvasPositionHelper : MonoBehaviour
    {
        public static CanvasPositionHelper Instance;

        public Canvas UICanvas;

        private void Awake()
        {
            Instance = this;

            if (UICanvas == null)
            {
                GameObject canvasObject = GameObject.FindGameObjectWithTag("UICanvas");
                if (canvasObject != null)
                    UICanvas = canvasObject.GetComponent<Canvas>();
            }
        }

        public float GetCanvasScaleFactor()
        {
            if (UICanvas == null || UICanvas.scaleFactor <= 0f)
                return 1f;

            return UICanvas.scaleFactor;
        }

        /// <summary>
        /// A position on the canvas (relative to its pivot) from a world position seen by the camera, or, without a
        /// camera, from a position already on screen (a UI element's position).
        /// </summary>
        public Vector3 WorldToCanvasPosition(Vector3 position, Camera camera)
        {
            Vector3 screenPosition = camera != null ? camera.WorldToScreenPoint(position) : position;
            float scaleFactor = GetCanvasScaleFactor();
            Rect canvasRect = UICanvas.GetComponent<RectTransform>().rect;

            return new Vector3(screenPosition.x / scaleFactor + canvasRect.xMin, screenPosition.y / scaleFactor + canvasRect.yMin, 0f);
        }
    }
}
