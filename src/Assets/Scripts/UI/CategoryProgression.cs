/*
 * Groups a Unity Text label with two integer counts; holds no logic.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    internal class CategoryProgression
    {
        public Text ProgressText;
        public int Total;
        public int Unlocked;
    }
}
