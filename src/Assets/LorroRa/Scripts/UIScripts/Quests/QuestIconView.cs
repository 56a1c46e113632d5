/*
 * Holds a string id and a target flag on a scene object.
 */
using UnityEngine;

namespace LorroRa
{
    public class QuestIconView : MonoBehaviour
    {
        public string id;
        public bool isTarget;
    }
}
