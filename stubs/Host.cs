// Stand-in for Unity's player loop, scenes, time, input, logging, gizmos and resources. Host is the
// part the host program (example/) drives: scenes by name, one frame at a time, the keys held.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("tests")]

namespace UnityEngine
{
    public static class Host
    {
        public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static string scene;
        public static HashSet<KeyCode> keys = new HashSet<KeyCode>();

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static string sceneToLoad;
        static bool building;
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.timeSinceLevelLoad += deltaTime;
            // Physics takes one step per frame with the frame's delta time here, unlike Unity,
            // which steps physics at a fixed timestep, zero or more times per frame.
            Physics(deltaTime);

            MonoBehaviour[] behaviours = Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.awoken).ToArray();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start", null);
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.destroyed && b.gameObject.activeInHierarchy))
            {
                Call(behaviour, "Update", null);
            }

            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                // A coroutine here stops only when its owner is destroyed; Unity also stops it
                // when the owner's GameObject is deactivated.
                if (coroutine.owner.destroyed)
                {
                    coroutine.done = true;
                }
                else if (!coroutine.done && (coroutine.wait is Coroutine inner ? inner.done : !(coroutine.wait is WaitForSeconds) || Time.time >= coroutine.until))
                {
                    Step(coroutine);
                }
            }
            coroutines.RemoveAll(c => c.done);

            foreach (Object target in destroyQueue.ToArray())
            {
                Kill(target);
            }
            destroyQueue.Clear();

            if (sceneToLoad != null)
            {
                foreach (GameObject gameObject in objects.Where(o => o.transform.parent == null && !o.keep).ToArray())
                {
                    Kill(gameObject);
                }
                scene = sceneToLoad;
                sceneToLoad = null;
                Console.WriteLine("Loaded scene " + scene);
                Time.timeSinceLevelLoad = 0;
                building = true;
                scenes[scene]();
                building = false;
                foreach (GameObject gameObject in objects.Where(o => o.transform.parent == null && !o.destroyed).ToArray())
                {
                    Awake(gameObject);
                }
            }
            objects.RemoveAll(o => o.destroyed);
        }

        /// Each body moves by its velocity, axis by axis; a move into a collider it did not overlap
        /// before is not made, and both objects are told of the contact.
        static void Physics(float deltaTime)
        {
            BoxCollider2D[] boxes = Object.FindObjectsOfType<BoxCollider2D>();
            Vector2[] centres = boxes.Select(b => (Vector2)b.transform.position).ToArray();
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                BoxCollider2D own = body.GetComponent<BoxCollider2D>();
                int self = Array.IndexOf(boxes, own);
                for (int axis = 0; axis < 2; axis++)
                {
                    Vector2 from = body.transform.position;
                    Vector2 to = from + (axis == 0 ? new Vector2(body.velocity.x, 0) : new Vector2(0, body.velocity.y)) * deltaTime;
                    if (to == from)
                    {
                        continue;
                    }
                    List<int> hits = new List<int>();
                    for (int j = 0; own != null && j < boxes.Length; j++)
                    {
                        if (j != self && Overlap(own, to, boxes[j], centres[j]) && !Overlap(own, from, boxes[j], centres[j]))
                        {
                            hits.Add(j);
                        }
                    }
                    if (hits.Count == 0)
                    {
                        body.transform.position += (Vector3)(to - from);
                        if (self >= 0)
                        {
                            centres[self] = to;
                        }
                        continue;
                    }
                    body.velocity = axis == 0 ? new Vector2(0, body.velocity.y) : new Vector2(body.velocity.x, 0);
                    foreach (int j in hits)
                    {
                        // Only OnCollisionStay2D is sent, on the frame a move is blocked; Unity
                        // sends OnCollisionEnter2D on first contact and OnCollisionStay2D while
                        // the contact lasts.
                        body.gameObject.SendMessage("OnCollisionStay2D", new Collision2D { collider = boxes[j] });
                        boxes[j].gameObject.SendMessage("OnCollisionStay2D", new Collision2D { collider = own });
                    }
                }
            }
        }

        static bool Overlap(BoxCollider2D a, Vector2 centreA, BoxCollider2D b, Vector2 centreB)
        {
            return Math.Abs(centreA.x - centreB.x) * 2 < a.size.x + b.size.x && Math.Abs(centreA.y - centreB.y) * 2 < a.size.y + b.size.y;
        }

        /// Runs Awake once for each behaviour of an active object and its children, unless a scene is
        /// still being built: then they all wake once it is complete.
        internal static void Awake(GameObject gameObject)
        {
            if (building || !gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToArray())
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake", null);
            }
            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                Awake(child.gameObject);
            }
        }

        internal static void Call(MonoBehaviour behaviour, string name, object value)
        {
            Type type = behaviour.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                method = methods[(type, name)] = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            if (method != null)
            {
                object[] args = method.GetParameters().Length == 1 ? new[] { value } : null;
                method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
        }

        /// Runs a coroutine up to its next yield; a yielded coroutine that is already done does not wait.
        internal static void Step(Coroutine coroutine)
        {
            do
            {
                if (!coroutine.routine.MoveNext())
                {
                    coroutine.done = true;
                    return;
                }
                coroutine.wait = coroutine.routine.Current;
                if (coroutine.wait is WaitForSeconds wait)
                {
                    coroutine.until = Time.time + wait.seconds;
                }
            } while (coroutine.wait is Coroutine inner && inner.done);
        }

        static void Kill(Object target)
        {
            target.destroyed = true;
            if (target is Component component)
            {
                component.gameObject.components.Remove(component);
            }
            else if (target is GameObject gameObject)
            {
                foreach (Component part in gameObject.components)
                {
                    part.destroyed = true;
                }
                foreach (Transform child in gameObject.transform.children.ToArray())
                {
                    Kill(child.gameObject);
                }
                gameObject.transform.parent?.children.Remove(gameObject.transform);
            }
        }
    }

    public class YieldInstruction
    {
    }

    public class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal object wait;
        internal float until;
        internal bool done;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
    }

    public enum KeyCode
    {
        /// <summary>
        /// Only these four keys exist here, unlike Unity's full KeyCode set.
        /// </summary>
        A, D, S, W
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key) { return Host.keys.Contains(key); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message?.ToString()); }
    }

    public static class Gizmos
    {
        /// <summary>
        /// Gizmos print a line here instead of drawing in the editor's Scene view as Unity does.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { Console.WriteLine("[gizmo] line " + from + " to " + to); }

        public static void DrawSphere(Vector3 center, float radius) { Console.WriteLine("[gizmo] sphere at " + center + " radius " + radius); }
    }

    /// Reads Resources/<path> beside the built assembly: one asset per file, named by the file name.
    public static class Resources
    {
        /// <summary>
        /// Each asset here is an empty object named after its file, with no content loaded, unlike
        /// Unity, which loads the asset itself from the project's Resources folders.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object, new()
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            return Directory.Exists(folder)
                ? Directory.GetFiles(folder).OrderBy(f => f).Select(f => new T { name = Path.GetFileNameWithoutExtension(f) }).ToArray()
                : new T[0];
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// Takes effect at the end of the frame.
        public static void LoadScene(string sceneName) { Host.sceneToLoad = sceneName; }
    }
}
