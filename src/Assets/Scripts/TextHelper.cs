using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;

namespace LorroRa.Helpers
{
    public static class TextHelper
    {
        public static string StripFromKeyboardGlyphs(string input)
        {
            string cleanedInput = input;

            // Remove any occurrences of keyboard shortcut keys
            foreach (string key in ShortcutKeys.KEYS)
            {
                if (cleanedInput.Contains(key))
                {
                    cleanedInput = cleanedInput.Replace(key, "");
                }
            }

            return cleanedInput;
        }

        public static string EchoMoney(this int number)
        {
            // Fixed en-US culture keeps comma grouping on any device locale: 1234567 becomes
            // "1,234,567".
            return number.ToString("N0", new System.Globalization.CultureInfo("en-US"));
        }

        public static string FirstLetterToUpper(this string str)
        {
            if (str == null)
                return null;

            if (str.Length > 1)
                return char.ToUpper(str[0]) + str.Substring(1);

            return str.ToUpper();
        }

        public static bool StartWithVowel(string str)
        {
            if (string.IsNullOrEmpty(str))
                return false;

            string vowel = "aeiouAEIOU";
            // Only the upper-cased first character is looked up, so "apple" and "Apple" both
            // match.
            return vowel.IndexOf(char.ToUpper(str[0])) >= 0;
        }

        //This function is used to separate the number from a string ex. Title 01 will return 1
        public static int GetNumberAtEndOfString(string str)
        {
            // With no trailing digits the result stays 1.
            int num = 1;
            Stack<char> numStack = new Stack<char>();
            // Digits are pushed from the end, and Stack.ToArray returns the last pushed first,
            // which restores reading order: "Title 01" pushes '1','0' and gives "01", parsed as 1.
            for (int i = str.Length - 1; i >= 0; i--)
            {
                if (!char.IsNumber(str[i]))
                {
                    break;
                }
                numStack.Push(str[i]);
            }

            string finalNumber = new string(numStack.ToArray());
            if (numStack.Count > 0)
            {
                // A digit run too large for int makes int.Parse throw.
                num = int.Parse(finalNumber);
            }

            return num;
        }

        //This function gets the title ex. Title 2 will become Title 
        public static string GetStringWithoutEndingNumber(string str)
        {
            string title = str;
            int number = GetNumberAtEndOfString(str);
            // A trailing 0 or 1 reads the same as no number, so "Title 1" and "Title 01" are
            // returned unchanged, while "Title 2" becomes "Title " with its space kept.
            if (number.ToString() != "0" && number.ToString() != "1" && number.ToString() != "")
            {
                title = str.TrimEnd("0123456789".ToCharArray());
            }

            return title;
        }

        /// <summary> 
        /// Returns the text up until the string passed in as an argument (stopAt). If the text is empty, 
        /// or the string is not found after the first character, it returns an empty string. ex. "stats-defend-block-ward3" will become 
        /// "stats"
        /// </summary> 
        public static string GetUntilOrEmpty(this string text, string stopAt = "-")
        {
            if (!string.IsNullOrWhiteSpace(text))
            {
                int charLocation = text.IndexOf(stopAt, System.StringComparison.Ordinal);

                // A delimiter at index 0 also gives an empty string, not a zero-length prefix.
                if (charLocation > 0)
                {
                    return text.Substring(0, charLocation);
                }
            }

            return string.Empty;
        }

        public static List<string> StringToList(string line)
        {
            // Items are not trimmed: "a, b" gives "a" and " b".
            return line.Split(',').ToList();
        }

        public static List<string> StringArrToList(string[] arr)
        {
            List<string> strList = new List<string>();

            foreach (var str in arr)
            {
                strList.Add(str);
            }

            return strList;
        }

        public static List<string> ExtractStrings(string input)
        {
            List<string> extractedStrings = new List<string>();

            // Define the pattern to match {} and everything inside
            string pattern = @"\{([^}]*)\}";

            // Match the pattern in the input string
            MatchCollection matches = Regex.Matches(input, pattern);

            // Add each match to the list
            foreach (Match match in matches)
            {
                // Match.Groups[1] will contain the content within {}
                string extractedString = match.Groups[1].Value;
                extractedStrings.Add(extractedString);
            }

            return extractedStrings;
        }
    }
}
