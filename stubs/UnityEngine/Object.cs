// Stand-in for the Unity engine (UnityEngine.dll): the scene's objects, GameObjects and components.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. The live objects are kept in one list; a destroyed object
    /// tests false and equals null.
    /// </summary>
    public class Object
    {
        private static readonly List<Object> liveObjects = new List<Object>();
        private bool destroyed;

        public string name { get; set; }

        internal static void Register(Object obj)
        {
            liveObjects.Add(obj);
        }

        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                liveObjects.Remove(obj);
                obj.destroyed = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return liveObjects.OfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return liveObjects.OfType<T>().ToArray();
        }

        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null) && !obj.destroyed;
        }

        public static bool operator ==(Object left, Object right)
        {
            if (!left || !right)
            {
                return !left && !right;
            }
            return ReferenceEquals(left, right);
        }

        public static bool operator !=(Object left, Object right)
        {
            return !(left == right);
        }

        public override bool Equals(object other)
        {
            return other is Object && this == (Object)other;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }
    }

    /// <summary>
    /// A named object in the scene that holds components.
    /// </summary>
    public sealed class GameObject : Object
    {
        public string tag { get; set; }

        public GameObject(string name)
        {
            this.name = name;
            Register(this);
        }

        public static GameObject Find(string name)
        {
            return FindObjectsOfType<GameObject>().FirstOrDefault(gameObject => gameObject.name == name);
        }

        /// <summary>
        /// Creates the component on this GameObject, registers it and sends it Awake.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.name = name;
            component.gameObject = this;
            Register(component);
            if (component is MonoBehaviour)
            {
                (component as MonoBehaviour).SendMessage("Awake");
            }
            return component;
        }
    }

    /// <summary>
    /// Something attached to a GameObject.
    /// </summary>
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    /// <summary>
    /// A component that can be switched on and off; switching a destroyed one throws, as the
    /// engine does.
    /// </summary>
    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (!this)
                {
                    throw new InvalidOperationException("The " + GetType().Name + " has been destroyed.");
                }
                isEnabled = value;
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabled && gameObject; }
        }
    }

    /// <summary>
    /// A scripted component; the engine sends it messages (Awake, Update, OnGUI) by name.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; } = true;

        /// <summary>
        /// Calls this behaviour's own method of that name, public or not, when it has one.
        /// </summary>
        public void SendMessage(string methodName)
        {
            MethodInfo method = GetType().GetMethod(methodName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (method != null)
            {
                method.Invoke(this, null);
            }
        }
    }

    /// <summary>
    /// Loaded assets; this engine keeps none apart from the objects themselves.
    /// </summary>
    public static class Resources
    {
        public static void UnloadUnusedAssets()
        {
        }
    }
}
