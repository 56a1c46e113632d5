/*
 * Scales the font size and line spacing of all child Text components from saved settings. Awake
 * records each text's original size. Start applies the setting as an offset from those originals
 * and stores it as the baseline, and later settings updates apply only the difference from that
 * baseline. Line spacing toggles between 1 and 1.3 at start and on every update.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    public class StoryTextSizeHelper : MonoBehaviour
    {
        //A list of the texts attached to this object
        private Text[] texts;
        //A list of the default font sizes so we can reset them when the text size is changed
        private int[] initialFontSize;

        /// <summary>
        /// Baseline for runtime changes, set at start and after each runtime adjustment.
        /// </summary>
        private FontSize oldFontSize;

        private void Awake()
        {
            texts = GetComponentsInChildren<Text>();


            if (texts == null)
            {
                return;
            }

            // Parallel to texts: initialFontSize[i] is the size texts[i] had when Awake ran.
            initialFontSize = new int[texts.Length];
            for (int i = 0; i < texts.Length; i++)
            {
                initialFontSize[i] = texts[i].fontSize;
            }
        }

        /// <summary>
        /// Paired with the removal in OnDisable, so a disabled object receives no updates.
        /// </summary>
        private void OnEnable()
        {
            (MonoSingleton<SettingsManager>.Instance).OnSettingsUpdated += AdjustFontSizeRuntime;
            (MonoSingleton<SettingsManager>.Instance).OnSettingsUpdated += AdjustLineHeight;
        }

        void OnDisable()
        {
            (MonoSingleton<SettingsManager>.Instance).OnSettingsUpdated -= AdjustFontSizeRuntime;
            (MonoSingleton<SettingsManager>.Instance).OnSettingsUpdated -= AdjustLineHeight;
        }

        void Start()
        {
            AdjustFontSizeOnStart();
            AdjustLineHeight();
        }

        private void AdjustFontSizeOnStart()
        {
            if (texts == null)
            {
                return;
            }

            FontSize newFontSize = (FontSize)(MonoSingleton<SettingsManager>.Instance).Settings.fontSizeValue;
            oldFontSize = newFontSize;
            for (int i = 0; i < texts.Length; i++)
            {
                if (texts[i] == null)
                    continue;

                // Two points per step away from the value 1: a 20-point text becomes 24 at value 3
                // and 18 at value 0.
                int diff = ((int)newFontSize - 1) * 2;
                texts[i].fontSize = initialFontSize[i] + diff;
            }
        }

        private void AdjustLineHeight()
        {
            if (texts == null)
            {
                return;
            }

            LineHeight lineHeight = (LineHeight)(MonoSingleton<SettingsManager>.Instance).Settings.lineHeightValue;

            for (int i = 0; i < texts.Length; i++)
            {
                if (texts[i] == null)
                    continue;

                if (texts[i].GetComponent<StoryMetaTextContainer>() != null)
                    continue;

                // Only the exact spacings 1.3 and 1 are switched, and any other spacing is left
                // alone.
                if (texts[i].lineSpacing == 1.3f && lineHeight == LineHeight.Medium)
                {
                    texts[i].lineSpacing = 1f;
                }

                else if (texts[i].lineSpacing == 1f && lineHeight == LineHeight.Large)
                {
                    texts[i].lineSpacing = 1.3f;
                }

            }
        }

        private void AdjustFontSizeRuntime()
        {
            if (texts == null)
            {
                return;
            }

            FontSize newFontSize = (FontSize)(MonoSingleton<SettingsManager>.Instance).Settings.fontSizeValue;
            for (int i = 0; i < texts.Length; i++)
            {
                if (texts[i] == null)
                    continue;

                if (oldFontSize != newFontSize)
                {
                    // Applied relative to the current size: the 24-point text above goes to 22
                    // when the value changes from 3 to 2.
                    int diff = (newFontSize - oldFontSize) * 2;
                    texts[i].fontSize += diff;
                }
            }
            oldFontSize = newFontSize;

        }

    }
}
