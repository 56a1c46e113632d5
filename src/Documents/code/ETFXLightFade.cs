using UnityEngine;

namespace EpicToonFX
{
    /// <summary>
    /// Fades this object's Light linearly to zero over life seconds.
    /// </summary>
    public class ETFXLightFade : MonoBehaviour
    {
        [Header("Seconds to dim the light")]
        public float life = 0.2f;
        /// <summary>
        /// When true, only the Light component is destroyed at zero intensity, not the GameObject.
        /// </summary>
        public bool killAfterLife = true;

        private Light li;   //	Light reference component
        private float initIntensity;    //	Initial intensity of the light

        /// <summary>
        /// Caches the Light and its starting intensity; each frame's decrement is a share of this
        /// value.
        /// </summary>
        private void Start()
        {
            //	Check if we have a Light component in gameobject and no parents
            if (gameObject.GetComponent<Light>())
            {
                //	Grab light component
                li = gameObject.GetComponent<Light>();

                //	Set initial intensity
                initIntensity = li.intensity;
            }
            else
            {
                //	No light in object found? Boo!
                print("No light object found on " + gameObject.name);
            }
        }

        /// <summary>
        /// Each frame subtracts initIntensity * deltaTime / life, reaching zero after life seconds.
        /// For example, life 0.2 at 60 fps removes about 8.3% per frame. life must be above zero.
        /// </summary>
        private void Update()
        {
            //	Check if a light exists on gameobject and no parents
            if (gameObject.GetComponent<Light>())
            {
                //	Subtract permanently from the light intensity
                li.intensity -= initIntensity * (Time.deltaTime / life);

                //	Kill light after life if true
                if (killAfterLife)
                {
                    //	Check if light reaches or goes bellow 0
                    if (li.intensity <= 0)
                    {
                        //	Destroy light component
                        Destroy(gameObject.GetComponent<Light>());
                    }
                }
            }
        }
    }
}
