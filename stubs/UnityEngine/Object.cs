// Plain stand-in for the game engine (not available here): objects, game objects, components and
// the transform tree, holding their state, with no rendering.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>
        /// The engine's rule: a destroyed object equals null.
        /// </summary>
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = x is null || x.destroyed;
            bool yNull = y is null || y.destroyed;
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object o) => o != null;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Copies the object with its children and components; references inside the copy point
        /// at the copy's own parts.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var map = new Dictionary<object, object>();
            var copy = original.CloneTree(map);
            foreach (var component in copy.GetComponentsInChildren<Component>(true))
                component.RemapFields(map);
            copy.transform.SetParent(parent, false);
            copy.RunAwakeIfActive();
            return copy;
        }

        /// <summary>
        /// This stub destroys at once, within the call, while Unity only marks the object and
        /// carries out the destruction after the current Update loop, so here later lines in the
        /// same frame already see it as null.
        /// </summary>
        public static void Destroy(Object obj)
        {
            switch (obj)
            {
                case GameObject gameObject:
                    gameObject.DestroyTree();
                    break;
                case Component component:
                    component.DestroyComponent();
                    break;
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var gameObject = target as GameObject ?? ((Component)target).gameObject;
            Engine.Kept.Add(gameObject.transform.root.gameObject);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool _activeSelf = true;

        public Transform transform { get; }

        /// <summary>
        /// Unity names a new GameObject "New Game Object" by default and has no inScene argument;
        /// here the default name is "GameObject", and inScene false keeps the object out of the
        /// scene's roots.
        /// </summary>
        public GameObject(string name = "GameObject", bool inScene = true)
        {
            this.name = name;
            // Every object here gets a RectTransform, whereas in Unity a plain new GameObject gets
            // an ordinary Transform.
            transform = new RectTransform { gameObjectField = this };
            components.Add(transform);
            if (inScene)
                Engine.Roots.Add(this);
        }

        public GameObject gameObject => this;

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => _activeSelf && (transform.parent == null ? !Engine.IsPrefab(this) : transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
                return;
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            if (!wasActive && activeInHierarchy)
                RunAwakeIfActive();
            else if (wasActive && !activeInHierarchy)
                foreach (var behaviour in GetComponentsInChildren<MonoBehaviour>(true))
                    behaviour.Disabled();
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();

        /// <summary>
        /// This stub returns a List, while Unity's GetComponentsInChildren returns an array.
        /// </summary>
        public List<T> GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            if (!includeInactive && !activeInHierarchy)
                return result;
            result.AddRange(components.OfType<T>());
            foreach (var child in transform.children)
                result.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
            return result;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObjectField = this;
            components.Add(component);
            if (!Engine.Loading && activeInHierarchy)
                component.Awaken();
            return component;
        }

        internal void RunAwakeIfActive()
        {
            if (Engine.Loading || !activeInHierarchy)
                return;
            foreach (var component in GetComponentsInChildren<Component>(false))
                component.Awaken();
        }

        internal GameObject CloneTree(Dictionary<object, object> map)
        {
            var copy = new GameObject(name, false) { _activeSelf = _activeSelf };
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.CopyFrom(transform);
            foreach (var component in components.Where(c => c is not Transform))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.gameObjectField = copy;
                component.CopyFieldsTo(clone);
                if (component is Behaviour behaviour)
                    ((Behaviour)clone).enabledField = behaviour.enabledField;
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (var child in transform.children.ToList())
                child.gameObject.CloneTree(map).transform.SetParent(copy.transform, false);
            return copy;
        }

        internal void DestroyTree()
        {
            if (destroyed)
                return;
            foreach (var child in transform.children.ToList())
                child.gameObject.DestroyTree();
            foreach (var component in components.ToList())
                component.DestroyComponent();
            destroyed = true;
            transform.SetParent(null, false);
            Engine.Roots.Remove(this);
            Engine.Kept.Remove(this);
        }
    }

    public class Component : Object
    {
        internal GameObject gameObjectField;
        internal bool awakened;

        public GameObject gameObject => gameObjectField;
        public Transform transform => gameObjectField.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        internal virtual void Awaken()
        {
            awakened = true;
        }

        internal virtual void DestroyComponent()
        {
            destroyed = true;
            gameObjectField.components.Remove(this);
        }

        internal IEnumerable<FieldInfo> Fields()
        {
            // The engine's own bookkeeping in these base classes is not the object's state.
            for (var type = GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return field;
        }

        /// <summary>
        /// Every instance field of the subclasses is copied here, private and unserialized ones
        /// included, whereas Unity's Instantiate carries over only serialized fields.
        /// </summary>
        internal virtual void CopyFieldsTo(Component clone)
        {
            foreach (var field in Fields())
                field.SetValue(clone, field.GetValue(this));
        }

        internal void RemapFields(Dictionary<object, object> map)
        {
            foreach (var field in Fields())
            {
                var value = field.GetValue(this);
                if (value != null && map.TryGetValue(value, out var copy))
                    field.SetValue(this, copy);
            }
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;

        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value)
                    return;
                enabledField = value;
                if (this is MonoBehaviour behaviour && awakened && gameObject.activeInHierarchy)
                {
                    if (value)
                        behaviour.Invoke("OnEnable");
                    else
                        behaviour.Invoke("OnDisable");
                }
            }
        }
    }
}
