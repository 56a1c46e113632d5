using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// Marks the Text of a meta line (the text beside an icon in the StoryMetaTextView prefab).
    /// StoryTextSizeHelper leaves its line height as the prefab sets it.
    /// </summary>
    public class StoryMetaTextContainer : MonoBehaviour
    {
    }
}
