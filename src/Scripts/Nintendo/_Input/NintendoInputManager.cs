/*
 * Singleton that answers button and axis queries by name; as written, every button query returns
 * false and every axis query returns zero, whatever name is passed.
 */
using UnityEngine;

namespace LorroRa
{
    public class NintendoInputManager : MonoSingleton<NintendoInputManager>
    {
        private float buttonSpeed = 0.2f;
        private bool buttonDelayer;

        protected override void Awake()
        {
            base.Awake();
        }

        public bool GetButtonDown(string buttonName)
        {
            return false;
        }

        public bool GetButtonUp(string buttonName)
        {
            return false;
        }

        public float GetAxis(string axisName)
        {
            return 0f;
        }
    }
}
