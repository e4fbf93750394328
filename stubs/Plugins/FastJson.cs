// Stands in for the fastJSON library (namespace fastJSON), handing on to System.Text.Json with fields
// and properties; types registered with RegisterCustomType go through their delegates as JSON strings.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace fastJSON
{
    public delegate string Serialize(object data);
    public delegate object Deserialize(string data);

    public class JSON
    {
        public static readonly JSON Instance = new JSON();
        readonly Dictionary<Type, (Serialize s, Deserialize d)> custom = new Dictionary<Type, (Serialize, Deserialize)>();
        readonly JsonSerializerOptions options;

        JSON()
        {
            options = new JsonSerializerOptions
            {
                IncludeFields = true,
                PropertyNameCaseInsensitive = true,
                NumberHandling = JsonNumberHandling.AllowReadingFromString
            };
            options.Converters.Add(new CustomTypes(this));
        }

        public void RegisterCustomType(Type type, Serialize serializer, Deserialize deserializer)
        {
            custom[type] = (serializer, deserializer);
        }

        public T ToObject<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }

        public string ToJSON(object obj) { return JsonSerializer.Serialize(obj, obj == null ? typeof(object) : obj.GetType(), options); }

        class CustomTypes : JsonConverterFactory
        {
            readonly JSON json;
            public CustomTypes(JSON json) { this.json = json; }
            public override bool CanConvert(Type t) { return json.custom.ContainsKey(t); }
            public override JsonConverter CreateConverter(Type t, JsonSerializerOptions o)
            {
                return (JsonConverter)Activator.CreateInstance(typeof(Custom<>).MakeGenericType(t), json.custom[t]);
            }
        }

        class Custom<T> : JsonConverter<T>
        {
            readonly (Serialize s, Deserialize d) f;
            public Custom((Serialize, Deserialize) f) { this.f = f; }
            public override T Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o) { return (T)f.d(r.GetString()); }
            public override void Write(Utf8JsonWriter w, T value, JsonSerializerOptions o) { w.WriteStringValue(f.s(value)); }
        }
    }
}
