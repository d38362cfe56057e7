// Stand-in for the Unity 4 engine: objects, components, transforms, assets and Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        public static Object Instantiate(Object original)
        {
            GameObject go = original as GameObject;
            // Only game objects can be copied here, and any other object throws, unlike Unity,
            // which also instantiates components and assets.
            if (go == null) throw new NotSupportedException("Instantiate of " + original);
            GameObject clone = go.Clone(null);
            clone.name = go.name + "(Clone)";
            clone.Awake();
            return clone;
        }

        public static void Destroy(Object obj)
        {
            GameObject go = obj as GameObject;
            // Only game objects are queued; destroying a component or an asset does nothing here,
            // unlike Unity, which removes those too.
            if (go != null && !Player.ToDestroy.Contains(go)) Player.ToDestroy.Add(go);
        }
    }

    public enum PrimitiveType { Plane, Cube }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Player.Objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            Player.Call(c, "Awake");
            return c;
        }

        public static GameObject Find(string name)
        {
            return Player.Live.FirstOrDefault(o => o.name == name);
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            go.AddComponent<Renderer>().material = new Material(Shader.Find("Diffuse"));
            go.AddComponent<Collider>().plane = type == PrimitiveType.Plane;
            return go;
        }

        internal GameObject Clone(Transform parent)
        {
            GameObject go = new GameObject(name) { layer = layer };
            go.transform.parentTransform = parent;
            if (parent != null) parent.children.Add(go.transform);
            go.transform.localPosition = transform.localPosition;
            go.transform.localRotation = transform.localRotation;
            go.transform.localScale = transform.localScale;
            foreach (Component c in components.Skip(1)) go.components.Add(c.Clone(go));
            foreach (Transform child in transform) child.gameObject.Clone(go.transform);
            return go;
        }

        internal void Awake()
        {
            foreach (Component c in components.ToArray()) Player.Call(c, "Awake");
            foreach (Transform child in transform) child.gameObject.Awake();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
        public Renderer renderer { get { return gameObject.renderer; } }
        public AudioSource audio { get { return gameObject.audio; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }

        internal virtual Component Clone(GameObject target)
        {
            Component c = (Component)MemberwiseClone();
            c.gameObject = target;
            return c;
        }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Player.StartCoroutine(this, routine); }
    }

    public sealed class Coroutine { }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 pos = position;
                Quaternion rot = rotation;
                if (parentTransform != null) parentTransform.children.Remove(this);
                parentTransform = value;
                if (value != null) value.children.Add(this);
                position = pos;
                rotation = rot;
            }
        }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.TransformPoint(localPosition); }
            set { localPosition = parent == null ? value : parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        internal Vector3 lossyScale { get { return parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale); } }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localRotation * Vector3.Scale(localScale, p) + localPosition;
            return parent == null ? local : parent.TransformPoint(local);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parent != null) p = parent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
        }

        public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }

        // The obsolete form: turns about a world axis through the object's position, by radians.
        public void RotateAround(Vector3 axis, float angle) { rotation = Quaternion.AngleAxis(angle / Mathf.Deg2Rad, axis) * rotation; }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader, unlike Unity, which returns null for a shader it does not
        /// find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public Shader shader;
        public Texture mainTexture;

        public Material(Shader shader) { this.shader = shader; name = string.Empty; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            mainTexture = source.mainTexture;
            values = new Dictionary<string, object>(source.values);
        }

        public void SetColor(string property, Color color) { values[property] = color; }
        public Color GetColor(string property) { object v; return values.TryGetValue(property, out v) ? (Color)v : new Color(0, 0, 0, 0); }
        public void SetVector(string property, Vector4 vector) { values[property] = vector; }
        public Vector4 GetVector(string property) { object v; return values.TryGetValue(property, out v) ? (Vector4)v : new Vector4(); }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class AudioClip : Object { }

    public class Renderer : Component
    {
        public Material[] materials = new Material[0];

        public Material material
        {
            // Returns the shared first material itself; Unity's renderer.material instead makes a
            // copy for this renderer on first use and returns that copy.
            get { return materials.Length > 0 ? materials[0] : null; }
            set { if (materials.Length == 0) materials = new Material[1]; materials[0] = value; }
        }

        internal override Component Clone(GameObject target)
        {
            Renderer r = (Renderer)base.Clone(target);
            // Each clone gets its own copies of the materials. In Unity, a clone's renderer keeps
            // referring to the same material assets, and only touching renderer.material makes a
            // per-object copy.
            r.materials = materials.Select(m => new Material(m)).ToArray();
            return r;
        }
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        float vol = 1;
        public AudioClip clip;
        public float pitch = 1;
        public float volume { get { return vol; } set { vol = Mathf.Clamp(value, 0, 1); } }

        public void Play() { Player.Played.Add(this); }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            // The position is ignored, and the clip goes to Player.Sound at pitch 1; Unity plays
            // it from a temporary object placed at that point.
            Player.Sound(clip, volume, 1);
        }
    }

    public static class Resources
    {
        static readonly List<KeyValuePair<string, Object>> assets = new List<KeyValuePair<string, Object>>();

        // For the start: registers an asset under a path; a game object leaves the scene.
        public static void Add(string path, Object asset)
        {
            assets.Add(new KeyValuePair<string, Object>(path, asset));
            GameObject go = asset as GameObject;
            if (go != null) Player.Objects.Remove(go);
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            return assets.Where(a => a.Key == path && type.IsInstanceOfType(a.Value)).Select(a => a.Value).FirstOrDefault();
        }

        public static Object[] LoadAll(string path, Type type)
        {
            return assets.Where(a => a.Key.StartsWith(path + "/") && type.IsInstanceOfType(a.Value)).Select(a => a.Value).ToArray();
        }
    }
}
