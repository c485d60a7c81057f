// Stand-in for the Unity engine (not the engine): scene objects, components and world poses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        public static implicit operator bool(Object obj)
        {
            return obj != null && !obj.destroyed;
        }

        /// <summary>
        /// The copy gets no components and the parent argument is ignored; Unity copies the whole
        /// object with its components and places it under parent.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject copy = new GameObject(original.name + "(Clone)");
            copy.transform.position = original.transform.position;
            copy.transform.rotation = original.transform.rotation;
            copy.SetActive(original.activeSelf);
            return copy;
        }

        public static void Destroy(Object obj)
        {
            // Takes effect at once and leaves the object's behaviours in the frame loop, where
            // they are still updated; Unity destroys at the end of the frame and stops them.
            obj.destroyed = true;
            Engine.objects.Remove(obj as GameObject);
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value)
        {
            // No OnEnable or OnDisable is called here, unlike Unity.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.behaviours.Add(behaviour);
                Engine.Call(behaviour, "Awake");
            }
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Calls the method on each component: the one-parameter overload that takes the value, else the parameterless one.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (Component component in components)
            {
                MethodInfo[] methods = component.GetType().GetMethods(Engine.Flags).Where(m => m.Name == methodName).ToArray();
                MethodInfo one = methods.FirstOrDefault(m => m.GetParameters().Length == 1
                        && (value == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
                    ?? methods.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsPrimitive);
                MethodInfo none = methods.FirstOrDefault(m => m.GetParameters().Length == 0);
                if (one != null)
                {
                    Type type = one.GetParameters()[0].ParameterType;
                    // A string such as "3" is converted to an int parameter here, while Unity does
                    // not convert the value.
                    one.Invoke(component, new[] { value == null || type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type, CultureInfo.InvariantCulture) });
                }
                else
                {
                    none?.Invoke(component, null);
                }
                received |= one != null || none != null;
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }
    }

    public enum Space
    {
        World,
        Self,
    }

    /// <summary>
    /// A world pose: y up, z forward, angles in degrees.
    /// </summary>
    public class Transform : Component
    {
        public Vector3 position { get; set; }

        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 right => rotation * Vector3.right;

        public Matrix4x4 localToWorldMatrix => new Matrix4x4(System.Numerics.Matrix4x4.CreateFromQuaternion(rotation.value)
            * System.Numerics.Matrix4x4.CreateTranslation(position.x, position.y, position.z));

        public void Translate(Vector3 translation)
        {
            position += rotation * translation;
        }

        public void Translate(float x, float y, float z, Space relativeTo)
        {
            Vector3 translation = new Vector3(x, y, z);
            position += relativeTo == Space.World ? translation : rotation * translation;
        }

        public void Rotate(Vector3 axis, float angle)
        {
            rotation = rotation * Quaternion.AngleAxis(angle, axis);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }

        public void LookAt(Transform target)
        {
            Vector3 f = target.position - position;
            if (f.magnitude > 0)
            {
                float pitch = -Mathf.Atan2(f.y, Mathf.Sqrt(f.x * f.x + f.z * f.z));
                rotation = Quaternion.Euler(new Vector3(pitch, Mathf.Atan2(f.x, f.z), 0) * Mathf.Rad2Deg);
            }
        }
    }

    public class RectTransform : Transform
    {
    }
}
