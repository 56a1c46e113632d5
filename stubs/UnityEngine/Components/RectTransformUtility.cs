// Stand-in for Unity's RectTransformUtility: screen-to-rectangle conversion without cameras or canvas scaling, the
// screen being the overlay canvas (one screen pixel = one canvas unit, a rectangle's position = its pivot on screen).
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 origin = rect.position;
            localPoint = new Vector2(screenPoint.x - origin.x, screenPoint.y - origin.y);
            return true;
        }
    }
}
