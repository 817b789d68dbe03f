// Stand-in for the Unity engine: the frame loop, its messages, coroutines, copies and scenes, with
// the host's side (register a scene builder, start, run a frame, read what is drawn and played).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public long frame;
            public double wakeTime;
        }

        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static List<Routine> routines = new List<Routine>();
        internal static List<GameObject> objects = new List<GameObject>();
        internal static readonly List<string> sounds = new List<string>();
        internal static string pendingScene;
        internal static long frameCount;

        public static string sceneName { get; private set; }

        /// <summary>The objects of the current scene, inactive ones included.</summary>
        public static IReadOnlyList<GameObject> Objects => objects;

        public static void RegisterScene(string name, Action build) { builders[name] = build; }

        /// <summary>Takes the object and its children out of the scene, to serve as a prefab.</summary>
        public static GameObject Prefab(GameObject prefab)
        {
            Remove(prefab, false);
            return prefab;
        }

        /// <summary>The sounds played since the last call.</summary>
        public static List<string> TakeSounds()
        {
            var played = sounds.ToList();
            sounds.Clear();
            return played;
        }

        /// <summary>Clears the input and loads the first scene at once.</summary>
        public static void Start(string scene)
        {
            Input.Reset();
            sounds.Clear();
            Load(scene);
        }

        public static void Frame()
        {
            frameCount++;

            foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }

            SendMouseMessages();

            // The loop checks only whether the object is active, not whether the behaviour is
            // enabled, so Start and Update still reach a disabled behaviour; Unity skips both for
            // a disabled one.
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.started))
            {
                if (Live(behaviour)) Send(behaviour, "Update");
            }

            foreach (Routine routine in routines.ToList())
            {
                if (!Live(routine.owner)) routines.Remove(routine);
                else if (routine.frame < frameCount && Time.time >= routine.wakeTime - 1e-6 && !Step(routine)) routines.Remove(routine);
            }

            if (pendingScene != null) Load(pendingScene);
            Input.EndFrame();
        }

        private static void Load(string scene)
        {
            pendingScene = null;
            foreach (GameObject go in objects.ToList()) Remove(go);
            routines = new List<Routine>();
            sceneName = scene;
            builders[scene]();
            Awake(Behaviours());
        }

        private static bool Live(MonoBehaviour behaviour) => behaviour && behaviour.gameObject.activeInHierarchy;

        private static List<MonoBehaviour> Behaviours() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        /// <summary>The components of type T on the active objects of the current scene.</summary>
        public static IEnumerable<T> Active<T>() where T : Component =>
            objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).Where(c => c != null);

        internal static void Awake(List<MonoBehaviour> behaviours)
        {
            foreach (MonoBehaviour behaviour in behaviours) Send(behaviour, "Awake");
        }

        // OnMouseOver every frame, and OnMouseDown on a left click, for the topmost active object
        // whose collider holds the mouse's world point.
        private static void SendMouseMessages()
        {
            Camera camera = Camera.main;
            if (camera == null) return;
            Vector3 point = camera.ScreenToWorldPoint(Input.mousePosition);
            // Unity picks the object by a physics raycast from the camera and also sends
            // OnMouseEnter, OnMouseExit, OnMouseUp and OnMouseDrag; this stub tests only the x and
            // y distance to each sphere, ranks hits by SpriteRenderer sortingOrder and sends just
            // the two messages.
            GameObject hit = Active<SphereCollider>()
                .Where(c => Vector2.Distance(c.transform.position, point) <= c.worldRadius)
                .Select(c => c.gameObject)
                .OrderByDescending(o => o.GetComponent<SpriteRenderer>()?.sortingOrder ?? int.MinValue)
                .FirstOrDefault();
            if (hit == null) return;
            foreach (MonoBehaviour behaviour in hit.components.OfType<MonoBehaviour>().ToList())
            {
                Send(behaviour, "OnMouseOver");
                if (Input.GetMouseButtonDown(0)) Send(behaviour, "OnMouseDown");
            }
        }

        // Messages are looked up on the runtime type first, private ones and ones that hide a base
        // method included. As in Unity, an error is reported and the frame goes on.
        private static void Send(MonoBehaviour behaviour, string message)
        {
            var key = (behaviour.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                for (Type type = key.Item1; method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                }
                messages[key] = method;
            }
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine($"error in {behaviour.GetType().Name}.{message}: {e.InnerException}");
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator steps)
        {
            var routine = new Routine { owner = owner, steps = steps };
            if (Step(routine)) routines.Add(routine);
        }

        // Runs the routine to its next yield: null and WaitForEndOfFrame resume next frame,
        // WaitForSeconds once that much game time has passed.
        private static bool Step(Routine routine)
        {
            try
            {
                if (!routine.steps.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"error in a coroutine of {routine.owner.GetType().Name}: {e}");
                return false;
            }
            routine.frame = frameCount;
            // Unity resumes WaitForEndOfFrame at the end of the same frame and runs a yielded
            // IEnumerator or Coroutine as a nested routine before resuming; here any such value,
            // like null, waits a single frame.
            routine.wakeTime = routine.steps.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
            return true;
        }

        internal static void Remove(GameObject go, bool destroy = true)
        {
            for (int i = go.transform.childCount - 1; i >= 0; i--) Remove(go.transform.GetChild(i).gameObject, destroy);
            // The removed objects only get a flag here, with no OnDisable or OnDestroy, which
            // Unity sends when it destroys objects or unloads their scene.
            objects.Remove(go);
            if (!destroy) return;
            go.destroyed = true;
            foreach (Component component in go.components) component.destroyed = true;
        }

        // Copies as Unity does: public and [SerializeField] fields are copied, lists and arrays as new
        // ones, and references into the copied hierarchy point at the copies.
        internal static GameObject Clone(GameObject source, Dictionary<Object, Object> copies)
        {
            GameObject copy = CloneObjects(source, source.name + "(Clone)", copies);
            foreach (var pair in copies)
            {
                if (pair.Key is Component original) CopyFields(original, (Component)pair.Value, copies);
            }
            return copy;
        }

        private static GameObject CloneObjects(GameObject source, string name, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(name) { tag = source.tag };
            copy.SetActive(source.activeSelf);
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            foreach (Component component in source.components.Where(c => !(c is Transform)))
            {
                var made = (Component)Activator.CreateInstance(component.GetType(), true);
                made.gameObject = copy;
                copy.components.Add(made);
                copies[component] = made;
            }
            for (int i = 0; i < source.transform.childCount; i++)
            {
                GameObject child = source.transform.GetChild(i).gameObject;
                CloneObjects(child, child.name, copies).transform.parent = copy.transform;
            }
            return copy;
        }

        private static void CopyFields(Component original, Component copy, Dictionary<Object, Object> copies)
        {
            for (Type type = original.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Unity skips public fields marked NonSerialized and gives the copy new
                    // instances of Serializable plain classes, while this stub copies every public
                    // field and lets the copy share such class instances with the original.
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                        field.SetValue(copy, CopyValue(field.GetValue(original), copies));
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> copies)
        {
            switch (value)
            {
                case Object o:
                    return copies.TryGetValue(o, out Object copy) ? copy : o;
                case Array array:
                    var newArray = (Array)array.Clone();
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), copies), i);
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list) newList.Add(CopyValue(item, copies));
                    return newList;
                default:
                    return value;
            }
        }
    }
}
