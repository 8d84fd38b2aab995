// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement,
// UnityEngine.Advertisements): only the members that src/, play/ and the tests call. It holds the
// scene's objects and plays their frames; nothing is drawn or heard, so what would be is logged.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine {
    public class HideInInspector : Attribute { }
    public enum RuntimePlatform { Android, IPhonePlayer }
    public struct Color { public static Color green; }

    /// <summary>
    /// Fixed at Android in this stub and assignable, unlike Unity, which reports the platform the
    /// player runs on.
    /// </summary>
    public static class Application { public static RuntimePlatform platform = RuntimePlatform.Android; }

    public static class Debug {
        public static readonly List<string> lines = new List<string>();
        public static void Log(object message) { lines.Add(message.ToString()); Console.WriteLine(message); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Time {
        /// <summary>
        /// Assignable fields here, advanced only by Engine.Frame; in Unity, deltaTime, time and
        /// frameCount are read-only.
        /// </summary>
        public static float timeScale = 1, deltaTime, time;
        public static int frameCount;
    }

    public static class PlayerPrefs {
        public static readonly SortedDictionary<string, int> values = new SortedDictionary<string, int>();
        public static int GetInt(string key) { return values.TryGetValue(key, out int v) ? v : 0; }
        public static void SetInt(string key, int value) { values[key] = value; }
        /// <summary>
        /// Save does nothing and values live only in memory, so nothing carries over to the next
        /// run; Unity writes them to persistent storage.
        /// </summary>
        public static void Save() { }
    }

    public static class Mathf {
        public const float Deg2Rad = MathF.PI / 180;
        public static float Clamp(float v, float min, float max) { return Math.Clamp(v, min, max); }
        public static float LerpAngle(float a, float b, float t) {
            float delta = ((b - a) % 360 + 360) % 360;
            if (delta > 180) delta -= 360;
            return a + delta * Clamp(t, 0, 1);
        }
    }

    public struct Vector3 {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        internal Vector3(N.Vector3 v) : this(v.X, v.Y, v.Z) { }
        internal N.Vector3 num => new N.Vector3(x, y, z);
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public float magnitude => num.Length();
        public float sqrMagnitude => num.LengthSquared();
        public Vector3 normalized => new Vector3(N.Vector3.Normalize(num));
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.num + b.num); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.num - b.num); }
        public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.num * f); }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return new Vector3(N.Vector3.Lerp(a.num, b.num, Mathf.Clamp(t, 0, 1))); }
        public override string ToString() { return $"({x:0.##}, {y:0.##}, {z:0.##})"; }
    }

    public struct Quaternion {
        internal N.Quaternion q;
        internal Quaternion(N.Quaternion q) { this.q = q; }
        public static Quaternion identity => new Quaternion(N.Quaternion.Identity);
        // Unity turns about z, then x, then y: the order of yaw, pitch and roll.
        public static Quaternion Euler(float x, float y, float z) { return new Quaternion(N.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad)); }
        public static Quaternion Euler(Vector3 e) { return Euler(e.x, e.y, e.z); }
        public static Quaternion Inverse(Quaternion r) { return new Quaternion(N.Quaternion.Inverse(r.q)); }
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) { return new Quaternion(N.Quaternion.Slerp(a.q, b.q, Mathf.Clamp(t, 0, 1))); }
        public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }
        public static Quaternion LookRotation(Vector3 forward, Vector3 up) {
            N.Vector3 f = N.Vector3.Normalize(forward.num), r = N.Vector3.Normalize(N.Vector3.Cross(up.num, f)), u = N.Vector3.Cross(f, r);
            return new Quaternion(N.Quaternion.CreateFromRotationMatrix(new N.Matrix4x4(r.X, r.Y, r.Z, 0, u.X, u.Y, u.Z, 0, f.X, f.Y, f.Z, 0, 0, 0, 0, 1)));
        }
        public static Quaternion operator *(Quaternion a, Quaternion b) { return new Quaternion(a.q * b.q); }
        public static Vector3 operator *(Quaternion a, Vector3 v) { return new Vector3(N.Vector3.Transform(v.num, a.q)); }
        public Vector3 eulerAngles {
            get {
                Vector3 f = this * Vector3.forward, r = this * new Vector3(1, 0, 0), u = this * Vector3.up;
                Func<double, float> deg = a => (float)((a / Mathf.Deg2Rad % 360 + 360) % 360);
                return new Vector3(deg(Math.Asin(Math.Clamp(-f.y, -1, 1))), deg(Math.Atan2(f.x, f.z)), deg(Math.Atan2(r.y, u.y)));
            }
        }
        public override string ToString() { return eulerAngles.ToString(); }
    }

    public class Object {
        string objectName;
        internal bool destroyed;
        public virtual string name { get { return objectName; } set { objectName = value; } }
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        // There is no art to copy: the copy is a new object of the same name at the spot.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
            GameObject copy = new GameObject(original.name + "(Clone)");
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy as T;
        }
        public static void Destroy(Object obj, float t = 0) {
            // Destroying a component only marks it destroyed and leaves it in its object's list,
            // so GetComponent still returns it; Unity removes it.
            Engine.Later(t, null, () => { if (obj is GameObject g) g.Remove(); else obj.destroyed = true; });
        }
        public override string ToString() { return name; }
    }

    public class GameObject : Object {
        /// <summary>
        /// Any string is accepted as a tag, unlike Unity, which throws when an undefined tag is
        /// set.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        bool active = true;
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public GameObject gameObject => this;
        public GameObject(string name) {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only OnEnable is ever sent: turning an object or behaviour off sends no OnDisable,
        /// unlike Unity.
        /// </summary>
        public void SetActive(bool value) { if (active != value) { active = value; Engine.Refresh(); } }
        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
        public T AddComponent<T>() where T : Component, new() {
            T c = new T { gameObject = this };
            components.Add(c);
            Engine.Refresh();
            return c;
        }
        internal void Remove() {
            foreach (Transform child in transform.children.ToList()) child.gameObject.Remove();
            transform.parent = null;
            destroyed = true;
            components.ForEach(c => c.destroyed = true);
            Engine.objects.Remove(this);
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public bool CompareTag(string t) { return gameObject.tag == t; }
    }

    public class Behaviour : Component {
        bool on = true;
        public bool enabled { get { return on; } set { if (on != value) { on = value; Engine.Refresh(); } } }
        internal bool live => on && !destroyed && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour {
        public void Invoke(string methodName, float time) { Engine.Later(time, this, () => Engine.Send(this, methodName), methodName); }
        public void CancelInvoke(string methodName) { Engine.timers.RemoveAll(t => t.owner == this && t.method == methodName); }
        /// <summary>
        /// Returns nothing here, unlike Unity, which returns a Coroutine.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) { Engine.StartRoutine(this, routine); }
    }

    public class Transform : Component {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Transform parent {
            get { return parentTransform; }
            set {
                Vector3 p = position; Quaternion r = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = p; rotation = r;
                Engine.Refresh();
            }
        }
        public Vector3 position {
            get { return parent == null ? localPosition : parent.TransformPoint(localPosition); }
            set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
        }
        public Quaternion rotation {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public int childCount => children.Count;
        public Transform GetChild(int index) { return children[index]; }
        public Vector3 TransformPoint(Vector3 p) { return position + rotation * p; }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public void LookAt(Transform target) { LookAt(target, Vector3.up); }
        public void LookAt(Transform target, Vector3 worldUp) {
            Vector3 to = target.position - position;
            if (to.sqrMagnitude > 0) rotation = Quaternion.LookRotation(to, worldUp);
        }
    }

    /// <summary>
    /// No gravity or mass: bodies move only by their velocity, and colliders are reported but never
    /// pushed apart. Unity's Rigidbody uses gravity by default.
    /// </summary>
    public class Rigidbody : Component {
        public Vector3 velocity, angularVelocity;
        public float drag;
    }

    public class Collider : Component { public bool enabled = true; }
    public class BoxCollider : Collider { public Vector3 size = new Vector3(1, 1, 1); }
    public class CapsuleCollider : Collider { }

    public class Collision {
        public Transform transform;
        public GameObject gameObject => transform.gameObject;
    }

    public struct RaycastHit {
        public Collider collider;
        public Transform transform;
        public Vector3 point;
        public float distance;
    }

    public static class Physics {
        // Boxes are axis-aligned around their object; a ray that starts inside a box misses it.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask) {
            hit = default;
            N.Vector3 o = origin.num, d = direction.normalized.num;
            // Only BoxColliders are tested, with their rotation ignored, so a CapsuleCollider is
            // never hit, unlike in Unity.
            foreach (BoxCollider box in Engine.Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0)) {
                N.Vector3 lo = box.transform.position.num - box.size.num / 2, hi = lo + box.size.num;
                N.Vector3 t1 = (lo - o) / d, t2 = (hi - o) / d;
                N.Vector3 near = N.Vector3.Min(t1, t2), far = N.Vector3.Max(t1, t2);
                float enter = Math.Max(near.X, Math.Max(near.Y, near.Z)), exit = Math.Min(far.X, Math.Min(far.Y, far.Z));
                if (enter < 0 || enter > exit || enter > maxDistance || (hit.collider != null && enter >= hit.distance)) continue;
                hit = new RaycastHit { collider = box, transform = Engine.Body(box), point = origin + direction.normalized * enter, distance = enter };
            }
            return hit.collider != null;
        }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int layerMask) {
            return Raycast(start, end - start, out hit, (end - start).magnitude, layerMask);
        }
    }

    public class Animator : Behaviour {
        public bool applyRootMotion;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetTrigger(string name) { Debug.Log(gameObject.name + " animator: " + name); }
        public void SetBool(string name, bool value) {
            if (GetBool(name) != value) Debug.Log(gameObject.name + " animator: " + name + " " + value);
            bools[name] = value;
        }
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
    }

    public class Animation : Behaviour {
        public bool isPlaying;
        public void Play() { isPlaying = true; Debug.Log(gameObject.name + " animation plays"); }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour {
        public float pitch = 1;
        public bool mute;
        public void Play() { Debug.Log(gameObject.name + " plays its sound"); }
        public void PlayOneShot(AudioClip clip) { Debug.Log(gameObject.name + " plays " + clip.name); }
    }

    public class Camera : Behaviour { }

    public class AsyncOperation {
        public float progress;
        public bool isDone;
    }

    /// <summary>
    /// The engine's loop, in place of Unity's player: the scene's objects, the frames, timers and
    /// coroutines. Not a Unity class; play/ and the tests drive it.
    /// </summary>
    public static class Engine {
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(float time, MonoBehaviour owner, string method, Action act)> timers = new List<(float, MonoBehaviour, string, Action)>();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, int frame)> routines = new List<(MonoBehaviour, IEnumerator, int)>();
        static readonly HashSet<Behaviour> started = new HashSet<Behaviour>(), wasLive = new HashSet<Behaviour>();
        static readonly HashSet<string> errors = new HashSet<string>();
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        static bool playing;
        internal static event Action frameEnd;

        public static void Clear() {
            objects.ToList().ForEach(o => o.Remove());
            timers.Clear(); routines.Clear(); started.Clear(); wasLive.Clear(); contacts.Clear(); errors.Clear();
            playing = false;
            frameEnd = null;
        }

        static IEnumerable<Behaviour> Behaviours(IEnumerable<GameObject> of) { return of.SelectMany(o => o.components).OfType<Behaviour>(); }
        static List<Behaviour> Live() { return Behaviours(objects).Where(b => b.live).ToList(); }
        internal static IEnumerable<BoxCollider> Colliders() { return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<BoxCollider>().Where(c => c.enabled); }

        // The object holding the nearest Rigidbody at or above the collider, else the collider's own.
        internal static Transform Body(Component c) {
            for (Transform t = c.transform; t != null; t = t.parent) if (t.GetComponent<Rigidbody>() != null) return t;
            return c.transform;
        }

        // OnEnable goes to each behaviour that has become enabled and active since the last look.
        internal static void Refresh() {
            if (!playing) return;
            foreach (Behaviour b in Behaviours(objects).ToList()) {
                if (b.live && wasLive.Add(b)) Send(b, "OnEnable");
                else if (!b.live) wasLive.Remove(b);
            }
        }

        internal static void Send(Component target, string message, params object[] args) {
            MethodInfo m = target.GetType().GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            // As in Unity, a script's exception is logged and the frame goes on; a repeat is logged once.
            try { m?.Invoke(target, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) {
                string line = $"{e.InnerException.GetType().Name} in {target.GetType().Name}.{message}: {e.InnerException.Message}";
                if (errors.Add(line)) Debug.Log(line);
            }
        }

        internal static void Later(float time, MonoBehaviour owner, Action act, string method = null) {
            timers.Add((Time.time + time, owner, method, act));
        }

        internal static void StartRoutine(MonoBehaviour owner, IEnumerator routine) {
            if (routine.MoveNext()) routines.Add((owner, routine, Time.frameCount));
        }

        public static void Play(float seconds, float step = 0.02f) {
            for (int i = 0; i < Math.Round(seconds / step); i++) Frame(step);
        }

        /// <summary>
        /// Awake is never sent, unlike Unity, and FixedUpdate runs once per frame with the frame's
        /// step rather than on a fixed timestep.
        /// </summary>
        public static void Frame(float step) {
            Time.frameCount++;
            Time.deltaTime = step * Time.timeScale;
            Time.time += Time.deltaTime;
            if (!playing) { playing = true; Refresh(); }
            for (List<Behaviour> due; (due = Live().Where(started.Add).ToList()).Count > 0;) due.ForEach(b => Send(b, "Start"));
            foreach (Behaviour b in Live()) if (b.live) Send(b, "FixedUpdate");
            PhysicsStep();
            foreach (Behaviour b in Live()) if (b.live && started.Contains(b)) Send(b, "Update");
            for (var t = timers.OrderBy(x => x.time).FirstOrDefault(); t.act != null && t.time <= Time.time; t = timers.OrderBy(x => x.time).FirstOrDefault()) {
                timers.Remove(t);
                if (t.owner == null || !t.owner.destroyed) t.act();
            }
            foreach (var r in routines.ToList()) {
                // Only an unfinished AsyncOperation holds a routine back; any other yielded value
                // resumes it on the next frame.
                if (r.frame == Time.frameCount || (r.routine.Current is AsyncOperation op && !op.isDone)) continue;
                if (r.owner.destroyed || !r.routine.MoveNext()) routines.Remove(r);
            }
            frameEnd?.Invoke();
        }

        static void PhysicsStep() {
            foreach (Rigidbody rb in objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody>()).Where(r => r != null)) {
                rb.transform.position += rb.velocity * Time.deltaTime;
                rb.velocity = rb.velocity * Math.Max(0, 1 - rb.drag * Time.deltaTime);
            }
            List<BoxCollider> all = Colliders().ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (BoxCollider a in all) foreach (BoxCollider b in all) {
                if (a == b || Body(a) == Body(b) || Body(a).GetComponent<Rigidbody>() == null) continue;
                N.Vector3 gap = N.Vector3.Abs(a.transform.position.num - b.transform.position.num) - (a.size.num + b.size.num) / 2;
                if (gap.X >= 0 || gap.Y >= 0 || gap.Z >= 0 || now.Contains((b, a))) continue;
                now.Add((a, b));
                if (contacts.Contains((a, b)) || contacts.Contains((b, a))) continue;
                foreach (var (self, other) in new[] { (a, b), (b, a) })
                    foreach (Behaviour s in Behaviours(new[] { self.gameObject }).Where(s => s.live)) Send(s, "OnCollisionEnter", new Collision { transform = Body(other) });
            }
            contacts = now;
        }
    }
}

