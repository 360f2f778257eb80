// Stand-in for Unity's scenes and asset loading: SceneManager with the game's build list, Scene,
// SceneUtility, AsyncOperation (done on a later frame) and AssetBundle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class AsyncOperation
    {
        internal static List<AsyncOperation> s_Pending = new List<AsyncOperation>();
        internal Action m_Action;
        readonly int m_Frame = Time.frameCount + 1;
        public bool isDone { get; private set; }
        internal AsyncOperation() { s_Pending.Add(this); }

        // Called at the start of each frame: finishes what was started in an earlier frame.
        internal static void Tick()
        {
            foreach (var op in s_Pending.Where(o => o.m_Frame <= Time.frameCount).ToArray()) { s_Pending.Remove(op); op.m_Action?.Invoke(); op.isDone = true; }
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation { }

    public class AssetBundle : Object
    {
        // Files that the game ships as bundles, by full path, with the code that makes their assets.
        internal static Dictionary<string, Action> s_Files = new Dictionary<string, Action>();
        internal static HashSet<string> s_Open = new HashSet<string>();
        Action m_Make; bool m_Made;

        // Any other file, or a bundle already open, gives a null assetBundle, as in Unity.
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var req = new AssetBundleCreateRequest();
            req.m_Action = () =>
            {
                string full = Path.GetFullPath(path);
                if (File.Exists(full) && s_Files.TryGetValue(full, out Action make) && s_Open.Add(full)) req.assetBundle = new AssetBundle { name = Path.GetFileName(full), m_Make = make };
            };
            return req;
        }

        // Makes the bundle's objects resident as assets, in no scene.
        public AssetBundleRequest LoadAllAssetsAsync<T>() where T : Object
        {
            var req = new AssetBundleRequest();
            req.m_Action = () =>
            {
                if (!m_Made) { m_Made = true; SceneManager.Fill(SceneManager.s_Assets, m_Make); }
            };
            return req;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal class SceneData
    {
        public string name; public bool loaded;
        public SceneData(string name, bool loaded) { this.name = name; this.loaded = loaded; }
    }

    public struct Scene
    {
        internal SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }
        public string name => m_Data?.name;
        public bool isLoaded => m_Data != null && m_Data.loaded;
        public bool IsValid() => isLoaded;
        // Root objects in the order they were made, inactive ones included.
        public GameObject[] GetRootGameObjects()
        {
            var d = m_Data;
            return d == null ? new GameObject[0] : Object.s_Live.OfType<GameObject>().Where(g => !g.m_Dead && g.transform.parent == null && g.m_Scene == d).ToArray();
        }
    }

    public static class SceneManager
    {
        internal static List<SceneData> s_Loaded = new List<SceneData>();
        internal static SceneData s_Active, s_DontDestroy, s_Assets;
        // The scene that new objects go into while a scene or a bundle is being filled.
        internal static SceneData s_Target;
        // The build list: each scene's name with the game's code that fills it.
        internal static List<(string name, Action fill)> s_Build = new List<(string, Action)>();

        public static int sceneCountInBuildSettings => s_Build.Count;
        public static Scene GetActiveScene() => new Scene(s_Active);
        public static Scene GetSceneByName(string name) => new Scene(s_Loaded.FirstOrDefault(s => s.name == name));

        public static void LoadScene(string sceneName) => Load(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!s_Build.Any(b => b.name == sceneName)) return null;
            return new AsyncOperation { m_Action = () => Load(sceneName, mode) };
        }
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded) return null;
            return new AsyncOperation { m_Action = () => Unload(scene.m_Data) };
        }

        static void Load(string name, LoadSceneMode mode)
        {
            var entry = s_Build.First(b => b.name == name);
            if (mode == LoadSceneMode.Single) foreach (var s in s_Loaded.ToArray()) Unload(s);
            var data = new SceneData(name, true); s_Loaded.Add(data);
            if (mode == LoadSceneMode.Single || s_Active == null) s_Active = data;
            Fill(data, entry.fill);
        }

        // Runs the game's code with the objects it makes going into this scene.
        internal static void Fill(SceneData scene, Action fill)
        {
            var prev = s_Target; s_Target = scene;
            try { fill(); } finally { s_Target = prev; }
        }

        // Unloading destroys the scene's objects.
        static void Unload(SceneData s)
        {
            foreach (var root in new Scene(s).GetRootGameObjects()) root.Kill();
            s.loaded = false; s_Loaded.Remove(s);
            if (s_Active == s) s_Active = s_Loaded.FirstOrDefault();
        }

        internal static void Reset()
        {
            s_Loaded.Clear(); s_Build.Clear(); s_Target = null;
            s_DontDestroy = new SceneData("DontDestroyOnLoad", true); s_Assets = new SceneData("", false);
            s_Active = new SceneData("Untitled", true); s_Loaded.Add(s_Active);
        }
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex) =>
            buildIndex >= 0 && buildIndex < SceneManager.s_Build.Count ? "Assets/Scenes/" + SceneManager.s_Build[buildIndex].name + ".unity" : "";
    }
}
