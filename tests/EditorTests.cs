/*
 * Tests the F12 map editor. Opening it freezes time and switches physics to script stepping, a
 * free camera flies over the level, shape and hazard buttons spawn objects in front of it, gizmos
 * move, rotate and resize the selection, and closing bakes scale and respawns the player. The
 * frame-based numbers assume a frame time of 1/60 s, so 30 held frames is half a second.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace debugunlocker.Tests
{
    public class EditorTests : PluginTest
    {
        /// <summary>
        /// The camera is looked up afresh each time because its object exists only while the editor
        /// is open; with the editor closed, Find returns null and this throws.
        /// </summary>
        static Transform Cam => GameObject.Find("MapEditor_FreeCam").transform;
        static GameObject Selected => Plugin.SelectedObject;

        /// <summary>
        /// The spawned object is expected to become the selection after one frame.
        /// </summary>
        static GameObject Spawn(string button) { Click(button); GameHost.Frames(1); return Selected; }

        [Fact]
        public void F12_freezes_the_game_and_closing_bakes_scale_and_respawns_at_player_start()
        {
            GameHost.Press("F12");
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(SimulationMode.Script, Physics.simulationMode);
            // The free camera starts 4 units up and 10 back, pitched 15 degrees down.
            Near(new Vector3(0, 4, -10), Cam.position);
            Near(new Vector3(15, 0, 0), Cam.eulerAngles);
            Assert.Equal(8, MapEditor.WalkableLayer);
            Assert.Equal("Ground", MapEditor.WalkableTag);

            // SolidCube spawns at scale (3, 0.3, 3), as the resize test also shows.
            var cube = Spawn("+ Cube");
            var start = Spawn("+ Player Start").transform.position;
            Click("+ Game Assets");
            GameHost.Press("F12");
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Assert.Equal(SimulationMode.FixedUpdate, Physics.simulationMode);
            Assert.Null(GameObject.Find("MapEditor_FreeCam"));
            // Closing moves that scale into the mesh and the BoxCollider and leaves localScale at
            // one, while the scene's Crate mesh keeps its unit size.
            Assert.Equal(Vector3.one, cube.transform.localScale);
            Near(new Vector3(3, 0.3f, 3), cube.GetComponent<MeshFilter>().sharedMesh.bounds.size);
            Near(new Vector3(3, 0.3f, 3), cube.GetComponent<BoxCollider>().size);
            Near(Vector3.one, GameObject.Find("Crate").GetComponent<MeshFilter>().sharedMesh.bounds.size);
            // The player comes back half a unit above the Player Start.
            Near(start + Vector3.up * 0.5f, Player.transform.position);
        }

        [Fact]
        public void Free_camera_flies_with_wasd_faster_with_shift_and_turns_with_right_drag()
        {
            GameHost.Press("F12");
            Vector3 p0 = Cam.position, forward = Cam.forward;
            GameHost.Hold("W"); GameHost.Frames(30); GameHost.Release("W");
            // At 12 units a second, 30 frames of 1/60 s cover 6 units along the starting forward.
            Near(p0 + forward * (12f * 30 / 60f), Cam.position);

            Vector3 p1 = Cam.position;
            GameHost.Hold("LeftShift"); GameHost.Hold("W"); GameHost.Frames(10); GameHost.Release("W"); GameHost.Release("LeftShift");
            // Shift multiplies the speed by 2.5, so 2.5 × 12 × 10/60 = 5 units.
            Near(p1 + forward * (2.5f * 12f * 10 / 60f), Cam.position);

            GameHost.Drag(800, 450, 900, 450, 4, 1);
            // A 100-pixel right-button drag turns the yaw by 25 degrees, which is 0.25 degree per
            // pixel.
            Assert.Equal(25f, Cam.eulerAngles.y, 2);
        }

        [Fact]
        public void View_2D_is_orthographic_on_a_snapped_yaw_pans_and_zooms()
        {
            GameHost.Press("F12");
            GameHost.Drag(800, 450, 1040, 450, 4, 1); // yaw 60
            Click("View: 3D");
            GameHost.Frames(1);
            var cam = Cam.GetComponent<Camera>();
            Assert.True(cam.orthographic);
            // Yaw 60 snaps to 90 and the pitch goes to zero.
            Near(new Vector3(0, 90, 0), Cam.eulerAngles);
            float y = Cam.position.y, size = cam.orthographicSize;
            GameHost.Hold("W"); GameHost.Frames(30); GameHost.Release("W");
            // In 2D, W pans up at 12 units a second, so 30 frames give 6.
            Assert.Equal(y + 6f, Cam.position.y, 3);
            GameHost.Hold("E"); GameHost.Frames(15); GameHost.Release("E");
            // E zooms in at 8 size units a second, so 15 frames take 2 off.
            Assert.Equal(size - 2f, cam.orthographicSize, 3);

            Click("View: 2D");
            GameHost.Frames(1);
            Assert.False(cam.orthographic);
        }

        [Fact]
        public void Click_selects_the_prop_under_the_mouse_but_not_through_the_panels()
        {
            GameHost.Press("F12");
            ClickOn(GameObject.Find("Crate").transform.position);
            // Clicking the Crate selects its group, Crates.
            Assert.Equal("Crates", Selected.name);
            // The click over the toolbar strip keeps the selection, while the one just below it,
            // on empty sky, clears it.
            GameHost.Click(1000, 900 - 105); // toolbar strip over empty sky
            Assert.Equal("Crates", Selected.name);
            GameHost.Click(1000, 900 - 130); // empty sky
            Assert.Null(Selected);
            Assert.True(Shows("Deselected"));

            // Without a collider an editor-made object is still found by its renderer.
            var cube = Spawn("+ Cube");
            Click("- Collision");
            cube.transform.position = new Vector3(0, 5, 10); // against the sky
            GameHost.Click(1000, 900 - 130);
            ClickOn(cube.transform.position);
            Assert.Equal(cube, Selected);
        }

        [Fact]
        public void Gizmos_move_rotate_and_resize_along_one_axis()
        {
            GameHost.Press("F12");
            var t = Spawn("+ Cube").transform;
            GameHost.Frames(1);
            Click("Rotate");
            GameHost.Frames(1);
            // Grabs the rotate ring at a point on the XZ diagonal and drags 150 pixels right; only
            // the yaw may change.
            var (x, y) = ScreenOf(t.position + new Vector3(1, 0, 1).normalized * 1.75f * 0.96f);
            GameHost.Drag(x, y, x + 150, y, 5);
            Vector3 e = t.eulerAngles;
            Assert.True(e.y > 5 && e.y < 355, "turned about Y: " + e);
            Assert.Equal(0f, e.x, 2); Assert.Equal(0f, e.z, 2);

            // Flat zeroes the rotation, so the X handle points along world X.
            Click("Flat");
            Click("Move");
            GameHost.Frames(1);
            Vector3 p0 = t.position;
            (x, y) = ScreenOf(p0 + Vector3.right * 1.85f * 0.96f); // the X handle's tip
            // Press, move and hold are stepped one frame apart, so the drag is seen in stages.
            EngineHost.MouseMove(x, y); GameHost.Frames(1);
            EngineHost.MouseButton(0, true); GameHost.Frames(1);
            EngineHost.MouseMove(x + 120, y); GameHost.Frames(1);
            Vector3 moved = t.position;
            Assert.True(moved.x > p0.x + 0.5f);
            Near(new Vector3(moved.x, p0.y, p0.z), moved);
            // Holding still keeps the position, and releasing does not move it either.
            GameHost.Frames(3); // held still
            Near(moved, t.position);
            EngineHost.MouseButton(0, false); GameHost.Frames(1);
            Near(moved, t.position);

            Click("Resize");
            GameHost.Frames(1);
            (x, y) = ScreenOf(t.position + Vector3.right * 1.85f * 0.96f);
            float playerY = Player.transform.position.y;
            GameHost.Drag(x, y, x + 100, y, 5);
            // Resizing lifts the player by 0.25 while only x grows; y and z keep the spawn's 0.3
            // and 3.
            Assert.Equal(playerY + 0.25f, Player.transform.position.y, 4);
            Vector3 s = t.localScale;
            Assert.True(s.x > 3.5f);
            Assert.Equal(0.3f, s.y, 4); Assert.Equal(3f, s.z, 4);
            (x, y) = ScreenOf(t.position + Vector3.right * 1.85f * 0.96f);
            GameHost.Drag(x, y, x - 1500, y, 5);
            // A drag far to the left stops at the 0.05 minimum size.
            Assert.Equal(0.05f, t.localScale.x, 4);
        }

        [Fact]
        public void Shape_buttons_spawn_solid_webbable_shapes_before_the_camera()
        {
            GameHost.Press("F12");
            foreach (var (button, name) in new[] { ("+ Cube", "SolidCube"), ("+ Ramp", "SolidRamp"), ("+ Cylinder", "SolidCylinder"), ("+ Sphere", "SolidSphere") })
            {
                var s = Spawn(button);
                Assert.Equal(name, s.name);
                Near(Cam.position + Cam.forward * 4f, s.transform.position);
                // Layer 8 is MapEditor.WalkableLayer, as the first test asserts.
                Assert.Equal(8, s.layer);
                var c = s.GetComponent<Collider>();
                Assert.True(c.enabled && !c.isTrigger);
                Assert.Contains(s, MapEditor.SpawnedObjects);
            }
        }

        [Fact]
        public void Kill_block_and_spear_send_the_player_back_to_the_spawn()
        {
            GameHost.Press("F12");
            var start = Spawn("+ Player Start").transform;
            start.position = new Vector3(10, 0, 10);
            var block = Spawn("+ Kill Block"); var spear = Spawn("+ Spear");
            spear.transform.position += Vector3.right * 6;
            Assert.Equal("SpearConeMesh", spear.GetComponent<MeshFilter>().sharedMesh.name);
            GameHost.Press("F12");
            foreach (var hazard in new[] { block, spear })
            {
                // Puts the player 0.1 past the top corner of the hazard's collider bounds, and a
                // respawn there is still expected.
                Player.transform.position = hazard.GetComponent<Collider>().bounds.max + new Vector3(0.1f, 0.1f, 0.1f);
                GameHost.Frames(1);
                Near(new Vector3(10, 0.5f, 10), Player.transform.position);
            }
        }

        [Fact]
        public void Checkpoint_under_the_player_becomes_the_spawn_and_a_fall_respawns()
        {
            GameHost.Press("F12");
            Spawn("+ Player Start").transform.position = new Vector3(10, 0, 10);
            var pad = Spawn("+ Checkpoint"); pad.transform.position = new Vector3(-10, 0, -10);
            GameHost.Press("F12");
            Player.transform.position = new Vector3(0, -121, 0);
            GameHost.Frames(1);
            // A drop to y −121 counts as a fall and returns the player to the Player Start.
            Near(new Vector3(10, 0.5f, 10), Player.transform.position);

            Player.transform.position = new Vector3(-10, 0.5f, -10);
            // One frame standing on the checkpoint makes it the spawn.
            GameHost.Frames(1);
            Player.transform.position = new Vector3(0, -121, 0);
            GameHost.Frames(1);
            // Checkpoint spawns land 0.6 above the pad, against 0.5 for the Player Start.
            Near(new Vector3(-10, 0.6f, -10), Player.transform.position);
        }

        [Fact]
        public void Colliders_on_draws_twelve_lines_for_each_collider()
        {
            GameHost.Press("F12");
            int colliders = Object.FindObjectsByType<Collider>(FindObjectsSortMode.None).Count(c => c.enabled);
            Click("Colliders: OFF");
            GameHost.Frames(1);
            // Enabled colliders are counted before the toggle, and each one draws twelve lines,
            // the edges of a box.
            Assert.Equal(12 * colliders, EngineHost.Lines.Count);
            Click("Colliders: ON");
            GameHost.Frames(1);
            Assert.Empty(EngineHost.Lines);
        }

        [Fact]
        public void Clear_level_hides_the_level_and_keeps_player_camera_lights_and_editor()
        {
            GameHost.Press("F12");
            Click("Clear Level");
            GameHost.Frames(1);
            // GameObject.Find skips inactive objects, so the hidden level parts come back null
            // while the kept ones are still found.
            foreach (var name in new[] { "Environment", "Room_Hall", "Door", "DoorFrame" }) Assert.Null(GameObject.Find(name));
            foreach (var name in new[] { "PlayerSpider", "Main Camera", "Directional Light", "MapEditor_FreeCam", "BepInEx_Manager" }) Assert.NotNull(GameObject.Find(name));
            Assert.False(GameObject.Find("Crate") != null);
        }

        [Fact]
        public void Selection_buttons_parent_flat_reset_clone_to_silky_delete()
        {
            GameHost.Press("F12");
            ClickOn(GameObject.Find("Crate").transform.position);
            Click("Select Parent ▲");
            // From the Crate, the first click selects Crates, so one step up gives Environment.
            Assert.Equal("Environment", Selected.name);

            var cube = Spawn("+ Cube");
            cube.transform.rotation = Quaternion.Euler(10, 20, 30);
            Click("Flat"); Click("Reset Size");
            // Flat gives the identity rotation, and Reset Size brings the cube's (3, 0.3, 3) back
            // to one.
            Assert.Equal(Quaternion.identity, cube.transform.rotation);
            Assert.Equal(Vector3.one, cube.transform.localScale);

            Click("Clone");
            GameHost.Frames(1);
            Assert.Equal("SolidCube_Clone", Selected.name);
            // The clone is placed 0.6 above the original.
            Near(cube.transform.position + Vector3.up * 0.6f, Selected.transform.position);

            Click("To Silky");
            // To Silky uses the same point as Summon to Silky in the browser.
            Near(new Vector3(0, 1.5f, 2.5f), Selected.transform.position);
            var clone = Selected;
            Click("Delete");
            GameHost.Frames(1);
            Assert.True(clone == null);
            Assert.Null(Selected);
        }

        [Fact]
        public void Collision_and_web_buttons_rebuild_remove_and_switch_the_layer()
        {
            GameHost.Press("F12");
            var cube = Spawn("+ Cube");
            Click("+ Collision");
            GameHost.Frames(1);
            Assert.True(Shows("Built 1 solid collider(s) on 'SolidCube'!"));
            // The rebuilt collider is a MeshCollider, not the box the cube spawned with.
            Assert.IsType<MeshCollider>(cube.GetComponent<Collider>());
            Click("- Collision");
            GameHost.Frames(1);
            Assert.True(Shows("Removed 1 collider(s) from 'SolidCube'!"));
            Assert.Null(cube.GetComponent<Collider>());

            Click("Web: ON");
            GameHost.Frames(1);
            // Turning web off puts the cube on layer 0, and the button then reads Web: OFF; a
            // second click restores layer 8 and the Ground tag.
            Assert.Equal(0, cube.layer);
            Assert.True(Has("Button", "Web: OFF"));
            Click("Web: OFF");
            Assert.Equal(8, cube.layer);
            Assert.Equal("Ground", cube.tag);
        }

        [Fact]
        public void Paint_gives_the_selection_the_colour()
        {
            GameHost.Press("F12");
            var cube = Spawn("+ Cube");
            Click("Red");
            GameHost.Frames(1);
            var c = cube.GetComponent<Renderer>().sharedMaterial.color;
            // Red is (0.95, 0.25, 0.25), and the assertion compares exact floats.
            Assert.Equal((0.95f, 0.25f, 0.25f), (c.r, c.g, c.b));
            Assert.True(Shows("Painted 'SolidCube' Red!"));
        }

        [Fact]
        public void Player_keeps_unit_world_scale_under_a_scaled_parent()
        {
            var scaler = new GameObject("Scaler"); scaler.transform.localScale = new Vector3(2, 1, 0.5f);
            GameObject.Find("PlayerRig").transform.SetParent(scaler.transform, false);
            GameHost.Frames(1);
            // The rig's local scale becomes the inverse of the parent's (2, 1, 0.5), so 2 × 0.5, 1
            // × 1 and 0.5 × 2 each give a world scale of one.
            Near(new Vector3(0.5f, 1, 2), GameObject.Find("PlayerRig").transform.localScale);
            Near(Vector3.one, Player.transform.lossyScale);
        }
    }
}
