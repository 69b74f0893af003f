// Stand-in for the Unity engine's scene objects (UnityEngine.Object, GameObject, Component, Transform,
// RectTransform, Canvas, Camera) and the player loop that drives them. Plain and small: see stubs/ in README.md.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();
        private bool _activeSelf = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Of the component types given, only RectTransform is honoured; Unity's constructor
            // adds every listed type.
            transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            transform.gameObject = this;
            _components.Add(transform);
        }

        public Transform transform { get; }

        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            _activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            _components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                MonoBehaviour.Live.Add(behaviour);
                // Awake runs here even on an inactive GameObject; Unity delays it until the object
                // becomes active.
                behaviour.SendMessage("Awake");
            }

            return component;
        }

        internal T GetComponent<T>() where T : Component
        {
            return _components.Find(component => component is T) as T;
        }

        internal void AddComponents<T>(List<T> results) where T : Component
        {
            foreach (Component component in _components)
            {
                if (component is T match)
                {
                    results.Add(match);
                }
            }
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

        public T GetComponentInParent<T>() where T : Component
        {
            for (Transform current = transform; current != null; current = current.parent)
            {
                T component = current.gameObject.GetComponent<T>();
                if (component != null)
                {
                    return component;
                }
            }

            return null;
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) where T : Component
        {
            if (!includeInactive && !gameObject.activeInHierarchy)
            {
                return;
            }

            gameObject.AddComponents(results);
            for (int childIndex = 0; childIndex < transform.childCount; childIndex++)
            {
                transform.GetChild(childIndex).GetComponentsInChildren(includeInactive, results);
            }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;

        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal static readonly List<MonoBehaviour> Live = new List<MonoBehaviour>();

        // Unity finds the private Awake, Update and OnGUI by name.
        internal void SendMessage(string methodName)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // A missing method is skipped silently; Unity's SendMessage reports an error by
            // default when there is no receiver.
            method?.Invoke(this, null);
        }
    }

    public class Transform : Component
    {
        private readonly List<Transform> _children = new List<Transform>();

        public Transform parent { get; private set; }

        public int childCount => _children.Count;

        public Transform GetChild(int index)
        {
            return _children[index];
        }

        public void SetParent(Transform newParent)
        {
            parent?._children.Remove(this);
            parent = newParent;
            newParent?._children.Add(this);
        }
    }

    // Anchored at the parent's top-left corner and pivoted at its own top-left; y points up.
    public sealed class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }

        public Vector2 sizeDelta { get; set; }

        public Rect rect => new Rect(0f, -sizeDelta.y, sizeDelta.x, sizeDelta.y);

        public void GetWorldCorners(Vector3[] corners)
        {
            Vector2 topLeft = anchoredPosition;
            for (RectTransform ancestor = parent as RectTransform; ancestor != null; ancestor = ancestor.parent as RectTransform)
            {
                topLeft += ancestor.anchoredPosition;
            }

            corners[0] = new Vector3(topLeft.x, topLeft.y - sizeDelta.y, 0f);
            corners[1] = new Vector3(topLeft.x, topLeft.y, 0f);
            corners[2] = new Vector3(topLeft.x + sizeDelta.x, topLeft.y, 0f);
            corners[3] = new Vector3(topLeft.x + sizeDelta.x, topLeft.y - sizeDelta.y, 0f);
        }
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }

        public Camera worldCamera { get; set; }

        public float scaleFactor { get; set; } = 1f;
    }

    public sealed class Camera : Behaviour
    {
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera camera, Vector3 worldPoint)
        {
            // The camera is ignored; Unity projects the point through the camera when one is
            // given.
            return new Vector2(worldPoint.x, worldPoint.y);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here; Unity's Screen.height is read-only.
        /// </summary>
        public static int height { get; set; } = 1080;
    }

    public static class Time
    {
        public static int frameCount { get; private set; }

        // Unity's player loop: one frame, with the user's input events of that frame.
        public static void PlayFrame(params Event[] events)
        {
            frameCount++;
            foreach (Event inputEvent in events)
            {
                if (inputEvent.type == EventType.KeyDown)
                {
                    Input.KeysDown.Add(inputEvent.keyCode);
                }
            }

            List<MonoBehaviour> behaviours = MonoBehaviour.Live.FindAll(behaviour => behaviour.isActiveAndEnabled);
            behaviours.ForEach(behaviour => behaviour.SendMessage("Update"));
            // Each input event gets its own OnGUI pass, with no Layout event before it as Unity
            // sends. With no input, a single Repaint pass runs, and Drawn keeps only the last
            // pass.
            foreach (Event inputEvent in events.Length > 0 ? events : new[] { new Event { type = EventType.Repaint } })
            {
                Event.current = inputEvent;
                GUI.Drawn.Clear();
                behaviours.ForEach(behaviour => behaviour.SendMessage("OnGUI"));
            }

            Event.current = null;
            Input.KeysDown.Clear();
        }
    }
}
