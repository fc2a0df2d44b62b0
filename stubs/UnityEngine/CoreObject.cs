// Stand-in for UnityEngine's Object, GameObject, Component, Behaviour and MonoBehaviour (not Unity's code).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        string objectName;
        internal bool destroyed;

        public string name
        {
            get { return this is Component c ? c.gameObject.objectName : objectName; }
            set { if (this is Component c) c.gameObject.objectName = value; else objectName = value; }
        }

        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj, float t = 0f) => Engine.QueueDestroy(obj, t);
        public static void DontDestroyOnLoad(Object target) => Engine.KeepOnLoad(target);

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, null, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent, null, default);
        // The game passes worldPositionStays false only, which is what the two-argument form does.
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)Engine.Clone(original, parent, null, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Engine.Clone(original, null, position, rotation);

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
            => new List<T>(Engine.FindAll<T>(includeInactive)).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true, prefabRoot, keepOnLoad;

        public Transform transform { get; internal set; }
        /// <summary>
        /// Any string is accepted as a tag in this stub; Unity throws for a tag that is not
        /// defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.Register(this);
        }

        public bool activeSelf => activeFlag;
        public bool activeInHierarchy => activeFlag && (transform.parentTransform == null || transform.parentTransform.gameObject.activeInHierarchy);
        internal bool IsPrefab => transform.root.gameObject.prefabRoot;

        public void SetActive(bool value)
        {
            if (activeFlag == value)
                return;
            bool was = activeInHierarchy;
            activeFlag = value;
            if (was != activeInHierarchy)
                Engine.ActivationChanged(this, !was);
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            c.info = Engine.Info(c.GetType());
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform) && !(transform is RectTransform))
                return transform.ReplaceWith(new RectTransform());
            // Only m_Type0 of each RequireComponent is added; Unity also adds m_Type1 and m_Type2.
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(require.m_Type0) == null)
                    AddComponent(require.m_Type0);
            // There is no DisallowMultipleComponent check, so a second copy is always added; Unity
            // logs an error and returns null.
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            Engine.FillSerializedDefaults(c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T found)
                    return found;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            Collect(list, true, true);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(list, includeInactive, false, true);
            return list.Count > 0 ? list[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(list, includeInactive, false);
            return list.ToArray();
        }

        bool Collect<T>(List<T> list, bool includeInactive, bool selfOnly, bool firstOnly = false)
        {
            if (!includeInactive && !activeInHierarchy)
                return false;
            foreach (Component c in components)
                if (c is T found)
                {
                    list.Add(found);
                    if (firstOnly)
                        return true;
                }
            if (!selfOnly)
                foreach (Transform child in transform.children)
                    if (child.gameObject.Collect(list, includeInactive, false, firstOnly) && firstOnly)
                        return true;
            return false;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        internal Engine.TypeInfo info;
        internal Action[] calls;
        internal bool awoken, enableCalled, started;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public string tag { get => owner.tag; set => owner.tag = value; }


        public T GetComponent<T>() => owner.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);

        internal virtual bool IsEnabled => true;
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value)
                    return;
                enabledFlag = value;
                if (awoken && owner.activeInHierarchy)
                {
                    if (value)
                        Engine.Enable(this);
                    else
                        Engine.Disable(this);
                }
            }
        }
        public bool isActiveAndEnabled => enabledFlag && owner.activeInHierarchy;
        internal override bool IsEnabled => enabledFlag;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartRoutine(this, routine);
        }
        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.Stop();
        }
    }
}
