using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// Marks the question marks effect under a MapChoiceView: shown while a random encounter choice is visible.
    /// </summary>
    public class VFXFieldQuestionMarks : MonoBehaviour
    {
    }
}
