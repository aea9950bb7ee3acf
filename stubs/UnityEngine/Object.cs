// Stands in for Unity (not Unity): objects, the hierarchy, components and behaviours.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        internal virtual bool Gone => false;

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static implicit operator bool(Object obj)
        {
            return (object)obj != null && !obj.Gone;
        }

        /// <summary>
        /// Copies the whole hierarchy under the original; fields that referred to an object inside
        /// it then refer to its copy.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var copy = source.Copy(parent, map);
            foreach (var made in map.Values)
            {
                for (var type = made.GetType(); type != typeof(Component) && type != typeof(GameObject); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(made) is Object target && map.TryGetValue(target, out var replaced))
                        {
                            field.SetValue(made, replaced);
                        }
                    }
                }
            }
            copy.transform.position = position;
            Host.Awaken(copy);
            return (T)map[original];
        }

        public static void Destroy(Object obj)
        {
            // Only GameObjects are accepted here, so passing a component throws an invalid cast.
            // Unity's Destroy can also remove a single component.
            Host.Doom((GameObject)obj);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _active = true;
        internal bool _destroyed;
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            Add(new Transform());
            Host.Objects.Add(this);
        }

        internal override bool Gone => _destroyed;

        public Transform transform => (Transform)_components[0];

        public bool activeSelf => _active;

        public bool activeInHierarchy => _active && (transform._parent == null || transform._parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            _active = value;
            if (!was && activeInHierarchy)
            {
                Host.Awaken(this);
            }
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (var component in _components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return null;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            Add(component);
            return component;
        }

        void Add(Component component)
        {
            component._gameObject = this;
            _components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                behaviour._awoken = false;
                behaviour._started = false;
                Host.Behaviours.Add(behaviour);
            }
            if (component is BoxCollider box)
            {
                Host.Colliders.Add(box);
            }
        }

        internal GameObject Copy(Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { tag = tag, _active = _active };
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.Attach(parent);
            copy.transform._local = transform._local;
            copy.transform.localScale = transform.localScale;
            for (int i = 1; i < _components.Count; i++)
            {
                // Copies every field memberwise, private ones included, and shares lists and
                // arrays with the original. Unity copies only serialized fields and gives the copy
                // its own arrays and lists.
                var component = (Component)_components[i].MemberwiseCopy();
                map[_components[i]] = component;
                copy.Add(component);
            }
            foreach (var child in transform._children)
            {
                child.gameObject.Copy(copy.transform, map);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        internal override bool Gone => _gameObject._destroyed;

        internal object MemberwiseCopy()
        {
            return MemberwiseClone();
        }

        public GameObject gameObject => _gameObject;

        public Transform transform => _gameObject.transform;

        public string tag => _gameObject.tag;

        public override string name
        {
            get => _gameObject.name;
            set => _gameObject.name = value;
        }

        public T GetComponent<T>() where T : Component
        {
            return _gameObject.GetComponent<T>();
        }

        public T GetComponentInParent<T>() where T : Component
        {
            for (var t = transform; t != null; t = t._parent)
            {
                var found = t.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            var found = _gameObject.activeInHierarchy ? GetComponent<T>() : null;
            for (int i = 0; found == null && i < transform.childCount; i++)
            {
                found = transform.GetChild(i).GetComponentInChildren<T>();
            }
            return found;
        }
    }

    /// <summary>
    /// World position is the parent's position plus the local offset: every rotation is identity.
    /// </summary>
    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        internal Vector3 _local;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 position
        {
            // A parent's localScale does not scale the child's offset here, unlike Unity.
            get => _parent == null ? _local : _parent.position + _local;
            set => _local = _parent == null ? value : value - _parent.position;
        }

        public int childCount => _children.Count;

        public Transform GetChild(int index)
        {
            return _children[index];
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            // Returns its argument unchanged here, while Unity turns it by the transform's
            // rotation.
            return direction;
        }

        public void SetParent(Transform parent)
        {
            var world = position;
            Attach(parent);
            position = world;
        }

        internal void Attach(Transform parent)
        {
            _parent?._children.Remove(this);
            _parent = parent;
            _parent?._children.Add(this);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _started;

        public void StartCoroutine(IEnumerator routine)
        {
            Host.Schedule(this, routine, null, 0);
        }

        public void Invoke(string methodName, float time)
        {
            Host.Schedule(this, null, () => Host.Send(this, methodName), time);
        }
    }
}
