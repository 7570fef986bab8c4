// Stand-in for the Unity engine (UnityEngine): objects, components and the transform hierarchy that
// the ARDanceSDK scripts call, and the few members (marked *) that the example and tests need to lay
// out a scene and to play the engine's part.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>A stand-in object has nothing native behind it: the garbage collector frees it.</summary>
        public static void DestroyImmediate(Object obj) { }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
    }

    public class MonoBehaviour : Component { }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();

        /// <summary>*</summary>
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
        }

        public Transform transform { get; }

        /// <summary>*</summary>
        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value) => activeSelf = value;

        /// <summary>*As Unity does, calls the new component's Awake and then its OnEnable.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            Call(component, "Awake");
            Call(component, "OnEnable");
            return component;
        }

        /// <summary>*Calls the method, private or public, on each component of this object that has it.</summary>
        public void SendMessage(string methodName)
        {
            foreach (Component component in components.ToArray())
                Call(component, methodName);
        }

        static void Call(Component component, string methodName) =>
            component.GetType()
                .GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.Invoke(component, null);
    }

    /// <summary>
    /// position and rotation are in world space through the parent chain; scale is not applied along
    /// the chain.
    /// </summary>
    public class Transform : Component
    {
        Transform parent;
        readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Transform root => parent == null ? this : parent.root;
        public int childCount => children.Count;

        /// <summary>In the order the children were added.</summary>
        public Transform GetChild(int index) => children[index];

        /// <summary>*worldPositionStays false keeps the local values.</summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
        }
    }

    public class Camera : Component
    {
        /// <summary>The first Camera component added.</summary>
        public static Camera main { get; private set; }

        public Camera()
        {
            main ??= this;
        }
    }

    public class Animator : Component
    {
        /// <summary>*The state that Play was last given.</summary>
        public string lastPlayed { get; private set; }

        public void Play(string stateName) => lastPlayed = stateName;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
    }

    public class SkinnedMeshRenderer : Component
    {
        /// <summary>*</summary>
        public Mesh sharedMesh { get; set; }

        /// <summary>The stand-in does no skinning: the baked vertices are the shared mesh's as they are.</summary>
        public void BakeMesh(Mesh mesh) => mesh.vertices = (Vector3[])sharedMesh.vertices.Clone();
    }

    public class Rigidbody : Component { }
}
