// Stand-in for the Unity engine: components, the transform hierarchy, camera and sprites. Only the
// members the game's scripts call; a parent's rotation does not turn its children's positions.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        internal virtual Component CloneFor(GameObject owner)
        {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void StartCoroutine(string methodName)
        {
            Loop.StartCoroutine(this, methodName);
        }

        public void StopAllCoroutines()
        {
            Loop.StopCoroutines(this);
        }

        internal override Component CloneFor(GameObject owner)
        {
            var copy = (MonoBehaviour)base.CloneFor(owner);
            copy.started = false;
            return copy;
        }
    }

    public enum Space { World, Self }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent => parentTransform;
        public int childCount => children.Count;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Matches a direct child by exact name only; Unity's Transform.Find also takes a path of
        /// names joined by /.
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(child => child.name == name);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            var (worldPosition, worldRotation) = (position, rotation);
            if (parentTransform == null) Loop.rootList.Remove(gameObject);
            else parentTransform.children.Remove(this);
            parentTransform = parent;
            if (parent == null) Loop.rootList.Add(gameObject);
            else parent.children.Add(this);
            if (worldPositionStays) SetPositionAndRotation(worldPosition, worldRotation);
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.World) rotation = Quaternion.AngleAxis(angle, axis) * rotation;
            else localRotation *= Quaternion.AngleAxis(angle, axis);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotation *= Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        internal override Component CloneFor(GameObject owner)
        {
            var copy = (Transform)base.CloneFor(owner);
            copy.parentTransform = null;
            copy.children = new List<Transform>();
            return copy;
        }

        /// <summary>AddComponent of a RectTransform: it takes this one's place, parent and children.</summary>
        internal void ReplaceBy(Transform replacement)
        {
            (replacement.localPosition, replacement.localRotation, replacement.children) = (localPosition, localRotation, children);
            foreach (var child in children)
                child.parentTransform = replacement;
            replacement.parentTransform = parentTransform;
            if (parentTransform != null)
                parentTransform.children[parentTransform.children.IndexOf(this)] = replacement;
            gameObject.components[0] = replacement;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;
    }

    public class Camera : Behaviour
    {
        public static Camera main { get; internal set; }
        public float fieldOfView = 60;

        public Camera()
        {
            // The first Camera constructed since Loop.NewScene becomes main, whatever its tag or
            // enabled state; Unity's Camera.main gives the first enabled camera tagged MainCamera.
            main ??= this;
        }
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }
}
