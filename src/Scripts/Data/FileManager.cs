using System.IO;
using System.Text;
using UnityEngine;

namespace LorroRa
{
    /// <summary>
    /// Keeps the game's files (saves, settings, notes, bestiary) as JSON, one file per name, under Application.persistentDataPath.
    /// </summary>
    public static class FileManager
    {
        public static void Save<T>(T data, string name)
        {
            File.WriteAllText(GetPath(name), Serialize(data));
        }

        /// <summary>The stored data, or default (null) when there is no file.</summary>
        public static T Load<T>(string name)
        {
            string path = GetPath(name);
            if (!File.Exists(path))
            {
                return default(T);
            }

            string json = File.ReadAllText(path);

            // JsonUtility can't hold a bare string at top level, so text (the personal notes) is kept as it is
            if (typeof(T) == typeof(string))
            {
                return (T)(object)json;
            }

            return JsonUtility.FromJson<T>(json);
        }

        public static void Delete(string name)
        {
            string path = GetPath(name);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Tester helper: writes the item database as a CSV (same "item", "buy", "sell" columns as the shop CSVs).
        /// </summary>
        public static void WriteItemsDataToCSV(ItemList itemList)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("item,name,type,rarity,buy,sell");

            foreach (Item item in itemList.items)
            {
                if (item == null)
                    continue;

                sb.Append(ToCSVField(item.id)).Append(',');
                sb.Append(ToCSVField(item.name)).Append(',');
                sb.Append(item.type.ToString()).Append(',');
                sb.Append(item.rarity.ToString()).Append(',');
                sb.Append(item.buyValue).Append(',');
                sb.Append(item.sellValue).AppendLine();
            }

            string path = Path.Combine(Application.persistentDataPath, "Items.csv");
            File.WriteAllText(path, sb.ToString());
            Debug.Log("Items data written to " + path);
        }

        private static string Serialize<T>(T data)
        {
            if (data is string text)
            {
                return text;
            }

            return JsonUtility.ToJson(data);
        }

        private static string GetPath(string name)
        {
            return Path.Combine(Application.persistentDataPath, name);
        }

        private static string ToCSVField(string value)
        {
            if (string.IsNullOrEmpty(value))
                return "";

            if (value.IndexOfAny(new[] { ',', '"', '\n', '\r' }) < 0)
                return value;

            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
