/*
 * An empty MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa {
    public class AccordeonToggle : MonoBehaviour {
    }
}
