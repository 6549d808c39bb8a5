// Stand-in for the Unity engine: only the members that src/ and the host example call.
// Objects are "in play" from their making until Destroy; the host sets the keys and the frame time.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static readonly List<Object> live = new List<Object>();

        public Object() { live.Add(this); }

        public static T FindObjectOfType<T>() where T : Object => live.OfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => live.OfType<T>().ToArray();

        public static void Destroy(Object obj) { live.Remove(obj); }
    }

    public class Component : Object { }

    public class MonoBehaviour : Component { }

    public class GameObject : Object
    {
        public GameObject(string name) { }

        public T AddComponent<T>() where T : Component, new() => new T();
    }

    public class Transform : Component
    {
        public Transform parent { get; private set; }
        public Vector3 localScale;

        public void SetParent(Transform parent, bool worldPositionStays) { this.parent = parent; }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin, anchorMax, sizeDelta, anchoredPosition;
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public static Color white => new Color { r = 1, g = 1, b = 1, a = 1 };
    }

    public enum KeyCode { N, LeftShift, RightShift, LeftControl, RightControl }

    public static class Input
    {
        /// <summary>Keys pressed in this frame, and keys held in it; the host sets both.</summary>
        public static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), held = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        public static bool GetKey(KeyCode key) => held.Contains(key);
    }

    public static class Time
    {
        /// <summary>The host's frame time, set back to 0 when it loads a scene.</summary>
        public static float timeSinceLevelLoad;
    }

    public static class Resources
    {
        /// <summary>No assets ship here: every load gives a blank placeholder.</summary>
        public static T Load<T>(string path) where T : Object, new() => new T();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>The build list of the host example's scenes.</summary>
        static readonly string[] names = { "Boot", "Warning", "Menu", "Gameplay" };

        public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene { name = names[buildIndex] };
    }
}
