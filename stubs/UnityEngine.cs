// Stand-in for the Unity engine core (UnityEngine): objects and their null semantics, GameObject, Transform,
// RectTransform, MonoBehaviour lifecycle, coroutines, the frame loop, Instantiate, ScriptableObject, Time, Random,
// PlayerPrefs, Input, Application, Debug, Mathf, vectors and colours. Unity itself can't be had here; this file
// does the part of its work that the game's scripts call, written from their call sites. EngineHost is the
// stand-in's own side: the host (example/) and the tests drive the frames, keys and clicks through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal int instanceId = ++nextId;
        internal bool destroyed;
        string objectName;
        public virtual string name { get => objectName; set => objectName = value; }

        static bool IsDead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsDead(a), bn = IsDead(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsDead(o);
        public override bool Equals(object other) => other == null ? destroyed : other is Object o && this == o;
        public override int GetHashCode() => instanceId;
        /// <summary>
        /// Uses the short type name; Unity's own ToString gives the full name with its namespace,
        /// such as UnityEngine.GameObject.
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static Object Instantiate(Object original) => Engine.Clone(original, null, false);
        public static Object Instantiate(Object original, Transform parent) => Engine.Clone(original, parent, false);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Engine.Clone(original, parent, instantiateInWorldSpace);
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Engine.Clone(original, parent, worldPositionStays);

        public static void Destroy(Object obj) { if (obj) Engine.pendingDestroy.Add(obj); }
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects: " + go.name); return; }
            go.keptOnLoad = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true, keptOnLoad, isAssetRoot;
        internal readonly int order;
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            // Every GameObject gets a RectTransform here, where Unity gives a plain Transform
            // unless the object is made for UI, so a check that `transform is RectTransform` is
            // true for all objects.
            transform = new RectTransform();
            transform.gameObject = this;
            components.Add(transform);
            order = instanceId;
            Engine.objects.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => !destroyed && !IsAsset && ActiveChain;
        internal bool ActiveChain => activeSelfFlag && (transform.parent == null || transform.parent.gameObject.ActiveChain);
        internal bool IsAsset => transform.root.gameObject.isAssetRoot;

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            var before = Engine.ActiveSnapshot(this);
            activeSelfFlag = value;
            Engine.ApplyActivation(before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Engine.Attach(this, c);
            Engine.Awaken(c);
            return c;
        }
        public T GetComponent<T>() => (T)(object)components.FirstOrDefault(c => c is T && !c.destroyed);
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Engine.Walk(transform, t => t == transform || includeInactive || t.gameObject.activeSelfFlag,
                t => list.AddRange(t.gameObject.components.Where(c => !c.destroyed).OfType<T>()));
            return list.ToArray();
        }

        public static GameObject Find(string name)
        {
            var parts = name.Trim('/').Split('/');
            foreach (var go in Engine.SceneObjects())
            {
                if (go.name != parts[0] || !go.activeInHierarchy) continue;
                if (name.StartsWith("/") && go.transform.parent != null) continue;
                var t = parts.Length == 1 ? go.transform : go.transform.Find(string.Join("/", parts.Skip(1)));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
    }

    public class Component : Object
    {
        GameObject owner;
        public GameObject gameObject { get => owner; internal set => owner = value; }
        public Transform transform => owner?.transform;
        public override string name { get => owner?.name; set { if (owner != null) owner.name = value; } }
        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public Transform root => parentT == null ? this : parentT.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Vector3 position
        {
            // The parent's scale plays no part, and there is no rotation. A child at local (1,0,0)
            // under a parent at (5,0,0) with scale 2 is at (6,0,0) here but at (7,0,0) in Unity.
            get => parentT == null ? localPosition : parentT.position + localPosition;
            set => localPosition = parentT == null ? value : value - parentT.position;
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            var world = position;
            var before = Engine.ActiveSnapshot(gameObject);
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays) position = world;
            Engine.ApplyActivation(before);
        }
        internal void SetParentRaw(Transform p) { parentT?.children.Remove(this); parentT = p; p?.children.Add(this); }

        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => !c.destroyed && c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public IEnumerator GetEnumerator() => children.Where(c => !c.destroyed).ToList().GetEnumerator();
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);

        /// <summary>
        /// A root has no parent here, so its size is sizeDelta alone (100 by 100 unless set) and
        /// stretched anchors on it add nothing; Unity sizes a root canvas to the screen.
        /// </summary>
        Vector2 ParentSize => parent is RectTransform p ? new Vector2(p.rect.width, p.rect.height) : Vector2.zero;
        public Rect rect
        {
            get
            {
                var ps = ParentSize;
                float w = sizeDelta.x + ps.x * (anchorMax.x - anchorMin.x), h = sizeDelta.y + ps.y * (anchorMax.y - anchorMin.y);
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }
        /// <summary>
        /// Taken straight from localPosition whatever the anchors. In Unity it is measured from the
        /// anchor reference point, so with anchors at the bottom-left of a centred 200-wide parent,
        /// Unity's localPosition.x is anchoredPosition.x - 100; here the two stay equal.
        /// </summary>
        public Vector2 anchoredPosition { get => new Vector2(localPosition.x, localPosition.y); set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set { var d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set { var d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
        }
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var ps = ParentSize;
            if (axis == Axis.Horizontal) sizeDelta = new Vector2(size - ps.x * (anchorMax.x - anchorMin.x), sizeDelta.y);
            else sizeDelta = new Vector2(sizeDelta.x, size - ps.y * (anchorMax.y - anchorMin.y));
        }
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;
        internal bool awoken, onEnableCalled, started;
        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (!awoken || !gameObject.activeInHierarchy) return;
                if (value) Engine.CallEnable(this); else Engine.CallDisable(this);
            }
        }
        internal void SetEnabledRaw(bool value) => enabledFlag = value;
        public bool isActiveAndEnabled => enabledFlag && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!"); return null; }
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in coroutines.Where(c => c.Holds(routine)).ToList()) c.Stop(); }
        public void StopCoroutine(Coroutine routine) => routine?.Stop();
        public void StopAllCoroutines() { foreach (var c in coroutines.ToList()) c.Stop(); }
        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitFor;
        float resumeAt;
        int startedFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
        internal bool Holds(IEnumerator e) => stack.Contains(e);
        internal void Stop() { done = true; owner.coroutines.Remove(this); }

        internal void Tick()
        {
            if (done) return;
            // Unity stops a behaviour's coroutines as soon as its GameObject is deactivated. Here
            // they stop only when a tick finds the object inactive, so one deactivated and
            // reactivated between ticks keeps its coroutines running.
            if (!owner || !owner.gameObject.activeInHierarchy) { Stop(); return; }
            if (waitFor is WaitForSeconds && Time.time < resumeAt) return;
            if (waitFor is Coroutine c && !c.done) return;
            // Only a null yield is held to a later frame. A WaitForSeconds whose time is already
            // reached (such as WaitForSeconds(0)), or a yielded value of any other type, lets the
            // next Tick resume the coroutine. That can be the same frame, since coroutines started
            // in Start or Update are ticked later in that frame; Unity waits at least one frame in
            // these cases.
            if (waitFor == null && startedFrame == Time.frameCount) return;
            Step();
        }

        internal void Step()
        {
            while (!done)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                waitFor = y;
                startedFrame = Time.frameCount;
                if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                return;
            }
        }
    }

    public class ScriptableObject : Object
    {
        public ScriptableObject()
        {
            // Named after its type; Unity leaves a new ScriptableObject's name empty.
            name = GetType().Name;
            // OnEnable runs inside the base constructor, so before any constructor body of the
            // subclass. Clone builds a copy through this constructor and copies the fields
            // afterwards, so the copy's OnEnable sees default values, where Unity's sees the
            // copied ones.
            Engine.Call(this, "OnEnable");
        }
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public class Sprite : Object
    {
        public Sprite() { name = "Sprite"; }
        public Sprite(string name) { this.name = name; }
    }
    public class Renderer : Component
    {
        public int sortingOrder;
    }
    public class MeshRenderer : Renderer { }
    public sealed class Camera : Behaviour
    {
    }
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera;
    }
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true, blocksRaycasts = true;
    }
    public interface ICanvasRaycastFilter { bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera); }

    // ---- attributes ----
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    public sealed class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; public int order; }

    // ---- values ----
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public static Vector2 Scale(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => a * d;
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static bool operator ==(Vector2 a, Vector2 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override bool Equals(object o) => o is Vector2 v && this == v;
        public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode();
        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) : this(x, y, 0) { }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return LerpUnclamped(a, b, t); }
        public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object o) => o is Vector3 v && this == v;
        public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode();
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1) { }
        public static Color white => new Color(1, 1, 1);
        public static Color red => new Color(1, 0, 0);
        /// <summary>
        /// Compares each channel exactly; Unity's Color == goes through Vector4 equality, which
        /// treats colours closer than about 1e-5 as equal.
        /// </summary>
        public static bool operator ==(Color x, Color y) => x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
        public static bool operator !=(Color x, Color y) => !(x == y);
        public override bool Equals(object o) => o is Color c && this == c;
        public override int GetHashCode() => r.GetHashCode() ^ g.GetHashCode() ^ b.GetHashCode() ^ a.GetHashCode();
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => Clamp(v, 0, 1);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Random
    {
        internal static System.Random rng = new System.Random();
        /// <summary>
        /// Seeds System.Random, so a given seed yields a different sequence from the one Unity's
        /// generator gives for that seed.
        /// </summary>
        public static void InitState(int seed) => rng = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : rng.Next(minInclusive, maxExclusive);
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)rng.NextDouble() * (maxInclusive - minInclusive);
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Read once from the file at FilePath, when PlayerPrefs is first used, where Unity keeps
        /// prefs in the platform's own store.
        /// </summary>
        static readonly Dictionary<string, object> prefs = Load();
        // The file that Save() writes and the start reads back; UNITY_PREFS_FILE moves it.
        internal static string FilePath => Environment.GetEnvironmentVariable("UNITY_PREFS_FILE") ?? Path.Combine(AppContext.BaseDirectory, "player.prefs");

        static Dictionary<string, object> Load()
        {
            var d = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return d;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                var p = line.Split('\t');
                if (p.Length != 3) continue;
                var key = Uri.UnescapeDataString(p[1]);
                var val = Uri.UnescapeDataString(p[2]);
                d[key] = p[0] == "i" ? int.Parse(val) : p[0] == "f" ? float.Parse(val, System.Globalization.CultureInfo.InvariantCulture) : (object)val;
            }
            return d;
        }
        /// <summary>
        /// Only Save writes the file: one line per key, with a type letter, the key and the value,
        /// tab-separated and URL-escaped, so SetFloat("vol", 0.5f) gives f, vol, 0.5. Nothing
        /// writes on quit, whereas Unity also saves prefs when the application quits.
        /// </summary>
        public static void Save() => File.WriteAllLines(FilePath, prefs.Select(kv =>
            (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(kv.Key) + "\t" +
            Uri.EscapeDataString(Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture))));
        public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => prefs[key] = value;
        public static void SetFloat(string key, float value) => prefs[key] = value;
        public static void SetString(string key, string value) => prefs[key] = value ?? "";
        public static void DeleteAll() => prefs.Clear();
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, Mouse0, Mouse1
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public static class Application
    {
        /// <summary>
        /// A fixed string here, where Unity returns the version set in the player settings.
        /// </summary>
        public static string version => "1.0.0";
        /// <summary>
        /// Only logs the address; Unity opens it in the browser or in the app that handles it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("[OpenURL] " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => EngineHost.Print(Convert.ToString(message));
        public static void LogWarning(object message) => EngineHost.Print("[Warning] " + message);
        public static void LogError(object message) => EngineHost.Print("[Error] " + message);
        public static void LogException(Exception e) => EngineHost.Print("[Exception] " + e.GetType().Name + ": " + e.Message + "\n" + string.Join("\n", (e.StackTrace ?? "").Split('\n').Take(4)));
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        // Inspector wiring: kept by RemoveAllListeners and copied by Instantiate with its target remapped.
        internal readonly List<Delegate> persistent = new List<Delegate>();
        internal readonly List<Delegate> runtime = new List<Delegate>();
        internal IEnumerable<Delegate> Calls => persistent.Concat(runtime).ToList();
        public void RemoveAllListeners() => runtime.Clear();
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => runtime.Add(call);
        public void AddPersistentListener(UnityAction call) => persistent.Add(call);
        public void Invoke() { foreach (UnityAction c in Calls) c(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => runtime.Add(call);
        public void AddPersistentListener(UnityAction<T0> call) => persistent.Add(call);
        public void Invoke(T0 arg) { foreach (UnityAction<T0> c in Calls) c(arg); }
    }
}

namespace UnityEngine
{
    using UnityEngine.Events;

    // The stand-in's own machinery: object registry, lifecycle calls, cloning, destroying and the frame loop.
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Action> buildSettings = new List<Action>();
        internal static int building, activeScene = -1;
        internal static int? pendingScene;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static List<GameObject> SceneObjects() => objects.Where(o => !o.destroyed && !o.IsAsset).ToList();
        internal static List<Component> LiveComponents() =>
            SceneObjects().SelectMany(o => o.components).Where(c => !c.destroyed).OrderBy(c => c.instanceId).ToList();
        internal static List<Behaviour> LiveBehaviours() => LiveComponents().OfType<Behaviour>().ToList();

        internal static void Walk(Transform t, Func<Transform, bool> enter, Action<Transform> visit)
        {
            if (t.destroyed || !enter(t)) return;
            visit(t);
            foreach (var c in t.children.ToList()) Walk(c, enter, visit);
        }
        internal static List<GameObject> Tree(GameObject root)
        {
            var list = new List<GameObject>();
            Walk(root.transform, t => true, t => list.Add(t.gameObject));
            return list;
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(type, name)] = m;
        }

        internal static object Call(object target, string name, object arg = null)
        {
            var m = Method(target.GetType(), name);
            if (m == null) return null;
            try
            {
                var ps = m.GetParameters();
                return m.Invoke(target, ps.Length == 0 ? null : new[] { arg ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) });
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.gameObject = go;
            go.components.Add(c);
        }

        internal static void Awaken(Component c)
        {
            if (building > 0 || !(c is Behaviour b) || b.awoken || !c.gameObject.activeInHierarchy) return;
            b.awoken = true;
            Call(b, "Awake");
            if (b.enabled && !b.onEnableCalled && !b.destroyed && b.gameObject.activeInHierarchy) CallEnable(b);
        }
        internal static void CallEnable(Behaviour b) { b.onEnableCalled = true; Call(b, "OnEnable"); }
        internal static void CallDisable(Behaviour b)
        {
            if (!b.onEnableCalled) return;
            b.onEnableCalled = false;
            Call(b, "OnDisable");
        }

        internal static List<(GameObject go, bool was)> ActiveSnapshot(GameObject go) =>
            Tree(go).Select(g => (g, g.activeInHierarchy)).ToList();

        internal static void ApplyActivation(List<(GameObject go, bool was)> before)
        {
            if (building > 0) return;
            foreach (var (g, was) in before)
            {
                bool now = g.activeInHierarchy;
                if (was == now || g.destroyed) continue;
                foreach (var b in g.components.OfType<Behaviour>().ToList())
                {
                    if (b.destroyed) continue;
                    if (now)
                    {
                        if (!b.awoken) Awaken(b);
                        else if (b.enabled && !b.onEnableCalled && g.activeInHierarchy) CallEnable(b);
                    }
                    else CallDisable(b);
                }
            }
        }

        internal static void AwakenAll(IEnumerable<GameObject> gos)
        {
            foreach (var g in gos.ToList())
                foreach (var c in g.components.ToList())
                    if (!c.destroyed && g.activeInHierarchy) Awaken(c);
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(srcGo, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, pair.Value, map);
            root.name = srcGo.name + "(Clone)";
            if (parent != null)
            {
                // When worldPositionStays is true, the clone is placed at the source's
                // localPosition taken as a world position. For a root original that is its world
                // position; for a child original, Unity would keep its true world position, which
                // includes its parents' positions.
                var world = srcGo.transform.localPosition;
                root.transform.SetParentRaw(parent);
                if (worldPositionStays) root.transform.position = world;
            }
            if (building == 0 && root.activeInHierarchy) AwakenAll(Tree(root));
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { activeSelfFlag = src.activeSelfFlag };
            map[src] = go;
            var st = (RectTransform)src.transform;
            var dt = (RectTransform)go.transform;
            map[st] = dt;
            dt.localPosition = st.localPosition; dt.localScale = st.localScale;
            dt.anchorMin = st.anchorMin; dt.anchorMax = st.anchorMax; dt.pivot = st.pivot; dt.sizeDelta = st.sizeDelta;
            foreach (var c in src.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(go, nc);
                if (c is Behaviour b) ((Behaviour)nc).SetEnabledRaw(b.enabled);
                map[c] = nc;
            }
            foreach (var child in src.transform.children.Where(c => !c.destroyed))
                CloneTree(child.gameObject, map).transform.SetParentRaw(dt);
            return go;
        }

        static bool Serialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType) &&
            (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null);

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            for (var t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case UnityEventBase ev:
                    var ne = (UnityEventBase)Activator.CreateInstance(ev.GetType(), true);
                    foreach (var d in ev.persistent)
                        ne.persistent.Add(d.Target is Object t && map.TryGetValue(t, out var nt) ? Delegate.CreateDelegate(d.GetType(), nt, d.Method) : d);
                    return ne;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    return na;
                // Dictionaries are copied entry by entry, unlike Unity's serializer, which does
                // not copy Dictionary fields.
                case IDictionary d:
                    var nd = (IDictionary)Activator.CreateInstance(v.GetType());
                    foreach (DictionaryEntry e in d) nd[CopyValue(e.Key, map, depth)] = CopyValue(e.Value, map, depth);
                    return nd;
                case IList l when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) nl.Add(CopyValue(e, map, depth));
                    return nl;
            }
            var type = v.GetType();
            if (type.IsValueType) return v;
            // Nested serializable objects are copied eight levels deep, and deeper ones are shared
            // by reference; Unity's serializer stops at a depth of ten instead of sharing.
            if (type.IsSerializable && depth < 8)
            {
                var copy = Activator.CreateInstance(type, true);
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            // A value of a class not marked [Serializable] is shared between the original and the
            // copy. Unity does not serialize such a field, so its clone keeps whatever its own
            // constructor gives.
            return v;
        }

        // ---- Destroy ----
        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                var tree = Tree(go);
                foreach (var g in tree) foreach (var b in g.components.OfType<Behaviour>().ToList()) if (g.activeInHierarchy) CallDisable(b);
                foreach (var g in tree) foreach (var b in g.components.OfType<Behaviour>().ToList()) if (b.awoken && !b.destroyed) Call(b, "OnDestroy");
                foreach (var g in tree)
                {
                    foreach (var c in g.components) c.destroyed = true;
                    g.destroyed = true;
                }
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Can't destroy Transform component of " + c.name); return; }
                if (c is Behaviour b)
                {
                    if (c.gameObject.activeInHierarchy) CallDisable(b);
                    if (b.awoken) Call(b, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        // ---- Scenes and the frame ----
        internal static void LoadNow(int index)
        {
            if (index < 0 || index >= buildSettings.Count) { Debug.LogError("Scene " + index + " is not in the build settings"); return; }
            foreach (var root in SceneObjects().Where(o => o.transform.parent == null && !o.keptOnLoad)) DestroyNow(root);
            activeScene = index;
            building++;
            try { buildSettings[index](); }
            catch (Exception e) { Debug.LogException(e); }
            finally { building--; }
            AwakenAll(SceneObjects().Where(o => o.transform.parent == null).SelectMany(Tree));
            foreach (var b in LiveBehaviours().Where(b => b.isActiveAndEnabled && b.awoken)) Call(b, "OnLevelWasLoaded", index);
        }

        internal static void Frame(float dt)
        {
            // Not capped: Unity limits a frame's deltaTime to Time.maximumDeltaTime, but here a
            // long step passed to Frame moves time, and every WaitForSeconds, by its full length.
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            Input.down.Clear();
            Input.down.UnionWith(Input.pressed);
            Input.pressed.Clear();

            for (int guard = 0; guard < 100; guard++)
            {
                var starting = LiveBehaviours().Where(b => b is MonoBehaviour && b.awoken && !b.started && b.isActiveAndEnabled).ToList();
                if (starting.Count == 0) break;
                foreach (var b in starting)
                {
                    if (b.destroyed || b.started || !b.isActiveAndEnabled) continue;
                    b.started = true;
                    if (Call(b, "Start") is IEnumerator routine) ((MonoBehaviour)b).StartCoroutine(routine);
                }
            }
            // Only Start and Update are sent each frame; Unity's FixedUpdate, LateUpdate and other
            // per-frame messages are never called here.
            foreach (var b in LiveBehaviours())
                if (b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, "Update");
            foreach (var mb in LiveBehaviours().OfType<MonoBehaviour>())
                foreach (var co in mb.coroutines.ToList()) co.Tick();
            EngineHost.RaiseAfterCoroutines(Time.deltaTime);
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToList();
                pendingDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            objects.RemoveAll(o => o.destroyed);
            if (pendingScene is int next) { pendingScene = null; LoadNow(next); }
        }

    }

    // The stand-in's host side: what Unity's player does around the scripts (start, frames, keys, clicks, the screen).
    public static class EngineHost
    {
        public static bool Echo = true;
        public static readonly List<string> Logged = new List<string>();
        public static event Action<float> AfterCoroutines;
        internal static void RaiseAfterCoroutines(float dt) => AfterCoroutines?.Invoke(dt);

        internal static void Print(string line)
        {
            Logged.Add(line);
            if (Echo) Console.WriteLine(line);
        }

        public static void RegisterBuildSettings(params Action[] sceneBuilders)
        {
            Engine.buildSettings.Clear();
            Engine.buildSettings.AddRange(sceneBuilders);
        }

        public static GameObject NewPrefab(string name) => new GameObject(name) { isAssetRoot = true };
        public static void LoadSceneNow(int index) => Engine.LoadNow(index);
        public static void Frame(float dt) => Engine.Frame(dt);
        public static void Run(float seconds, float step = 0.02f)
        {
            for (float t = 0; t < seconds - 1e-4f; t += step) Engine.Frame(step);
        }
        public static void PressKey(KeyCode key) => Input.pressed.Add(key);

        public static string PathOf(GameObject go) => go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;

        static string TextOf(Component c)
        {
            var p = c.GetType().GetProperty("text", typeof(string)) ?? c.GetType().GetProperty("NameText", typeof(string));
            if (p != null) return (string)p.GetValue(c);
            return c.GetType().GetField("text") is FieldInfo f && f.FieldType == typeof(string) ? (string)f.GetValue(c) : null;
        }
        static string LabelOf(GameObject go) =>
            go.GetComponentsInChildren<Component>().Select(TextOf).FirstOrDefault(t => !string.IsNullOrEmpty(t));

        public static string Click(string name) => Use(name, "button", c => c is UI.Button, c => ((UI.Button)c).onClick.Invoke());

        // As a player's drag or pick: a slider through `value` (onValueChanged fires), a dropdown to one of its options.
        public static string Set(string name, float value) => Use(name, "slider or dropdown", c => c is UI.Slider || c is TMPro.TMP_Dropdown, c =>
        {
            if (c is UI.Slider s) s.value = value;
            else ((TMPro.TMP_Dropdown)c).value = Math.Clamp((int)value, 0, ((TMPro.TMP_Dropdown)c).options.Count - 1);
        });

        // A control as a player reaches it (by object name, path or visible text): only when it is active, enabled,
        // interactable and no CanvasGroup above it blocks it. Returns why it was refused, or null once used.
        static string Use(string name, string kind, Func<Behaviour, bool> isKind, Action<Behaviour> use)
        {
            var controls = Engine.LiveComponents().OfType<Behaviour>().Where(isKind)
                .Where(b => b.name == name || PathOf(b.gameObject).EndsWith("/" + name) || PathOf(b.gameObject) == name || LabelOf(b.gameObject) == name).ToList();
            if (controls.Count == 0) return "no " + kind + " " + name;
            var control = controls.FirstOrDefault(b => b.gameObject.activeInHierarchy);
            if (control == null) return name + " is hidden";
            if (control is UI.Selectable selectable && !selectable.interactable || !control.enabled) return name + " is not interactable";
            for (var t = control.transform; t != null; t = t.parent)
            {
                var group = t.gameObject.GetComponent<CanvasGroup>();
                if (group != null && !group.interactable) return name + " is blocked by the CanvasGroup on " + t.name;
            }
            try { use(control); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException ti ? ti.InnerException : e); }
            return null;
        }

        public static string Screen()
        {
            var lines = new List<string>();
            foreach (var root in Engine.SceneObjects().Where(o => o.transform.parent == null))
                Engine.Walk(root.transform, t => t.gameObject.activeSelf, t =>
                {
                    foreach (var c in t.gameObject.components.Where(c => !c.destroyed && !(c is Behaviour b && !b.enabled)))
                    {
                        if (c is UI.Button b)
                            lines.Add("button " + t.name + " [" + LabelOf(t.gameObject) + "]" + (b.interactable ? "" : " (disabled)"));
                        else if (c is UI.Slider s)
                            lines.Add("slider " + t.name + " = " + s.value + " (" + s.minValue + ".." + s.maxValue + ")");
                        else if (c is TMPro.TMP_Dropdown d)
                            lines.Add("dropdown " + t.name + " = " + d.value + " (" + string.Join(" | ", d.options.Select(o => o.text)) + ")");
                        else if (c is UI.Image i && i.sprite != null)
                            lines.Add("image  " + t.name + ": " + i.sprite.name);
                        else if (TextOf(c) is string text && text.Length > 0)
                            lines.Add("text   " + t.name + ": " + text.Replace("\n", " / "));
                    }
                });
            return string.Join("\n", lines);
        }

        public static void Reset()
        {
            foreach (var root in Engine.SceneObjects().Where(o => o.transform.parent == null)) Engine.DestroyNow(root);
            Engine.objects.RemoveAll(o => o.destroyed);
            Engine.pendingDestroy.Clear();
            Engine.pendingScene = null;
            Engine.activeScene = -1;
            Time.timeScale = 1;
            Time.time = 0;
            Input.pressed.Clear();
            Input.down.Clear();
            Logged.Clear();
        }
    }
}
