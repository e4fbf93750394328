// Stands in for the JsonFx.Json reader (namespace JsonFx.Json) and its Unity VectorConverter: a small
// mapper over System.Text.Json's JsonDocument. Public fields and properties are read (of a JsonOptIn
// class only those marked JsonMember), enums by name or number, arrays and nested objects; keys
// missing from the text keep the defaults.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

namespace JsonFx.Json
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class JsonOptInAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class JsonMemberAttribute : Attribute { }

    public abstract class JsonConverter
    {
        public abstract bool CanConvert(Type type);
        /// <summary>
        /// The converter gets the raw JsonElement here, whereas a JsonFx converter gets an object's
        /// members as a Dictionary&lt;string, object&gt; and also has a WriteJson for writing,
        /// which this stub lacks.
        /// </summary>
        public abstract object ReadJson(Type type, JsonElement value);
    }

    public class JsonReaderSettings
    {
        internal readonly List<JsonConverter> Converters = new List<JsonConverter>();
        public void AddTypeConverter(JsonConverter converter) { Converters.Add(converter); }
    }

    public class JsonReader
    {
        readonly string text;
        readonly JsonReaderSettings settings;

        public JsonReader(string text, JsonReaderSettings settings)
        {
            this.text = text;
            this.settings = settings ?? new JsonReaderSettings();
        }

        /// <summary>
        /// Only this generic form exists here, while JsonFx's reader also has Deserialize() and
        /// Deserialize(Type).
        /// </summary>
        public T Deserialize<T>()
        {
            using (JsonDocument doc = JsonDocument.Parse(text)) return (T)Read(typeof(T), doc.RootElement);
        }

        object Read(Type t, JsonElement e)
        {
            if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            foreach (JsonConverter c in settings.Converters)
                if (c.CanConvert(t)) return c.ReadJson(t, e);
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
            string scalar = e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t.IsEnum)
                return e.ValueKind == JsonValueKind.Number ? Enum.ToObject(t, e.GetInt64()) : Enum.Parse(t, scalar, true);
            if (t.IsPrimitive || t == typeof(decimal))
                return Convert.ChangeType(double.Parse(scalar, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
            if (t.IsArray)
            {
                Array a = Array.CreateInstance(t.GetElementType(), e.GetArrayLength());
                int i = 0;
                foreach (JsonElement item in e.EnumerateArray()) a.SetValue(Read(t.GetElementType(), item), i++);
                return a;
            }
            object obj = Activator.CreateInstance(t);
            bool optIn = t.IsDefined(typeof(JsonOptInAttribute), true);
            foreach (JsonProperty p in e.EnumerateObject())
            {
                FieldInfo f = t.GetField(p.Name, BindingFlags.Public | BindingFlags.Instance);
                if (f != null && optIn && !f.IsDefined(typeof(JsonMemberAttribute), true)) continue;
                if (f != null) { f.SetValue(obj, Read(f.FieldType, p.Value)); continue; }
                PropertyInfo pi = t.GetProperty(p.Name, BindingFlags.Public | BindingFlags.Instance);
                if (pi != null && optIn && !pi.IsDefined(typeof(JsonMemberAttribute), true)) continue;
                if (pi != null && pi.CanWrite) pi.SetValue(obj, Read(pi.PropertyType, p.Value));
            }
            return obj;
        }
    }
}

// Reads {"x":..,"y":..,"z":..} into a Vector3 or Vector2 (absent components are 0).
public class VectorConverter : JsonFx.Json.JsonConverter
{
    public override bool CanConvert(Type type) { return type == typeof(Vector3) || type == typeof(Vector2); }

    public override object ReadJson(Type type, JsonElement value)
    {
        float F(string k) { return value.TryGetProperty(k, out JsonElement v) ? (float)v.GetDouble() : 0f; }
        if (type == typeof(Vector2)) return new Vector2(F("x"), F("y"));
        return new Vector3(F("x"), F("y"), F("z"));
    }
}
