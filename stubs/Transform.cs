// Stand-in for the Unity engine's Transform, Camera, Screen, Input, PlayerPrefs, Resources, Application and
// Handheld (UnityEngine), with only the members that are called. Handheld only records that it vibrated.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component
    {
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal override Component Copy(GameObject owner)
        {
            var t = (Transform)base.Copy(owner);
            t.parentTransform = null;
            t.children = new List<Transform>();
            return t;
        }

        public Transform parent { get => parentTransform; set => SetParent(value, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            Engine.version++;
            // An object put under a prefab becomes part of the prefab.
            if (newParent != null && !newParent.gameObject.inScene && gameObject.inScene) Engine.Prefab(gameObject);
            if (!worldPositionStays) return;
            position = pos;
            rotation = rot;
            var p = newParent == null ? Vector3.one : newParent.lossyScale;
            localScale = new Vector3(scale.x / p.x, scale.y / p.y, scale.z / p.z);
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }
        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 p)
        {
            var q = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parent == null ? q : parent.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var q = Quaternion.Inverse(localRotation) * ((parent == null ? p : parent.InverseTransformPoint(p)) - localPosition);
            return new Vector3(q.x / localScale.x, q.y / localScale.y, q.z / localScale.z);
        }

        public void Translate(Vector3 translation) => position += rotation * translation;
        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
        public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position, Vector3.up);

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public int GetSiblingIndex() => parent == null ? 0 : parent.children.IndexOf(this);
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
                if ((t = t.children.FirstOrDefault(c => c.gameObject.name == part)) == null) return null;
            return t;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public static Camera main => Engine.Ordered().Where(g => g.activeInHierarchy && g.tag == "MainCamera")
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        // A perspective projection onto a Screen.width x Screen.height screen; z is the depth in front.
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float f = 1f / MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2) * Screen.height / 2 / v.z;
            return new Vector3(Screen.width / 2f + v.x * f, Screen.height / 2f + v.y * f, v.z);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is always 1080 x 1920 here, unlike Unity, which reports the real window or
        /// display size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public enum KeyCode { None, M, R, F1 }

    public static class Input
    {
        /// <summary>
        /// Only button 0 is ever down here, while in Unity buttons 1 and 2 work too.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && Engine.mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && Engine.mouseHeld && !Engine.prevHeld;
        public static bool GetMouseButtonUp(int button) => button == 0 && !Engine.mouseHeld && Engine.prevHeld;
        /// <summary>
        /// Any axis but "Mouse X" reads 0 here, unlike Unity, which reads each axis set up in the
        /// Input Manager, such as "Horizontal".
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse X" ? Engine.mouseX : 0f;
        public static Vector3 mousePosition => Engine.mousePosition;
        public static bool GetKeyDown(KeyCode key) => Engine.keys.Contains(key);
    }

    /// <summary>Integer preferences kept in a file; path may be pointed elsewhere (tests do).</summary>
    public static class PlayerPrefs
    {
        public static string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static Dictionary<string, int> values;
        static string loadedFrom;

        static Dictionary<string, int> Values
        {
            get
            {
                if (values != null && loadedFrom == path) return values;
                loadedFrom = path;
                values = File.Exists(path)
                    ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
                    : new Dictionary<string, int>();
                return values;
            }
        }

        static void Save() => File.WriteAllLines(path, Values.Select(p => p.Key + "=" + p.Value));

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) ? v : defaultValue;
        /// <summary>
        /// Each SetInt writes the file at once, unlike Unity, which keeps changes in memory until
        /// PlayerPrefs.Save or quitting.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value; Save(); }
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteAll() { Values.Clear(); Save(); }
    }

    public static class Resources
    {
        public static Object Load(string path) => Engine.Resource(path);
    }

    public enum RuntimePlatform { LinuxPlayer, Android }

    public static class Application
    {
        /// <summary>
        /// The platform is always LinuxPlayer here, unlike Unity, which gives the platform actually
        /// running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
    }

    public static class Handheld
    {
        public static int vibrations;
        public static void Vibrate()
        {
            vibrations++;
            Engine.Note("[vibrate]");
        }
    }

    public class HideInInspector : Attribute { }
    public class SerializeField : Attribute { }
    public class SpaceAttribute : Attribute { }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
}

namespace UnityEngine.PlayerLoop
{
    // Only the namespace is used (a using line); the engine's player-loop types are not needed.
    public struct Initialization { }
}

namespace UnityEngine.Rendering
{
    // Only the namespace is used (a using line).
    public enum ShadowCastingMode { Off, On }
}
