// Stand-in for inkle's ink runtime (Ink.Runtime), written from the game's calls; not the real interpreter.
// InkList: the value of an ink LIST variable, a set of items each of which comes from a list definition
// ("origin"). As in ink it is a Dictionary<InkListItem, int> whose value is the item's place (1, 2, ...) in
// its definition, so the game can foreach over it and read item.Key.itemName.
using System.Collections.Generic;
using System.Linq;

namespace Ink.Runtime
{
    public struct InkListItem
    {
        public readonly string originName;
        public readonly string itemName;

        public InkListItem(string originName, string itemName)
        {
            this.originName = originName;
            this.itemName = itemName;
        }

        public override bool Equals(object obj)
        {
            return obj is InkListItem other && other.originName == originName && other.itemName == itemName;
        }

        public override int GetHashCode()
        {
            return (originName ?? "").GetHashCode() * 31 + (itemName ?? "").GetHashCode();
        }

        public override string ToString()
        {
            return itemName;
        }
    }

    public class InkList : Dictionary<InkListItem, int>
    {
        // Names of the list definitions this list draws its items from, and the story's definitions.
        internal List<string> origins = new List<string>();
        internal Dictionary<string, List<string>> definitions;

        public InkList()
        {
        }

        public InkList(string singleOriginListName, Story originStory)
        {
            if (!originStory.listDefinitions.ContainsKey(singleOriginListName))
            {
                throw new StoryException("There is no LIST named '" + singleOriginListName + "' in the story");
            }
            definitions = originStory.listDefinitions;
            origins.Add(singleOriginListName);
        }

        // Every item of every origin definition.
        public InkList all
        {
            get
            {
                InkList result = EmptyCopy();
                foreach (string origin in origins)
                {
                    List<string> items = definitions[origin];
                    for (int i = 0; i < items.Count; i++)
                    {
                        // Values here are always an item's position in its definition (1, 2, ...).
                        // Ink itself lets a LIST definition give its items explicit values, which
                        // this stub cannot represent.
                        result[new InkListItem(origin, items[i])] = i + 1;
                    }
                }
                return result;
            }
        }

        // Adds the item of that name ("item" or "list.item") from one of the origin definitions.
        public void AddItem(string itemName)
        {
            InkListItem item;
            int value;
            if (!FindItem(itemName, out item, out value))
            {
                string from = origins.Count == 0 ? "it has no origin LIST" : "it is not in LIST " + string.Join(", ", origins);
                throw new StoryException("Cannot add item '" + itemName + "' to the list: " + from);
            }
            if (!origins.Contains(item.originName))
            {
                origins.Add(item.originName);
            }
            this[item] = value;
        }

        public bool ContainsItemNamed(string itemName)
        {
            foreach (InkListItem item in Keys)
            {
                if (item.itemName == itemName)
                {
                    return true;
                }
            }
            return false;
        }

        // Item names in definition order, joined by ", ".
        public override string ToString()
        {
            IEnumerable<string> names = this.OrderBy(pair => pair.Value).ThenBy(pair => pair.Key.originName).Select(pair => pair.Key.itemName);
            return string.Join(", ", names);
        }

        internal bool FindItem(string itemName, out InkListItem item, out int value)
        {
            string origin = null;
            int dot = itemName.IndexOf('.');
            if (dot >= 0)
            {
                origin = itemName.Substring(0, dot);
                itemName = itemName.Substring(dot + 1);
            }
            List<string> searched = new List<string>(origins);
            if (origin != null && !searched.Contains(origin))
            {
                searched.Add(origin);
            }
            foreach (string name in searched)
            {
                List<string> items;
                if ((origin == null || origin == name) && definitions != null && definitions.TryGetValue(name, out items) && items.Contains(itemName))
                {
                    item = new InkListItem(name, itemName);
                    value = items.IndexOf(itemName) + 1;
                    return true;
                }
            }
            item = default(InkListItem);
            value = 0;
            return false;
        }

        internal InkList EmptyCopy()
        {
            InkList copy = new InkList();
            copy.origins = new List<string>(origins);
            copy.definitions = definitions;
            return copy;
        }

        internal InkList Copy()
        {
            InkList copy = EmptyCopy();
            foreach (KeyValuePair<InkListItem, int> pair in this)
            {
                copy[pair.Key] = pair.Value;
            }
            return copy;
        }

        internal bool SameItems(InkList other)
        {
            return Count == other.Count && Keys.All(other.ContainsKey);
        }
    }
}
