// Stand-in for the Unity engine: Object and GameObject. Only the members the game's scripts call;
// Instantiate copies each component's fields as they are, and Destroy takes effect at once.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        public static GameObject Instantiate(GameObject original)
        {
            return Copy(original, original.name + "(Clone)", null);
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            return Instantiate(original, position, rotation, null);
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            var copy = Copy(original, original.name + "(Clone)", parent);
            copy.transform.SetPositionAndRotation(position, rotation);
            return copy;
        }

        static GameObject Copy(GameObject original, string name, Transform parent)
        {
            var copy = new GameObject(name);
            copy.components.Clear();
            foreach (var component in original.components)
                copy.components.Add(component.CloneFor(copy));
            copy.transform.SetParent(parent, false);
            foreach (var child in original.transform.children)
                Copy(child.gameObject, child.name, copy.transform);
            copy.SetActive(original.activeSelf);
            return copy;
        }

        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                foreach (var item in gameObject.SelfAndDescendants())
                    item.destroyed = true;
                gameObject.transform.SetParent(null, false);
                Loop.rootList.Remove(gameObject);
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Loop.rootList.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var type in components)
                AddComponent(type);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // Only sets the flag; Unity also calls OnEnable or OnDisable on the object's scripts
            // when this changes whether it is active in the hierarchy.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            if (component is Transform replacement)
                transform.ReplaceBy(replacement);
            else
                components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        /// <summary>
        /// Inactive descendants are included here; Unity's overload without arguments skips them.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            return SelfAndDescendants().SelectMany(item => item.components.OfType<T>()).ToArray();
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            return transform.children.SelectMany(child => child.gameObject.SelfAndDescendants()).Prepend(this);
        }

        public static GameObject Find(string name)
        {
            // Matches a whole name only; Unity's GameObject.Find also treats a name containing /
            // as a path down the hierarchy.
            return Loop.rootList.SelectMany(root => root.SelfAndDescendants()).FirstOrDefault(item => item.name == name && item.activeInHierarchy);
        }

        public void SendMessage(string methodName)
        {
            // A method that no component declares is skipped without a word; Unity's SendMessage
            // by default logs an error when nothing receives it.
            foreach (var component in components.ToArray())
                Loop.Call(component, methodName);
        }
    }
}
