// Stand-in for Unity's IMGUI (GUI), Input (the one mouse and typed text), Time, Screen, Cursor,
// Application, Resources and JsonUtility.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float unscaledDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Screen
    {
        // Set by the host, as the game window's size.
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class Application
    {
        // Set by the host: the game's StreamingAssets folder.
        public static string streamingAssetsPath { get; set; } = "";
    }

    public static class Input
    {
        internal static bool[] s_Held = new bool[3];
        internal static int[] s_DownFrame = { -1, -1, -1 };
        // Pixels, y up from the bottom of the screen.
        public static Vector3 mousePosition { get; internal set; }
        // The text typed since the last frame; "\b" is a backspace.
        public static string inputString { get; internal set; } = "";
        public static bool GetMouseButton(int button) => s_Held[button];
        public static bool GetMouseButtonDown(int button) => s_Held[button] && s_DownFrame[button] == Time.frameCount;
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.s_Live.OfType<T>().Where(o => !o.m_Dead).ToArray();
    }

    public static class JsonUtility
    {
        // Public fields whose names stand as keys, case as written; absent keys keep their values.
        public static T FromJson<T>(string json)
        {
            var obj = JObject.Parse(json); var result = (T)Activator.CreateInstance(typeof(T), true);
            foreach (var f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
                if (obj.TryGetValue(f.Name, StringComparison.Ordinal, out JToken v)) f.SetValue(result, v.ToObject(f.FieldType));
            return result;
        }
    }

    public class GuiControl
    {
        public string kind, text; public Rect rect; public bool enabled;
        public override string ToString() => $"{kind} {rect}{(enabled ? "" : " disabled")} \"{text}\"";
    }

    public static class GUI
    {
        public static bool enabled { get; set; } = true;
        public static Color backgroundColor { get; set; } = Color.white;

        internal static List<GuiControl> s_Frame = new List<GuiControl>(), s_Last = new List<GuiControl>();
        internal static float s_Wheel;
        internal static Rect? s_Focus;
        static bool s_Used;
        // Scroll views: their clip rect and the offset of their content, both in screen space.
        static readonly Stack<(Rect clip, Vector2 offset)> s_Views = new Stack<(Rect, Vector2)>();

        static Vector2 Mouse => new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);

        internal static void BeginFrame()
        {
            s_Frame = new List<GuiControl>(); s_Views.Clear(); s_Used = false; enabled = true; backgroundColor = Color.white;
            if (Input.GetMouseButtonDown(0)) s_Focus = null;
        }
        internal static void EndFrame() { s_Last = s_Frame; s_Wheel = 0; }

        // The control's rect on the screen, clipped by the scroll view it is in; null when hidden.
        static Rect? Place(Rect r, out Rect unclipped)
        {
            unclipped = r; if (s_Views.Count == 0) return r;
            var (clip, offset) = s_Views.Peek();
            unclipped = new Rect(r.x + offset.x, r.y + offset.y, r.width, r.height);
            float x0 = Math.Max(unclipped.x, clip.x), y0 = Math.Max(unclipped.y, clip.y), x1 = Math.Min(unclipped.xMax, clip.xMax), y1 = Math.Min(unclipped.yMax, clip.yMax);
            return x1 > x0 && y1 > y0 ? new Rect(x0, y0, x1 - x0, y1 - y0) : (Rect?)null;
        }
        static Rect? Record(string kind, Rect r, string text)
        {
            Rect? s = Place(r, out _);
            if (s != null) s_Frame.Add(new GuiControl { kind = kind, rect = s.Value, text = text, enabled = enabled });
            return s;
        }
        // A left press in this frame inside the rect, not taken by an earlier control.
        static bool Pressed(Rect? s) => s != null && enabled && !s_Used && Input.GetMouseButtonDown(0) && s.Value.Contains(Mouse) && (s_Used = true);

        public static void Box(Rect position, string text) => Record("Box", position, text);
        public static void Label(Rect position, string text) => Record("Label", position, text);
        public static bool Button(Rect position, string text) => Pressed(Record("Button", position, text));

        public static string TextField(Rect position, string text)
        {
            Rect? s = Place(position, out _);
            if (Pressed(s)) s_Focus = s;
            if (s != null && enabled && s_Focus.Equals(s))
                foreach (char ch in Input.inputString) text = ch == '\b' ? text.Substring(0, Math.Max(0, text.Length - 1)) : text + ch;
            Record("TextField", position, text);
            return text;
        }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            Rect? s = Record("ScrollView", position, ""); Place(position, out Rect outer);
            // The wheel over the view scrolls it, within its content.
            if (s != null && s_Wheel != 0 && s.Value.Contains(Mouse)) { scrollPosition.y += s_Wheel; s_Wheel = 0; }
            scrollPosition.x = Mathf.Clamp(scrollPosition.x, 0, Math.Max(0, viewRect.width - position.width));
            scrollPosition.y = Mathf.Clamp(scrollPosition.y, 0, Math.Max(0, viewRect.height - position.height));
            s_Views.Push((s ?? new Rect(), new Vector2(outer.x - scrollPosition.x, outer.y - scrollPosition.y)));
            return scrollPosition;
        }
        public static void EndScrollView() { if (s_Views.Count > 0) s_Views.Pop(); }
    }
}
