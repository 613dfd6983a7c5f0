// Stand-in for the Unity engine (UnityEngine.dll): a plain version of the objects, components, maths,
// particles, lights, materials and asset bundles that the plug-in and the other stand-ins use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        private static bool Gone(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Gone(a) || Gone(b) ? Gone(a) && Gone(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Gone(o);

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // The copy's components get no Awake call here; Unity runs Awake and OnEnable on the
            // scripts of an active copy.
            T copy = Copy(original);
            RootOf(copy).SetParent(parent);
            return copy;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original, null);
            Transform t = RootOf(copy);
            t.localPosition = position;
            t.localRotation = rotation;
            return copy;
        }

        private static Transform RootOf(Object o) => o is Component c ? c.transform : ((GameObject)o).transform;

        /// <summary>
        /// Marks the object as destroyed at once, and for a GameObject every component in its
        /// hierarchy too; Unity waits until after the current Update loop to destroy it.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (Component c in go.GetComponentsInChildren<Component>())
                {
                    c.destroyed = c.gameObject.destroyed = true;
                }
            }
            obj.destroyed = true;
        }

        // Copies the original's hierarchy: its objects and components are new, references inside it
        // point at the copies, plain data is copied and other engine objects stay shared.
        private static T Copy<T>(T original) where T : Object
        {
            GameObject root = RootOf(original).gameObject;
            var memo = new Dictionary<object, object>();
            foreach (Component c in root.GetComponentsInChildren<Component>())
            {
                memo[c] = Clone(c);
                if (!memo.ContainsKey(c.gameObject))
                {
                    memo[c.gameObject] = Clone(c.gameObject);
                }
            }
            foreach (object o in memo.Values.ToList())
            {
                Fill(o, memo);
            }
            var copy = (GameObject)memo[root];
            copy.name = root.name + "(Clone)";
            copy.transform.m_parent = null;
            return (T)memo[original];
        }

        private static object Clone(object o) => typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);

        private static void Fill(object o, Dictionary<object, object> memo)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                // Every instance field is copied here, private and non-serialized ones included;
                // Unity's Instantiate copies only serialized fields and leaves the rest at their
                // initial values.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    f.SetValue(o, CopyValue(f.GetValue(o), memo));
                }
            }
        }

        private static object CopyValue(object v, Dictionary<object, object> memo)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum)
            {
                return v;
            }
            if (memo.TryGetValue(v, out object done))
            {
                return done;
            }
            if (v is Object)
            {
                return v;
            }
            if (v is IList list)
            {
                IList copy = v is Array array ? (IList)array.Clone() : (IList)Activator.CreateInstance(v.GetType());
                memo[v] = copy;
                for (int i = 0; i < list.Count; i++)
                {
                    object item = CopyValue(list[i], memo);
                    if (copy is Array) copy[i] = item; else copy.Add(item);
                }
                return copy;
            }
            // A boxed struct is already a copy; a class is cloned once, however often it is referenced.
            object result = v.GetType().IsValueType ? v : memo[v] = Clone(v);
            // A plain class instance reached from two fields stays one shared copy here; Unity's
            // serializer, outside SerializeReference, gives each field its own copy.
            Fill(result, memo);
            return result;
        }
    }

    public sealed class GameObject : Object
    {
        public Transform transform;
        internal List<Component> components = new List<Component>();

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            // Only Awake runs here; Unity also calls OnEnable at once and Start before the
            // object's first update.
            Call(c, "Awake");
            return c;
        }

        /// <summary>
        /// A method name that no component has passes silently here; Unity's default options log an
        /// error for it, and Unity sends only to scripts.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (Component c in components.ToList())
            {
                Call(c, methodName);
            }
        }

        private static void Call(Component c, string methodName)
        {
            c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component
    {
        internal Transform m_parent;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        // Keeps the world position and rotation, as the engine's parent setter does.
        public Transform parent
        {
            get => m_parent;
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                SetParent(value);
                position = p;
                rotation = r;
            }
        }

        internal void SetParent(Transform p)
        {
            m_parent?.children.Remove(this);
            m_parent = p;
            p?.children.Add(this);
        }

        public Vector3 position
        {
            // Parent scale is ignored here, though localScale exists; Unity's world position also
            // applies each parent's scale.
            get => m_parent == null ? localPosition : m_parent.position + m_parent.rotation * localPosition;
            set => localPosition = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position);
        }

        public Quaternion rotation
        {
            get => m_parent == null ? localRotation : m_parent.rotation * localRotation;
            set => localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }

        public Vector3 forward => rotation * new Vector3(0, 0, 1);
        public Vector3 up => rotation * new Vector3(0, 1, 0);

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                t = t?.children.Find(c => c.name == part);
            }
            return t;
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            double half = angle * Math.PI / 360;
            Vector3 a = axis * (float)(Math.Sin(half) / Math.Sqrt(Vector3.Dot(axis, axis)));
            return new Quaternion(a.x, a.y, a.z, (float)Math.Cos(half));
        }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
            return new Vector3(r.x, r.y, r.z);
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color red => new Color(1, 0, 0);
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color color, float time) { this.color = color; this.time = time; }
    }

    public class Gradient
    {
        private GradientColorKey[] keys = new GradientColorKey[0];
        // Gives a copy of the keys, as the engine does, so edits take effect only when set back.
        public GradientColorKey[] colorKeys { get => (GradientColorKey[])keys.Clone(); set => keys = (GradientColorKey[])value.Clone(); }
    }

    public class ParticleSystem : Component
    {
        internal MinMaxGradient m_startColor, m_colorOverLifetime;
        internal MinMaxCurve m_gravityModifier, m_startLifetime;
        internal int m_maxParticles = 1000;
        internal bool m_shapeEnabled = true;

        public MainModule main => new MainModule { ps = this };
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule { ps = this };
        public ShapeModule shape => new ShapeModule { ps = this };

        // The modules are views on their particle system: setting a member changes the system.
        public struct MainModule
        {
            internal ParticleSystem ps;
            public MinMaxGradient startColor { get => ps.m_startColor; set => ps.m_startColor = value; }
            public MinMaxCurve gravityModifier { get => ps.m_gravityModifier; set => ps.m_gravityModifier = value; }
            public MinMaxCurve startLifetime { get => ps.m_startLifetime; set => ps.m_startLifetime = value; }
            public int maxParticles { get => ps.m_maxParticles; set => ps.m_maxParticles = value; }
        }

        public struct ColorOverLifetimeModule
        {
            internal ParticleSystem ps;
            public MinMaxGradient color { get => ps.m_colorOverLifetime; set => ps.m_colorOverLifetime = value; }
        }

        public struct ShapeModule
        {
            internal ParticleSystem ps;
            public bool enabled { get => ps.m_shapeEnabled; set => ps.m_shapeEnabled = value; }
        }

        public struct MinMaxGradient
        {
            public Color color;
            public Gradient gradient;
            public MinMaxGradient(Color color) { this.color = color; gradient = null; }
            public MinMaxGradient(Gradient gradient) { color = default; this.gradient = gradient; }
        }

        public struct MinMaxCurve
        {
            public float constantMin, constantMax;
            public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
    }

    public class Light : Component
    {
        public Color color;
        public float intensity = 1f;
    }

    public class Texture2D : Object
    {
    }

    public class Material : Object
    {
        public Texture2D mainTexture;
        /// <summary>
        /// Unity's Material has no parameterless constructor; a material there is made from a
        /// shader or from another material.
        /// </summary>
        public Material() { }
        /// <summary>
        /// Only the name and main texture are taken over here; Unity's copy constructor takes the
        /// shader and all of the source's properties.
        /// </summary>
        public Material(Material source) { name = source.name; mainTexture = source.mainTexture; }
    }

    public class SkinnedMeshRenderer : Component
    {
        public Material sharedMaterial;
    }

    public static class Time
    {
        public static float fixedDeltaTime = 0.02f;
    }

    public class AssetBundle : Object
    {
        // Asset path to the names of the components on it, as the bundle file lists them.
        private readonly Dictionary<string, string[]> listed = new Dictionary<string, string[]>();
        private readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>
        /// The file is read as text, not as a bundle, and a missing file throws here, where Unity
        /// logs an error and returns null.
        /// </summary>
        public static AssetBundle LoadFromFile(string path)
        {
            var bundle = new AssetBundle { name = Path.GetFileName(path) };
            foreach (string line in File.ReadAllLines(path).Where(l => l.Trim() != "" && !l.StartsWith("#")))
            {
                string[] parts = line.Split(':');
                bundle.listed[parts[0].Trim()] = parts.Length > 1 ? parts[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
            }
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            if (!loaded.TryGetValue(name, out Object asset) && listed.TryGetValue(name, out string[] components))
            {
                asset = typeof(T) == typeof(GameObject) ? new GameObject() : (Object)Activator.CreateInstance(typeof(T));
                asset.name = Path.GetFileNameWithoutExtension(name);
                // Adding the components runs their Awake here; Unity does not wake the scripts of
                // a prefab asset loaded from a bundle.
                foreach (string component in components)
                {
                    ((GameObject)asset).AddComponent(typeof(AssetBundle).Assembly.GetTypes().First(t => t.Name == component));
                }
                loaded[name] = asset;
            }
            return asset as T;
        }
    }
}
