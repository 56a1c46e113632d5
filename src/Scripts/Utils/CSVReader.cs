/*
 * Turns a CSV text asset from Resources into rows keyed by header name. Read loads the asset and
 * hands its text to Split, which cuts it into rows of raw fields. The first row becomes the keys,
 * and each field of the other rows goes through Parse, which gives an int, a float or a trimmed
 * string.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// Reads a CSV TextAsset from Resources/ (e.g. "CSVs/market_yellowport"): the header row gives the keys, each
    /// following row becomes one dictionary. Numbers come back as int or float, everything else as string.
    /// </summary>
    public static class CSVReader
    {
        public static List<Dictionary<string, object>> Read(string path)
        {
            var rows = new List<Dictionary<string, object>>();

            TextAsset data = Resources.Load<TextAsset>(path);
            // A missing asset logs a warning and gives an empty list.
            if (data == null)
            {
                Debug.LogWarning("CSV not found in Resources: " + path);
                return rows;
            }

            List<List<string>> lines = Split(data.text);
            // A header alone, or no text at all, gives no rows.
            if (lines.Count <= 1)
            {
                return rows;
            }

            List<string> header = lines[0];
            for (int i = 1; i < lines.Count; i++)
            {
                List<string> values = lines[i];
                // A blank line splits into one empty field, so it is skipped.
                if (values.Count == 1 && values[0].Trim().Length == 0)
                {
                    continue;
                }

                var row = new Dictionary<string, object>();
                for (int j = 0; j < header.Count; j++)
                {
                    string key = header[j].Trim();
                    // Blank header cells are dropped, and for a repeated name the first column
                    // wins.
                    if (key.Length == 0 || row.ContainsKey(key))
                    {
                        continue;
                    }
                    // Missing trailing fields become empty strings, and fields beyond the header
                    // are ignored.
                    row[key] = Parse(j < values.Count ? values[j] : "");
                }
                rows.Add(row);
            }

            return rows;
        }

        private static object Parse(string value)
        {
            value = value.Trim();

            int intValue;
            // Integers are tried first, so "12" comes back as int 12 and only values like "1.5" or
            // "1e3" become floats.
            if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue))
            {
                return intValue;
            }

            float floatValue;
            // The digit check keeps words the float parser accepts, such as "NaN" or "Infinity",
            // as strings.
            if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue) && value.IndexOfAny("0123456789".ToCharArray()) >= 0)
            {
                return floatValue;
            }

            return value;
        }

        // Rows of fields; a field in double quotes may hold commas, line breaks and doubled quotes.
        private static List<List<string>> Split(string text)
        {
            var lines = new List<List<string>>();
            var fields = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;

            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    // Inside quotes, a doubled quote is one literal quote, and the extra index
                    // step skips its second half.
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else if (c == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        field.Append(c);
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == ',')
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else if (c == '\n' || c == '\r')
                {
                    // A CRLF pair ends one row rather than adding a blank one.
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    {
                        i++;
                    }
                    fields.Add(field.ToString());
                    field.Clear();
                    lines.Add(fields);
                    fields = new List<string>();
                }
                else
                {
                    field.Append(c);
                }
            }

            // Text ending in a line break leaves nothing pending, so no empty last row is added;
            // an unclosed quote keeps the rest of the text in this field.
            if (field.Length > 0 || fields.Count > 0)
            {
                fields.Add(field.ToString());
                lines.Add(fields);
            }

            return lines;
        }
    }
}
