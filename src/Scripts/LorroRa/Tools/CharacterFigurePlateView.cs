/*
 * An empty marker component; CharacterFigure finds it among its children to show or hide the
 * plate.
 */
using UnityEngine;

namespace LorroRa {
    public class CharacterFigurePlateView : MonoBehaviour {
    }
}
