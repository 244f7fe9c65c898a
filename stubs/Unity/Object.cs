// Stand-in for Unity's Object, ScriptableObject, GameObject, Component and MonoBehaviour (not
// Unity): a destroyed object compares equal to null, and new GameObjects join the open scene
// (UnityStandIn.Scene, in Scene.cs).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        // Full path of the asset file this object is stored in; null when it is not an asset.
        internal string AssetKey;
        internal bool Destroyed;
        internal bool Dirty;

        public string name { get; set; } = "";

        // False for null and for a destroyed object.
        public static implicit operator bool(Object exists)
        {
            return !ReferenceEquals(exists, null) && !exists.Destroyed;
        }

        // A destroyed object is treated as null on both sides.
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = !x;
            bool yNull = !y;
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        // Equal to null when destroyed; otherwise only to itself (so the hash is the identity one).
        public override bool Equals(object other)
        {
            if (other == null)
            {
                return Destroyed;
            }
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static void DestroyImmediate(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.Destroyed)
            {
                return;
            }
            obj.Destroyed = true;
            if (obj is GameObject go)
            {
                foreach (Component component in go.Components)
                {
                    component.Destroyed = true;
                }
                go.Components.Clear();
                UnityStandIn.Scene.Remove(go);
            }
            else if (obj is Component component && component.Owner != null)
            {
                component.Owner.Components.Remove(component);
            }
            if (obj.AssetKey != null)
            {
                // A destroyed asset is gone: it leaves the database and its file is deleted.
                UnityEditor.AssetDatabase.Forget(obj, true);
            }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        // Non-public constructors are allowed.
        public static ScriptableObject CreateInstance(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            if (!typeof(ScriptableObject).IsAssignableFrom(type))
            {
                throw new ArgumentException(type.FullName + " is not a ScriptableObject.", nameof(type));
            }
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();

        public GameObject()
        {
            name = "New Game Object";
            UnityStandIn.Scene.Add(this);
        }

        // Creates a component of that type (non-public constructors too) attached to this object.
        public Component AddComponent(Type componentType)
        {
            if (componentType == null)
            {
                throw new ArgumentNullException(nameof(componentType));
            }
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                throw new ArgumentException("AddComponent: " + componentType.FullName + " is not a non-abstract Component.", nameof(componentType));
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.Owner = this;
            component.name = name;
            Components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        // The GameObject the component is attached to.
        internal GameObject Owner;
    }

    public class MonoBehaviour : Component
    {
    }
}
