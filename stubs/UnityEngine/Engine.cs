// Stand-in for the Unity engine (no engine code): the frame that the host runs, with the scripts'
// messages, coroutines, destroys and a plain 2D physics step; time, input and randomness.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The host's side of the engine: it starts a scene, runs frames and clicks.</summary>
    public static class Engine
    {
        internal static List<Component> components = new List<Component>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<Object> toDestroy = new List<Object>();
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static double clock;
        static int frame;

        /// <summary>Destroys every object of the old scene and sets time and input back.</summary>
        public static void NewScene()
        {
            foreach (var component in components)
            {
                component.destroyed = component.gameObject.destroyed = true;
            }
            components = new List<Component>();
            coroutines = new List<Coroutine>();
            toDestroy = new List<Object>();
            contacts = new HashSet<(Collider2D, Collider2D)>();
            clock = 0;
            Time.timeScale = 1;
            Input.Reset();
            Application.isPlaying = true;
        }

        /// <summary>One frame of 0.02 seconds.</summary>
        public static void Frame()
        {
            frame++;
            Time.deltaTime = Time.fixedDeltaTime * Time.timeScale;
            clock += Time.deltaTime;
            foreach (var source in Live<AudioSource>().Where(s => s.isPlaying))
            {
                source.time += Time.fixedDeltaTime;
            }
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                if (!behaviour.started && Alive(behaviour))
                {
                    behaviour.started = true;
                    Call(behaviour, "Start", null);
                }
            }
            // One FixedUpdate and one physics step per frame, none while timeScale is 0; Unity
            // runs FixedUpdate as many times per frame as elapsed game time calls for.
            if (Time.timeScale > 0)
            {
                Each("FixedUpdate");
                PhysicsStep();
            }
            Each("Update");
            foreach (var routine in coroutines.ToList())
            {
                if (routine.done || routine.owner.destroyed || !routine.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(routine);
                }
                else if (routine.frame < frame && clock >= routine.wakeAt - 1e-6)
                {
                    Step(routine);
                }
            }
            Input.EndFrame();
            DestroyPending();
        }

        /// <summary>A mouse click at a world point, on the collider that holds it.</summary>
        public static void Click(Vector2 point)
        {
            // The point is taken in world units with no camera step, and of several colliders
            // holding it only the one with the nearest centre gets OnMouseDown.
            var hit = Live<Collider2D>().Where(c => Vector2.Distance(c.transform.position, point) <= c.worldRadius)
                .OrderBy(c => Vector2.Distance(c.transform.position, point)).FirstOrDefault();
            hit?.gameObject.SendMessage("OnMouseDown");
        }

        internal static void Destroy(Object obj) => toDestroy.Add(obj);

        static void DestroyPending()
        {
            foreach (var obj in toDestroy.ToList())
            {
                if (obj is GameObject gameObject)
                {
                    gameObject.transform.SetParent(null);
                    MarkDestroyed(gameObject);
                }
                else if (obj is Component component && component.gameObject.components.Remove(component))
                {
                    component.destroyed = true;
                }
            }
            toDestroy.Clear();
            components.RemoveAll(c => c.destroyed);
        }

        static void MarkDestroyed(GameObject gameObject)
        {
            gameObject.destroyed = true;
            gameObject.components.ForEach(c => c.destroyed = true);
            gameObject.transform.children.ForEach(child => MarkDestroyed(child.gameObject));
        }

        internal static void AwakeTree(GameObject gameObject)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake", null);
            }
            gameObject.transform.children.ToList().ForEach(child => AwakeTree(child.gameObject));
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            Step(coroutine);
            coroutines.Add(coroutine);
            return coroutine;
        }

        static void Step(Coroutine coroutine)
        {
            try
            {
                coroutine.done = !coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                coroutine.done = true;
                Console.Error.WriteLine(e);
            }
            coroutine.frame = frame;
            coroutine.wakeAt = clock + ((coroutine.routine.Current as WaitForSeconds)?.seconds ?? 0);
        }

        static bool Alive(Component component) =>
            !component.destroyed && component.gameObject.activeInHierarchy && (component is not Behaviour b || b.enabled);

        static List<T> Live<T>() where T : Component => components.OfType<T>().Where(Alive).ToList();

        static void Each(string message)
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                if (Alive(behaviour))
                {
                    Call(behaviour, message, null);
                }
            }
        }

        internal static void Send(GameObject gameObject, string message, object argument)
        {
            foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().Where(Alive).ToList())
            {
                Call(behaviour, message, argument);
            }
        }

        static void Call(MonoBehaviour behaviour, string message, object argument)
        {
            var type = behaviour.GetType();
            if (!methods.TryGetValue((type, message), out var method))
            {
                method = methods[(type, message)] = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            try
            {
                method?.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }

        static void PhysicsStep()
        {
            foreach (var body in Live<Rigidbody2D>())
            {
                // Bodies move only by their velocity: unlike Unity there is no gravity or drag,
                // and overlapping colliders are not pushed apart.
                body.transform.position += (Vector3)(body.velocity * Time.fixedDeltaTime);
            }
            var colliders = Live<Collider2D>();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var (a, b) = (colliders[i], colliders[j]);
                    if (!Alive(a) || !Alive(b) || Vector2.Distance(a.transform.position, b.transform.position) >= a.worldRadius + b.worldRadius
                        || ReferenceEquals(a.attachedRigidbody, b.attachedRigidbody))
                    {
                        continue;
                    }
                    touching.Add((a, b));
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!contacts.Contains((a, b)))
                    {
                        Contact(a, b, trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D");
                    }
                    else if (trigger)
                    {
                        Contact(a, b, "OnTriggerStay2D");
                    }
                }
            }
            // Only trigger pairs get Stay and Exit; a collision pair gets OnCollisionEnter2D once
            // and never OnCollisionStay2D or OnCollisionExit2D, which Unity sends.
            foreach (var (a, b) in contacts.Where(p => !touching.Contains(p) && (p.Item1.isTrigger || p.Item2.isTrigger)))
            {
                if (!a.destroyed && !b.destroyed)
                {
                    Contact(a, b, "OnTriggerExit2D");
                }
            }
            contacts = touching;
        }

        static void Contact(Collider2D a, Collider2D b, string message)
        {
            bool collision = message == "OnCollisionEnter2D";
            object toA = collision ? new Collision2D(a, b) : b;
            object toB = collision ? new Collision2D(b, a) : a;
            SendToBody(a, message, toA);
            SendToBody(b, message, toB);
        }

        static void SendToBody(Collider2D collider, string message, object argument)
        {
            Send(collider.gameObject, message, argument);
            var body = collider.attachedRigidbody;
            if (body is not null && body.gameObject != collider.gameObject)
            {
                Send(body.gameObject, message, argument);
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1;
        public static float time => (float)Engine.clock;
    }

    public enum KeyCode { Space, R, Escape }

    /// <summary>Set by the host: a key press lasts one frame, an axis holds until set again.</summary>
    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        /// <summary>
        /// An axis never set reads 0, and a set value comes back at once with no smoothing; Unity
        /// throws for an axis missing from its input settings.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var value) ? value : 0;
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
        /// <summary>
        /// Only "Jump" is mapped, to Space; any other name gives false, where Unity reads its input
        /// settings and throws for an undefined button.
        /// </summary>
        public static bool GetButtonDown(string buttonName) => buttonName == "Jump" && GetKeyDown(KeyCode.Space);
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        public static void PressKey(KeyCode key) => pressed.Add(key);
        internal static void EndFrame() => pressed.Clear();

        internal static void Reset()
        {
            axes.Clear();
            pressed.Clear();
        }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed) => generator = new System.Random(seed);
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (maxInclusive - minInclusive) * (float)(generator.Next() / (double)(int.MaxValue - 1));
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive > minInclusive ? generator.Next(minInclusive, maxExclusive) : minInclusive;
    }

    public static class Application
    {
        /// <summary>False once Quit asks the host to stop.</summary>
        public static bool isPlaying { get; internal set; } = true;
        public static void Quit() => isPlaying = false;
    }
}
