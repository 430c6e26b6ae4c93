// Stand-in for the FullSerializer library: hands the JSON work to Newtonsoft.Json.
// A value held as object keeps its type: objects get "$type" (TypeNameHandling.Auto), value types
// but bool (int, float, enums) are written {"$type":..., "$value":...}.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace FullSerializer
{
    public class fsData
    {
        public JToken Token;
        public fsData(JToken token) { Token = token; }
    }

    public struct fsResult { public bool Succeeded; }

    public class fsSerializer
    {
        static readonly ObjectResolver Resolver = new ObjectResolver();
        readonly JsonSerializer m_Json = JsonSerializer.Create(new JsonSerializerSettings {
            TypeNameHandling = TypeNameHandling.Auto, ContractResolver = Resolver });

        /// <summary>
        /// In this stub, TrySerialize and TryDeserialize always report success, whereas
        /// FullSerializer can return a failed fsResult. A Json.NET error here throws out of the
        /// call instead.
        /// </summary>
        public fsResult TrySerialize<T>(T instance, out fsData data)
        {
            var writer = new JTokenWriter();
            m_Json.Serialize(writer, instance, typeof(T));
            data = new fsData(writer.Token);
            return new fsResult { Succeeded = true };
        }

        // An existing dictionary is filled in place: entries are added or replaced, others kept.
        public fsResult TryDeserialize<T>(fsData data, ref T instance)
        {
            JsonReader reader = data.Token.CreateReader();
            if (instance != null && !typeof(T).IsValueType && data.Token is JContainer)
                m_Json.Populate(reader, instance);
            else
                instance = (T)m_Json.Deserialize(reader, typeof(T));
            return new fsResult { Succeeded = true };
        }
    }

    // Puts ObjectConverter on the items and values whose declared type is object.
    class ObjectResolver : DefaultContractResolver
    {
        static readonly ObjectConverter Converter = new ObjectConverter();

        protected override JsonContract CreateContract(Type objectType)
        {
            JsonContract c = base.CreateContract(objectType);
            var d = c as JsonDictionaryContract; var a = c as JsonArrayContract;
            if ((d != null && d.DictionaryValueType == typeof(object)) || (a != null && a.CollectionItemType == typeof(object)))
                ((JsonContainerContract)c).ItemConverter = Converter;
            return c;
        }
    }

    class ObjectConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) { return objectType == typeof(object); }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            Type t = value.GetType();
            if (!t.IsValueType || t == typeof(bool)) { serializer.Serialize(writer, value, typeof(object)); return; }
            writer.WriteStartObject();
            writer.WritePropertyName("$type");
            writer.WriteValue(t.FullName + ", " + t.Assembly.GetName().Name);
            writer.WritePropertyName("$value");
            serializer.Serialize(writer, value, t);
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existing, JsonSerializer serializer)
        {
            JToken token = JToken.Load(reader);
            JObject o = token as JObject;
            if (o != null && o.Count == 2 && o["$type"] != null && o["$value"] != null)
                return o["$value"].ToObject(Type.GetType((string)o["$type"], true), serializer);
            return serializer.Deserialize(token.CreateReader(), typeof(object));
        }
    }

    public static class fsJsonParser
    {
        public static fsData Parse(string json)
        {
            return new fsData(JToken.ReadFrom(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None }));
        }
    }

    public static class fsJsonPrinter
    {
        public static void CompressedJson(fsData data, TextWriter writer)
        {
            var json = new JsonTextWriter(writer); // compact by default; the caller closes the writer
            data.Token.WriteTo(json);
            json.Flush();
        }
    }
}
