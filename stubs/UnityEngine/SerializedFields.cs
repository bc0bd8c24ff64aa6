// Part of the engine stand-in: the defaults that the engine's serialization gives a new component's fields.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// As the engine does for a component it creates, every serialized field left null gets its
    /// default: an empty string, an empty array or list, or a new instance of a [Serializable]
    /// class (whose own fields get the same, to a limited depth). References to engine objects
    /// stay null.
    /// </summary>
    internal static class SerializedFields
    {
        private const int MaxDepth = 7;

        internal static void ApplyDefaults(object target)
        {
            ApplyDefaults(target, 0);
        }

        internal static bool IsSerialized(FieldInfo field)
        {
            return !field.IsStatic && !field.IsInitOnly && !field.IsNotSerialized
                && (field.IsPublic || field.IsDefined(typeof(SerializeField), true));
        }

        private static void ApplyDefaults(object target, int depth)
        {
            for (Type t = target.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(field) && field.GetValue(target) == null)
                    {
                        object value = DefaultFor(field.FieldType, depth);
                        if (value != null)
                        {
                            field.SetValue(target, value);
                        }
                    }
                }
            }
        }

        private static object DefaultFor(Type type, int depth)
        {
            if (type == typeof(string))
            {
                return string.Empty;
            }
            if (type.IsArray && type.GetArrayRank() == 1)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (depth < MaxDepth && type.IsClass && !type.IsAbstract && type.IsSerializable
                && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                && type.GetConstructor(Type.EmptyTypes) != null)
            {
                object value = Activator.CreateInstance(type);
                ApplyDefaults(value, depth + 1);
                return value;
            }
            return null;
        }
    }
}
