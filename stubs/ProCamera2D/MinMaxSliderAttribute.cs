// Stand-in for ProCamera2D's MinMaxSlider inspector attribute (used by src's ConstantShakeLayer): it only shapes the
// Unity inspector, so here it just keeps its bounds.
using System;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    [AttributeUsage(AttributeTargets.Field)]
    public class MinMaxSliderAttribute : Attribute
    {
        public readonly float Min;
        public readonly float Max;

        public MinMaxSliderAttribute(float min, float max)
        {
            Min = min;
            Max = max;
        }
    }
}
