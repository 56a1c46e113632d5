/*
 * Picks background music for the scene from the serialized track list and passes it to
 * SoundManager.SwitchMusic. Start chooses once, in priority order: combat tracks (spirit, or the
 * player's map location), underworld tracks if the underworld is revealed, the music already
 * playing, then the full list. After that, Update changes music only when the underworld reveal
 * state flips, which it tracks in wasUnderworldRevealed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorroRa {
    public class SoundTrackController : MonoBehaviour  {  
        public List<AudioTrack> soundTrack;

        /// <summary>
        /// Last underworld state this controller acted on. Update compares against it so music
        /// switches once per change rather than every frame.
        /// </summary>
        bool wasUnderworldRevealed;

        void Start() {
            if (soundTrack == null || soundTrack.Count == 0) {
                return;
            }

            if (CombatController.Instance != null) {

                if (CombatController.Instance.CombatEncounter.isSpiritCombat) {
                    SoundManager.Instance.SwitchMusic( SoundManager.GetAudioTracksByLocation( "spirit", soundTrack ) );
                } else {
                    SoundManager.Instance.SwitchMusic( SoundManager.GetAudioTracksByLocation( GamebookManager.Instance.GetPlayerMapLocation(), soundTrack ) );
                }
                return;
            }

            if (GamebookManager.Instance.IsUnderworldLocationReavealed()) {
                wasUnderworldRevealed = true; 
                SoundManager.Instance.SwitchMusic( SoundManager.GetAudioTracksByLocation( "underworld", soundTrack ) );
                return;
            }
            
            // Avoid restarting music on battle exit or inspection exit
            if (SoundManager.Instance.currentTrackData != null) {
                // Only the first location of the playing track is compared. A non-combat track
                // whose first location also appears in soundTrack[0].locations keeps playing
                // instead of restarting.
                string currentLocation = SoundManager.Instance.currentTrackData.locations[0];

                if (!SoundManager.Instance.currentTrackData.isCombat && soundTrack[0].locations.Contains(currentLocation)) {
                    return;
                }                
            }
            
            SoundManager.Instance.SwitchMusic( soundTrack );
        }

        void Update() {
            if (soundTrack == null || soundTrack.Count == 0) {
                return;
            }

            // Can't enter combat in the Underworld
            if (CombatController.Instance != null) {
                return;
            }

            var isUnderworld = GamebookManager.Instance.IsUnderworldLocationReavealed();

            if (isUnderworld && !wasUnderworldRevealed) {
                wasUnderworldRevealed = true;
                SoundManager.Instance.SwitchMusic( SoundManager.GetAudioTracksByLocation( "underworld", soundTrack ) );
            } else if (!isUnderworld && wasUnderworldRevealed) {
                wasUnderworldRevealed = false;
                // Leaving the underworld returns to the tracks for the map location, or to
                // soundTrack[0] if none match.
                SoundManager.Instance.SwitchMusic( SoundManager.GetAudioTracksByLocation( GamebookManager.Instance.GetPlayerMapLocation(), soundTrack ) );
            }
        }
    }
}
