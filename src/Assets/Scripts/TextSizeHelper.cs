using System.Collections;
using System.Collections.Generic;   
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    /// <summary>
    /// A class to increase the size of UI texts, so they can be readable in the Steam Deck.
    /// </summary>
    public class TextSizeHelper : MonoBehaviour
    {
        private List<Text> texts = new List<Text>();

        private Dictionary<Text, int> initialFontSize = new Dictionary<Text, int>();

        private FontSizeUI defaultFontSize;

        private void OnEnable()
        {
            (MonoSingleton<SettingsManager>.Instance).OnSettingsUpdated += AdjustFontSize;
            AdjustFontSize();
        }
        
        void OnDisable()
        {
            (MonoSingleton<SettingsManager>.Instance).OnSettingsUpdated -= AdjustFontSize;
        }

        private void Start()
        {
            StartCoroutine(AdjustFontSizeDelayed());
        }

        public void RefreshTextList()
        {
            // Find all Text components that are descendants of the GameObject with this script.
            Text[] texts = GetComponentsInChildren<Text>(true);

            foreach (Text text in texts)
            {
                if (!this.texts.Contains(text))
                {
                    this.texts.Add(text);
                    initialFontSize[text] = text.fontSize;
                }
            }
        }

        IEnumerator AdjustFontSizeDelayed()
        {
            // Wait for a short delay
            yield return new WaitForSeconds(0.2f);

            // Call the function you want to execute after the delay
            AdjustFontSize();
        }

        private void AdjustFontSize()
        {
            RefreshTextList();

            FontSizeUI fontSizeValue = (FontSizeUI)(MonoSingleton<SettingsManager>.Instance).Settings.fontStyleValue;
            for (int i = 0; i < texts.Count; i++)
            {
                if (texts[i] == null)
                    continue;

                int diff = ((int)fontSizeValue - (int)defaultFontSize)*2;
                int newFontSize = initialFontSize[texts[i]] + (diff);
                texts[i].fontSize = newFontSize;
            }
        }

    }
}
