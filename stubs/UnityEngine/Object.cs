// Stands in for the Unity engine: the scene's objects, components and their lookup.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private bool destroyed;

        public virtual string name { get; set; }

        // A destroyed object compares equal to null and is false as a bool, as in Unity.
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object obj) => !IsNull(obj);

        private static bool IsNull(Object obj) => ReferenceEquals(obj, null) || obj.destroyed;

        /// <summary>
        /// Destroy acts at once here, unlike Unity, which finishes it after the current frame;
        /// DestroyImmediate is the same call.
        /// </summary>
        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
            if (obj is GameObject go)
            {
                GameObject.scene.Remove(go);
                foreach (var component in go.components) component.destroyed = true;
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
            }
        }

        public static void DestroyImmediate(Object obj) => Destroy(obj);

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return GameObject.scene.SelectMany(go => go.components).OfType<T>().ToArray();
        }

        /// <summary>
        /// Gives a new object with only the original's name, unlike Unity, which copies its
        /// components and children and appends (Clone).
        /// </summary>
        public static GameObject Instantiate(GameObject original) => new GameObject(original.name);
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            scene.Add(this);
        }

        public Transform transform { get; }

        // Nothing deactivates an object here, so every object in the scene is active.
        public bool activeSelf => true;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour { }

    // A world value is the parent's plus the local one; rotation and scale are not composed.
    public class Transform : Component
    {
        public Transform parent { get; set; }
        public Vector3 localPosition { get; set; }
        public Vector3 localEulerAngles { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public Vector3 position
        {
            get => parent ? parent.position + localPosition : localPosition;
            set => localPosition = parent ? value - parent.position : value;
        }

        public Vector3 eulerAngles
        {
            get => parent ? parent.eulerAngles + localEulerAngles : localEulerAngles;
            set => localEulerAngles = parent ? value - parent.eulerAngles : value;
        }
    }

    /// <summary>
    /// Camera.main takes the first camera found, unlike Unity, which looks for an enabled camera
    /// tagged MainCamera.
    /// </summary>
    public class Camera : Behaviour
    {
        // The scene's first live camera.
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault();
    }
}
