// Stand-in for the game engine (Unity): its object model (Object, GameObject, Component,
// Transform, RectTransform, Behaviour, MonoBehaviour) and the inspector attributes. The frame loop
// that sends the messages is in UnityEngine.Player.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ColorUsageAttribute : Attribute
    {
        public ColorUsageAttribute(bool showAlpha, bool hdr)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute
    {
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public class Object
    {
        internal bool destroyed;
        private string objectName = "";

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // Unity can instantiate any Object, a Material for one. Here anything that is neither
            // a GameObject nor a Component fails this cast and throws.
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject clone = Player.Clone(source, parent);
            if (original is GameObject)
            {
                return clone as T;
            }
            int index = source.components.IndexOf((Component)(Object)original);
            return clone.components[index] as T;
        }

        public static void Destroy(Object obj, float t = 0f) => Player.DestroyLater(obj, t);

        public static void DestroyImmediate(Object obj) => Player.DestroyNow(obj);

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Component c in Player.Components())
            {
                if (c is T t && c.gameObject.activeInHierarchy && !c.gameObject.IsAsset)
                {
                    return t;
                }
            }
            return null;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go)
            {
                // Unity only honours this for a root object or a component on one, and warns
                // otherwise. This stub instead marks the whole root persistent.
                go.transform.root.gameObject.persistent = true;
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool persistent;
        internal bool assetRoot;
        private bool active = true;

        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            Player.Register(this);
            AddComponent<Transform>();
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal bool IsAsset
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    if (t.gameObject.assetRoot)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            ChangeActivation(() => active = value);
        }

        /// <summary>
        /// Runs a change of active flag or parent, then sends the messages of each object in the
        /// subtree whose activeInHierarchy it turned.
        /// </summary>
        internal void ChangeActivation(Action change)
        {
            List<GameObject> subtree = Subtree().ToList();
            List<bool> before = subtree.Select(g => g.activeInHierarchy).ToList();
            change();
            for (int i = 0; i < subtree.Count; i++)
            {
                if (before[i] != subtree[i].activeInHierarchy)
                {
                    Player.ActivationChanged(subtree[i], !before[i]);
                }
            }
        }

        internal IEnumerable<GameObject> Subtree()
        {
            yield return this;
            foreach (Transform child in transform.children.ToList())
            {
                foreach (GameObject g in child.gameObject.Subtree())
                {
                    yield return g;
                }
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && components.Count > 0)
            {
                return transform is RectTransform rect ? rect : ((Transform)components[0]).MakeRect();
            }
            if (components.Count > 0 && (type.Namespace == "UnityEngine.UI" || type == typeof(Canvas)) && !(transform is RectTransform))
            {
                transform.MakeRect();
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            Player.InitSerialized(c, 0);
            components.Add(c);
            (c as BoxCollider)?.Fit();
            Player.Created(c);
            return c;
        }

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T GetComponentInChildren<T>(bool includeInactive = false) where T : class
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class
        {
            return Subtree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        public T GetComponentInParent<T>() where T : class
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                // Unity's overload without includeInactive skips inactive objects. This walk
                // returns a match on an inactive parent too.
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public T GetComponent<T>() where T : class => owner.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) where T : class => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() where T : class => owner.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                Player.EnabledChanged(this);
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 m_LocalPosition;
        private Quaternion m_LocalRotation = Quaternion.identity;
        private Vector3 m_LocalScale = Vector3.one;

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? m_LocalPosition : parentTransform.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? m_LocalRotation : parentTransform.rotation * m_LocalRotation; }
            set { m_LocalRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale => parentTransform == null ? m_LocalScale : Vector3.Scale(parentTransform.lossyScale, m_LocalScale);

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 p = position;
            Quaternion r = rotation;
            Vector3 s = lossyScale;
            gameObject.ChangeActivation(() =>
            {
                parentTransform?.children.Remove(this);
                parentTransform = newParent;
                newParent?.children.Add(this);
                if (worldPositionStays)
                {
                    position = p;
                    rotation = r;
                    Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                    m_LocalScale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
                }
            });
        }

        private static float Div(float a, float b) => Math.Abs(b) < 1e-12f ? a : a / b;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            m_LocalRotation = m_LocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        internal RectTransform MakeRect()
        {
            RectTransform rect = new RectTransform();
            rect.owner = owner;
            rect.CopyPose(this);
            rect.parentTransform = parentTransform;
            if (parentTransform != null)
            {
                parentTransform.children[parentTransform.children.IndexOf(this)] = rect;
            }
            foreach (Transform child in children)
            {
                child.parentTransform = rect;
                rect.children.Add(child);
            }
            owner.components[0] = rect;
            Player.Replaced(this, rect);
            return rect;
        }

        internal virtual void CopyPose(Transform source)
        {
            m_LocalPosition = source.m_LocalPosition;
            m_LocalRotation = source.m_LocalRotation;
            m_LocalScale = source.m_LocalScale;
        }
    }

    /// <summary>
    /// The pivot is the centre of the rectangle.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchorMax = new Vector2(1f, 1f);
        public Vector2 anchoredPosition;

        public void GetWorldCorners(Vector3[] corners)
        {
            float w = sizeDelta.x / 2f;
            float h = sizeDelta.y / 2f;
            corners[0] = TransformPoint(new Vector3(-w, -h, 0f));
            corners[1] = TransformPoint(new Vector3(-w, h, 0f));
            corners[2] = TransformPoint(new Vector3(w, h, 0f));
            corners[3] = TransformPoint(new Vector3(w, -h, 0f));
        }

        internal override void CopyPose(Transform source)
        {
            base.CopyPose(source);
            if (source is RectTransform rect)
            {
                sizeDelta = rect.sizeDelta;
                anchorMax = rect.anchorMax;
                anchoredPosition = rect.anchoredPosition;
            }
        }
    }

    public class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// There is no real clock here: it waits in game time, like WaitForSeconds.
    /// </summary>
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            Player.Step(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine) => Player.StopCoroutines(c => c == routine);

        public void StopCoroutine(IEnumerator routine) => Player.StopCoroutines(c => c.routine == routine);

        public void StopAllCoroutines() => Player.StopCoroutines(c => c.owner == this);
    }

    /// <summary>
    /// Finds the engine's messages by name on each script, as the engine does.
    /// </summary>
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string message)
        {
            if (!cache.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
                {
                    // Only a method taking no parameters is found. Unity also calls messages that
                    // take an argument, such as the collision ones, and those are never sent here.
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                cache[(type, message)] = method;
            }
            return method;
        }

        internal static void Send(Component c, string message)
        {
            MethodInfo method = Find(c.GetType(), message);
            if (method == null)
            {
                return;
            }
            try
            {
                object result = method.Invoke(c, null);
                // Any message returning an IEnumerator is started as a coroutine here. Unity
                // allows that only for some messages, such as Start, and refuses it for Update.
                if (result is IEnumerator routine && c is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException, c);
            }
        }
    }
}
