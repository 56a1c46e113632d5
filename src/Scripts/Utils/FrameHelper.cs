using System;
using System.Collections.Generic;
using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// The frame sprites and title colours of each FrameType (item rarity, crew, skill school), for the scene's UI.
    /// </summary>
    public class FrameHelper : MonoBehaviour
    {
        public static FrameHelper Instance;

        // indexed by (int)FrameType
        public Sprite[] frames;

        // indexed by (int)FrameType: Junk, Commun, Atypique, Rare, Epic, Legendary, Artefact, Mythical, Crew, Skill
        [SerializeField] private Color[] colors =
        {
            new Color(0.62f, 0.62f, 0.62f),
            new Color(1f, 1f, 1f),
            new Color(0.12f, 0.85f, 0.12f),
            new Color(0.2f, 0.5f, 1f),
            new Color(0.7f, 0.3f, 0.95f),
            new Color(1f, 0.55f, 0f),
            new Color(0.9f, 0.8f, 0.5f),
            new Color(0.9f, 0.2f, 0.2f),
            new Color(0.4f, 0.8f, 0.9f),
            new Color(1f, 0.85f, 0.3f)
        };

        public Dictionary<FrameType, Color> Colors { get; private set; }

        private void Awake()
        {
            Instance = this;

            Colors = new Dictionary<FrameType, Color>();
            foreach (FrameType type in Enum.GetValues(typeof(FrameType)))
            {
                int index = (int)type;
                Colors[type] = colors != null && index < colors.Length ? colors[index] : Color.white;
            }
        }
    }
}
