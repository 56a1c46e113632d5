/*
 * Central audio player with three outputs: pitch-randomized one-shot effects over a pool of
 * sources, a single fading effect channel on efxSource[1], and a looping music playlist on
 * musicSource. The music and that channel fade through FloatTweens. Update pumps their Loop, and
 * the OnChange handlers wired in Start write each value to the volume. The switching coroutines
 * wait while a tween runs, then stop the source, restore the volume from settings and play. Update
 * also moves to the next playlist entry when the music stops, and mute and volume follow
 * SettingsManager updates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LorroRa {
    public class SoundManager : MonoSingleton<SoundManager> {
        public float lowPitchRange = 0.95f;
        public float highPitchRange = 1.05f;
        /// <summary>
        /// RandomizeSfx uses any idle source here. Index 1 is also the fading channel for
        /// PlayAudio, so the list needs at least two sources.
        /// </summary>
        public List<AudioSource> efxSource;
        public AudioSource musicSource;

        public FloatTween volumeTween = new FloatTween();
        public FloatTween volumeSoundTween = new FloatTween();
        
      
        private AudioSource efx;

        public AudioClip btnclick;
        public AudioClip[] SFXLibrary;

        private List<AudioTrack> soundtrack = new List<AudioTrack>();

        [HideInInspector] 
        public AudioTrack currentTrackData;
        /// <summary>
        /// Index of the next playlist entry to play. SwitchMusicTrack wraps it to 0 once it passes
        /// the end.
        /// </summary>
        int currentTrack;
        /// <summary>
        /// Set while SwitchMusicTrack runs, so Update does not start a second switch during the
        /// fade.
        /// </summary>
        bool isSwitchingTracks;
        bool isSwitchingAudio;

        [SerializeField]
        private SFXView sfxViewPrafab;
      

        void OnEnable() {
            GetComponent<SettingsManager>().OnSettingsUpdated += AdjustMusicAndSound;
        }

        void OnDisable() {
            GetComponent<SettingsManager>().OnSettingsUpdated -= AdjustMusicAndSound;
        }

        public void PlayBtnClick() {
            RandomizeSfx( btnclick );
        }

       

        public void PlaySingle(AudioClip clip) {
            SFXView effect = Instantiate( sfxViewPrafab );
            effect.Play( clip );
        }

        public void PlaySingle(string ID) {
            if ( FindSFXByID( ID ) == null )
                Debug.LogWarning( "Sound FX not found in Database!" );
            
            // The ID lookup runs again here. A missing ID is only logged, with no early return.
            PlaySingle( FindSFXByID( ID ) );
        }

        public void PlayAudio(string ID) {
            if (FindSFXByID(ID) == null)
                Debug.LogWarning("Sound FX not found in Database!");

            StartCoroutine(SwitchAudio(FindSFXByID(ID)));
        }

        public void PlayAudio(AudioClip clip) {
            // A null clip fades out and stops the channel instead of playing anything.
            if (clip == null) {
                StartCoroutine(SwitchAudioToNone());
            } else {
                StartCoroutine(SwitchAudio(clip));
            }
        }

        IEnumerator SwitchAudioToNone() {        
            if (efxSource[1].isPlaying) {
                FadeOutSounds();
            }

            // Fade out, stop, and reset volume.
            while (volumeSoundTween.tweening) {
                yield return null;
            }

            efxSource[1].Stop();
            // Restores the settings volume after the fade drove it to 0, so the next clip on this
            // source starts audible.
            efxSource[1].volume = SettingsManager.Instance.Settings.soundVolume;
        }

        IEnumerator SwitchAudio(AudioClip audioToPlay) {    
            isSwitchingAudio = true;
        
            if (efxSource[1].isPlaying) {
                FadeOutSounds();
            }

            // Wait for the fade out to finish.
            while (volumeSoundTween.tweening) {
                yield return null;
            }

            // Set our next track and play it.
            efxSource[1].clip = audioToPlay;
            efxSource[1].Play();
            efxSource[1].volume = SettingsManager.Instance.Settings.soundVolume;

            isSwitchingAudio = false;
        }

        public void RandomizeSfx(params AudioClip[] clips) {
            // The int overload of Random.Range excludes its upper bound, so the index stays within
            // clips. The float overload includes it, so pitch falls in 0.95 to 1.05 by default.
            int randomIndex = UnityEngine.Random.Range( 0, clips.Length );
            float randomPitch = UnityEngine.Random.Range( lowPitchRange, highPitchRange );

            // Falls back to the first source when every source is busy, which replaces its current
            // clip.
            efx = efxSource[0];
            for (int i = 0; i < efxSource.Count; i++) {
                if (!efxSource[i].isPlaying) {
                    efx = efxSource[i];
                    break;
                }
            }

            efx.pitch = randomPitch;
            efx.clip = clips[randomIndex];
            efx.Play();
        }

        public void AdjustMusicAndSound() {
            MuteMusic( !SettingsManager.Instance.Settings.musicValue );
            MuteSounds( !SettingsManager.Instance.Settings.soundValue );

            VolumeMusic( SettingsManager.Instance.Settings.musicVolume );
            VolumeSounds( SettingsManager.Instance.Settings.soundVolume );
        }

        public void MuteSounds(bool isMute) {
            for (int i = 0; i < efxSource.Count; i++) {
                efxSource[i].mute = isMute;
            }
        }

        public void VolumeSounds(float vol) {
            for (int i = 0; i < efxSource.Count; i++) {
                efxSource[i].volume = vol;
            }
        }

        public void VolumeMusic(float vol) {
            musicSource.volume = vol;
        }

        public void MuteMusic(bool isMute) {
            musicSource.mute = isMute;  
        }

        public void FadeOutSounds() {
            // Fades the channel from its current volume to 0 over 1.2 seconds.
            // OnChangeVolumeSoundTween applies each value as it changes.
            volumeSoundTween.Tween( 
                efxSource[1].volume, 
                0, 
                1.2f, 
                AnimationCurve.EaseInOut( 0, 0, 1, 1 ) );
        }
        
        public void FadeOut() {
            volumeTween.Tween( musicSource.volume, 0, 2.0f, AnimationCurve.EaseInOut( 0, 0, 1, 1 ) ); 
        }

        public void SwitchMusic(List<AudioTrack> tracks) {
            // An empty list returns here and leaves the current music untouched. Otherwise the
            // playlist is rebuilt from tracks and playback starts from entry 0.
            if (tracks.Count <= 0) {
                return;
            }

            soundtrack = new List<AudioTrack>();
            
            int i = 0;
            foreach (var track in tracks) {
                // After the loop this holds the last track in the list, which SoundTrackController
                // reads when deciding whether to restart music.
                currentTrackData = track;
                soundtrack.Add( track );
                i++;
            }

            currentTrack = 0;
            StartCoroutine(SwitchMusicTrack());
        }

        public static List<AudioTrack> GetAudioTracksByLocation(string id, List<AudioTrack> soundTrack) {
            List<AudioTrack> locationSoundTrack = new List<AudioTrack>();

            foreach (var track in soundTrack) {
                if (track.locations.Contains(id)) {
                    locationSoundTrack.Add( track );
                }
            }

            // With no match, this falls back to the first track. For example, "spirit" on a list
            // with no spirit-tagged track returns just soundTrack[0]. Only an empty input yields
            // an empty list.
            if (locationSoundTrack.Count == 0 && soundTrack.Count > 0) {
                locationSoundTrack.Add( soundTrack[0] );
            }

            return locationSoundTrack;
        }

        IEnumerator SwitchMusicTrack() {
            isSwitchingTracks = true;

            // Wraps the index so the playlist loops. With 2 tracks, index 2 becomes 0.
            if (currentTrack >= soundtrack.Count) {
                currentTrack = 0;
            }

            if (musicSource.isPlaying) {
                FadeOut();
            }

            // Fade out, change, stop, change volume to previous, etc.
            while (volumeTween.tweening) {
                yield return null;
            }

            musicSource.Stop();
            musicSource.volume = SettingsManager.Instance.Settings.musicVolume;

            // Set our next track and play it.
            musicSource.clip = soundtrack[currentTrack].loop;
            currentTrack++;
            musicSource.Play();

            isSwitchingTracks = false;
        }

        void OnChangeVolumeTween(float currentValue) {
            musicSource.volume = currentValue;
        }

        void OnChangeVolumeSoundTween(float currentValue) {
            efxSource[1].volume = currentValue;
        }

        AudioClip FindSFXByID(string ID) {
            AudioClip SFXClip = null;

            foreach(var sfx in SFXLibrary) {
                if(sfx.name.Equals(ID)) {
                    SFXClip = sfx;
                    break;
                }
            }
            return SFXClip;
        }

        void Start() {
            volumeTween.OnChange += OnChangeVolumeTween;
            volumeSoundTween.OnChange += OnChangeVolumeSoundTween;
        }

        void Update() {
            // The tweens are stepped here each frame, and the coroutines that wait on tweening
            // depend on it.
            volumeTween.Loop();
            volumeSoundTween.Loop();

            if (musicSource.clip == null) {
                return;
            }

             // A stopped source that still has a clip means the track ended, so the next one
             // starts. isSwitchingTracks prevents repeated starts during the fade.
             if (!musicSource.isPlaying && !isSwitchingTracks) {
                StartCoroutine(SwitchMusicTrack());
            }
        }
    }
}
