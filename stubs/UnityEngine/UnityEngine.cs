// Stand-in for the Unity engine (UnityEngine): not Unity, only the members that src/ and the example
// call, with a plain player loop (Engine) in place of Unity's. Positions are world positions and a
// transform's localScale is its size; the camera looks along +z and one screen unit is one world unit.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>The player loop: loads the project and runs its frames on the calling thread.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<IEnumerator> coroutines = new();
        static readonly ConcurrentQueue<Action> posted = new();

        /// <summary>Starts from an empty scene and calls every [RuntimeInitializeOnLoadMethod] method.</summary>
        public static void Load(Assembly assembly)
        {
            foreach (var gameObject in objects.ToList()) Object.Destroy(gameObject);
            coroutines.Clear();
            posted.Clear();
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
            foreach (var method in assembly.GetTypes()
                .SelectMany(type => type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(method => method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))))
                method.Invoke(null, null);
        }

        /// <summary>Runs what was posted to the main thread, Start and Update, then steps coroutines.</summary>
        public static void Frame()
        {
            for (int count = posted.Count; count > 0 && posted.TryDequeue(out var work); count--) Run(work);
            foreach (var behaviour in Behaviours().Where(behaviour => behaviour.enabled).ToList())
            {
                if (!behaviour.started) { behaviour.started = true; Call(behaviour, "Start"); }
                if (behaviour.enabled && behaviour.gameObject.activeInHierarchy) Call(behaviour, "Update");
            }
            foreach (var routine in coroutines.ToList())
                if (!routine.MoveNext()) coroutines.Remove(routine);
        }

        // Awake, as in Unity: once for each component of an object that is active in the hierarchy.
        internal static void Wake()
        {
            foreach (var behaviour in Behaviours().Where(behaviour => !behaviour.awoken).ToList())
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
        }

        static IEnumerable<MonoBehaviour> Behaviours() =>
            objects.Where(gameObject => gameObject.activeInHierarchy).SelectMany(gameObject => gameObject.components.OfType<MonoBehaviour>());

        static void Call(MonoBehaviour behaviour, string name) =>
            Run(() => behaviour.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(behaviour, null));

        static void Run(Action work)
        {
            try { work(); }
            catch (Exception ex) { Debug.LogError(ex is TargetInvocationException ? ex.InnerException : ex); }
        }

        class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback callback, object state) => posted.Enqueue(() => callback(state));
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute { }

    public class Object
    {
        public string name;
        internal bool destroyed;

        internal virtual bool IsDestroyed => destroyed;

        /// <summary>Deactivates the object and marks it, so that it compares equal to null.</summary>
        public static void Destroy(Object obj)
        {
            // Destruction takes effect at once here, unlike Unity, which delays it until after the
            // current frame's Update loop; a destroyed component is also only marked, while Unity
            // removes it from its GameObject.
            if (obj is GameObject gameObject)
            {
                gameObject.SetActive(false);
                Engine.objects.Remove(gameObject);
            }
            obj.destroyed = true;
        }

        public static bool operator ==(Object a, Object b) =>
            a is null || a.IsDestroyed ? b is null || b.IsDestroyed : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object obj && this == obj;

        public override int GetHashCode() => base.GetHashCode();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public readonly Transform transform;
        internal readonly List<Component> components = new();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
            Engine.Wake();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            Engine.Wake();
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// An undefined tag gives null here, unlike Unity, which throws for a tag it does not
        /// define.
        /// </summary>
        public static GameObject FindWithTag(string tag) =>
            Engine.objects.FirstOrDefault(gameObject => gameObject.tag == tag && gameObject.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        internal override bool IsDestroyed => destroyed || gameObject.destroyed;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        /// <summary>Runs the routine to its first yield now and one step a frame after that.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            // Here each yield waits exactly one frame whatever is yielded, while Unity honours
            // yield instructions such as WaitForSeconds and nested routines.
            if (routine.MoveNext()) Engine.coroutines.Add(routine);
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent { get; private set; }

        public void SetParent(Transform newParent) => parent = newParent;
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public override string ToString() => $"({x}, {y}, {z})";
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Screen (x, y) becomes the camera's x and y plus that offset, one world unit per pixel,
        /// with the ray fixed along +z; Unity instead projects through the camera's rotation, field
        /// of view and screen size.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position) =>
            new Ray(new Vector3(transform.position.x + position.x, transform.position.y + position.y, transform.position.z), new Vector3(0, 0, 1));
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class Rigidbody : Component
    {
        public Vector3 position => transform.position;
    }

    public class Collider : Component { }

    public class BoxCollider : Collider { }

    public static class Physics
    {
        /// <summary>The nearest active box collider on the mask's layers that a ray along +z crosses.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            foreach (var gameObject in Engine.objects.Where(gameObject => gameObject.activeInHierarchy && (layerMask & 1 << gameObject.layer) != 0))
            {
                Vector3 center = gameObject.transform.position, size = gameObject.transform.localScale;
                float distance = Math.Max(0, center.z - size.z / 2 - ray.origin.z);
                var box = gameObject.GetComponent<BoxCollider>();
                if (box != null && Math.Abs(ray.origin.x - center.x) <= size.x / 2 && Math.Abs(ray.origin.y - center.y) <= size.y / 2
                    && center.z + size.z / 2 >= ray.origin.z && distance <= maxDistance)
                {
                    maxDistance = distance;
                    hitInfo.collider = box;
                }
            }
            return hitInfo.collider != null;
        }
    }

    public static class LayerMask
    {
        static readonly List<string> layers = new() { "Default" };

        /// <summary>Each new layer name gets the next free number.</summary>
        public static int NameToLayer(string layerName)
        {
            // Here an unknown name is registered as a new layer, while Unity returns -1 for a
            // layer name it does not define.
            if (!layers.Contains(layerName)) layers.Add(layerName);
            return layers.IndexOf(layerName);
        }

        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (mask, layerName) => mask | 1 << NameToLayer(layerName));
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
    }

    public static class Input
    {
        public static Vector3 mousePosition;
    }

    public static class Application
    {
        /// <summary>
        /// A fixed folder under the system temp path, while Unity uses a per-platform folder named
        /// for the company and product.
        /// </summary>
        public static string persistentDataPath => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Program")).FullName;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }
}
