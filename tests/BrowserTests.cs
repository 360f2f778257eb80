/*
 * Tests the F9 object browser and the F10 and F11 hotkeys against a small sample scene. While
 * open, F9 pauses time and frees the cursor, and a second press restores the earlier state. The
 * list shows root objects sorted by name, with a child count put in front of groups. Other tests
 * select a row and use its buttons to open groups, summon, delete, and hide or re-add the player.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace debugunlocker.Tests
{
    public class BrowserTests : PluginTest
    {
        [Fact]
        public void F9_pauses_lists_sorted_roots_and_resumes_the_earlier_time_scale()
        {
            Time.timeScale = 0.5f;
            GameHost.Press("F9");
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Assert.True(Cursor.visible);
            // Rows sort by name with the child-count prefix ignored, and only seven of the nine
            // roots fit at once.
            Assert.Equal(new[] { "Directional Light", "Door", "DoorFrame", "[3] Environment", "GameManager", "Main Camera", "PlayerCannon" }, Rows());
            Assert.True(Shows("[Root] 9 items."));
            EngineHost.MouseMove(200, 900 - 180); // over the list
            // A scroll of 48 here shifts the window down by two rows.
            GameHost.Scroll(48);
            Assert.Equal(new[] { "DoorFrame", "[3] Environment", "GameManager", "Main Camera", "PlayerCannon", "[1] PlayerRig", "[2] Room_Hall" }, Rows());

            new GameObject("ANewRoot");
            Click("Refresh");
            GameHost.Frames(1);
            Assert.Equal("ANewRoot", Rows()[0]);
            Assert.True(Shows("[Root] 10 items."));

            GameHost.Press("F9");
            // Closing restores the 0.5 that was saved when F9 opened, not 1.
            Assert.Equal(0.5f, Time.timeScale);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Assert.Empty(Rows());

            // F9 over the editor and its asset browser closes both, so the game plays once F9
            // closes.
            GameHost.Press("F12");
            Click("+ Game Assets");
            GameHost.Press("F9");
            GameHost.Press("F9");
            // Time scale is 1, not the earlier 0.5, and physics is back on FixedUpdate after the
            // editor had switched it to Script.
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Assert.Equal(SimulationMode.FixedUpdate, Physics.simulationMode);
            Assert.Null(GameObject.Find("MapEditor_FreeCam"));
        }

        [Fact]
        public void Search_lists_matching_groups_from_anywhere_in_the_scene()
        {
            new GameObject("Crate"); // no children
            GameHost.Press("F9");
            Click("");
            GameHost.Type("CRAT");
            GameHost.Frames(1);
            // The match ignores case, and the childless Crate made above gives no row.
            Assert.Equal(new[] { "[3] Crates" }, Rows());
        }

        [Fact]
        public void Open_group_lists_its_children_and_parent_group_goes_back()
        {
            GameHost.Press("F9");
            Click("[3] Environment");
            GameHost.Frames(1);
            Assert.True(Shows("Selected: Environment"));
            Click("Open Group ▶");
            GameHost.Frames(1);
            Assert.Equal(new[] { "[3] Crates", "Floor", "[2] Shelf" }, Rows());
            Assert.True(Shows("[Environment] 3 items."));

            Click("◀ Parent Group");
            GameHost.Frames(1);
            // Back at the root, Environment is again the fourth row.
            Assert.Equal("[3] Environment", Rows()[3]);
            Assert.True(Shows("[Root] 9 items."));
        }

        [Fact]
        public void Summon_puts_the_selection_before_silky_and_delete_destroys_it()
        {
            var cannon = GameObject.Find("PlayerCannon"); var body = cannon.GetComponent<Rigidbody>();
            body.linearVelocity = Vector3.one; body.angularVelocity = Vector3.one;
            GameHost.Press("F9");
            Click("PlayerCannon");
            GameHost.Frames(1);
            Click("Summon to Silky");
            // Summoning also stops the body, so it does not keep the drift and spin it was given
            // above.
            Near(new Vector3(0, 1.5f, 2.5f), cannon.transform.position);
            Assert.Equal(Vector3.zero, body.linearVelocity);
            Assert.Equal(Vector3.zero, body.angularVelocity);

            GameHost.Frames(1);
            Click("Delete");
            GameHost.Frames(1);
            // Unity's equality treats a destroyed object as null, so this checks that Delete took
            // effect.
            Assert.True(cannon == null);
            Assert.DoesNotContain("PlayerCannon", Rows());
        }

        [Fact]
        public void Remove_hides_silky_and_readd_shows_it_where_it_was_hidden()
        {
            var spider = Player;
            GameHost.Press("F9");
            Click("Remove / Re-add Silky");
            GameHost.Frames(1);
            Assert.False(spider.activeSelf);
            Assert.True(Shows("Removed (Hidden) Silky!"));

            spider.transform.position = new Vector3(9, 9, 9);
            Click("Remove / Re-add Silky");
            GameHost.Frames(1);
            Assert.True(spider.activeSelf);
            // Silky comes back at the place where it was hidden, not at the (9, 9, 9) it was moved
            // to in the meantime.
            Near(new Vector3(0, 0.5f, 0), spider.transform.position);
            Assert.True(Shows("Re-added Silky!"));
        }

        [Fact]
        public void Remove_silky_without_a_player_says_so()
        {
            // With the player gone, the button can only report that it is missing.
            Object.DestroyImmediate(Player);
            GameHost.Press("F9");
            Click("Remove / Re-add Silky");
            GameHost.Frames(1);
            Assert.True(Shows("PlayerSpider not found!"));
        }

        [Fact]
        public void F10_summons_the_cannon_to_silky()
        {
            GameHost.Press("F10");
            Near(new Vector3(0, 1.5f, 2.5f), GameObject.Find("PlayerCannon").transform.position);
        }

        [Fact]
        public void F11_destroys_every_active_door_and_nothing_else()
        {
            var hidden = new GameObject("Door"); hidden.SetActive(false);
            int before = Resources.FindObjectsOfTypeAll<GameObject>().Length;
            GameHost.Press("F11");
            var left = Resources.FindObjectsOfTypeAll<GameObject>();
            // Resources.FindObjectsOfTypeAll counts inactive objects too, so the hidden Door is in
            // both totals and only active matches are removed. DoorFrame survives, so a name that
            // merely starts with Door is not hit.
            Assert.Equal(before - 3, left.Length); // two doors and one door's handle
            Assert.Equal(new[] { hidden }, left.Where(g => g.name == "Door"));
            Assert.Contains(left, g => g.name == "DoorFrame");
        }
    }
}
