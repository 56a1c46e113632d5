// Stand-in for ProCamera2D's extensions used by the game (zoom to fit targets, pan and zoom, numeric boundaries,
// shake): they keep the settings the game gives them; there is no rendering here, so they move nothing themselves.
namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class ProCamera2DZoomToFitTargets : BasePC2D
    {
        public float MaxZoomInAmount = 2f;
        public float MaxZoomOutAmount = 2f;
    }

    public class ProCamera2DPanAndZoom : BasePC2D
    {
        public bool AllowPan = true;
        public bool AllowZoom = true;
        public bool UseMouseInput = true;
        public bool UseTouchInput = true;
        public bool DisableOverUGUI = true;
        public float MouseZoomSpeed = 10f;
    }

    public class ProCamera2DNumericBoundaries : BasePC2D
    {
        public float TopBoundary;
        public float BottomBoundary;
        public float LeftBoundary;
        public float RightBoundary;

        public float TargetTopBoundary;
        public float TargetBottomBoundary;
        public float TargetLeftBoundary;
        public float TargetRightBoundary;
    }

    public class ProCamera2DShake : BasePC2D
    {
        /// <summary>Plays the named shake preset: a visual effect only, nothing to move without rendering.</summary>
        public void Shake(string presetName)
        {
        }
    }
}
