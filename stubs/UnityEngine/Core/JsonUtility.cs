// Stand-in for Unity's JsonUtility, handing on to Newtonsoft.Json with Unity's rules: public and [SerializeField]
// fields only (no properties, no dictionaries), nested types only when [Serializable], enums as numbers. A reference to
// an asset (UnityEngine.Object) is written as its Resources path, else {"instanceID": n}; data files may also give it
// inline, with "$type" naming a subclass (e.g. an ItemList's Weapon entries).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        internal static readonly Dictionary<Object, string> assetPaths = new Dictionary<Object, string>();

        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            Converters = { new ObjectReferenceConverter() },
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore
        };

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            JToken token = JToken.FromObject(obj, Serializer);
            return token.ToString(prettyPrint ? Formatting.Indented : Formatting.None);
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            object target = type == typeof(string) ? null : Activator.CreateInstance(type, true);
            if (target == null)
            {
                return JsonConvert.DeserializeObject(json, type, settings);
            }
            JsonConvert.PopulateObject(json, target, settings);
            return target;
        }

        private static JsonSerializer Serializer
        {
            get { return JsonSerializer.Create(settings); }
        }

        /// <summary>A ScriptableObject read from a data file of Resources/ (for Resources.Load).</summary>
        internal static Object LoadAsset(string json, Type type)
        {
            return ObjectReferenceConverter.Create(JObject.Parse(json), type, Serializer);
        }

        private sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return Cloner.SerializedFields(objectType).Where(f => IsSerializable(f.FieldType)).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }

            private static bool IsSerializable(Type type)
            {
                if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
                {
                    return true;
                }
                if (type.IsArray)
                {
                    // Arrays and lists may nest here, so a jagged array or a list of lists is read
                    // and written. Unity's serializer does not serialize nested containers.
                    return IsSerializable(type.GetElementType());
                }
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    return IsSerializable(type.GetGenericArguments()[0]);
                }
                return type.IsDefined(typeof(SerializableAttribute), false);
            }
        }

        private sealed class ObjectReferenceConverter : JsonConverter
        {
            private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

            public override bool CanConvert(Type objectType)
            {
                return typeof(Object).IsAssignableFrom(objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                Object o = (Object)value;
                if (!o)
                {
                    writer.WriteNull();
                }
                else if (assetPaths.TryGetValue(o, out string path))
                {
                    // A registered asset is written as its Resources path string, a form Unity's
                    // JsonUtility does not produce. Unity writes every non-null object reference
                    // as {"instanceID": n}.
                    writer.WriteValue(path);
                }
                else
                {
                    writer.WriteStartObject();
                    writer.WritePropertyName("instanceID");
                    writer.WriteValue(o.GetInstanceID());
                    writer.WriteEndObject();
                }
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                JToken token = JToken.Load(reader);
                if (token.Type == JTokenType.Null)
                {
                    return null;
                }
                // Here a string is loaded through Resources, and any object other than a lone
                // instanceID builds a new instance. Unity's JsonUtility restores object references
                // only by instance ID.
                if (token.Type == JTokenType.String)
                {
                    return Resources.Load((string)token, objectType);
                }
                JObject obj = (JObject)token;
                if (obj.TryGetValue("instanceID", out JToken id) && obj.Count == 1)
                {
                    return Engine.LiveObjects().SelectMany(go => go.components.Cast<Object>().Prepend(go))
                        .FirstOrDefault(x => x.GetInstanceID() == (int)id);
                }
                return Create(obj, objectType, serializer);
            }

            internal static Object Create(JObject obj, Type objectType, JsonSerializer serializer)
            {
                Type type = objectType;
                if (obj.TryGetValue("$type", out JToken typeName))
                {
                    type = FindType((string)typeName) ?? throw new JsonSerializationException("Unknown type " + typeName);
                }
                Object asset = typeof(ScriptableObject).IsAssignableFrom(type)
                    ? ScriptableObject.CreateInstance(type)
                    : (Object)Activator.CreateInstance(type, true);
                using (JsonReader fields = obj.CreateReader())
                {
                    serializer.Populate(fields, asset);
                }
                if (obj.TryGetValue("name", out JToken name))
                {
                    asset.name = (string)name;
                }
                return asset;
            }

            private static Type FindType(string name)
            {
                if (!types.TryGetValue(name, out Type type))
                {
                    type = AppDomain.CurrentDomain.GetAssemblies()
                        .SelectMany(a => a.GetTypes())
                        .FirstOrDefault(t => t.Name == name || t.FullName == name);
                    types[name] = type;
                }
                return type;
            }
        }
    }
}
