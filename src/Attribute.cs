/*
 * Serializable label and value pair edited in the inspector; Curse and Disease look a stat up by
 * the label and build a modifier from the value.
 */
using System;
using UnityEngine;

namespace LorroRa
{
    [Serializable]
    public class Attribute
    {
        [SerializeField] private string label;
        [SerializeField] private int baseValue;

        public int GetValue()
        {
            return baseValue;
        }

        public string GetLabel()
        {
            return label;
        }
    }
}
