/*
 * Editor asset describing one music track: a looping clip, the location names it belongs to, and
 * whether it is combat music.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorroRa
{
    [CreateAssetMenu(fileName = "New Audio Track", menuName = "LorroRa/OST/Audio Track")]
    public class AudioTrack : ScriptableObject
    {
        public AudioClip loop;
        public List<string> locations;
        public bool isCombat;
    }

}
