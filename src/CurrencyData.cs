/*
 * Editor asset for one currency: id, type, display name, icon and colour, found through
 * CurrencyList by id or type.
 */
using UnityEngine;

namespace LorroRa
{
    [CreateAssetMenu(fileName = "New Currency", menuName = "LorroRa/Currency")]
    public class CurrencyData : ScriptableObject
    {
        public string id;
        public CurrencyType type;
        public string name;
        public Sprite icon;
        public Color color;
    }
}
