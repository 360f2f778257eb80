/*
 * Tests the editor's game asset browser. Each test starts with the editor open on the browser,
 * then drives it with clicks, typed search text and single frame steps, and checks the listed
 * rows, status text and scene objects. Level and bundle loads are deferred operations that finish
 * only on a later frame, so the load-all test polls frame by frame.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace debugunlocker.Tests
{
    public class AssetBrowserTests : PluginTest
    {
        public AssetBrowserTests()
        {
            GameHost.Press("F12");
            Click("+ Game Assets");
            GameHost.Frames(1);
        }

        static void Search(string text)
        {
            // Takes the last text field drawn at GUI y 148 and clicks just inside its corner;
            // subtracting from Screen.height turns the top-down GUI y into the bottom-up screen y
            // that the click uses.
            var field = EngineHost.Controls.Last(c => c.kind == "TextField" && c.rect.y == 148).rect;
            GameHost.Click(field.x + 10, Screen.height - field.y - 10);
            // Twenty backspaces wipe any earlier query of up to that length before the new text
            // goes in.
            GameHost.Type(new string('\b', 20) + text);
            GameHost.Frames(1);
        }

        [Fact]
        public void Lists_unique_mesh_objects_sorted_and_searches_refreshes_and_closes()
        {
            var rows = Rows();
            Assert.Equal(rows.OrderBy(r => r), rows);
            Assert.True(Shows("unique 3D game assets."));
            Search("Crate");
            Assert.Equal(new[] { "Crate", "Crates" }, Rows());
            Search("Spider");
            // There is no row, although PlayerSpider is in the scene.
            Assert.Empty(Rows());
            Search("Door");
            Assert.Equal(new[] { "Door", "DoorFrame", "DoorHandle" }, Rows());

            var lamp = GameObject.CreatePrimitive(PrimitiveType.Sphere); lamp.name = "DoorLamp";
            // The new sphere shows up after Refresh, and because the Door search still applies,
            // DoorLamp sorts in last.
            Click("Refresh");
            GameHost.Frames(1);
            Assert.Equal(new[] { "Door", "DoorFrame", "DoorHandle", "DoorLamp" }, Rows());
            Click("Close");
            GameHost.Frames(1);
            Assert.False(Shows("Game Asset Browser"));
        }

        [Fact]
        public void Load_all_levels_unpacks_other_levels_and_bundles_into_the_vault()
        {
            Click("Load All Levels (Unpack All Rooms & Bundles)");
            GameHost.Frames(1);
            var busy = EngineHost.Controls.Single(c => c.text == "Loading All Levels & Bundles...");
            Assert.False(busy.enabled);
            Click("Loading All Levels & Bundles...");
            // Each operation finishes on a frame after it starts, so chained scene and bundle
            // loads need several frames; twenty frames is the cap.
            for (int i = 0; i < 20 && !Shows("Loaded all assets"); i++) GameHost.Frames(1);

            // Garden: Grass, Trunk, Leaves, Rock, Fence (its Crate is known); the bundle: Lamp, LampShade, Chair.
            Assert.True(Shows("Loaded all assets (+8 new) & unloaded extra scenes!"));
            Assert.False(SceneManager.GetSceneByName("Garden").isLoaded);
            Assert.Equal("House", SceneManager.GetActiveScene().name);
            Assert.NotNull(Player);
            var vault = Resources.FindObjectsOfTypeAll<GameObject>().Single(g => g.name == "MapEditor_PrefabVault");
            Assert.False(vault.activeSelf);
            // Only Garden's new meshes go under the inactive vault. The bundle's objects are made
            // as assets in no scene, yet they are still listed, as the Lamp search shows.
            Assert.Equal(new[] { "Fence", "Grass", "Leaves", "Rock", "Trunk" }, Enumerable.Range(0, vault.transform.childCount).Select(i => vault.transform.GetChild(i).name).OrderBy(n => n));
            Search("o");
            Assert.DoesNotContain("BootLogo", Rows());
            Search("Lamp");
            Assert.Equal(new[] { "Lamp", "LampShade" }, Rows());
        }

        [Fact]
        public void Clicking_an_asset_spawns_a_solid_selected_copy_before_the_editor_camera()
        {
            Search("Door");
            Click("Door");
            GameHost.Frames(1);
            var copy = Plugin.SelectedObject;
            Assert.Equal("Door_Spawned", copy.name);
            var cam = GameObject.Find("MapEditor_FreeCam").transform;
            Near(cam.position + cam.forward * 4f, copy.transform.position);
            Assert.True(copy.activeInHierarchy && copy.transform.GetChild(0).gameObject.activeInHierarchy);
            Assert.Equal(2, copy.GetComponentsInChildren<Collider>().Count(c => c is MeshCollider));
            Assert.Contains(copy, MapEditor.SpawnedObjects);
            Assert.True(Shows("Spawned 'Door_Spawned' (2 solid collider(s))!"));
        }
    }
}
