/*
 * Scales a world map icon uniformly in x and y, keeping z at 1, and draws Player icons 0.6 larger
 * than the requested value. Start stores the initial x scale minus that offset, so ResetDefault
 * restores the starting size through Scale. For example, a Player icon starting at 1.0 stores 0.4,
 * which Scale turns back into 1.0.
 */
using UnityEngine;

namespace LorroRa
{
    public class WorldmapIcon : MonoBehaviour
    {
        public IconType type;
        float defaultSize;

        private void Start()
        {
            defaultSize = transform.localScale.x;

            if (type == IconType.Player)
            {
                defaultSize -= 0.6f;
            }
        }

        public void Scale(float value)
        {
            if (type == IconType.Player)
            {
                value += 0.6f;
            }

            transform.localScale = new Vector3(value, value, 1);
        }

        public void ResetDefault()
        {
            Scale(defaultSize);
        }
    }
}
