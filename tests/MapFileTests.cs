/*
 * Tests the map editor by driving its on-screen controls: each test opens the editor with F12,
 * spawns or loads objects, and checks the JSON written under the test directory's CustomMaps
 * folder or the objects rebuilt from it. BuildAndSave is the shared setup: it spawns a player
 * start, a painted cube, a spear and a copied crate group, then names and saves the map. Each test
 * gets a fresh game from the base class, so files saved in one test are gone in the next.
 */
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

namespace debugunlocker.Tests
{
    public class MapFileTests : PluginTest
    {
        /// <summary>
        /// Resolves under the base class's temporary Dir, so every test reads and writes its own
        /// copy of the plug-in folder.
        /// </summary>
        string MapFile(string name) => Path.Combine(Dir, "BepInEx", "plugins", "debugunlocker", "CustomMaps", name + ".json");
        /// <summary>
        /// Relies on the spawned object becoming the selection; the frame lets the click take
        /// effect first.
        /// </summary>
        static GameObject Spawn(string button) { Click(button); GameHost.Frames(1); return Plugin.SelectedObject; }

        static void NameMap(string name)
        {
            Click("MyCustomMap");
            // "MyCustomMap" has 11 characters, so 11 backspaces clear the default name before the
            // new one is typed.
            GameHost.Type(new string('\b', 11) + name);
        }

        // A map with PlayerStart, a painted cube, a spear and a copy of the level's crates.
        (Vector3 start, GameObject cube, GameObject spear, GameObject crates) BuildAndSave(string name)
        {
            GameHost.Press("F12");
            var start = Spawn("+ Player Start").transform.position;
            var cube = Spawn("+ Cube"); cube.transform.position = new Vector3(1, 2, 3);
            Click("Blu");
            var spear = Spawn("+ Spear");
            // Projects the crate's position to the screen and clicks there to select it, so that
            // "Clone" copies the crates.
            ClickOn(GameObject.Find("Crate").transform.position);
            var crates = Spawn("Clone");
            // Resuming and editing again bakes the scale into the meshes.
            GameHost.Press("F12");
            GameHost.Press("F12");
            NameMap(name);
            Click("Save Map");
            // Lets the save run before callers read the file.
            GameHost.Frames(1);
            return (start, cube, spear, crates);
        }

        [Fact]
        public void Save_map_writes_player_start_and_each_editor_made_object()
        {
            var (start, _, _, _) = BuildAndSave("Level1");
            // The player start is saved apart from the items, so the count is 3: cube, spear and
            // crate copy.
            Assert.True(Shows("Saved 'Level1.json' (3 objects)!"));
            string json = File.ReadAllText(MapFile("Level1"));
            Assert.Contains("\"hasPlayerStart\": true", json);
            var root = JsonDocument.Parse(json).RootElement;
            // Compared to four decimal places, since the position goes through JSON text.
            Assert.Equal(start.x, root.GetProperty("spx").GetSingle(), 4);
            var items = root.GetProperty("items").EnumerateArray().ToDictionary(i => i.GetProperty("name").GetString());
            Assert.Equal(new[] { "Crates_Clone", "SolidCube", "SolidKillSpear" }, items.Keys.OrderBy(k => k));
            var cube = items["SolidCube"];
            // In Unity's PrimitiveType enum, 3 is Cube.
            Assert.Equal(3, cube.GetProperty("primType").GetInt32());
            Assert.Equal(2f, cube.GetProperty("py").GetSingle());
            Assert.Equal(0.3f, cube.GetProperty("sy").GetSingle());
            // The blue channel is 1 because "Blu" was clicked while the cube was selected.
            Assert.Equal(1f, cube.GetProperty("cb").GetSingle());
            Assert.True(cube.GetProperty("hasCollision").GetBoolean() && cube.GetProperty("webbable").GetBoolean());
            // The spear is saved not webbable, while the cube is both collidable and webbable.
            Assert.False(items["SolidKillSpear"].GetProperty("webbable").GetBoolean());
            Assert.Equal("Crates", items["Crates_Clone"].GetProperty("sourceName").GetString());
            Assert.False(items["Crates_Clone"].GetProperty("isPrimitive").GetBoolean());
        }

