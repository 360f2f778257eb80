using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one world for the process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace debugunlocker.Tests
{
    // Each test starts a fresh game with the plug-in loaded, as the start does, and drives it.
    public abstract class PluginTest : IDisposable
    {
        protected readonly string Dir = Directory.CreateTempSubdirectory("debugunlocker").FullName;

        protected PluginTest()
        {
            // The plug-in's statics as a new game process has them.
            MapEditor.IsOpen = false; PrefabSpawner.IsOpen = false; Plugin.SelectedObject = null;
            MapEditor.WalkableLayer = 0; MapEditor.WalkableTag = "Untagged"; MapEditor.SpawnedObjects.Clear();
            GameHost.Start(Dir); GameHost.Frames(1);
        }

        public void Dispose() { Directory.Delete(Dir, true); Assert.Empty(EngineHost.Errors); }

        protected static GameObject Player => GameObject.Find("PlayerSpider");
        protected static void Click(string text) => Assert.True(GameHost.Click(text), "no control: " + text);
        protected static bool Shows(string text) => EngineHost.Controls.Any(c => c.text.Contains(text));
        protected static bool Has(string kind, string text) => EngineHost.Controls.Any(c => c.kind == kind && c.text == text);

        // The texts of the buttons inside scroll views.
        protected static string[] Rows()
        {
            var views = EngineHost.Controls.Where(c => c.kind == "ScrollView").Select(c => c.rect).ToList();
            return EngineHost.Controls.Where(c => c.kind == "Button" && views.Any(v => c.rect.x >= v.x && c.rect.xMax <= v.xMax && c.rect.y >= v.y && c.rect.yMax <= v.yMax)).Select(c => c.text).ToArray();
        }

        // Where a world point shows on the screen through the top camera (perspective).
        protected static (float x, float y) ScreenOf(Vector3 world)
        {
            var cam = Camera.allCameras.OrderByDescending(c => c.depth).First();
            Vector3 l = Quaternion.Inverse(cam.transform.rotation) * (world - cam.transform.position);
            float h = (float)Math.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
            return ((l.x / l.z / (h * cam.aspect) + 1) / 2 * Screen.width, (l.y / l.z / h + 1) / 2 * Screen.height);
        }
        protected static void ClickOn(Vector3 world) { var (x, y) = ScreenOf(world); GameHost.Click(x, y); }

        protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f) =>
            Assert.True(Vector3.Distance(expected, actual) < tolerance, $"expected {expected}, got {actual}");
    }
}
