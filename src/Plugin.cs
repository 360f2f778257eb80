/*
 * A game plugin that, on load, adds the MapEditor and PrefabSpawner components and uses Harmony to
 * make every getter named get_DebugConsoleAllowed or get_FreeLookAllowed in the game assembly
 * return true. It reads the keyboard through reflection into the input system, so F9, F10 and F11
 * work without a compile-time reference to it. F9 toggles an object browser that walks scene roots
 * and their children, filters by name, and summons or deletes a selection. Pause and cursor state
 * go through SetPauseState, which resumes only when no panel is open. PrefabSpawner gathers
 * mesh-bearing objects from memory, streaming-asset bundles and other build scenes, and spawns
 * copies before a camera.
 */
using BepInEx;
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace debugunlocker
{
    /// <summary>
    /// The Harmony instance in Awake uses the same id string as this attribute.
    /// </summary>
    [BepInPlugin("com.elnomex.debugunlocker", "Debug & Map Editor Unlocker", "3.6.0")]
    public class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Set in Awake, so it is null until the plugin has loaded.
        /// </summary>
        public static Plugin Instance;
        public bool ShowBrowserGui = false;
        public static GameObject SelectedObject = null;

        /// <summary>
        /// Reflected handles for Keyboard.current, three key controls and wasPressedThisFrame; they
        /// stay null if the input system assembly is not loaded, and Update then returns early.
        /// </summary>
        private PropertyInfo _kbProp, _f9Prop, _f10Prop, _f11Prop, _pressedProp;
        /// <summary>
        /// Starts at 1 so a resume with no earlier pause restores normal speed.
        /// </summary>
        private float _savedTimeScale = 1f;

        private string _searchFilter = "";
        /// <summary>
        /// Null differs from any text, so the next ApplyFilter call always rebuilds the list.
        /// </summary>
        private string _lastFilter = null;
        private string _status = "";
        /// <summary>
        /// Null means the browser shows the active scene's root objects; otherwise it shows this
        /// transform's children.
        /// </summary>
        private Transform _groupParent = null;
        private List<GameObject> _groups = new List<GameObject>();
        private List<GameObject> _filtered = new List<GameObject>();
        private Vector2 _scroll = Vector2.zero;
        /// <summary>
        /// Kept after the first lookup because GameObject.Find returns only active objects, so a
        /// hidden player could not be found again.
        /// </summary>
        private GameObject _cachedPlayer;
        private Vector3 _savedPlayerPos;

        private void Awake()
        {
            Instance = this;

            // 1. ADD COMPONENTS!
            gameObject.AddComponent<MapEditor>();
            gameObject.AddComponent<PrefabSpawner>();

            // 2. PATCH GUI UNLOCKS
            var harmony = new Harmony("com.elnomex.debugunlocker");
            // Scans every type in the game assembly; GetMethod by getter name finds the property
            // accessors whether static or instance, public or not.
            foreach (var type in Assembly.Load("Assembly-CSharp").GetTypes())
            {
                MethodInfo mDebug = type.GetMethod("get_DebugConsoleAllowed", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
                // The ForceTrue prefix replaces the getter's result, so each matching property
                // reads true.
                if (mDebug != null) harmony.Patch(mDebug, prefix: new HarmonyMethod(typeof(Plugin).GetMethod(nameof(ForceTrue))));

                MethodInfo mFree = type.GetMethod("get_FreeLookAllowed", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
                if (mFree != null) harmony.Patch(mFree, prefix: new HarmonyMethod(typeof(Plugin).GetMethod(nameof(ForceTrue))));
            }

            // 3. BIND KEYS
            var inputSys = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Unity.InputSystem");
            // Both type lookups give null when the input system assembly is absent, and every
            // property handle below then stays null.
            var kbType = inputSys?.GetType("UnityEngine.InputSystem.Keyboard");
            var keyType = inputSys?.GetType("UnityEngine.InputSystem.Controls.KeyControl");

            _kbProp = kbType?.GetProperty("current", BindingFlags.Public | BindingFlags.Static);
            _f9Prop = kbType?.GetProperty("f9Key");
            _f10Prop = kbType?.GetProperty("f10Key");
            _f11Prop = kbType?.GetProperty("f11Key");
            _pressedProp = keyType?.GetProperty("wasPressedThisFrame");
        }

        // ---------------------------------------------------------
        // INPUT & CURSOR ENFORCEMENT
        // ---------------------------------------------------------
        private void Update()
        {
            // Re-applied every frame, so any other code that locks or hides the cursor is
            // overridden while the browser shows.
            if (ShowBrowserGui)
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }

            // Keyboard.current is static, hence the null target; it is null when no keyboard is
            // present.
            var kb = _kbProp?.GetValue(null);
            if (kb == null) return;

            if (Pressed(kb, _f9Prop)) ToggleBrowser(!ShowBrowserGui);
            // Find ignores inactive objects and SummonToPlayer returns on null, so F10 does
            // nothing if no active PlayerCannon exists.
            if (Pressed(kb, _f10Prop)) SummonToPlayer(GameObject.Find("PlayerCannon"));
            if (Pressed(kb, _f11Prop))
            {
                // Only active objects named exactly Door are destroyed; Destroy takes effect at
                // the end of the frame.
                foreach (var g in UnityEngine.Object.FindObjectsByType<GameObject>(FindObjectsSortMode.None).Where(g => g.activeInHierarchy && g.name == "Door"))
                {
                    UnityEngine.Object.Destroy(g);
                }
            }
        }

        public void SetPauseState(bool paused)
        {
            if (paused)
            {
                // Only a nonzero scale is stored, so a second pause does not overwrite the saved
                // value with 0; pausing at 1 twice still resumes at 1.
                if (Time.timeScale > 0f) _savedTimeScale = Time.timeScale;
                Time.timeScale = 0f;
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
            else
            {
                // Resuming is skipped while any of the three panels is open, so time stays at 0
                // until the last one closes.
                if (!ShowBrowserGui && !MapEditor.IsOpen && !PrefabSpawner.IsOpen)
                {
                    Time.timeScale = _savedTimeScale;
                    Cursor.lockState = CursorLockMode.Locked;
                    Cursor.visible = false;
                }
            }
        }

        public void TogglePlayer()
        {
            if (_cachedPlayer == null) _cachedPlayer = GameObject.Find("PlayerSpider");
            if (_cachedPlayer == null)
            {
                _status = "PlayerSpider not found!";
                return;
            }

            if (_cachedPlayer.activeSelf)
            {
                // The position is saved on hide and restored on show, so the player reappears
                // where it was hidden.
                _savedPlayerPos = _cachedPlayer.transform.position;
                _cachedPlayer.SetActive(false);
                _status = "Removed (Hidden) Silky!";
            }
            else
            {
                _cachedPlayer.transform.position = _savedPlayerPos;
                _cachedPlayer.SetActive(true);
                _status = "Re-added Silky!";
            }
        }

        // ---------------------------------------------------------
        // BROWSER GUI
        // ---------------------------------------------------------
        private void ToggleBrowser(bool open)
        {
            // Set before SetPauseState, whose resume branch checks this flag; in the other order,
            // closing would leave the game paused.
            ShowBrowserGui = open;
            // Closing the map editor first keeps its flag from blocking the resume check later.
            if (open && MapEditor.IsOpen) GetComponent<MapEditor>().SetEditorOpen(false); // Close Map Editor so GUIs don't stack!
            SetPauseState(open);
            if (open) RefreshGroups();
        }

        private void RefreshGroups()
        {
            // At root level this lists active root objects of the active scene only; inside a
            // group it lists the active direct children.
            IEnumerable<GameObject> roots = _groupParent == null
                ? SceneManager.GetActiveScene().GetRootGameObjects().Where(r => r.activeInHierarchy)
                : Enumerable.Range(0, _groupParent.childCount).Select(i => _groupParent.GetChild(i).gameObject).Where(c => c.activeInHierarchy);

            _groups = roots.OrderBy(g => g.name).ToList();
            // Clearing the cached filter forces ApplyFilter to rebuild even when the search text
            // is unchanged, since _groups has changed.
            _lastFilter = null;
            _scroll = Vector2.zero;
            ApplyFilter();
            _status = $"[{(_groupParent != null ? _groupParent.name : "Root")}] {_groups.Count} items.";
        }

        private void ApplyFilter()
        {
            // OnGUI calls this on every GUI event, so the list is rebuilt only when the text
            // actually changes.
            if (_lastFilter == _searchFilter) return;
            _lastFilter = _searchFilter;
            // A non-empty search ignores the current group and searches all active objects that
            // have children, sorted by name and capped at 100 results.
            if (string.IsNullOrWhiteSpace(_searchFilter)) _filtered = new List<GameObject>(_groups);
            else _filtered = UnityEngine.Object.FindObjectsByType<GameObject>(FindObjectsSortMode.None)
                .Where(g => g.activeInHierarchy && g.transform.childCount > 0 && g.name.IndexOf(_searchFilter, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderBy(g => g.name).Take(100).ToList();
        }

        private void OnGUI()
        {
            if (!ShowBrowserGui) return;
            GUI.Box(new Rect(20, 20, 420, 435), "Object Groups Browser (F9 Resume | F12 Map Editor)");

            // Going up from a root object's child gives a null parent, which returns the view to
            // root level.
            if (_groupParent != null && GUI.Button(new Rect(35, 45, 110, 22), "◀ Parent Group"))
            {
                _groupParent = _groupParent.parent;
                _searchFilter = ""; RefreshGroups();
            }
            else if (_groupParent == null) GUI.Label(new Rect(35, 45, 110, 22), "Level: Root Groups");

            if (GUI.Button(new Rect(155, 45, 175, 22), "Remove / Re-add Silky")) TogglePlayer();
            if (GUI.Button(new Rect(340, 45, 85, 22), "Refresh")) RefreshGroups();

            GUI.Label(new Rect(35, 72, 55, 22), "Search:");
            _searchFilter = GUI.TextField(new Rect(90, 72, 335, 22), _searchFilter);
            ApplyFilter();

            GUI.Box(new Rect(35, 100, 390, 174), "");
            // Each row takes 24 pixels (22-pixel button plus spacing), so the content height is
            // the row count times 24.
            _scroll = GUI.BeginScrollView(new Rect(40, 103, 380, 168), _scroll, new Rect(0, 0, 355, _filtered.Count * 24));
            // Only rows in view are drawn: with scroll.y 100, start is floor(100/24)=4 and end is
            // ceil(268/24)=12, clamped to the last index; an empty list gives end -1 and no rows.
            int startIdx = Mathf.Max(0, Mathf.FloorToInt(_scroll.y / 24f));
            int endIdx = Mathf.Min(_filtered.Count - 1, Mathf.CeilToInt((_scroll.y + 168f) / 24f));

            for (int i = startIdx; i <= endIdx; i++)
            {
                GameObject g = _filtered[i];
                // Unity's null check catches destroyed objects still held in the list.
                if (g == null) continue;
                int count = g.transform.childCount;
                if (GUI.Button(new Rect(2, i * 24f, 350, 22), (SelectedObject == g ? "▶ " : "") + (count > 0 ? $"[{count}] " : "") + g.name))
                {
                    SelectedObject = g;
                    _status = "Selected: " + g.name;
                }
            }
            GUI.EndScrollView();

            GUI.Label(new Rect(35, 282, 260, 22), "Selected: " + (SelectedObject != null ? SelectedObject.name : "(None)"));

            // The else branch also runs whenever this button is drawn but not clicked, so summon,
            // delete and status show for any selection except on the frame a group is opened.
            if (SelectedObject != null && SelectedObject.transform.childCount > 0 && GUI.Button(new Rect(300, 280, 125, 24), "Open Group ▶"))
            {
                _groupParent = SelectedObject.transform;
                SelectedObject = null; _searchFilter = ""; RefreshGroups();
            }
            else
            {
                if (SelectedObject != null)
                {
                    if (GUI.Button(new Rect(35, 312, 190, 28), "Summon to Silky")) SummonToPlayer(SelectedObject);
                    if (GUI.Button(new Rect(235, 312, 190, 28), "Delete"))
                    {
                        UnityEngine.Object.Destroy(SelectedObject);
                        // Destroy is deferred, so this refresh can still list the object; once
                        // destroyed, the null check above skips it.
                        SelectedObject = null; RefreshGroups();
                    }
                }
                GUI.Label(new Rect(35, 350, 390, 45), _status);
            }
        }

        public static void SummonToPlayer(GameObject target)
        {
            GameObject player = GameObject.Find("PlayerSpider");
            if (player == null || target == null) return;
            // Places the target 2.5 units ahead of the player and 1 unit up; a player at the
            // origin facing +z puts it at (0, 1, 2.5).
            target.transform.position = player.transform.position + player.transform.forward * 2.5f + Vector3.up * 1f;
            Rigidbody rb = target.GetComponent<Rigidbody>();
            // Zeroing both velocities keeps earlier motion from carrying the object away after the
            // teleport.
            if (rb != null) { rb.linearVelocity = Vector3.zero; rb.angularVelocity = Vector3.zero; }
        }

        private bool Pressed(object kb, PropertyInfo prop)
        {
            object ctrl = prop?.GetValue(kb);
            // True only when the key control exists and reports a press in this frame.
            return ctrl != null && (bool)_pressedProp.GetValue(ctrl);
        }

        public static bool ForceTrue(ref bool __result)
        {
            // As a Harmony prefix, setting __result and returning false skips the original getter.
            __result = true;
            return false;
        }
    }

    // -------------------------
    // PRE RESOURCES SPAWNER
    // -------------------------
    public class PrefabSpawner : MonoBehaviour
    {
        /// <summary>
        /// Static so Plugin.SetPauseState can check it; this panel draws only while
        /// MapEditor.IsOpen is also true.
        /// </summary>
        public static bool IsOpen = false;
        private string _search = "";
        private Vector2 _scroll = Vector2.zero;
        private string _status = "Click 'Load All Levels' to unpack every room & AssetBundle.";
        private List<GameObject> _allPrefabs = new List<GameObject>();
        private List<GameObject> _filtered = new List<GameObject>();
        private bool _isLoadingLevels = false;

        /// <summary>
        /// Inactive and kept across scene loads, it holds copies taken from scenes so they stay
        /// inactive and survive the unload of their source scene.
        /// </summary>
        private GameObject _vault;
        private void EnsureVault()
        {
            if (_vault == null)
            {
                _vault = new GameObject("MapEditor_PrefabVault");
                _vault.SetActive(false);
                UnityEngine.Object.DontDestroyOnLoad(_vault);
            }
        }

        public void ToggleOpen(bool open)
        {
            IsOpen = open;
            // The first opening triggers a scan; later openings reuse the list until Refresh or
            // Load All Levels.
            if (IsOpen && _allPrefabs.Count == 0) RefreshPrefabs();
        }

        public void RefreshPrefabs()
        {
            _allPrefabs.Clear();
            HashSet<string> seen = new HashSet<string>();
            // FindObjectsOfTypeAll also returns inactive objects and loaded assets outside any
            // scene, including the vault's copies.
            foreach (var p in Resources.FindObjectsOfTypeAll<GameObject>())
            {
                if (p == null) continue;
                // The vault itself and spawned instances are excluded by their name prefix and
                // suffix.
                if (p.name.StartsWith("MapEditor") || p.name.EndsWith("_Spawned")) continue;
                if (p.name.EndsWith("_Clone")) continue;
                if (p.name.Contains("PlayerSpider") || p.name.Contains("Camera") || p.name.Contains("Canvas")) continue;
                var mf = p.GetComponentInChildren<MeshFilter>(true);
                if (mf == null || mf.sharedMesh == null) continue;

                // Entries are unique by name; whichever object with a name comes back first is
                // kept.
                if (seen.Add(p.name)) _allPrefabs.Add(p);
            }
            _allPrefabs = _allPrefabs.OrderBy(p => p.name).ToList();
            ApplyFilter();
            _status = $"Found {_allPrefabs.Count} unique 3D game assets.";
        }

        private System.Collections.IEnumerator LoadAllLevels()
        {
            _isLoadingLevels = true;
            EnsureVault();
            _status = "Mounting AssetBundles & unpacking rooms...";

            // Used at the end to report how many entries this run added, e.g. 120 before and 180
            // after gives +60.
            int startCount = _allPrefabs.Count;
            // Seeded with names already listed, so scene copies skip anything the browser already
            // has.
            HashSet<string> seen = new HashSet<string>(_allPrefabs.Where(p => p != null).Select(p => p.name));

            // MOUNT ALL ASSETBUNDLES IN STREAMING ASSETS
            string streamDir = Application.streamingAssetsPath;
            if (Directory.Exists(streamDir))
            {
                foreach (var file in Directory.GetFiles(streamDir, "*.*", SearchOption.AllDirectories))
                {
                    // Every other file is tried as a bundle; a file that is not one yields a null
                    // assetBundle and is passed over.
                    if (file.EndsWith(".json") || file.EndsWith(".hash") || file.EndsWith(".txt") || file.EndsWith(".xml")) continue;

                    AssetBundleCreateRequest bundleReq = AssetBundle.LoadFromFileAsync(file);
                    yield return bundleReq;
                    if (bundleReq.assetBundle != null)
                    {
                        // Loading the assets puts them in memory, where the final RefreshPrefabs
                        // scan can find them; the bundles are left loaded.
                        AssetBundleRequest assetsReq = bundleReq.assetBundle.LoadAllAssetsAsync<GameObject>();
                        yield return assetsReq;
                    }
                }
            }

            string currentScene = SceneManager.GetActiveScene().name;
            int total = SceneManager.sceneCountInBuildSettings;

            foreach (var i in Enumerable.Range(0, total))
            {
                string path = SceneUtility.GetScenePathByBuildIndex(i);
                string sceneName = Path.GetFileNameWithoutExtension(path);
                // The active scene and entries with no name are skipped, as are names containing
                // Menu, Boot or Init in any case.
                if (string.IsNullOrEmpty(sceneName) || sceneName == currentScene) continue;
                if (sceneName.IndexOf("Menu", StringComparison.OrdinalIgnoreCase) >= 0 ||
                    sceneName.IndexOf("Boot", StringComparison.OrdinalIgnoreCase) >= 0 ||
                    sceneName.IndexOf("Init", StringComparison.OrdinalIgnoreCase) >= 0) continue;

                // Scenes already loaded are neither loaded again nor scanned here.
                if (!SceneManager.GetSceneByName(sceneName).isLoaded)
                {
                    _status = $"Unpacking '{sceneName}' ({i + 1}/{total})...";

                    var op = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
                    if (op != null) while (!op.isDone) yield return null;

                    var loaded = SceneManager.GetSceneByName(sceneName);
                    if (loaded.IsValid())
                    {
                        foreach (var root in loaded.GetRootGameObjects())
                        {
                            // Roots are deactivated right after loading so the scene's objects
                            // stop rendering and updating while copies are made.
                            root.SetActive(false);
                            foreach (var mf in root.GetComponentsInChildren<MeshFilter>(true))
                            {
                                GameObject src = mf.gameObject;
                                // A name is recorded before the player, camera and canvas check,
                                // so a name skipped here is not copied later from another scene.
                                if (mf.sharedMesh == null || !seen.Add(src.name)) continue;
                                if (src.name.Contains("PlayerSpider") || src.name.Contains("Camera") || src.name.Contains("Canvas")) continue;

                                GameObject copy = UnityEngine.Object.Instantiate(src, _vault.transform);
                                // Instantiate appends a clone suffix, so the source name is
                                // restored for de-duplication and display.
                                copy.name = src.name;
                            }
                        }

                        // Unloading is safe for the copies because they are parented under the
                        // persistent vault.
                        AsyncOperation unloadOp = SceneManager.UnloadSceneAsync(loaded);
                        if (unloadOp != null) while (!unloadOp.isDone) yield return null;
                    }
                }
            }

            // This rescan picks up both the vault copies and the bundle assets loaded above.
            RefreshPrefabs();
            int added = _allPrefabs.Count - startCount;
            _status = $"Loaded all assets (+{added} new) & unloaded extra scenes!";
            _isLoadingLevels = false;
        }

        private void ApplyFilter()
        {
            // Unlike the browser's filter, this has no cache; it runs only on text changes and
            // refreshes.
            if (string.IsNullOrWhiteSpace(_search)) _filtered = new List<GameObject>(_allPrefabs);
            else _filtered = _allPrefabs.Where(p => p != null && p.name.IndexOf(_search, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        }

        private void OnGUI()
        {
            if (!MapEditor.IsOpen || !IsOpen) return;

            GUI.Box(new Rect(20, 120, 440, 415), "Game Asset Browser (All Rooms & Bundles)");

            GUI.Label(new Rect(32, 148, 55, 22), "Search:");
            string newSearch = GUI.TextField(new Rect(88, 148, 220, 22), _search);
            // The scroll resets on a text change so the view is not left past the end of a shorter
            // list.
            if (newSearch != _search) { _search = newSearch; _scroll.y = 0; ApplyFilter(); }
            if (GUI.Button(new Rect(314, 148, 66, 22), "Refresh")) RefreshPrefabs();
            if (GUI.Button(new Rect(386, 148, 62, 22), "Close")) ToggleOpen(false);

            // Disabled during loading so the coroutine cannot be started twice.
            GUI.enabled = !_isLoadingLevels;
            if (GUI.Button(new Rect(32, 176, 416, 26), _isLoadingLevels ? "Loading All Levels & Bundles..." : "Load All Levels (Unpack All Rooms & Bundles)"))
            {
                StartCoroutine(LoadAllLevels());
            }
            GUI.enabled = true;

            GUI.Label(new Rect(32, 206, 416, 20), _status);

            int rowH = 28;
            _scroll = GUI.BeginScrollView(new Rect(32, 230, 416, 290), _scroll, new Rect(0, 0, 392, _filtered.Count * rowH));
            // One extra row is drawn above and below: with scroll.y 280 and 28-pixel rows, start
            // is 10-1=9 and end is ceil(570/28)+1=22, clamped to the last index.
            int startIdx = Mathf.Max(0, Mathf.FloorToInt(_scroll.y / rowH) - 1);
            int endIdx = Mathf.Min(_filtered.Count - 1, Mathf.CeilToInt((_scroll.y + 290f) / rowH) + 1);
            // Clamped at 0 so an empty list, where end is -1, draws nothing.
            int count = Mathf.Max(0, endIdx - startIdx + 1);

            foreach (int i in Enumerable.Range(startIdx, count))
            {
                GameObject prefab = _filtered[i];
                if (prefab == null) continue;
                if (GUI.Button(new Rect(0, i * rowH, 392, 25), prefab.name)) SpawnPrefab(prefab);
            }
            GUI.EndScrollView();
        }

        private void SpawnPrefab(GameObject source)
        {
            // An enabled camera with depth 90 or more is preferred, then Camera.main; with
            // neither, the spawn falls back to (0, 2, 0).
            Camera cam = Camera.allCameras.FirstOrDefault(c => c.enabled && c.depth >= 90f) ?? Camera.main;
            Vector3 spawnPos = cam != null ? cam.transform.position + cam.transform.forward * 4.0f : Vector3.up * 2f;

            GameObject instance = UnityEngine.Object.Instantiate(source, spawnPos, Quaternion.identity);
            // The suffix keeps spawned instances out of later RefreshPrefabs scans.
            instance.name = source.name + "_Spawned";
            instance.SetActive(true);
            // Sources from the vault or from assets can be inactive, so every child is switched
            // on.
            foreach (var child in instance.GetComponentsInChildren<Transform>(true)) child.gameObject.SetActive(true);

            MapEditor.RegisterSpawned(instance);
            // The count returned by MapEditor is shown in the status line.
            int colliderCount = MapEditor.BuildSolidCollision(instance);
            // Selecting the new object in the shared static lets the browser act on it.
            Plugin.SelectedObject = instance;
            _status = $"Spawned '{instance.name}' ({colliderCount} solid collider(s))!";
        }
    }

    /// <summary>
    /// Fixed plugin metadata; the BepInPlugin attribute on Plugin passes its own literal values
    /// instead of these.
    /// </summary>
    public static class MyPluginInfo
    {
        public const string PLUGIN_GUID = "debugunlocker";
        public const string PLUGIN_NAME = "My first plugin";
        public const string PLUGIN_VERSION = "1.0.0";
    }
}