        [Fact]
        public void Load_map_rebuilds_the_saved_objects_and_player_start()
        {
            var (start, cube, spear, crates) = BuildAndSave("Level1");
            // Objects are moved after saving so the load visibly puts them back.
            cube.transform.position = Vector3.zero;
            GameObject.Find("PlayerStart").transform.position = new Vector3(20, 0, 20);
            Click("Load Map");
            GameHost.Frames(1);
            Assert.True(Shows("Loaded 'Level1.json' (3 objects)!"));
            // Unity's == reports destroyed objects as null, so loading has removed the editor's
            // earlier objects.
            Assert.True(cube == null && spear == null && crates == null);

            var c = GameObject.Find("SolidCube");
            Near(new Vector3(1, 2, 3), c.transform.position);
            Near(new Vector3(3, 0.3f, 3), c.transform.localScale);
            Assert.Equal(1f, c.GetComponent<Renderer>().sharedMaterial.color.b);
            Assert.IsType<BoxCollider>(c.GetComponent<Collider>());
            // The webbable cube loads on layer 8; the spear, saved not webbable, loads on layer 0.
            Assert.Equal(8, c.layer);
            var s = GameObject.Find("SolidKillSpear");
            Assert.Equal(18, s.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
            Assert.Equal(0, s.layer);
            var copy = GameObject.Find("Crates_Clone");
            // The crate copy is rebuilt with three children, each with a MeshCollider.
            Assert.Equal(3, copy.transform.childCount);
            Assert.Equal(3, copy.GetComponentsInChildren<MeshCollider>().Length);
            Near(start, GameObject.Find("PlayerStart").transform.position);
            // After loading, the editor tracks exactly the three rebuilt objects.
            Assert.Equal(3, MapEditor.SpawnedObjects.Count(g => g != null));
        }

        [Fact]
        public void Load_map_counts_missing_sources_and_defaults_webbable_and_colour()
        {
            // No save has run in this test, so the CustomMaps folder must be created by hand.
            Directory.CreateDirectory(Path.GetDirectoryName(MapFile("Hand")));
            // Neither block sets webbable or colour fields, and the "Statue" source does not exist
            // in the loaded scene.
            File.WriteAllText(MapFile("Hand"), @"{ ""hasPlayerStart"": false, ""items"": [
                { ""name"": ""SolidKillBlock"", ""isPrimitive"": true, ""primType"": 3, ""rw"": 1, ""sx"": 1, ""sy"": 1, ""sz"": 1, ""hasCollision"": true },
                { ""name"": ""SolidRamp"", ""isPrimitive"": true, ""primType"": 3, ""rw"": 1, ""sx"": 1, ""sy"": 1, ""sz"": 1, ""hasCollision"": false },
                { ""name"": ""Statue_Spawned"", ""sourceName"": ""Statue"", ""isPrimitive"": false } ] }");
            GameHost.Press("F12");
            NameMap("Hand");
            Click("Load Map");
            GameHost.Frames(1);
            // Two of the three items load, and the missing source is counted rather than failing
            // the load.
            Assert.True(Shows("Loaded 2 objects (1 missing - click Load All Levels first!)"));
            var block = GameObject.Find("SolidKillBlock"); var ramp = GameObject.Find("SolidRamp");
            Assert.Equal(0, block.layer);
            Assert.Equal(8, ramp.layer);
            // hasCollision false leaves the ramp with no collider.
            Assert.Null(ramp.GetComponent<Collider>());
            var white = block.GetComponent<Renderer>().sharedMaterial.color;
            // Without colour fields the material defaults to white.
            Assert.Equal((1f, 1f, 1f), (white.r, white.g, white.b));
            // hasPlayerStart false means no player start is created.
            Assert.Null(GameObject.Find("PlayerStart"));
        }

        [Fact]
        public void Load_map_of_an_unknown_name_says_not_found_and_changes_nothing()
        {
            GameHost.Press("F12");
            var cube = Spawn("+ Cube");
            NameMap("Ghost");
            Click("Load Map");
            GameHost.Frames(1);
            Assert.True(Shows("Not found: CustomMaps/Ghost.json"));
            // A missing file leaves the existing cube and the selection untouched.
            Assert.True(cube != null);
            Assert.Equal(cube, Plugin.SelectedObject);
        }

        [Fact]
        public void Maps_list_shows_saved_maps_refreshes_and_loads_the_clicked_one()
        {
            BuildAndSave("Level1");
            Click("Maps ▼");
            GameHost.Frames(1);
            // Rows show map names without the ".json" extension.
            Assert.Equal(new[] { "Level1" }, Rows());
            // A file added on disk is not listed until Refresh re-reads the folder.
            File.Copy(MapFile("Level1"), MapFile("Another"));
            Click("Refresh");
            GameHost.Frames(1);
            Assert.Equal(new[] { "Another", "Level1" }, Rows());

            Click("Another");
            GameHost.Frames(1);
            Assert.True(Shows("Loaded 'Another.json' (3 objects)!"));
            // Clicking a row loads that map, puts its name in the text field and closes the list.
            Assert.True(Has("TextField", "Another"));
            Assert.Empty(Rows());
        }
    }
}
