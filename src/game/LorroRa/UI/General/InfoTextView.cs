/*
 * Holds the title and description text for an info panel. On handheld devices, keyboard glyphs are
 * stripped from that text when it is read through Title or Desc.
 */
using UnityEngine;
using LorroRa.Helpers;

namespace LorroRa
{
    public class InfoTextView : MonoBehaviour
    {
        public string title;
        [TextArea] public string desc;
        [TextArea] public string additional_info;

        public string Title
        {
            get
            {
                return StripStringFromKeyboardGlyphs(title);
            }
        }

        public string Desc
        {
            get
            {
                return StripStringFromKeyboardGlyphs(desc);
            }
        }


        private string StripStringFromKeyboardGlyphs(string input)
        {
            // The device check runs on every read, so the text follows the current setting.
            if (!MonoSingleton<SettingsManager>.Instance.IsHandheldDevice())
            {
                return input;
            }

            return TextHelper.StripFromKeyboardGlyphs(input);
        }
    }
}
