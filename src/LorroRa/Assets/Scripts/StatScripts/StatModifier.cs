using System;

namespace LorroRa
{
    /// <summary>
    /// A flat amount added to a Stat, and the object (item, buff, curse, disease...) that added it.
    /// </summary>
    [Serializable]
    public class StatModifier
    {
        public readonly float value;
        public readonly object source;

        public StatModifier(float value, object source)
        {
            this.value = value;
            this.source = source;
        }
    }
}
