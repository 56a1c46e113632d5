using System;
using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// A label and its value as a tooltip lists them (e.g. "Combat :" "+2").
    /// </summary>
    [Serializable]
    public class DisplayData
    {
        [SerializeField] private string label;
        [SerializeField] private string value;

        public string GetValue()
        {
            return value;
        }

        public string GetLabel()
        {
            return label;
        }
    }
}
