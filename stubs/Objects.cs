// Stand-in for Unity's engine: objects, game objects, components, transforms and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        static bool Missing(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => Missing(a) || Missing(b) ? Missing(a) && Missing(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Missing(o);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // Only a game object can be cloned in this stub: a component passed in fails the cast,
            // while Unity clones that component's game object and returns the matching component
            // of the copy.
            return (T)(Object)EngineLoop.Clone((GameObject)(Object)original, parent);
        }
        /// <summary>Takes effect at the end of the frame; a component goes alone, an object with its children.</summary>
        public static void Destroy(Object obj)
        {
            if (obj)
            {
                EngineLoop.pendingDestroys.Add(obj);
            }
        }
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            go.transform.root.gameObject.kept = true;
        }
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return EngineLoop.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>()
                .Where(c => !c.destroyed).ToArray();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        bool active = true;
        public Transform transform { get; private set; }
        internal readonly List<Component> components = new List<Component>();
        internal bool asset;
        internal bool kept;

        /// <summary>RectTransform among the types makes the transform a RectTransform.</summary>
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            asset = EngineLoop.buildingAsset;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
            EngineLoop.Register(this);
            foreach (Type t in types.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                AddComponent(t);
            }
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            // Turning an object off sends no OnDisable in this stub, unlike Unity; only a change
            // from inactive to active in the hierarchy calls EngineLoop.Wake.
            active = value;
            if (!was && activeInHierarchy)
            {
                EngineLoop.Wake(transform.Subtree().Select(t => t.gameObject));
            }
        }

        internal void SetActiveQuietly(bool value) => active = value;

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        internal Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (activeInHierarchy)
            {
                EngineLoop.Wake(new[] { this });
            }
            return c;
        }

        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();

        /// <summary>Active objects only, as in Unity.</summary>
        public static GameObject Find(string name) => EngineLoop.Live().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 position
        {
            // Only the parent's rotation and position are composed; there is no scale, unlike
            // Unity, where a parent's scale also moves and stretches the child.
            get => parent == null ? localPosition : parent.rotation * localPosition + parent.position;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }
        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        /// <summary>Setting it keeps the world position and rotation, as Unity does.</summary>
        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }
        internal void SetParent(Transform value, bool keepWorld)
        {
            Vector3 p = position;
            Quaternion r = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
            if (keepWorld)
            {
                position = p;
                rotation = r;
            }
        }
        internal Transform root => parent == null ? this : parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// A root object always reports 0 in this stub; Unity gives its index among the scene's
        /// root objects.
        /// </summary>
        public int GetSiblingIndex() => parent == null ? 0 : parent.children.IndexOf(this);
        /// <summary>
        /// Only direct children are searched, by exact name; Unity also accepts a path with slashes
        /// that walks down several levels.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
        internal IEnumerable<Transform> Subtree() => new[] { this }.Concat(children.ToList().SelectMany(c => c.Subtree()));
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                // Only a change from disabled to enabled sends a message; disabling sends no
                // OnDisable in this stub, unlike Unity.
                bool was = isEnabled;
                isEnabled = value;
                if (!was && value && this is MonoBehaviour m && m.awoken && gameObject.activeInHierarchy && !EngineLoop.building)
                {
                    EngineLoop.Send(m, "OnEnable");
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0);
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineLoop.invokes.Add(new EngineLoop.Invocation { owner = this, method = methodName, due = Time.now + time, repeat = repeatRate });
        }
        public void CancelInvoke(string methodName) => EngineLoop.invokes.RemoveAll(i => i.owner == this && i.method == methodName);

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = EngineLoop.Message(GetType(), methodName);
            Coroutine c = new Coroutine { owner = this, method = methodName, routine = (IEnumerator)m.Invoke(this, null) };
            EngineLoop.coroutines.Add(c);
            c.Resume();
            return c;
        }
        public void StopCoroutine(string methodName)
        {
            EngineLoop.coroutines.Where(c => c.owner == this && c.method == methodName).ToList().ForEach(c => c.done = true);
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal string method;
        internal IEnumerator routine;
        internal bool done;
        long frame;
        double resumeAt;

        internal bool Due => EngineLoop.frameCount > frame && Time.now >= resumeAt;

        internal void Resume()
        {
            if (!EngineLoop.Guard(owner, method, () => done = done || !routine.MoveNext()))
            {
                done = true;
            }
            frame = EngineLoop.frameCount;
            resumeAt = Time.now + (routine.Current is WaitForSeconds w ? w.seconds : 0);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }
}
