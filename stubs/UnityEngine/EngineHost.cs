// The engine stand-in's own host entry, not a Unity member: what the game's player and its build
// settings do. It resets the world, takes the game's scenes and bundles, feeds the one mouse and
// the typed text, and runs frames of the player loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static float FrameTime = 1f / 60f;
        // Exceptions thrown by scripts, which Unity logs and goes on.
        public static readonly List<Exception> Errors = new List<Exception>();
        // The lines that GL drew in the last frame.
        public static readonly List<(Vector3 from, Vector3 to)> Lines = new List<(Vector3, Vector3)>();
        // The GUI controls of the last frame.
        public static IReadOnlyList<GuiControl> Controls => GUI.s_Last;
        static string s_Typed = ""; static float s_Wheel;

        public static void Reset()
        {
            foreach (var o in Object.s_Live) o.m_Dead = true;
            Object.s_Live.Clear(); Object.s_PendingDestroy.Clear(); AsyncOperation.s_Pending.Clear();
            AssetBundle.s_Files.Clear(); AssetBundle.s_Open.Clear(); SceneManager.Reset();
            Time.timeScale = 1f; Time.frameCount = 0; Cursor.lockState = CursorLockMode.None; Cursor.visible = true;
            Physics.simulationMode = SimulationMode.FixedUpdate; AudioListener.pause = false;
            Input.mousePosition = Vector3.zero; Input.s_Held = new bool[3]; Input.inputString = ""; s_Typed = ""; s_Wheel = 0;
            GUI.s_Focus = null; GUI.s_Last = new List<GuiControl>(); Errors.Clear(); Lines.Clear();
        }

        public static void AddScene(string name, Action fill) => SceneManager.s_Build.Add((name, fill));
        public static void AddBundle(string path, Action makeAssets) => AssetBundle.s_Files[Path.GetFullPath(path)] = makeAssets;

        // Mouse in pixels, y up from the bottom; a press counts as down in the next frame.
        public static void MouseMove(float x, float y) => Input.mousePosition = new Vector3(x, y, 0);
        public static void MouseButton(int button, bool down)
        {
            if (down && !Input.s_Held[button]) Input.s_DownFrame[button] = Time.frameCount + 1;
            Input.s_Held[button] = down;
        }
        public static void Type(string text) => s_Typed += text;
        // Scrolls the scroll view under the mouse by this many pixels, down for positive.
        public static void Scroll(float pixels) => s_Wheel += pixels;

        public static void Frame()
        {
            Time.frameCount++; Time.unscaledDeltaTime = FrameTime;
            Input.inputString = s_Typed; s_Typed = ""; GUI.s_Wheel = s_Wheel; s_Wheel = 0;
            AsyncOperation.Tick();
            var scripts = Object.s_Live.OfType<MonoBehaviour>().Where(Object.InLoadedScene).OrderBy(b => b.ExecutionOrder).ToList();
            Send(scripts, "Update");
            foreach (var s in scripts) if (s.isActiveAndEnabled) s.StepCoroutines();
            Send(scripts, "LateUpdate");
            Lines.Clear(); Send(scripts, "OnRenderObject");
            GUI.BeginFrame(); Send(scripts, "OnGUI"); GUI.EndFrame();
            var dying = Object.s_PendingDestroy.ToArray(); Object.s_PendingDestroy.Clear();
            foreach (var o in dying) o.Kill();
        }

        static void Send(List<MonoBehaviour> scripts, string message)
        {
            foreach (var s in scripts) if (s != null && s.isActiveAndEnabled) s.SendMessage(message);
        }
    }
}
