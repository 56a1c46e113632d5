// Stand-in for inkle's ink runtime (Ink.Runtime), written from the game's calls; not the real interpreter.
//
// Story reads the stand-in's own small JSON story format (not ink's compiled JSON). // comments are allowed.
//
// {
//   "lists":     { "codewords": ["elk", "graft"], "profession": ["warrior", "mage"] },
//   "variables": { "money": 10, "luck": 0.5, "name": "", "is_ironman": false,
//                  "profession": { "list": "profession", "items": ["warrior"] } },
//   "functions": {
//     "add_codeword":        { "params": ["c"], "steps": [ { "add": "codewords", "value": "$c" } ] },
//     "get_weapon_state":    [ { "return": "$weapon_state" } ],
//     "echo_location_label": { "params": ["loc"], "steps": [
//         { "return": "Yellowport", "if": ["loc", "==", "yellowport"] }, { "return": "$loc" } ] }
//   },
//   "start": [ { "divert": "intro" } ],
//   "knots": {
//     "intro": {
//       "steps": [ { "text": "Yellowport", "tags": ["Yellowport"] },
//                  { "call": "HasItem", "args": ["sword"], "to": "has_sword" },
//                  { "choice": "Fight", "to": "fight", "if": "has_sword" },
//                  { "choice": "Leave", "to": "intro.leave", "tags": ["map"] } ],
//       "stitches": { "leave": [ "You walk away.", { "divert": "END" } ] }
//     },
//     "fight": [ { "add": "money", "value": 5 }, "You win.", { "divert": "intro.leave" } ]
//   }
// }
//
// - "lists": LIST definitions, name -> item names in order. Each one also declares a variable of that name holding
//   an empty list (unless "variables" gives it a value).
// - "variables": the global variables: int, float (a number with a point), string, bool (kept as the int 1 or 0),
//   or a list value {"list": "listName", "items": ["item", "otherList.item"]}.
// - "knots": name -> an array of steps, or {"steps": [...], "stitches": {name: [steps]}}. Paths are "knot" and
//   "knot.stitch"; entering a knot with no steps of its own enters its first stitch. "start" holds the steps the
//   story begins with. When the steps of a knot or stitch run out the flow stops (it does not fall into the next).
// - Steps. Any step may have "if": a name (truthy), "!name" (falsy), or [name, op, value] with op one of
//   == != < > <= >= has hasnt (has/hasnt: a list holds an item). A name is a function parameter, else a variable,
//   else a knot/stitch path (its visit count). A value is a literal, "$name" (that parameter or variable) or a list value.
//     "text"                 or {"text": "text", "tags": ["a"]}     a line of text (Continue returns it + "\n")
//     {"set": "var", "value": v}                                   set a variable (or a function's parameter)
//     {"add": "var", "value": v}, {"remove": "var", "value": v}    numbers: add/subtract; lists: add/remove an item or a list
//     {"call": "fn", "args": [v, ...], "to": "var"}                call a bound external function or a story function;
//                                                                  "to" (optional) takes its return value; text a story
//                                                                  function outputs becomes lines of the story
//     {"divert": "path"}                                           go to a knot/stitch ("stitch" alone: one of the current
//                                                                  knot's), or "END"/"DONE" to stop the flow
//     {"choice": "text", "to": "path", "tags": [...]}              offer a choice; choices gather until the flow stops,
//                                                                  then they are currentChoices; the choice's text is not output
//     {"return": v}                                                (functions only) return v and stop
// - "functions": name -> an array of steps, or {"params": [names], "steps": [...]}; steps are text, set, add, remove,
//   call and return. EvaluateFunction returns the returned value, or else the text the function output, or null.
// - Visit counts: entering a knot counts it; entering a stitch counts the stitch, and its knot when coming from
//   another knot. Variable observers are told of every change of value, whoever makes it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ink.Runtime
{
    public class Story
    {
        public delegate void VariableObserver(string variableName, object newValue);

        internal class Section
        {
            public List<JToken> steps;
            public string firstStitch;
        }

        private class Function
        {
            public List<string> parameters;
            public List<JToken> steps;
        }

        private class Frame
        {
            public Dictionary<string, object> locals;
            public List<StoryState.Line> output;
            public bool returned;
            public object result;
        }

        private static readonly string[] Kinds = { "text", "set", "add", "remove", "call", "return", "divert", "choice" };
        private static readonly string[] Operators = { "==", "!=", "<", ">", "<=", ">=", "has", "hasnt" };

        internal Dictionary<string, List<string>> listDefinitions = new Dictionary<string, List<string>>();
        internal Dictionary<string, Section> sections = new Dictionary<string, Section>();
        private readonly Dictionary<string, Function> functions = new Dictionary<string, Function>();
        private readonly Dictionary<string, object> defaults = new Dictionary<string, object>();
        private readonly Dictionary<string, Func<object[], object>> externals = new Dictionary<string, Func<object[], object>>();
        private readonly Dictionary<string, List<VariableObserver>> observers = new Dictionary<string, List<VariableObserver>>();

        public VariablesState variablesState { get; private set; }
        public StoryState state { get; private set; }
        public List<string> currentTags { get; internal set; }

        public Story(string json)
        {
            JObject root;
            try
            {
                root = JObject.Parse(json);
            }
            catch (JsonException e)
            {
                throw new StoryException("The story is not valid JSON: " + e.Message);
            }
            foreach (JProperty list in Properties(root["lists"]))
            {
                listDefinitions[list.Name] = list.Value.Values<string>().ToList();
                defaults[list.Name] = new InkList(list.Name, this);
            }
            foreach (JProperty variable in Properties(root["variables"]))
            {
                defaults[variable.Name] = VariablesState.FromJson(variable.Value, listDefinitions, "variable '" + variable.Name + "'");
            }
            sections[""] = new Section { steps = Steps(root["start"], "start") };
            foreach (JProperty knot in Properties(root["knots"]))
            {
                if (knot.Name.Contains(".") || knot.Name == "END" || knot.Name == "DONE")
                {
                    throw new StoryException("Invalid knot name '" + knot.Name + "'");
                }
                JObject body = knot.Value as JObject;
                Section section = new Section { steps = Steps(body == null ? knot.Value : body["steps"], knot.Name) };
                sections[knot.Name] = section;
                foreach (JProperty stitch in Properties(body == null ? null : body["stitches"]))
                {
                    sections[knot.Name + "." + stitch.Name] = new Section { steps = Steps(stitch.Value, knot.Name + "." + stitch.Name) };
                    section.firstStitch = section.firstStitch ?? knot.Name + "." + stitch.Name;
                }
            }
            foreach (JProperty function in Properties(root["functions"]))
            {
                JObject body = function.Value as JObject;
                functions[function.Name] = new Function
                {
                    parameters = body == null || body["params"] == null ? new List<string>() : body["params"].Values<string>().ToList(),
                    steps = Steps(body == null ? function.Value : body["steps"], "function " + function.Name)
                };
            }
            foreach (KeyValuePair<string, Section> section in sections)
            {
                Check(section.Value.steps, section.Key, false);
            }
            foreach (KeyValuePair<string, Function> function in functions)
            {
                Check(function.Value.steps, "function " + function.Key, true);
            }
            variablesState = new VariablesState(this);
            variablesState.values = DefaultValues();
            state = new StoryState(this);
            currentTags = new List<string>();
        }

        // True while there is a line of text before the next choice point or the end.
        public bool canContinue
        {
            get
            {
                Advance();
                return state.lines.Count > 0;
            }
        }

        public List<Choice> currentChoices
        {
            get
            {
                Advance();
                return state.lines.Count > 0 ? new List<Choice>() : state.choices;
            }
        }

        public string Continue()
        {
            Advance();
            if (state.lines.Count == 0)
            {
                throw new StoryException("Can't continue: there is no more text (check canContinue first)");
            }
            StoryState.Line line = state.lines[0];
            state.lines.RemoveAt(0);
            currentTags = new List<string>(line.tags);
            // Like ink, run on to the next line, so the logic and choices after this line are done.
            Advance();
            return line.text + "\n";
        }

        public string ContinueMaximally()
        {
            StringBuilder text = new StringBuilder();
            while (canContinue)
            {
                text.Append(Continue());
            }
            return text.ToString();
        }

        public void ChooseChoiceIndex(int choiceIdx)
        {
            List<Choice> choices = currentChoices;
            if (choiceIdx < 0 || choiceIdx >= choices.Count)
            {
                throw new StoryException("Choice index " + choiceIdx + " is out of range (" + choices.Count + " choices)");
            }
            Choice choice = choices[choiceIdx];
            state.choices = new List<Choice>();
            state.ended = false;
            Divert(choice.targetPath);
        }

        // Jumps to "knot" or "knot.stitch", dropping pending text and choices. Knot arguments are not supported.
        public void ChoosePathString(string path, bool resetCallstack = true, params object[] arguments)
        {
            if (arguments != null && arguments.Length > 0)
            {
                throw new StoryException("ChoosePathString: knot arguments are not supported by this stand-in");
            }
            if (string.IsNullOrEmpty(path) || !sections.ContainsKey(path))
            {
                throw new StoryException("ChoosePathString: the story has no knot or stitch '" + path + "'");
            }
            state.lines.Clear();
            state.choices = new List<Choice>();
            currentTags = new List<string>();
            EnterPath(path);
        }

        // The tags of the first line at that path (logic steps before it are skipped), or null.
        public List<string> TagsForContentAtPath(string path)
        {
            Section section;
            if (path == null || !sections.TryGetValue(path, out section))
            {
                return null;
            }
            if (section.steps.Count == 0 && section.firstStitch != null)
            {
                section = sections[section.firstStitch];
            }
            foreach (JToken step in section.steps)
            {
                string kind = KindOf(step);
                if (kind == "text")
                {
                    List<string> tags = StoryState.ReadTags(step is JObject ? step["tags"] : null);
                    return tags.Count > 0 ? tags : null;
                }
                if (kind == "divert" || kind == "choice")
                {
                    break;
                }
            }
            return null;
        }

        // Runs a story function; gives its return value, else the text it output, else null.
        public object EvaluateFunction(string functionName, params object[] arguments)
        {
            Function function;
            if (!functions.TryGetValue(functionName, out function))
            {
                throw new StoryException("EvaluateFunction: the story has no function '" + functionName + "'");
            }
            List<StoryState.Line> output = new List<StoryState.Line>();
            object result = RunFunction(functionName, function, arguments ?? new object[0], output);
            if (result == null && output.Count > 0)
            {
                result = string.Join("\n", output.Select(line => line.text));
            }
            return result;
        }

        public void BindExternalFunction(string funcName, Func<object> func)
        {
            Bind(funcName, 0, args => func());
        }

        public void BindExternalFunction(string funcName, Action act)
        {
            Bind(funcName, 0, args =>
            {
                act();
                return null;
            });
        }

        public void BindExternalFunction<T>(string funcName, Func<T, object> func)
        {
            Bind(funcName, 1, args => func(Argument<T>(funcName, args[0])));
        }

        public void BindExternalFunction<T>(string funcName, Action<T> act)
        {
            Bind(funcName, 1, args =>
            {
                act(Argument<T>(funcName, args[0]));
                return null;
            });
        }

        public void ObserveVariable(string variableName, VariableObserver observer)
        {
            if (!variablesState.IsDeclared(variableName))
            {
                throw new StoryException("Cannot observe variable '" + variableName + "' because it wasn't declared in the story");
            }
            if (!observers.ContainsKey(variableName))
            {
                observers[variableName] = new List<VariableObserver>();
            }
            observers[variableName].Add(observer);
        }

        internal void NotifyObservers(string variableName, object newValue)
        {
            List<VariableObserver> list;
            if (observers.TryGetValue(variableName, out list))
            {
                foreach (VariableObserver observer in list.ToArray())
                {
                    observer(variableName, newValue);
                }
            }
        }

        internal Dictionary<string, object> DefaultValues()
        {
            return defaults.ToDictionary(pair => pair.Key, pair => pair.Value is InkList ? ((InkList)pair.Value).Copy() : pair.Value);
        }

        // Runs the flow's steps until a line of text is ready or the flow stops.
        private void Advance()
        {
            int guard = 0;
            while (state.lines.Count == 0 && !state.ended)
            {
                if (++guard > 100000)
                {
                    throw new StoryException("The story loops without text or choices at '" + state.path + "'");
                }
                List<JToken> steps = sections[state.path].steps;
                if (state.index >= steps.Count)
                {
                    state.ended = true;
                    break;
                }
                int stepIndex = state.index++;
                JToken step = steps[stepIndex];
                if (!Condition(step, null))
                {
                    continue;
                }
                switch (KindOf(step))
                {
                    case "divert":
                        Divert((string)step["divert"]);
                        break;
                    case "choice":
                        state.choices.Add(new Choice
                        {
                            text = (string)step["choice"], tags = StoryState.ReadTags(step["tags"]), targetPath = (string)step["to"],
                            sourcePath = state.path + ".c-" + stepIndex, index = state.choices.Count
                        });
                        break;
                    default:
                        Run(step, new Frame { output = state.lines });
                        break;
                }
            }
        }

        private void Divert(string target)
        {
            if (target == "END" || target == "DONE")
            {
                state.ended = true;
                return;
            }
            EnterPath(target);
        }

        private void EnterPath(string path)
        {
            Section section = sections[path];
            if (section.steps.Count == 0 && section.firstStitch != null)
            {
                path = section.firstStitch;
            }
            string knot = KnotOf(path);
            CountVisit(path);
            if (path != knot && knot != KnotOf(state.path))
            {
                CountVisit(knot);
            }
            state.path = path;
            state.index = 0;
            state.ended = false;
        }

        private void CountVisit(string path)
        {
            state.visits[path] = state.VisitCountAtPathString(path) + 1;
        }

        private void Run(JToken step, Frame frame)
        {
            switch (KindOf(step))
            {
                case "text":
                    JObject obj = step as JObject;
                    frame.output.Add(new StoryState.Line
                    {
                        text = obj == null ? (string)step : (string)obj["text"], tags = StoryState.ReadTags(obj == null ? null : obj["tags"])
                    });
                    break;
                case "set":
                    Assign((string)step["set"], Evaluate(step["value"], frame), frame);
                    break;
                case "add":
                    Change((string)step["add"], Evaluate(step["value"], frame), true, frame);
                    break;
                case "remove":
                    Change((string)step["remove"], Evaluate(step["value"], frame), false, frame);
                    break;
                case "call":
                    object[] args = step["args"] == null ? new object[0] : step["args"].Select(arg => Evaluate(arg, frame)).ToArray();
                    object result = Call((string)step["call"], args, frame.output);
                    if (step["to"] != null)
                    {
                        if (result == null)
                        {
                            throw new StoryException("Function '" + step["call"] + "' returned nothing to put in '" + step["to"] + "'");
                        }
                        Assign((string)step["to"], result, frame);
                    }
                    break;
                case "return":
                    frame.result = step["return"].Type == JTokenType.Null ? null : Evaluate(step["return"], frame);
                    frame.returned = true;
                    break;
            }
        }

        private object Call(string name, object[] args, List<StoryState.Line> output)
        {
            Func<object[], object> external;
            if (externals.TryGetValue(name, out external))
            {
                return external(args);
            }
            Function function;
            if (functions.TryGetValue(name, out function))
            {
                return RunFunction(name, function, args, output);
            }
            throw new StoryException("Function '" + name + "' is neither a story function nor bound with BindExternalFunction");
        }

        private object RunFunction(string name, Function function, object[] args, List<StoryState.Line> output)
        {
            if (args.Length != function.parameters.Count)
            {
                throw new StoryException("Function '" + name + "' takes " + function.parameters.Count + " argument(s), got " + args.Length);
            }
            Frame frame = new Frame { locals = new Dictionary<string, object>(), output = output };
            for (int i = 0; i < args.Length; i++)
            {
                frame.locals[function.parameters[i]] = VariablesState.Normalize(args[i], "argument '" + function.parameters[i] + "' of '" + name + "'");
            }
            foreach (JToken step in function.steps)
            {
                if (frame.returned)
                {
                    break;
                }
                if (Condition(step, frame))
                {
                    Run(step, frame);
                }
            }
            return frame.result;
        }

        private void Bind(string funcName, int arity, Func<object[], object> call)
        {
            externals[funcName] = args =>
            {
                if (args.Length != arity)
                {
                    throw new StoryException("External function '" + funcName + "' takes " + arity + " argument(s), got " + args.Length);
                }
                object result = call(args);
                return result == null ? null : VariablesState.Normalize(result, "the result of external function '" + funcName + "'");
            };
        }

        private static T Argument<T>(string funcName, object value)
        {
            if (value is T)
            {
                return (T)value;
            }
            if (typeof(T) == typeof(string))
            {
                return (T)(object)Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (typeof(T) == typeof(bool))
            {
                return (T)(object)VariablesState.IsTruthy(value);
            }
            if ((value is int || value is float) && (typeof(T) == typeof(int) || typeof(T) == typeof(float)))
            {
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            throw new StoryException("External function '" + funcName + "' can't take " + value + " as a " + typeof(T).Name);
        }

        private void Assign(string name, object value, Frame frame)
        {
            if (frame.locals != null && frame.locals.ContainsKey(name))
            {
                frame.locals[name] = VariablesState.Normalize(value, "parameter '" + name + "'");
                return;
            }
            variablesState.Set(name, value);
        }

        private void Change(string name, object value, bool add, Frame frame)
        {
            object current = Lookup(name, frame);
            InkList list = current as InkList;
            if (list != null)
            {
                InkList result = list.Copy();
                InkList other = value as InkList;
                if (other != null)
                {
                    foreach (KeyValuePair<InkListItem, int> pair in other)
                    {
                        if (add)
                        {
                            result[pair.Key] = pair.Value;
                            if (!result.origins.Contains(pair.Key.originName))
                            {
                                result.origins.Add(pair.Key.originName);
                            }
                        }
                        else
                        {
                            result.Remove(pair.Key);
                        }
                    }
                }
                else if (add)
                {
                    result.AddItem(Convert.ToString(value, CultureInfo.InvariantCulture));
                }
                else
                {
                    InkListItem item;
                    int itemValue;
                    if (!result.FindItem(Convert.ToString(value, CultureInfo.InvariantCulture), out item, out itemValue))
                    {
                        throw new StoryException("Cannot remove '" + value + "' from '" + name + "': it is not in LIST " + string.Join(", ", result.origins));
                    }
                    result.Remove(item);
                }
                Assign(name, result, frame);
            }
            else if ((current is int || current is float) && (value is int || value is float))
            {
                int sign = add ? 1 : -1;
                if (current is int && value is int)
                {
                    Assign(name, (int)current + sign * (int)value, frame);
                }
                else
                {
                    Assign(name, Convert.ToSingle(current) + sign * Convert.ToSingle(value), frame);
                }
            }
            else
            {
                throw new StoryException("Cannot " + (add ? "add " : "remove ") + value + (add ? " to '" : " from '") + name + "' (" + current + ")");
            }
        }

        // A literal, "$name" (a parameter or variable) or a list value.
        private object Evaluate(JToken token, Frame frame)
        {
            if (token == null)
            {
                throw new StoryException("A step lacks its \"value\"");
            }
            if (token.Type == JTokenType.String && ((string)token).StartsWith("$"))
            {
                return Lookup(((string)token).Substring(1), frame);
            }
            return VariablesState.FromJson(token, listDefinitions, "a step");
        }

        // A function parameter, a variable, or a knot/stitch path (its visit count).
        private object Lookup(string name, Frame frame)
        {
            name = name.TrimStart('$');
            if (frame != null && frame.locals != null && frame.locals.ContainsKey(name))
            {
                return frame.locals[name];
            }
            if (variablesState.IsDeclared(name))
            {
                return variablesState[name];
            }
            if (name != "" && sections.ContainsKey(name))
            {
                return state.VisitCountAtPathString(name);
            }
            throw new StoryException("Unknown variable, parameter or knot '" + name + "'");
        }

        private bool Condition(JToken step, Frame frame)
        {
            JToken condition = step is JObject ? step["if"] : null;
            if (condition == null)
            {
                return true;
            }
            if (condition.Type == JTokenType.String)
            {
                string name = (string)condition;
                bool negated = name.StartsWith("!");
                return VariablesState.IsTruthy(Lookup(negated ? name.Substring(1) : name, frame)) != negated;
            }
            object left = Lookup((string)condition[0], frame);
            object right = Evaluate(condition[2], frame);
            string op = (string)condition[1];
            switch (op)
            {
                case "has":
                case "hasnt":
                    InkList list = left as InkList;
                    if (list == null)
                    {
                        throw new StoryException("'" + condition[0] + "' is not a list, so it can't be tested with " + op);
                    }
                    InkList items = right as InkList;
                    bool has = items != null ? items.Keys.All(list.ContainsKey) : list.ContainsItemNamed(Convert.ToString(right, CultureInfo.InvariantCulture).Split('.').Last());
                    return has == (op == "has");
                case "==":
                    return AreSame(left, right);
                case "!=":
                    return !AreSame(left, right);
            }
            int order;
            if ((left is int || left is float) && (right is int || right is float))
            {
                order = Convert.ToDouble(left).CompareTo(Convert.ToDouble(right));
            }
            else if (left is string && right is string)
            {
                order = string.CompareOrdinal((string)left, (string)right);
            }
            else
            {
                throw new StoryException("Cannot compare " + left + " " + op + " " + right);
            }
            return op == "<" ? order < 0 : op == ">" ? order > 0 : op == "<=" ? order <= 0 : order >= 0;
        }

        private static bool AreSame(object left, object right)
        {
            if ((left is int || left is float) && (right is int || right is float))
            {
                return Convert.ToDouble(left) == Convert.ToDouble(right);
            }
            if (left is InkList && right is string)
            {
                return ((InkList)left).Count == 1 && ((InkList)left).ContainsItemNamed((string)right);
            }
            return VariablesState.AreEqual(left, right);
        }

        // Checks the steps when the story is read, and turns relative divert/choice targets into full paths.
        private void Check(List<JToken> steps, string where, bool inFunction)
        {
            foreach (JToken step in steps)
            {
                string kind = KindOf(step);
                if (inFunction && (kind == "divert" || kind == "choice"))
                {
                    throw new StoryException("A " + kind + " can't be in " + where + ": " + step.ToString(Formatting.None));
                }
                if (!inFunction && kind == "return")
                {
                    throw new StoryException("A return is only for functions (in " + where + ")");
                }
                JToken condition = step is JObject ? step["if"] : null;
                if (condition != null && condition.Type != JTokenType.String
                    && !(condition is JArray && condition.Count() == 3 && Operators.Contains((string)condition[1])))
                {
                    throw new StoryException("Bad \"if\" in " + where + ": " + condition.ToString(Formatting.None));
                }
                if (kind == "divert")
                {
                    step["divert"] = Resolve((string)step["divert"], where);
                }
                if (kind == "choice")
                {
                    step["to"] = Resolve((string)step["to"], where);
                }
            }
        }

        private string Resolve(string target, string from)
        {
            if (target == "END" || target == "DONE" || (!string.IsNullOrEmpty(target) && sections.ContainsKey(target)))
            {
                return target;
            }
            string inKnot = KnotOf(from) + "." + target;
            if (KnotOf(from) != "" && sections.ContainsKey(inKnot))
            {
                return inKnot;
            }
            throw new StoryException("Divert target '" + target + "' (in " + (from == "" ? "start" : from) + ") is not a knot or stitch");
        }

        private static string KnotOf(string path)
        {
            int dot = path.IndexOf('.');
            return dot < 0 ? path : path.Substring(0, dot);
        }

        internal static string KindOf(JToken step)
        {
            if (step.Type == JTokenType.String)
            {
                return "text";
            }
            JObject obj = step as JObject;
            if (obj != null)
            {
                string[] found = Kinds.Where(obj.ContainsKey).ToArray();
                if (found.Length == 1)
                {
                    return found[0];
                }
            }
            throw new StoryException("Not a step (a text string, or an object with one of " + string.Join(", ", Kinds) + "): " + step.ToString(Formatting.None));
        }

        private static IEnumerable<JProperty> Properties(JToken token)
        {
            return token is JObject ? ((JObject)token).Properties() : Enumerable.Empty<JProperty>();
        }

        private static List<JToken> Steps(JToken token, string where)
        {
            if (token == null)
            {
                return new List<JToken>();
            }
            if (!(token is JArray))
            {
                throw new StoryException("The steps of " + where + " must be an array");
            }
            return token.ToList();
        }
    }
}
