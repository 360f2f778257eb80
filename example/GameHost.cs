// The host's part, and no more: starts the game stand-in, loads the plug-in as BepInEx's
// chainloader does, and turns the user's keys, mouse, typed text and frames into engine input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using BepInEx;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

namespace debugunlocker
{
    public static class GameHost
    {
        public static BaseUnityPlugin Start(string gameFolder)
        {
            EngineHost.Reset();
            Screen.width = 1600; Screen.height = 900;
            Paths.PluginPath = Path.Combine(gameFolder, "BepInEx", "plugins");
            Application.streamingAssetsPath = Path.Combine(gameFolder, "Game_Data", "StreamingAssets");
            // The game's Input System is loaded before any plug-in wakes.
            InputSystem.AddDevice<Keyboard>(); InputSystem.AddDevice<Mouse>();
            Game.Boot.Run();
            // As the chainloader: a manager object kept across loads gets the [BepInPlugin] class.
            var manager = new GameObject("BepInEx_Manager"); UnityEngine.Object.DontDestroyOnLoad(manager);
            Type pluginType = Assembly.Load("debugunlocker").GetTypes().First(t => t.GetCustomAttribute<BepInPlugin>() != null);
            return (BaseUnityPlugin)manager.AddComponent(pluginType);
        }

        public static void Frames(int count) { for (int i = 0; i < count; i++) EngineHost.Frame(); }

        static KeyControl Key(string name) =>
            (KeyControl)(typeof(Keyboard).GetProperties().FirstOrDefault(p => p.Name.Equals(name + "Key", StringComparison.OrdinalIgnoreCase))?.GetValue(Keyboard.current)
            ?? throw new ArgumentException("no key " + name));
        public static void Hold(string key) => Key(key).SetHeld(true);
        public static void Release(string key) => Key(key).SetHeld(false);
        public static void Press(string key) { Hold(key); Frames(1); Release(key); }

        // Points are in pixels, y up from the bottom of the screen; button 0 is left, 1 right.
        public static void Click(float x, float y, int button = 0)
        {
            EngineHost.MouseMove(x, y); EngineHost.MouseButton(button, true); Frames(1); EngineHost.MouseButton(button, false);
        }

        // Clicks the middle of the last frame's control with this text, or else the first that
        // contains it; buttons before text fields.
        public static bool Click(string text)
        {
            var controls = EngineHost.Controls.Where(c => c.kind == "Button").Concat(EngineHost.Controls.Where(c => c.kind == "TextField")).ToList();
            var hit = controls.FirstOrDefault(c => c.text == text) ?? controls.FirstOrDefault(c => c.text.Contains(text));
            if (hit == null) return false;
            Click(hit.rect.x + hit.rect.width / 2, Screen.height - (hit.rect.y + hit.rect.height / 2));
            return true;
        }

        public static void Drag(float x1, float y1, float x2, float y2, int frames, int button = 0)
        {
            // The mouse comes to the start a frame before the press, as a hand does.
            EngineHost.MouseMove(x1, y1); Frames(1); EngineHost.MouseButton(button, true); Frames(1);
            for (int i = 1; i <= frames; i++) { EngineHost.MouseMove(x1 + (x2 - x1) * i / frames, y1 + (y2 - y1) * i / frames); Frames(1); }
            EngineHost.MouseButton(button, false); Frames(1);
        }

        public static void Type(string text) { EngineHost.Type(text); Frames(1); }
        public static void Scroll(float pixels) { EngineHost.Scroll(pixels); Frames(1); }

        public static string Gui() => string.Join("\n", EngineHost.Controls);

        // What GL drew in the last frame: the count, then each line's two ends.
        public static string Lines() => string.Join("\n", EngineHost.Lines.Select(l => l.from + " " + l.to).Prepend(EngineHost.Lines.Count.ToString()));

        // Every object of the loaded scenes whose path contains the filter.
        public static string Objects(string filter = "")
        {
            var sb = new StringBuilder();
            foreach (var go in Resources.FindObjectsOfTypeAll<GameObject>().Where(g => g.scene.isLoaded))
            {
                string path = go.name; for (var t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
                if (!path.Contains(filter)) continue;
                var r = go.GetComponent<Renderer>(); var tr = go.transform;
                sb.AppendLine($"{go.scene.name}:{path} {(go.activeInHierarchy ? "active" : "inactive")} pos {tr.position} rot {tr.eulerAngles} scale {tr.localScale} layer {go.layer}{(r != null && r.sharedMaterial != null ? " colour " + r.sharedMaterial.color : "")}");
            }
            return sb.ToString().TrimEnd();
        }

        // One line of the user's input: press/hold/release KEY, move X Y, click X Y, rclick X Y,
        // click TEXT, drag X1 Y1 X2 Y2 [FRAMES], rdrag ..., type TEXT, scroll PIXELS, frames N,
        // gui, lines, objects [FILTER]. Returns what it shows, or null.
        public static string Execute(string line)
        {
            string[] parts = line.Trim().Split(new[] { ' ' }, 2);
            string cmd = parts[0].ToLowerInvariant(), arg = parts.Length > 1 ? parts[1] : "";
            float[] n = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : float.NaN).ToArray();
            bool numeric = n.Length > 0 && n.All(v => !float.IsNaN(v));
            switch (cmd)
            {
                case "press": Press(arg); return null;
                case "hold": Hold(arg); return null;
                case "release": Release(arg); return null;
                case "move": EngineHost.MouseMove(n[0], n[1]); return null;
                case "click" when numeric: Click(n[0], n[1]); return null;
                case "click": return Click(arg) ? null : "no control: " + arg;
                case "rclick": Click(n[0], n[1], 1); return null;
                case "drag": case "rdrag": Drag(n[0], n[1], n[2], n[3], n.Length > 4 ? (int)n[4] : 10, cmd == "rdrag" ? 1 : 0); return null;
                case "type": Type(arg.Replace("\\b", "\b")); return null;
                case "scroll": Scroll(n[0]); return null;
                case "frames": Frames((int)n[0]); return null;
                case "gui": return Gui();
                case "lines": return Lines();
                case "objects": return Objects(arg);
                default: return "unknown command: " + cmd;
            }
        }
    }
}
