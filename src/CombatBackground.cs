/*
 * Editor asset bundling foreground, background and light sprites plus an effect prefab for a
 * dynamic combat backdrop.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorroRa
{
    [CreateAssetMenu(fileName = "Combat Background", menuName = "LorroRa/Combat Background")]
    public class CombatBackground : ScriptableObject
    {
        public List<Sprite> foregrounds;
        public List<bool> isAnimated;
        public Sprite background;
        public Sprite backgroundLights;
        public GameObject vfx;
    }
}
