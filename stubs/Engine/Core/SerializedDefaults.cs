// Stand-in for the engine's serializer defaults (headless player): a new script's serialized fields of
// serializable types are never null, as after the engine deserializes a scene or adds a component.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Headless
{
    internal static class SerializedDefaults
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static void Fill(object target)
        {
            Fill(target, new List<Type>());
        }

        static void Fill(object target, List<Type> chain)
        {
            Type type = target.GetType();
            // Nesting stops once eight types are in the chain, while Unity's serializer goes down
            // to a depth of ten.
            if (chain.Contains(type) || chain.Count > 7) return;
            chain.Add(type);
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (f.GetValue(target) != null) continue;
                    object value = DefaultFor(f.FieldType, chain);
                    if (value != null) f.SetValue(target, value);
                }
            }
            chain.RemoveAt(chain.Count - 1);
        }

        static object DefaultFor(Type ft, List<Type> chain)
        {
            if (ft == typeof(string)) return string.Empty;
            if (ft.IsArray) return ft.GetArrayRank() == 1 && Serializable(ft.GetElementType()) ? Array.CreateInstance(ft.GetElementType(), 0) : null;
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                return Serializable(ft.GetGenericArguments()[0]) ? Activator.CreateInstance(ft) : null;
            if (ft == typeof(GUIStyle) || ft == typeof(RectOffset) || ft == typeof(AnimationCurve)) return Activator.CreateInstance(ft, true);
            if (!PlainSerializable(ft) || ft.GetConstructor(Fields, null, Type.EmptyTypes, null) == null) return null;
            if (chain.Contains(ft)) return null;
            object value = Activator.CreateInstance(ft, true);
            Fill(value, chain);
            return value;
        }

        static bool Serializable(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(UnityEngine.Object).IsAssignableFrom(t) || PlainSerializable(t)
                || t == typeof(GUIStyle) || t == typeof(RectOffset);
        }

        // A class of the game's own marked [Serializable]: the engine creates it in place.
        static bool PlainSerializable(Type t)
        {
            return t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(t)
                && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly && !typeof(IEnumerable).IsAssignableFrom(t);
        }
    }
}
