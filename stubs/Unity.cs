// Stand-in for the Unity engine (engine stand-in: objects, components and values that hold state; nothing is rendered).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Object
    {
        public string name;
        internal bool destroyed;
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go) return (T)(Object)go.Clone(null);
            if (original is Component c) return (T)(Object)c.gameObject.Clone(null).GetComponent(c.GetType());
            return (T)original.MemberwiseClone();
        }
        public static GameObject Instantiate(GameObject original, Transform parent) { GameObject copy = Instantiate(original); copy.transform.SetParent(parent, false); return copy; }
        /// <summary>
        /// Destruction happens at once here; Unity defers it to the end of the frame, and the delay
        /// overload below ignores its delay.
        /// </summary>
        public static void Destroy(Object o) { if (o is GameObject go) go.DestroyTree(); else if (o is Component c) { if (!c.destroyed) c.OnDestroyed(); c.gameObject.components.Remove(c); c.destroyed = true; } else if (o != null) o.destroyed = true; }
        // The engine calls a behaviour's OnDestroy, if it has one, as it is destroyed.
        internal void OnDestroyed() => GetType().GetMethod("OnDestroy", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)?.Invoke(this, null);
        public static void Destroy(Object o, float delay) => Destroy(o);
        public static void DestroyImmediate(Object o) => Destroy(o);
        public override string ToString() => name;
    }

    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform;
        public int layer;
        public bool activeSelf = true;
        public GameObject() : this("GameObject") { }
        public GameObject(string name) { this.name = name; transform = new Transform { gameObject = this }; components.Add(transform); }
        public GameObject gameObject => this;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => activeSelf = value;
        /// <summary>
        /// Unity's primitives also get a MeshFilter and a collider; this stub adds only a
        /// MeshRenderer.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type) { var go = new GameObject(type.ToString()); go.AddComponent<MeshRenderer>(); return go; }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type t)
        {
            var c = (Component)Activator.CreateInstance(t, true);
            // Unity calls a new behaviour's Awake at this point; this stub calls only
            // AwakeInternal, which is empty here unless a subclass overrides it.
            c.gameObject = this; components.Add(c); c.name = name;
            (c as MonoBehaviour)?.AwakeInternal();
            return c;
        }
        public Component GetComponent(Type t) => components.FirstOrDefault(c => t.IsInstanceOfType(c) && !c.destroyed);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        /// <summary>
        /// includeInactive is ignored: inactive children are always searched, where Unity skips
        /// them unless it is true.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
        internal GameObject Clone(Transform parent)
        {
            var copy = new GameObject(name) { layer = layer, activeSelf = activeSelf };
            copy.transform.localPosition = transform.localPosition; copy.transform.localScale = transform.localScale; copy.transform.localRotation = transform.localRotation;
            foreach (var c in components.Where(c => c is not Transform))
            {
                var cc = (Component)c.Clone(); cc.gameObject = copy; copy.components.Add(cc);
            }
            foreach (var child in transform.children.ToList()) child.gameObject.Clone(copy.transform);
            copy.transform.SetParent(parent, false);
            return copy;
        }
        internal void DestroyTree()
        {
            if (destroyed) return;
            foreach (var c in components.Where(c => !c.destroyed).ToList()) c.OnDestroyed();
            destroyed = true;
            foreach (var c in components) c.destroyed = true;
            foreach (var child in transform.children.ToList()) child.gameObject.DestroyTree();
            transform.SetParent(null);
        }
    }

    public partial class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject?.transform;
        /// <summary>
        /// A shallow copy: reference fields of the clone still point at the original's objects,
        /// where Unity's Instantiate remaps references inside the copied hierarchy.
        /// </summary>
        internal virtual object Clone() => MemberwiseClone();
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type t) => gameObject.GetComponent(t);
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default;
        }
    }

    public partial class Behaviour : Component { public bool enabled = true; }

    public class Coroutine { }
    public class AnimationCurve { }

    // Coroutines run at once, to their end: nested enumerators are run in place and waits are skipped.
    public partial class MonoBehaviour : Behaviour
    {
        internal virtual void AwakeInternal() { }
        /// <summary>
        /// Unity runs a coroutine only to its first yield and resumes it later; here the routine
        /// finishes before StartCoroutine returns.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) { Run(routine); return new Coroutine(); }
        public void StopCoroutine(Coroutine routine) { }
        public void StopAllCoroutines() { }
        public static void Run(IEnumerator routine)
        {
            var stack = new Stack<IEnumerator>();
            stack.Push(routine);
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                if (!top.MoveNext()) { stack.Pop(); continue; }
                if (top.Current is IEnumerator nested) stack.Push(nested);
            }
        }
    }

    public class YieldInstruction { }
    /// <summary>
    /// Unity's WaitForSeconds leaves Time.time alone; here building one moves Time.time forward,
    /// the only place this file advances it.
    /// </summary>
    public class WaitForSeconds : YieldInstruction { public WaitForSeconds(float seconds) { Time.time += seconds; } }
    public class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Both waits ignore their predicate and do not wait, where Unity holds the coroutine until the
    /// condition is met.
    /// </summary>
    public class WaitUntil : YieldInstruction { public WaitUntil(Func<bool> predicate) { } }
    public class WaitWhile : YieldInstruction { public WaitWhile(Func<bool> predicate) { } }

    public partial class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;
        /// <summary>
        /// Position and rotation ignore the parent's rotation, where Unity rotates the local
        /// offset; the position setter also ignores the parent's scale, so it matches the getter
        /// only under unit scale.
        /// </summary>
        public Vector3 position { get => parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition); set => localPosition = parent == null ? value : value - parent.position; }
        public Quaternion rotation { get => parent == null ? localRotation : parent.rotation * localRotation; set => localRotation = parent == null ? value : Quaternion.Euler(value.euler - parent.rotation.euler); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);
        /// <summary>
        /// A separate value that neither rotation nor localRotation reads or writes, unlike Unity's
        /// eulerAngles, which is the rotation itself; Rotate changes only this value.
        /// </summary>
        public Vector3 eulerAngles { get; set; }
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        public void SetParent(Transform p) => SetParent(p, true);
        /// <summary>
        /// worldPositionStays is ignored: localPosition is kept, so the world position changes,
        /// where Unity by default keeps the world position.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/')) { t = t?.children.FirstOrDefault(c => c.gameObject.name == part); }
            return t;
        }
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parent) if (t == p) return true; return false; }
        public void Rotate(Vector3 euler) => eulerAngles += euler;
        public void Rotate(float x, float y, float z) => eulerAngles += new Vector3(x, y, z);
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public static class Time
    {
        public static float time;
        public static float deltaTime = 1f / 60f;
        public static int frameCount;
    }

    public static class Random
    {
        public static System.Random rng = new System.Random();
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        /// <summary>
        /// Both float draws exclude their upper bound, where Unity's float Range and value include
        /// it.
        /// </summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
        public static float value => (float)rng.NextDouble();
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int f) => Math.Abs(f);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Clamp(float v, float min, float max) => Math.Clamp(v, min, max);
        public static int Clamp(int v, int min, int max) => Math.Clamp(v, min, max);
        public static float Clamp01(float v) => Math.Clamp(v, 0f, 1f);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float SmoothStep(float from, float to, float t) { t = Clamp01(t); t = t * t * (3f - 2f * t); return from + (to - from) * t; }
        public static float PingPong(float t, float length) { float m = t % (2 * length); return m < length ? m : 2 * length - m; }
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine(message);
    }

    public partial struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);
        public static float Distance(Vector2 a, Vector2 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float f) => new Vector2(a.x * f, a.y * f);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public partial struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 0 ? this / magnitude : zero;
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
        public static Vector3 operator *(float f, Vector3 a) => a * f;
        public static Vector3 operator /(Vector3 a, float f) => new Vector3(a.x / f, a.y / f, a.z / f);
        public static bool operator ==(Vector3 a, Vector3 b) => a.Equals(b);
        public static bool operator !=(Vector3 a, Vector3 b) => !a.Equals(b);
        public override bool Equals(object o) => o is Vector3 v && v.x == x && v.y == y && v.z == z;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
    }

    /// <summary>
    /// Holds Euler angles, not a unit quaternion: products add the angles, AngleAxis scales the
    /// axis by the angle, and LookRotation stores the direction vector itself as angles, unlike
    /// Unity.
    /// </summary>
    public struct Quaternion
    {
        public Vector3 euler;
        public static Quaternion identity => new Quaternion();
        public static Quaternion Euler(float x, float y, float z) => new Quaternion { euler = new Vector3(x, y, z) };
        public static Quaternion Euler(Vector3 e) => new Quaternion { euler = e };
        public static Quaternion AngleAxis(float angle, Vector3 axis) => Euler(axis * angle);
        public static Quaternion LookRotation(Vector3 forward) => new Quaternion { euler = forward };
        public static Quaternion LookRotation(Vector3 forward, Vector3 up) => new Quaternion { euler = forward };
        public static Quaternion operator *(Quaternion a, Quaternion b) => Euler(a.euler + b.euler);
        // Turns the point by the yaw (y) part of the rotation, which is all the mod rotates points by.
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            float r = q.euler.y * Mathf.PI / 180f;
            return new Vector3(v.x * Mathf.Cos(r) + v.z * Mathf.Sin(r), v.y, -v.x * Mathf.Sin(r) + v.z * Mathf.Cos(r));
        }
    }

    public partial struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color black => new Color(0, 0, 0);
        public static Color clear => new Color(0, 0, 0, 0);
        public static Color Lerp(Color x, Color y, float t) { t = Mathf.Clamp01(t); return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t); }
        public static Color HSVToRGB(float h, float s, float v)
        {
            h = (h % 1f + 1f) % 1f * 6f; int i = (int)h; float f = h - i, p = v * (1 - s), q = v * (1 - s * f), t = v * (1 - s * (1 - f));
            return (i % 6) switch { 0 => new Color(v, t, p), 1 => new Color(q, v, p), 2 => new Color(p, v, t), 3 => new Color(p, q, v), 4 => new Color(t, p, v), _ => new Color(v, p, q) };
        }
        public static Color operator *(Color c, float f) => new Color(c.r * f, c.g * f, c.b * f, c.a * f);
        public static Color operator *(Color x, Color y) => new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a);
        public static Color operator +(Color x, Color y) => new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
        public static bool operator ==(Color x, Color y) => x.Equals(y);
        public static bool operator !=(Color x, Color y) => !x.Equals(y);
        public override bool Equals(object o) => o is Color c && c.r == r && c.g == g && c.b == b && c.a == a;
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        public static implicit operator Color32(Color c) => new Color32((byte)(Mathf.Clamp01(c.r) * 255), (byte)(Mathf.Clamp01(c.g) * 255), (byte)(Mathf.Clamp01(c.b) * 255), (byte)(Mathf.Clamp01(c.a) * 255));
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Bounds { public Vector3 center, size; public Vector3 extents => size * 0.5f; }

    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }

    public partial class Texture : Object
    {
        public int width, height;
        public FilterMode filterMode = FilterMode.Bilinear;
    }

    public partial class Texture2D : Texture
    {
        internal Color[] pixels;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { Resize(width, height); }
        void Resize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; }
        /// <summary>
        /// Out-of-range coordinates read as clear, where Unity clamps or repeats them by wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => x < 0 || y < 0 || x >= width || y >= height ? Color.clear : pixels[y * width + x];
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) block[j * blockWidth + i] = GetPixel(x + i, y + j);
            return block;
        }
        public Color32[] GetPixels32() => Array.ConvertAll(pixels, c => (Color32)c);
        public void SetPixels32(Color32[] colors) => SetPixels(Array.ConvertAll(colors, c => (Color)c));
        public TextureWrapMode wrapMode;
        // Copies from the active render texture, as the GPU read-back does.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            for (int j = 0; j < (int)source.height; j++) for (int i = 0; i < (int)source.width; i++)
                SetPixel(destX + i, destY + j, from == null ? Color.clear : from.GetPixel((int)source.x + i, (int)source.y + j));
        }
        public void SetPixels(Color[] colors) => Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        // Reads the size from the PNG header; the pixels start clear (nothing is drawn here).
        public bool LoadImage(byte[] data)
        {
            // Only PNG headers are accepted; Unity also decodes JPEG data.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            Resize(ReadInt(data, 16), ReadInt(data, 20));
            return true;
        }
        static int ReadInt(byte[] d, int i) => d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];
    }

    public enum TextureWrapMode { Repeat, Clamp }

    public class RenderTexture : Texture2D
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height) : base(width, height) { }
        public static RenderTexture GetTemporary(int width, int height) => new RenderTexture(width, height);
        public static void ReleaseTemporary(RenderTexture texture) { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
            // Copies pixel for pixel without scaling, where Unity scales the source to the
            // destination; a smaller source leaves the rest clear.
            if (source is Texture2D from) for (int y = 0; y < dest.height; y++) for (int x = 0; x < dest.width; x++) dest.SetPixel(x, y, from.GetPixel(x, y));
        }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable) => tex.LoadImage(data);
    }

    public partial class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public Vector2 pivot;
        public float pixelsPerUnit = 100f;
        public Bounds bounds => new Bounds { size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0) };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture?.name };
    }

    public partial class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader, where Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public partial class Material : Object
    {
        public Shader shader;
        public Texture mainTexture;
        public Color color = Color.white;
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source?.shader; mainTexture = source?.mainTexture; color = source?.color ?? Color.white; if (source != null) foreach (var kv in source.props) props[kv.Key] = kv.Value; }
        public void SetColor(string key, Color c) => props[key] = c;
        public Color GetColor(string key) => props.TryGetValue(key, out var v) ? (Color)v : Color.clear;
        public void SetTexture(string key, Texture t) => props[key] = t;
        public Texture GetTexture(string key) => props.TryGetValue(key, out var v) ? (Texture)v : null;
        public void SetFloat(string key, float f) => props[key] = f;
        public void EnableKeyword(string k) => props[k] = true;
        public void DisableKeyword(string k) => props[k] = false;
        public bool HasProperty(string key) => true;
    }


    public partial class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material((Shader)null);
        /// <summary>
        /// Unity's material getter makes an instance of the shared material; here both name the
        /// same object, and materials holds just that one.
        /// </summary>
        public Material sharedMaterial { get => material; set => material = value; }
        public Material[] materials { get => new[] { material }; set => material = value.FirstOrDefault(); }
        public int sortingOrder, sortingLayerID;
        public string sortingLayerName;
        public Rendering.ShadowCastingMode shadowCastingMode;
        public Bounds bounds => new Bounds { center = transform.position, size = transform.lossyScale };
        public bool receiveShadows;
    }
    public class MeshRenderer : Renderer { }
    public class Mesh : Object { public Bounds bounds = new Bounds { size = Vector3.one }; }
    public class MeshFilter : Component { public Mesh sharedMesh; }
    public class BoxCollider : Collider { public Vector3 size = Vector3.one, center; }
    public class Animator : Behaviour
    {
        public string playing;
        public void Play(string stateName, int layer, float normalizedTime) => playing = stateName;
    }

    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
    }

    public partial class AudioClip : Object { public float length; }

    public partial class Camera : Behaviour
    {
        public static Camera main;
        public Ray ScreenPointToRay(Vector3 pos) => new Ray();
    }
    public struct Ray { }
    public struct RaycastHit { public Collider collider; public Transform transform => collider?.transform; }
    public class Collider : Component { }
    // Nothing is drawn, so the pointer's ray hits what the pointer is set over.
    public static class Physics
    {
        public static readonly List<Collider> underPointer = new List<Collider>();
        public static RaycastHit[] RaycastAll(Ray ray) => underPointer.Where(c => c).Select(c => new RaycastHit { collider = c }).ToArray();
    }
    // The mouse: where it is and which buttons went down this frame.
    public static class Input
    {
        public static Vector3 mousePosition;
        public static readonly HashSet<int> buttonsDown = new HashSet<int>();
        public static bool GetMouseButtonDown(int button) => buttonsDown.Contains(button);
    }
    /// <summary>
    /// Every name maps to layer 0 here, where Unity gives -1 for an undefined layer.
    /// </summary>
    public static class LayerMask { public static int NameToLayer(string name) => 0; }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}