namespace UnityEngine.UI {
    public class Text : MonoBehaviour { public string text = ""; }

    public class Slider : MonoBehaviour {
        float current;
        public float maxValue = 1;
        /// <summary>
        /// The lower bound is always 0: this Slider has no minValue and no onValueChanged, unlike
        /// Unity's.
        /// </summary>
        public float value { get { return current; } set { current = Mathf.Clamp(value, 0, maxValue); } }
    }
}

namespace UnityEngine.SceneManagement {
    public static class SceneManager {
        /// <summary>Told the scene's name once a load is done and the old scene is emptied; play/ sets it.</summary>
        public static Action<string> loaded;

        public static AsyncOperation LoadSceneAsync(string sceneName) {
            AsyncOperation op = new AsyncOperation();
            Action step = null;
            step = () => {
                // Progress rises by a half at each frame end, so the load finishes on the third:
                // 0.5, then 1, then done. All objects are cleared before loaded is told.
                if (op.progress < 1) { op.progress = Math.Min(1, op.progress + 0.5f); return; }
                op.isDone = true;
                Engine.frameEnd -= step;
                Engine.Clear();
                loaded?.Invoke(sceneName);
            };
            Engine.frameEnd += step;
            return op;
        }
    }
}

namespace UnityEngine.Advertisements {
    public static class Advertisement {
        public static bool ready = true;
        public static bool IsReady() { return ready; }
    }
}
