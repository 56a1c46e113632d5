using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    /// <summary>
    /// The frame of a slot's item, by the item's rarity (the frames are FrameHelper's, as for skills).
    /// </summary>
    public class ItemSlotItemBorder : MonoBehaviour
    {
        [SerializeField] Image border;

        public void SetImageByFrameType(FrameType frameType)
        {
            if (border == null || FrameHelper.Instance == null || FrameHelper.Instance.frames == null)
            {
                return;
            }

            if ((int)frameType < FrameHelper.Instance.frames.Length)
            {
                border.overrideSprite = FrameHelper.Instance.frames[(int)frameType];
            }
        }
    }
}
