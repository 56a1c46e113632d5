using UnityEngine;

namespace LorroRa.Helpers
{
    public static class TransformHelper
    {
        /// <summary>
        /// This function changes the pivot on a RectTransvorm component. 
        /// </summary>
        public static void SetPivot(this RectTransform rectTransform, Vector2 pivot)
        {
            //Multiplies the rectransform wirth the scale and rotation, so we wont get deformities on the gameobject.
            Vector3 deltaPosition = rectTransform.pivot - pivot;
            deltaPosition.Scale(rectTransform.rect.size);
            deltaPosition.Scale(rectTransform.localScale);
            deltaPosition = rectTransform.rotation * deltaPosition;
            rectTransform.pivot = pivot;
            rectTransform.localPosition -= deltaPosition;
        }

        public static void RemoveChildren(this Transform parentContainer)
        {
            for (int i = parentContainer.childCount - 1; i >= 0; i--)
            {
                UnityEngine.Object.Destroy(parentContainer.GetChild(i).gameObject);
            }
        }

        public static void FlipHorizontal(Transform objTransform)
        {
            Vector3 transformScale = objTransform.transform.localScale;
            transformScale.x *= -1;
            objTransform.transform.localScale = transformScale;
        }
    }
}
