// Stand-in runtime (not a Unity type): Instantiate's deep copy and Unity's rules for which fields are serialized.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    public static partial class Engine
    {
        static readonly Dictionary<Type, FieldInfo[]> serializedFields = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly stubs = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion rotation)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            // The game instantiates GameObjects and components only.
            GameObject source = original is Component oc ? oc.gameObject : (GameObject)original;
            List<Component> added = new List<Component>();
            GameObject root = CopyTree(source, map, added);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component c && !(c is Transform))
                    CopyFields(c, pair.Value, map, 0);

            Transform t = root.transform;
            if (parent != null)
            {
                t.parentTransform = parent;
                parent.children.Add(t);
            }
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation;
            }
            foreach (Component c in added)
                Added(c);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, List<Component> added)
        {
            GameObject go = new GameObject(source.name);
            go.tag = source.tag;
            go.activeFlag = source.activeFlag;
            map[source] = go;
            if (source.transform is RectTransform)
                go.transform.ReplaceWith(new RectTransform());
            go.transform.CopyFrom(source.transform);
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
                if (!(c is Transform))
                {
                    Component copy = (Component)Create(c.GetType());
                    go.Attach(copy);
                    if (c is Behaviour b)
                        ((Behaviour)copy).enabledFlag = b.enabledFlag;
                    map[c] = copy;
                    added.Add(copy);
                }
            foreach (Transform child in source.transform.children)
            {
                Transform ct = CopyTree(child.gameObject, map, added).transform;
                ct.parentTransform = go.transform;
                go.transform.children.Add(ct);
            }
            return go;
        }

        // What Unity puts for a null string, array, list or plain object it serializes: "", [] or an empty instance.
        internal static object Empty(Type type) => type == typeof(string) ? "" : type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Create(type);

        internal static object Create(Type type) => type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
            ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);

        static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(source.GetType()))
                f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null stays null in the copy, unlike Unity, whose serialize-and-deserialize copy
            // turns a serialized string, array, list or plain object field left null at runtime
            // into an empty one.
            if (value == null)
                return null;
            if (value is Object o)
                return map.TryGetValue(o, out Object copy) ? copy : o;
            if (value is UnityEventBase e)
                return e.CopyFresh(v => CopyValue(v, map, depth));
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType && type.Assembly == stubs)
                return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList list && IsList(type))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                    copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (depth > 10)
                return value;
            object plain = Create(type);
            CopyFields(value, plain, map, depth + 1);
            return plain;
        }

        // Fields that Instantiate copies: Unity-serialized ones; stub types have every non-[NonSerialized] field of a serializable type copied.
        static FieldInfo[] Fields(Type type)
        {
            if (serializedFields.TryGetValue(type, out FieldInfo[] result))
                return result;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool stub = t.Assembly == stubs;
                    if (Serializable(f.FieldType) && !f.IsDefined(typeof(NonSerializedAttribute), false)
                        && (stub || (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly))
                        list.Add(f);
                }
            return serializedFields[type] = list.ToArray();
        }

        static bool IsList(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);

        static bool Serializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
                return true;
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsAbstract || type.IsPointer)
                return false;
            Type element = type.IsArray ? type.GetElementType() : IsList(type) ? type.GetGenericArguments()[0] : null;
            if (element != null)
                return (!type.IsArray || type.GetArrayRank() == 1) && !element.IsArray && !IsList(element) && Serializable(element);
            if (type.Assembly == stubs)
                return true;
            return !type.Assembly.GetName().Name.StartsWith("System") && type.Assembly != typeof(object).Assembly && type.IsDefined(typeof(SerializableAttribute), false);
        }

        // As after Unity's deserialization: serialized strings, arrays, lists, events and plain objects of a game component are never null.
        internal static void FillSerializedDefaults(object target, int depth = 0)
        {
            if (target.GetType().Assembly == stubs || depth > 7)
                return;
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                Type type = f.FieldType;
                if (f.DeclaringType.Assembly == stubs || type.IsValueType || typeof(Object).IsAssignableFrom(type) || f.GetValue(target) != null)
                    continue;
                object value = Empty(type);
                f.SetValue(target, value);
                if (!(value is string || value is IEnumerable || value is UnityEventBase))
                    FillSerializedDefaults(value, depth + 1);
            }
        }
    }
}
