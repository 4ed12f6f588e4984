// Stand-in for UnityEngine.JsonUtility (Unity engine): Unity's serialization rules (public or [SerializeField] fields of serializable types) on Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return string.Empty;
            // Newtonsoft writes a primitive as a bare value and an array as a JSON array. Unity's
            // ToJson instead serializes only the public instance fields of what it is given, so
            // both come out as an empty object.
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default(T);
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            // Newtonsoft also reads a bare JSON array or value at the top level here. Unity's
            // FromJson accepts only a JSON object.
            return JsonConvert.DeserializeObject(json, type, Settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            JsonConvert.PopulateObject(json, objectToOverwrite, Settings);
        }

        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
        };

        sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                List<Type> chain = new List<Type>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
                foreach (Type t in chain)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if (!Cloner.NotSerialized(f) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType, true))
                            members.Add(f);
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                if (p.PropertyType == typeof(string)) p.ValueProvider = new NullAsEmpty(p.ValueProvider);
                else if (LenientNumber.IsIntegral(p.PropertyType)) p.Converter = LenientNumber.Instance;
                else if (p.PropertyType.IsArray || typeof(IList).IsAssignableFrom(p.PropertyType))
                {
                    p.ObjectCreationHandling = ObjectCreationHandling.Replace;
                    Type item = p.PropertyType.IsArray ? p.PropertyType.GetElementType() : p.PropertyType.GetGenericArguments()[0];
                    if (LenientNumber.IsIntegral(item)) p.ItemConverter = LenientNumber.Instance;
                }
                return p;
            }

            // Unity serializes primitives, enums, strings, Unity structs, [Serializable] classes/structs and arrays/lists of those.
            static bool Serializable(Type t, bool allowCollection)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
                if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
                if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && Serializable(t.GetElementType(), false);
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return allowCollection && Serializable(t.GetGenericArguments()[0], false);
                if (t.IsGenericType) return false;
                if (t.IsValueType && t.Namespace == "UnityEngine") return true;
                return t.IsDefined(typeof(SerializableAttribute), false);
            }
        }

        // Unity writes a null string as "".
        sealed class NullAsEmpty : IValueProvider
        {
            readonly IValueProvider m_Inner;
            public NullAsEmpty(IValueProvider inner) { m_Inner = inner; }
            public object GetValue(object target) { return m_Inner.GetValue(target) ?? string.Empty; }
            public void SetValue(object target, object value) { m_Inner.SetValue(target, value); }
        }

        // Whole-number fields also take numbers written as 3.0 (as Unity reads them).
        sealed class LenientNumber : JsonConverter
        {
            public static readonly LenientNumber Instance = new LenientNumber();
            public static bool IsIntegral(Type t)
            {
                return t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(byte) || t == typeof(uint) || t == typeof(ulong) || t == typeof(ushort) || t == typeof(sbyte);
            }
            public override bool CanConvert(Type objectType) { return IsIntegral(objectType); }
            public override bool CanWrite { get { return false; } }
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { throw new NotSupportedException(); }
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null) return Activator.CreateInstance(objectType);
                object v = reader.Value;
                if (v is string str) v = double.Parse(str, System.Globalization.CultureInfo.InvariantCulture);
                if (v is double d) v = Math.Round(d);
                return Convert.ChangeType(v, objectType, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }
}
