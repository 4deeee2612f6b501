// Stand-in for Unity's JsonUtility: public fields by name, absent keys keep defaults, nested
// [Serializable] classes, lists and arrays never null, strings never null, object and
// UnityEngine.Object fields skipped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return default;
            try
            {
                using JsonDocument doc = JsonDocument.Parse(json);
                // Any type is read here, including a top-level array or primitive. Unity's
                // FromJson rejects JSON that does not represent an object type.
                return (T)Read(typeof(T), doc.RootElement, 0);
            }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
        }

        static bool Skipped(Type t) => t == typeof(object) || typeof(Object).IsAssignableFrom(t);

        static object Read(Type t, JsonElement? e, int depth)
        {
            JsonElement? v = e?.ValueKind == JsonValueKind.Null ? null : e;
            if (t == typeof(string))
                return v == null ? string.Empty : v.Value.ValueKind == JsonValueKind.String ? v.Value.GetString() : v.Value.GetRawText();
            if (t == typeof(int)) return v?.ValueKind == JsonValueKind.Number ? (v.Value.TryGetInt32(out int i) ? i : (int)v.Value.GetDouble()) : 0;
            if (t == typeof(long)) return v?.ValueKind == JsonValueKind.Number ? (long)v.Value.GetDouble() : 0L;
            if (t == typeof(float)) return v?.ValueKind == JsonValueKind.Number ? (float)v.Value.GetDouble() : 0f;
            if (t == typeof(double)) return v?.ValueKind == JsonValueKind.Number ? v.Value.GetDouble() : 0d;
            if (t == typeof(bool)) return v?.ValueKind == JsonValueKind.True;
            if (t.IsEnum) return Enum.ToObject(t, v?.ValueKind == JsonValueKind.Number ? v.Value.GetInt32() : 0);
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type item = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
                if (v?.ValueKind == JsonValueKind.Array)
                    foreach (JsonElement x in v.Value.EnumerateArray()) list.Add(Read(item, x, depth + 1));
                if (!t.IsArray) return list;
                Array arr = Array.CreateInstance(item, list.Count);
                list.CopyTo(arr, 0);
                return arr;
            }
            object o = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
            // Only public fields are read, and nested classes need no [Serializable]. Unity also
            // fills non-public fields marked SerializeField, and it requires [Serializable] on
            // nested classes.
            foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (Skipped(f.FieldType) || depth > 10) continue;
                bool found = v?.ValueKind == JsonValueKind.Object && v.Value.TryGetProperty(f.Name, out JsonElement fe);
                if (found) f.SetValue(o, Read(f.FieldType, v.Value.GetProperty(f.Name), depth + 1));
                else if (f.GetValue(o) == null) f.SetValue(o, Read(f.FieldType, null, depth + 1));
            }
            return o;
        }
    }
}
