// Stand-in for the engine's Instantiate (headless player): copies an object tree and its components' fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Headless
{
    internal static class Cloner
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 12;

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        sealed class Context
        {
            // Engine objects of the source tree and their copies.
            public readonly Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            // Plain objects already copied (shared references stay shared in the copy).
            public readonly Dictionary<object, object> copied = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            public readonly List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
        }

        internal static UnityEngine.Object Instantiate(UnityEngine.Object original, bool placed, Vector3 position, Quaternion rotation)
        {
            if (!UnityEngine.Object.Alive(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject;
            Component sourceComponent = original as Component;
            if ((object)sourceComponent != null) source = sourceComponent.owner;
            if ((object)source == null)
            {
                UnityEngine.Object asset = original.CloneAsset();
                asset.name = original.name + "(Clone)";
                return asset;
            }

            Context ctx = new Context();
            GameObject root = CloneTree(source, null, ctx);
            foreach (KeyValuePair<Component, Component> pair in ctx.pairs)
                CopyFields(pair.Key, pair.Value, ctx);

            Transform rt = root.transformRef;
            Transform st = source.transformRef;
            rt.localPositionField = placed ? position : st.position;
            rt.localRotationField = placed ? rotation : st.rotation;
            rt.localScaleField = st.localScaleField;
            root.name = source.name + "(Clone)";

            EngineLoop.RefreshActive(root);
            return (object)sourceComponent != null ? (UnityEngine.Object)ctx.map[sourceComponent] : root;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Context ctx)
        {
            Transform st = source.transformRef;
            Transform t = (Transform)Activator.CreateInstance(st.GetType(), true);
            GameObject go = new GameObject(source.name, t);
            go.activeSelfField = source.activeSelfField;
            go.layer = source.layer;
            go.tag = source.tag;
            ctx.map[source] = go;
            ctx.map[st] = t;
            ctx.pairs.Add(new KeyValuePair<Component, Component>(st, t));
            t.localPositionField = st.localPositionField;
            t.localRotationField = st.localRotationField;
            t.localScaleField = st.localScaleField;
            if ((object)parent != null)
            {
                t.parentRef = parent;
                parent.children.Add(t);
            }
            foreach (Component c in source.components)
            {
                if ((object)c == (object)st || c.destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.owner = go;
                Behaviour b = c as Behaviour;
                if ((object)b != null) ((Behaviour)copy).enabledField = b.enabledField;
                go.components.Add(copy);
                EngineLoop.RegisterComponent(copy);
                ctx.map[c] = copy;
                ctx.pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in st.children)
            {
                if (!child.owner.destroyed) CloneTree(child.owner, t, ctx);
            }
            return go;
        }

        // The engine's own base classes keep their state in fields the cloner sets itself.
        static bool StopsCopy(Type t)
        {
            return t == null || t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component)
                || t == typeof(Transform) || t == typeof(UnityEngine.Object) || t == typeof(object);
        }

        static FieldInfo[] FieldsOf(Type type, bool engineObject)
        {
            lock (fieldCache)
            {
                FieldInfo[] cached;
                if (fieldCache.TryGetValue(type, out cached)) return cached;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; engineObject ? !StopsCopy(t) : t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    // Every instance field not marked NonSerialized is copied, including private
                    // and readonly ones. Unity's Instantiate copies only serialized fields, so a
                    // private field without SerializeField keeps its constructor value in Unity
                    // but is copied here.
                    if (f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                    list.Add(f);
                }
            }
            FieldInfo[] result = list.ToArray();
            lock (fieldCache)
            {
                fieldCache[type] = result;
            }
            return result;
        }

        static void CopyFields(Component source, Component target, Context ctx)
        {
            foreach (FieldInfo f in FieldsOf(source.GetType(), true))
            {
                object copy;
                if (TryCopy(f.GetValue(source), ctx, 0, out copy)) f.SetValue(target, copy);
            }
        }

        static bool IsSystemType(Type t)
        {
            return t.Assembly == typeof(object).Assembly || (t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal));
        }

        // A copy of a field value as the engine's serializer would make it. False: the type is not
        // serialized, so the copy keeps what its own constructor gave it.
        static bool TryCopy(object value, Context ctx, int depth, out object copy)
        {
            copy = value;
            if (value == null) return true;
            UnityEngine.Object engineObject = value as UnityEngine.Object;
            if ((object)engineObject != null)
            {
                object mapped;
                if (ctx.map.TryGetValue(engineObject, out mapped)) copy = mapped;
                return true;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal) return true;
            if (value is Delegate) return false;
            if (type.IsValueType)
            {
                if (IsSystemType(type) || type.Assembly == typeof(UnityEngine.Object).Assembly || depth >= MaxDepth) return true;
                object boxed = RuntimeHelpers.GetUninitializedObject(type);
                CopyInto(value, boxed, ctx, depth + 1);
                copy = boxed;
                return true;
            }
            if (depth >= MaxDepth) return true;
            object done;
            // Each source object is copied once per Instantiate call, so two fields that point to
            // the same plain object still share one copy. Unity's serializer writes plain
            // serializable classes inline, so in Unity each such field gets a separate copy.
            if (ctx.copied.TryGetValue(value, out done))
            {
                copy = done;
                return true;
            }
            Array array = value as Array;
            if (array != null)
            {
                // A multi-dimensional array is returned as is and assigned to the clone, so the
                // source and the clone share it. Unity does not serialize such arrays, so in Unity
                // the clone keeps the field's constructor value.
                if (array.Rank != 1) return true;
                Array a = Array.CreateInstance(type.GetElementType(), array.Length);
                ctx.copied[value] = a;
                for (int i = 0; i < array.Length; i++)
                {
                    object element = array.GetValue(i);
                    object c;
                    a.SetValue(TryCopy(element, ctx, depth + 1, out c) ? c : element, i);
                }
                copy = a;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList source = (IList)value;
                IList list = (IList)Activator.CreateInstance(type, source.Count);
                ctx.copied[value] = list;
                foreach (object element in source)
                {
                    object c;
                    list.Add(TryCopy(element, ctx, depth + 1, out c) ? c : element);
                }
                copy = list;
                return true;
            }
            if (IsSystemType(type)) return false;
            if ((type.Attributes & TypeAttributes.Serializable) == 0 && type.Assembly != typeof(UnityEngine.Object).Assembly) return false;
            object instance = RuntimeHelpers.GetUninitializedObject(type);
            ctx.copied[value] = instance;
            CopyInto(value, instance, ctx, depth + 1);
            copy = instance;
            return true;
        }

        static void CopyInto(object source, object target, Context ctx, int depth)
        {
            foreach (FieldInfo f in FieldsOf(source.GetType(), false))
            {
                object v = f.GetValue(source);
                object c;
                f.SetValue(target, TryCopy(v, ctx, depth, out c) ? c : v);
            }
        }
    }
}
