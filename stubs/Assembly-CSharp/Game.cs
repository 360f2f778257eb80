// Stand-in for the game: the debug getters that the plug-in unlocks (false as the game ships
// them), and the game's build list, its levels and StreamingAssets files, built in code.
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game
{
    public class DebugConsole : MonoBehaviour
    {
        public static bool DebugConsoleAllowed { [MethodImpl(MethodImplOptions.NoInlining)] get { return false; } }
    }

    public class FreeLookCamera : MonoBehaviour
    {
        public bool FreeLookAllowed { [MethodImpl(MethodImplOptions.NoInlining)] get { return false; } }
    }

    public static class Boot
    {
        public const int WalkableLayer = 8;

        // What the game does on start: its build list, its bundle beside a plain file, then the level.
        public static void Run()
        {
            EngineHost.AddScene("Boot", () => Prop(PrimitiveType.Quad, "BootLogo", null, Vector3.zero, Vector3.one, 0));
            EngineHost.AddScene("House", House);
            EngineHost.AddScene("Garden", Garden);
            string dir = Application.streamingAssetsPath; Directory.CreateDirectory(dir);
            string bundle = Path.Combine(dir, "props.bundle");
            File.WriteAllText(bundle, "UnityFS props"); EngineHost.AddBundle(bundle, Props);
            File.WriteAllText(Path.Combine(dir, "version.dat"), "1.0.0");
            SceneManager.LoadScene("House");
        }

        static GameObject Prop(PrimitiveType type, string name, Transform parent, Vector3 pos, Vector3 scale, int layer = WalkableLayer)
        {
            var go = GameObject.CreatePrimitive(type); go.name = name; go.layer = layer;
            if (layer == WalkableLayer) go.tag = "Ground";
            go.transform.SetParent(parent, false); go.transform.localPosition = pos; go.transform.localScale = scale;
            return go;
        }

        static Transform Group(string name, Transform parent, Vector3 pos)
        {
            var t = new GameObject(name).transform; t.SetParent(parent, false); t.localPosition = pos; return t;
        }

        static void House()
        {
            var cam = new GameObject("Main Camera") { tag = "MainCamera" };
            cam.AddComponent<Camera>(); cam.AddComponent<AudioListener>(); cam.AddComponent<FreeLookCamera>();
            cam.transform.SetPositionAndRotation(new Vector3(0, 4, -10), Quaternion.Euler(15, 0, 0));
            new GameObject("Directional Light").transform.rotation = Quaternion.Euler(50, -30, 0);
            new GameObject("GameManager").AddComponent<DebugConsole>();
            var rig = new GameObject("PlayerRig");
            Prop(PrimitiveType.Sphere, "PlayerSpider", rig.transform, new Vector3(0, 0.5f, 0), Vector3.one, 0).AddComponent<Rigidbody>();
            Prop(PrimitiveType.Cylinder, "PlayerCannon", null, new Vector3(8, 1, 6), Vector3.one, 0).AddComponent<Rigidbody>();

            var env = Group("Environment", null, Vector3.zero);
            Prop(PrimitiveType.Cube, "Floor", env, new Vector3(0, -0.5f, 0), new Vector3(40, 1, 40));
            var crates = Group("Crates", env, new Vector3(-6, 0, 4));
            for (int i = 0; i < 3; i++) Prop(PrimitiveType.Cube, "Crate", crates, new Vector3(i * 1.5f, 0.5f, 0), Vector3.one);
            var shelf = Group("Shelf", env, new Vector3(6, 0, 8));
            Prop(PrimitiveType.Cube, "ShelfBoard", shelf, new Vector3(0, 1, 0), new Vector3(3, 0.2f, 1));
            Prop(PrimitiveType.Cube, "Book", shelf, new Vector3(0, 1.35f, 0), new Vector3(0.3f, 0.5f, 0.8f));

            var hall = Group("Room_Hall", null, new Vector3(0, 0, 12));
            var door = Prop(PrimitiveType.Cube, "Door", hall, new Vector3(-4, 1, 0), new Vector3(1.2f, 2, 0.2f));
            Prop(PrimitiveType.Sphere, "DoorHandle", door.transform, new Vector3(0.3f, 0, -1), new Vector3(0.1f, 0.05f, 0.5f));
            var table = Group("Table", hall, new Vector3(3, 0, 0));
            Prop(PrimitiveType.Cube, "TableTop", table, new Vector3(0, 1, 0), new Vector3(2, 0.1f, 1));
            Prop(PrimitiveType.Cube, "TableLeg", table, new Vector3(0, 0.5f, 0), new Vector3(0.1f, 1, 0.1f));
            Prop(PrimitiveType.Cube, "Door", null, new Vector3(5, 1, -6), new Vector3(1.2f, 2, 0.2f));
            Prop(PrimitiveType.Cube, "DoorFrame", null, new Vector3(5, 1, -6.3f), new Vector3(1.6f, 2.4f, 0.1f));
        }

        static void Garden()
        {
            var env = Group("Environment", null, Vector3.zero);
            Prop(PrimitiveType.Cube, "Grass", env, new Vector3(0, -0.5f, 0), new Vector3(60, 1, 60));
            var tree = Group("Tree", env, new Vector3(4, 0, 6));
            Prop(PrimitiveType.Cylinder, "Trunk", tree, new Vector3(0, 1, 0), new Vector3(0.5f, 1, 0.5f));
            Prop(PrimitiveType.Sphere, "Leaves", tree, new Vector3(0, 3, 0), new Vector3(3, 3, 3));
            Prop(PrimitiveType.Sphere, "Rock", env, new Vector3(-3, 0.3f, 2), new Vector3(1, 0.6f, 1));
            Prop(PrimitiveType.Cube, "Fence", env, new Vector3(0, 0.5f, 10), new Vector3(10, 1, 0.1f));
            Prop(PrimitiveType.Cube, "Crate", env, new Vector3(2, 0.5f, -2), Vector3.one);
        }

        // The assets of props.bundle.
        static void Props()
        {
            var lamp = Prop(PrimitiveType.Cylinder, "Lamp", null, Vector3.zero, new Vector3(0.3f, 1, 0.3f), 0);
            Prop(PrimitiveType.Sphere, "LampShade", lamp.transform, new Vector3(0, 1.2f, 0), new Vector3(2, 0.8f, 2), 0);
            Prop(PrimitiveType.Cube, "Chair", null, Vector3.zero, new Vector3(0.8f, 1, 0.8f), 0);
        }
    }
}
