// Stand-in for inkle's ink runtime (Ink.Runtime), written from the game's calls; not the real interpreter.
// VariablesState: the story's global variables, read and written by name. Values are kept as int, float,
// string or InkList; a bool (from C# or the story file) is kept as the int 1 or 0, so the game's (int) casts work.
// Reading an undeclared variable gives null; writing one throws a StoryException. Observers (Story.ObserveVariable)
// are told whenever a variable's value changes, by C# or by the story.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Ink.Runtime
{
    public class VariablesState
    {
        private readonly Story story;
        internal Dictionary<string, object> values = new Dictionary<string, object>();

        internal VariablesState(Story story)
        {
            this.story = story;
        }

        public object this[string variableName]
        {
            get
            {
                object value;
                return values.TryGetValue(variableName, out value) ? value : null;
            }
            set
            {
                Set(variableName, value);
            }
        }

        internal bool IsDeclared(string variableName)
        {
            return values.ContainsKey(variableName);
        }

        internal void Set(string variableName, object value)
        {
            if (!values.ContainsKey(variableName))
            {
                throw new StoryException("Cannot assign to a variable (" + variableName + ") that hasn't been declared in the story");
            }
            object oldValue = values[variableName];
            object newValue = Normalize(value, "variable '" + variableName + "'");
            InkList newList = newValue as InkList;
            if (newList != null)
            {
                // A list is copied, and an empty new InkList() takes the LIST definitions of the value it replaces.
                newList = newList.Copy();
                InkList oldList = oldValue as InkList;
                if (newList.origins.Count == 0 && oldList != null)
                {
                    newList.origins = new List<string>(oldList.origins);
                }
                if (newList.definitions == null)
                {
                    newList.definitions = story.listDefinitions;
                }
                newValue = newList;
            }
            values[variableName] = newValue;
            if (!AreEqual(oldValue, newValue))
            {
                story.NotifyObservers(variableName, newValue);
            }
        }

        // Turns a C# or story value into a stored one: int, float, string or InkList (bool -> 1/0).
        internal static object Normalize(object value, string what)
        {
            if (value is bool)
            {
                return (bool)value ? 1 : 0;
            }
            if (value is int || value is float || value is string || value is InkList)
            {
                return value;
            }
            if (value is long || value is short || value is byte)
            {
                return Convert.ToInt32(value);
            }
            if (value is double)
            {
                return (float)(double)value;
            }
            throw new StoryException("Invalid value for " + what + ": " + (value == null ? "null" : value.GetType().Name) + " (ink values are int, float, string, bool or InkList)");
        }

        internal static bool IsTruthy(object value)
        {
            if (value is int)
            {
                return (int)value != 0;
            }
            if (value is float)
            {
                return (float)value != 0f;
            }
            if (value is string)
            {
                return ((string)value).Length > 0;
            }
            if (value is InkList)
            {
                return ((InkList)value).Count > 0;
            }
            return false;
        }

        internal static bool AreEqual(object a, object b)
        {
            if (a is InkList && b is InkList)
            {
                return ((InkList)a).SameItems((InkList)b);
            }
            return a != null && a.GetType() == (b == null ? null : b.GetType()) && a.Equals(b);
        }

        // Reads a value written in the story file or a save: number, bool, string, or {"list": "name", "items": [...]}.
        internal static object FromJson(JToken token, Dictionary<string, List<string>> definitions, string what)
        {
            switch (token.Type)
            {
                case JTokenType.Integer:
                    return token.Value<int>();
                case JTokenType.Float:
                    return token.Value<float>();
                case JTokenType.Boolean:
                    return token.Value<bool>() ? 1 : 0;
                case JTokenType.String:
                    return token.Value<string>();
                case JTokenType.Object:
                    JObject obj = (JObject)token;
                    if (obj["list"] != null || obj["items"] != null)
                    {
                        InkList list = new InkList();
                        list.definitions = definitions;
                        string origin = (string)obj["list"];
                        if (origin != null)
                        {
                            if (!definitions.ContainsKey(origin))
                            {
                                throw new StoryException("Unknown LIST '" + origin + "' in " + what);
                            }
                            list.origins.Add(origin);
                        }
                        foreach (JToken item in (JArray)obj["items"] ?? new JArray())
                        {
                            list.AddItem((string)item);
                        }
                        return list;
                    }
                    break;
            }
            throw new StoryException("Invalid value in " + what + ": " + token.ToString(Newtonsoft.Json.Formatting.None));
        }

        internal static JToken ToJson(object value)
        {
            InkList list = value as InkList;
            if (list == null)
            {
                return new JValue(value);
            }
            string origin = list.origins.Count > 0 ? list.origins[0] : null;
            IEnumerable<string> items = list.OrderBy(pair => pair.Value).Select(pair => pair.Key.originName == origin ? pair.Key.itemName : pair.Key.originName + "." + pair.Key.itemName);
            return new JObject { { "list", origin }, { "items", new JArray(items) } };
        }
    }
}
