/*
 * Plays one sound effect at the settings' sound volume and then removes its GameObject. LateUpdate
 * schedules destruction 3 seconds out, or 10 seconds for clips named Victory or Defeat. Play is
 * skipped when sound is turned off in the settings.
 */
using UnityEngine;

namespace LorroRa
{
    public class SFXView : MonoBehaviour
    {
        private float destroyAfterTime = 3f;
        private AudioSource sfxSource;

        private void Awake()
        {
            sfxSource = GetComponent<AudioSource>();
        }

        private void Start()
        {
            // The volume is applied once in Start, so later settings changes do not reach a clip
            // that is already playing.
            sfxSource.volume = MonoSingleton<SettingsManager>.Instance.Settings.soundVolume;
        }

        private void LateUpdate()
        {
            if (sfxSource.clip != null)
            {
                if (sfxSource.clip.name.Equals("Victory") || sfxSource.clip.name.Equals("Defeat"))
                {
                    destroyAfterTime = 10f;
                }
            }

            // Called every frame with the current delay, so the clip-name check takes effect as
            // soon as a clip is assigned.
            Destroy(gameObject, destroyAfterTime);
        }

        public void Play(AudioClip clip)
        {
            // When sound is off, no clip is assigned, and the object is still destroyed after 3
            // seconds.
            if (!MonoSingleton<SettingsManager>.Instance.Settings.soundValue)
            {
                return;
            }

            sfxSource.clip = clip;
            sfxSource.Play();
        }
    }
}
