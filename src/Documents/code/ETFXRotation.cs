/*
 * Spins the object each frame by rotateVector degrees per second around each axis, in local or
 * world space as rotateSpace selects.
 */
using UnityEngine;

namespace EpicToonFX
{
    public class ETFXRotation : MonoBehaviour
    {
        [Header("Rotate axises by degrees per second")]
        public Vector3 rotateVector = Vector3.zero;
        public enum spaceEnum { Local, World }
        public spaceEnum rotateSpace;

        private void Start()
        {
        }

        private void Update()
        {
            //	Rotate in Local space
            if (rotateSpace == spaceEnum.Local)
            {
                // Scaling by Time.deltaTime keeps speed frame-rate independent; (0, 90, 0) makes a
                // quarter turn per second.
                transform.Rotate(rotateVector * Time.deltaTime);
            }

            //	Rotate in World space
            if (rotateSpace == spaceEnum.World)
            {
                // Space.World turns about the world axes instead of the object's own.
                transform.Rotate(rotateVector * Time.deltaTime, Space.World);
            }
        }
    }
}
