using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// Contains info about port entries data.
    /// </summary>
    [CreateAssetMenu(fileName = "New Port Entry", menuName = "LorroRa/Port Entry")]
    public class PortEntries : ScriptableObject
    {
        public string city_name;
        public string knot;
    }
}
