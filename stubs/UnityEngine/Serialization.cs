// Stand-in for the Unity engine's serialization: which fields Unity keeps (public or
// [SerializeField], not [NonSerialized], of a serializable type), used by Instantiate to copy
// components and by JsonUtility and Resources to read and write data. Unity is not on this machine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Serialization
    {
        private static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

        public static void ClearPlaceholders()
        {
            placeholders.Clear();
        }

        private static bool IsEngineType(Type type)
        {
            return type.Assembly == typeof(Object).Assembly;
        }

        private static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
                return true;
            if (type.IsArray)
                return type.GetArrayRank() == 1 && !type.GetElementType().IsArray && IsSerializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializable(type.GetGenericArguments()[0]);
            return !typeof(Delegate).IsAssignableFrom(type) && !type.IsInterface && !type.IsAbstract && !IsSystemType(type)
                   && (type.IsSerializable || IsEngineType(type) && type.IsValueType);
        }

        private static bool IsSystemType(Type type)
        {
            return type.Assembly == typeof(object).Assembly;
        }

        // The fields Unity keeps for a type; the engine's own types keep all their fields but the
        // [NonSerialized] ones.
        public static FieldInfo[] Fields(Type type)
        {
            if (cache.TryGetValue(type, out FieldInfo[] fields))
                return fields;
            List<FieldInfo> found = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly && !IsEngineType(t))
                        continue;
                    if (IsEngineType(t) ? !f.Name.Contains("<") : (f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializable(f.FieldType))
                        found.Add(f);
                }
            }
            fields = found.ToArray();
            cache[type] = fields;
            return fields;
        }

        // A copy of a serialized value; references to objects of the copied tree point at their copies.
        public static object Copy(object value, Dictionary<Object, Object> map)
        {
            // A null stays null here, but Unity's serializer has no null for fields of custom
            // serializable classes and gives them a fresh instance when an object is copied.
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
                return value;
            if (value is Object o)
                return map.TryGetValue(o, out Object copy) ? copy : o;
            if (value is Array array)
            {
                Array result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    result.SetValue(Copy(array.GetValue(i), map), i);
                return result;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList result = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    result.Add(Copy(item, map));
                return result;
            }
            if (IsSystemType(value.GetType()) || !value.GetType().IsSerializable && !IsEngineType(value.GetType()))
                return value;
            // Clones by the value's runtime type, so a derived class keeps its own fields; without
            // SerializeReference, Unity keeps such a field as its declared type and drops the
            // rest.
            object clone = value.GetType().IsValueType ? value : Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, clone, map);
            return clone;
        }

        public static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
                f.SetValue(to, Copy(f.GetValue(from), map));
        }

        public static void Fill(object obj, JsonElement json)
        {
            foreach (FieldInfo f in Fields(obj.GetType()))
                if (json.TryGetProperty(f.Name, out JsonElement value))
                    f.SetValue(obj, Read(value, f.FieldType));
        }

        private static object Read(JsonElement json, Type type)
        {
            if (json.ValueKind == JsonValueKind.Null)
                return null;
            if (type.IsEnum)
                return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString()) : Enum.ToObject(type, json.GetInt32());
            if (type == typeof(string))
                return json.GetString();
            if (type == typeof(bool))
                return json.ValueKind == JsonValueKind.True || json.ValueKind == JsonValueKind.Number && json.GetInt32() != 0;
            if (type.IsPrimitive)
                return Convert.ChangeType(json.GetDouble(), type);
            if (typeof(Object).IsAssignableFrom(type))
                return Placeholder(type, json.GetString());
            if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (JsonElement item in json.EnumerateArray())
                    items.Add(Read(item, element));
                if (!type.IsArray)
                    return items;
                Array array = Array.CreateInstance(element, items.Count);
                items.CopyTo(array, 0);
                return array;
            }
            object result = Activator.CreateInstance(type, true);
            Fill(result, json);
            return result;
        }

        // A Sprite, Material or clip named in data is a blank placeholder with that name.
        private static Object Placeholder(Type type, string name)
        {
            if (name == null)
                return null;
            string key = type.Name + "/" + name;
            if (!placeholders.TryGetValue(key, out Object asset))
            {
                asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                placeholders[key] = asset;
            }
            return asset;
        }

        public static object ToPlain(object value, Type type)
        {
            // An engine object becomes null in the written data, unlike Unity's JsonUtility, which
            // writes an instanceID for it.
            if (value == null || value is Object)
                return null;
            if (value is string || type.IsPrimitive)
                return value;
            if (type.IsEnum)
                return Convert.ToInt32(value);
            if (value is IList list)
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                List<object> items = new List<object>();
                foreach (object item in list)
                    items.Add(ToPlain(item, element));
                return items;
            }
            Dictionary<string, object> fields = new Dictionary<string, object>();
            foreach (FieldInfo f in Fields(value.GetType()))
                fields[f.Name] = ToPlain(f.GetValue(value), f.FieldType);
            return fields;
        }
    }
}
