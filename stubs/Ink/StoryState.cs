// Stand-in for inkle's ink runtime (Ink.Runtime), written from the game's calls; not the real interpreter.
// StoryState: where a Story is (knot or stitch and step), the visit counts, the lines not yet read and the
// pending choices. ToJson()/LoadJson() save and restore all of it with the variables, so a save resumes where it was:
// {"variables": {...}, "visits": {"knot": 1}, "path": "knot.stitch", "index": 2, "ended": false,
//  "lines": [{"text": "...", "tags": []}], "choices": [{"text": "...", "tags": [], "to": "knot", "source": "knot.c-3"}]}
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ink.Runtime
{
    public class StoryState
    {
        internal class Line
        {
            public string text;
            public List<string> tags;
        }

        private readonly Story story;

        // Current knot or stitch ("" = the story's "start" steps) and the next step to run in it.
        internal string path = "";
        internal int index;
        // The flow has stopped (end of a knot/stitch, END or DONE): what is left is the pending choices.
        internal bool ended;
        internal List<Line> lines = new List<Line>();
        internal List<Choice> choices = new List<Choice>();
        internal Dictionary<string, int> visits = new Dictionary<string, int>();

        internal StoryState(Story story)
        {
            this.story = story;
        }

        public int VisitCountAtPathString(string pathString)
        {
            int count;
            return visits.TryGetValue(pathString, out count) ? count : 0;
        }

        public string ToJson()
        {
            JObject variables = new JObject();
            foreach (KeyValuePair<string, object> pair in story.variablesState.values)
            {
                variables[pair.Key] = VariablesState.ToJson(pair.Value);
            }
            JObject json = new JObject
            {
                { "variables", variables },
                { "visits", JObject.FromObject(visits) },
                { "path", path },
                { "index", index },
                { "ended", ended },
                { "lines", new JArray(lines.Select(line => new JObject { { "text", line.text }, { "tags", new JArray(line.tags) } })) },
                { "choices", new JArray(choices.Select(choice => new JObject
                    {
                        { "text", choice.text }, { "tags", new JArray(choice.tags) }, { "to", choice.targetPath }, { "source", choice.sourcePath }
                    })) }
            };
            return json.ToString(Formatting.None);
        }

        // Restores a state from ToJson(). Variables the save lacks keep the story file's values; observers are not told.
        public void LoadJson(string json)
        {
            JObject obj = JObject.Parse(json);
            string savedPath = (string)obj["path"] ?? "";
            if (!story.sections.ContainsKey(savedPath))
            {
                throw new StoryException("The saved state is at '" + savedPath + "', which is not a knot or stitch of this story");
            }
            Dictionary<string, object> values = story.DefaultValues();
            foreach (JProperty property in ((JObject)obj["variables"] ?? new JObject()).Properties())
            {
                values[property.Name] = VariablesState.FromJson(property.Value, story.listDefinitions, "saved variable '" + property.Name + "'");
            }
            story.variablesState.values = values;
            visits = ((JObject)obj["visits"] ?? new JObject()).ToObject<Dictionary<string, int>>();
            path = savedPath;
            index = (int?)obj["index"] ?? 0;
            ended = (bool?)obj["ended"] ?? false;
            lines = new List<Line>();
            foreach (JToken line in (JArray)obj["lines"] ?? new JArray())
            {
                lines.Add(new Line { text = (string)line["text"], tags = ReadTags(line["tags"]) });
            }
            choices = new List<Choice>();
            foreach (JToken choice in (JArray)obj["choices"] ?? new JArray())
            {
                choices.Add(new Choice
                {
                    text = (string)choice["text"], tags = ReadTags(choice["tags"]), targetPath = (string)choice["to"],
                    sourcePath = (string)choice["source"], index = choices.Count
                });
            }
            story.currentTags = new List<string>();
        }

        internal static List<string> ReadTags(JToken tags)
        {
            return tags == null ? new List<string>() : tags.Values<string>().ToList();
        }
    }
}
