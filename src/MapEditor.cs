/*
 * Runs an in-game level editor that F12 opens and closes. It reads keyboard and mouse through the
 * Unity Input System by reflection, so input only works when that assembly is loaded. While open,
 * it stops time, physics and audio, flies its own camera, and lets the user pick objects and drag
 * move, rotate or resize handles on them. It can also spawn shapes, kill blocks, spears,
 * checkpoints and a player start, and save or load them as JSON map files. The selection lives in
 * Plugin.SelectedObject, and editor-made objects are listed in the static SpawnedObjects. While
 * closed, the same component checks each frame whether the player touches kill objects or
 * checkpoint pads, or falls too far, and respawns it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using BepInEx;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace debugunlocker
{
    /// <summary>
    /// A high execution order makes Update and LateUpdate run after scripts with lower order values
    /// in each frame, so the pause and the player-scale correction are applied after those scripts
    /// have run.
    /// </summary>
    [DefaultExecutionOrder(10000)]
    public class MapEditor : MonoBehaviour
    {
        /// <summary>
        /// Switched only through SetEditorOpen. When false, Update only runs the checkpoint and
        /// kill checks.
        /// </summary>
        public static bool IsOpen = false;
        /// <summary>
        /// Zero means not yet found. The first opening of the editor fills it from a scene
        /// collider, and the webbable toggles treat zero as having no walkable layer at all.
        /// </summary>
        public static int WalkableLayer = 0;
        /// <summary>
        /// Copied from the same collider as WalkableLayer, so layer and tag are always applied as a
        /// pair.
        /// </summary>
        public static string WalkableTag = "Untagged";
        /// <summary>
        /// Objects the editor created, cloned or loaded. LoadMap destroys them, SaveMap starts its
        /// list from them and the kill/checkpoint scan walks them. Entries can be destroyed objects
        /// until SaveMap prunes them.
        /// </summary>
        public static List<GameObject> SpawnedObjects = new List<GameObject>();
        /// <summary>
        /// Scroll offset of the saved-maps list, kept between OnGUI calls.
        /// </summary>
        private Vector2 _mapListScroll;

        /// <summary>
        /// Field names match the keys SaveMap writes, so JsonUtility.FromJson fills each item from
        /// one flat JSON object. Keys absent from a file leave the initialisers here in place.
        /// </summary>
        [Serializable]
        private class SavedMapItem
        {
            public string name, sourceName;
            public bool isPrimitive;
            public int primType;
            public float px, py, pz, rx, ry, rz, rw, sx, sy, sz;
            public bool hasCollision;
            /// <summary>
            /// A file without colour keys loads as white.
            /// </summary>
            public float cr = 1f, cg = 1f, cb = 1f;
            /// <summary>
            /// Stays true when the key is missing, which is why LoadMap checks for the key itself
            /// before trusting this value.
            /// </summary>
            public bool webbable = true;
        }

        /// <summary>
        /// Set 0.6 above the centre of the last pad the player reached. RespawnAtCheckpoint prefers
        /// this over the player start.
        /// </summary>
        private Vector3 _activeCheckpointPos;
        private Quaternion _activeCheckpointRot;

        /// <summary>
        /// Ignores null and objects already listed, so spawn paths can call it without checking
        /// first.
        /// </summary>
        public static void RegisterSpawned(GameObject go)
        {
            if (go != null && !SpawnedObjects.Contains(go)) SpawnedObjects.Add(go);
        }

        /// <summary>
        /// Move and Resize share the arrow handles; Rotate uses the rings.
        /// </summary>
        private enum ToolMode { Move, Rotate, Resize }
        /// <summary>
        /// Decides both which gizmo UpdateGizmoTransform shows and how a drag in
        /// HandleGizmoAndSelection is read.
        /// </summary>
        private ToolMode _mode = ToolMode.Move;
        private bool _showColliders = false;
        /// <summary>
        /// Persists across openings; SetEditorOpen applies it to each new editor camera.
        /// </summary>
        private bool _is2DMode = false;
        /// <summary>
        /// Half-height of the 2D view. Q and E change it, clamped to 1.5..40.
        /// </summary>
        private float _orthoSize = 6f;
        /// <summary>
        /// The file name for Save and Load; a map-list click overwrites it.
        /// </summary>
        private string _mapName = "MyCustomMap";
        private bool _showMapList = false;
        private List<string> _savedMapFiles = new List<string>();
        /// <summary>
        /// Cleared by LoadMap so a fresh map starts from its player start.
        /// </summary>
        private bool _hasActiveCheckpoint = false;

        /// <summary>
        /// Resolved once in Awake. Each stays null if the Input System or the member is absent, and
        /// the null-conditional reads then turn it into "no input".
        /// </summary>
        private PropertyInfo _kbProp, _f12Prop, _wProp, _aProp, _sProp, _dProp, _qProp, _eProp, _shiftProp;
        private PropertyInfo _upProp, _downProp, _leftProp, _rightProp;
        private PropertyInfo _keyPressedProp, _keyIsPressedProp;
        private PropertyInfo _mouseProp, _leftBtnProp, _rightBtnProp, _posProp;
        /// <summary>
        /// Vector2Control.ReadValue(), used to read the mouse position control.
        /// </summary>
        private MethodInfo _readVec2;

        /// <summary>
        /// _camPos is the camera's position of record, written back to the camera every frame.
        /// _lastMousePos gives the per-frame delta for right-drag look.
        /// </summary>
        private Vector3 _camPos, _lastMousePos;
        /// <summary>
        /// Snapshot taken when a handle is grabbed. Each drag frame is computed from it, so error
        /// does not add up across frames.
        /// </summary>
        private Vector3 _dragStartVal, _dragStartDir; private Quaternion _dragStartRot;
        /// <summary>
        /// Degrees; pitch is kept in −89..89 so the view never flips over the pole. Speed is in
        /// units per second.
        /// </summary>
        private float _yaw, _pitch, _camSpeed = 12f;
        private Camera _editorCam;
        private Material _wireMat;
        private string _status = "WASD+QE Fly | Right-Drag or Arrows Look | Drag X/Y/Z Gizmos";

        /// <summary>
        /// Looks up the Input System types by name among the loaded assemblies, so the mod needs no
        /// compile-time reference to them. It then makes the line material and builds the gizmos.
        /// </summary>
        private void Awake()
        {
            // Without this assembly every PropertyInfo stays null, and Update returns on its first
            // line, so the editor cannot be opened.
            var inputSys = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Unity.InputSystem");
            if (inputSys != null)
            {
                var kbType = inputSys.GetType("UnityEngine.InputSystem.Keyboard");
                var mouseType = inputSys.GetType("UnityEngine.InputSystem.Mouse");
                var keyCtrlType = inputSys.GetType("UnityEngine.InputSystem.Controls.KeyControl");
                var btnCtrlType = inputSys.GetType("UnityEngine.InputSystem.Controls.ButtonControl");
                _kbProp = kbType?.GetProperty("current", BindingFlags.Public | BindingFlags.Static);
                _f12Prop = kbType?.GetProperty("f12Key");
                _wProp = kbType?.GetProperty("wKey"); _aProp = kbType?.GetProperty("aKey"); _sProp = kbType?.GetProperty("sKey");
                _dProp = kbType?.GetProperty("dKey"); _qProp = kbType?.GetProperty("qKey"); _eProp = kbType?.GetProperty("eKey");
                _shiftProp = kbType?.GetProperty("leftShiftKey");
                _upProp = kbType?.GetProperty("upArrowKey"); _downProp = kbType?.GetProperty("downArrowKey");
                _leftProp = kbType?.GetProperty("leftArrowKey"); _rightProp = kbType?.GetProperty("rightArrowKey");
                _keyPressedProp = keyCtrlType?.GetProperty("wasPressedThisFrame");
                // isPressed is read for both keyboard keys and mouse buttons by IsHeld and
                // IsBtnHeld.
                _keyIsPressedProp = btnCtrlType?.GetProperty("isPressed");
                _mouseProp = mouseType?.GetProperty("current", BindingFlags.Public | BindingFlags.Static);
                _leftBtnProp = mouseType?.GetProperty("leftButton"); _rightBtnProp = mouseType?.GetProperty("rightButton");
                _posProp = mouseType?.GetProperty("position");
                var vec2CtrlType = inputSys.GetType("UnityEngine.InputSystem.Controls.Vector2Control");
                _readVec2 = vec2CtrlType?.GetMethod("ReadValue", Type.EmptyTypes);
            }
            // If neither shader exists, _wireMat stays null and OnRenderObject skips the collider
            // overlay.
            Shader s = Shader.Find("Hidden/Internal-Colored") ?? Shader.Find("Sprites/Default");
            if (s != null) _wireMat = new Material(s);
            // Must run before any Update, because UpdateGizmoTransform and SetEditorOpen(false)
            // use the gizmo roots without null checks.
            BuildGizmos();
        }

        /// <summary>
        /// Builds two hidden gizmos: three arrows (shaft plus cube tip) for move/resize and three
        /// rings for rotate. Red, green and blue stand for X, Y and Z. Index i in _gizmoAxes,
        /// _gizmoTips and _rotRings is the same axis index that dragging uses.
        /// </summary>
        private void BuildGizmos()
        {
            _moveGizmoRoot = new GameObject("MapEditor_MoveGizmo"); _rotGizmoRoot = new GameObject("MapEditor_RotGizmo");
            // Kept across scene loads, so the handles still exist after a level change.
            DontDestroyOnLoad(_moveGizmoRoot); DontDestroyOnLoad(_rotGizmoRoot);
            List<Color> cols = new List<Color> { Color.red, Color.green, Color.blue };
            List<Vector3> dirs = new List<Vector3> { Vector3.right, Vector3.up, Vector3.forward };
            foreach (int i in Enumerable.Range(0, 3))
            {
                GameObject ax = new GameObject($"Axis_{i}"); ax.transform.SetParent(_moveGizmoRoot.transform);
                // The cylinder primitive is 2 units tall, so at Y scale 0.9 it spans 1.8 units.
                // Centred 0.9 along the axis, it covers 0..1.8 from the pivot.
                GameObject sh = GameObject.CreatePrimitive(PrimitiveType.Cylinder); sh.transform.SetParent(ax.transform);
                sh.transform.localScale = new Vector3(0.14f, 0.9f, 0.14f); sh.transform.localPosition = dirs[i] * 0.9f;
                sh.transform.localRotation = Quaternion.FromToRotation(Vector3.up, dirs[i]);
                sh.GetComponent<Renderer>().material.color = cols[i];
                // Radius 1.6 in the shaft's local space (×0.14 scale) makes the clickable tube
                // much thicker than the drawn one.
                var scc = sh.GetComponent<CapsuleCollider>(); if (scc != null) scc.radius = 1.6f;
                GameObject tp = GameObject.CreatePrimitive(PrimitiveType.Cube); tp.transform.SetParent(ax.transform);
                // Placed at 1.85, just past the shaft's end at 1.8.
                tp.transform.localScale = Vector3.one * 0.36f; tp.transform.localPosition = dirs[i] * 1.85f;
                tp.GetComponent<Renderer>().material.color = cols[i];
                // The collider is 1.8 times the visible cube, for an easier grab.
                var tcc = tp.GetComponent<BoxCollider>(); if (tcc != null) tcc.size = Vector3.one * 1.8f;
                _gizmoAxes.Add(ax.transform); _gizmoTips.Add(tp.transform);

                GameObject rr = new GameObject($"RotRing_{i}"); rr.transform.SetParent(_rotGizmoRoot.transform);
                // A ring is laid out in its local XZ plane. Turning local up onto axis i makes the
                // ring's normal that axis, which matches the rotate drag plane whose normal is
                // locAxes[i].
                rr.transform.localRotation = Quaternion.FromToRotation(Vector3.up, dirs[i]);
                // 24 chords of radius 1.75: each chord is 2·1.75·sin(7.5°) ≈ 0.457 long, and the
                // extra 0.06 in length overlaps neighbours so no gaps show.
                int segs = 24; float r = 1.75f;
                foreach (int s in Enumerable.Range(0, segs))
                {
                    float a = s * 2f * Mathf.PI / segs; float b = (s + 1) * 2f * Mathf.PI / segs;
                    Vector3 pA = new Vector3(Mathf.Cos(a) * r, 0, Mathf.Sin(a) * r);
                    Vector3 pB = new Vector3(Mathf.Cos(b) * r, 0, Mathf.Sin(b) * r);
                    GameObject seg = GameObject.CreatePrimitive(PrimitiveType.Cube); seg.transform.SetParent(rr.transform);
                    // Each segment sits at its chord's midpoint, with its local Z along the chord
                    // so the Z scale is its length.
                    seg.transform.localPosition = (pA + pB) * 0.5f; seg.transform.localRotation = Quaternion.LookRotation(pB - pA);
                    seg.transform.localScale = new Vector3(0.14f, 0.14f, Vector3.Distance(pA, pB) + 0.06f);
                    seg.GetComponent<Renderer>().material.color = cols[i];
                    // Collider size is in the segment's local units. With the 0.14 scale this is
                    // about 0.34 thick, wider than the drawn bar.
                    var sbc = seg.GetComponent<BoxCollider>(); if (sbc != null) sbc.size = new Vector3(2.4f, 2.4f, 1.3f);
                }
                _rotRings.Add(rr.transform);
            }
            // Stay hidden until something is selected while the editor is open.
            _moveGizmoRoot.SetActive(false); _rotGizmoRoot.SetActive(false);
        }

        /// <summary>
        /// Each frame reads the keyboard, toggles on F12, and then either runs the play-time checks
        /// or drives the editor. Camera, drag/selection and gizmo placement run in that order, so
        /// the gizmo follows this frame's drag.
        /// </summary>
        private void Update()
        {
            var kb = _kbProp?.GetValue(null); if (kb == null) return;
            var f12 = _f12Prop?.GetValue(kb);
            // Toggling happens here only, on the press frame, so holding F12 toggles once.
            if (f12 != null && (bool)_keyPressedProp.GetValue(f12)) SetEditorOpen(!IsOpen);
            if (!IsOpen) { CheckCheckpointsAndRespawn(kb); return; }
            // Re-applied every frame while open, so a game script resetting time, physics or
            // cursor cannot unpause the editor.
            Time.timeScale = 0.0f;
            Physics.simulationMode = SimulationMode.Script;
            Cursor.lockState = CursorLockMode.None; Cursor.visible = true;
            HandleFreeCam(kb); HandleGizmoAndSelection(); UpdateGizmoTransform();
        }

        /// <summary>
        /// Runs whether or not the editor is open. It cancels any scale the player's holder
        /// inherits from its parent. For an unrotated parent with lossy scale (2, 1, 0.5), local
        /// scale becomes (0.5, 1, 2), so the world scale is 1. A zero axis keeps 1 to avoid
        /// dividing by zero.
        /// </summary>
        private void LateUpdate()
        {
            var spider = GameObject.Find("PlayerSpider");
            if (spider == null) return;
            // If the spider's direct parent has "Player" in its name, that parent is the transform
            // kept at unit size.
            Transform t = (spider.transform.parent != null && spider.transform.parent.name.Contains("Player")) ? spider.transform.parent : spider.transform;
            if (t.parent != null)
            {
                var ps = t.parent.lossyScale;
                t.localScale = new Vector3(ps.x != 0 ? 1f / ps.x : 1f, ps.y != 0 ? 1f / ps.y : 1f, ps.z != 0 ? 1f / ps.z : 1f);
            }
            else if (t.localScale != Vector3.one) t.localScale = Vector3.one;
        }

        /// <summary>
        /// Set on the first opening only; later openings keep the first recorded pose.
        /// </summary>
        private bool _hasDefaultSpawn = false;

        /// <summary>
        /// Opening hides the browser GUI, shows the start marker, finds the walkable layer once,
        /// records the default spawn, and creates a fresh camera copying the game camera; then it
        /// pauses time, physics and audio. Closing hides editor objects, destroys the camera, bakes
        /// scale into editor meshes, unpauses and respawns the player.
        /// </summary>
        internal void SetEditorOpen(bool open)
        {
            // Drops any drag in progress, so a held handle does not jump when the editor reopens.
            IsOpen = open; _dragAxis = -1;
            var spider = GameObject.Find("PlayerSpider");

            if (IsOpen)
            {
                if (Plugin.Instance != null) Plugin.Instance.ShowBrowserGui = false;
                if (_playerStartObj != null) _playerStartObj.SetActive(true);
                
                if (WalkableLayer == 0)
                {
                    // Takes the first non-trigger collider not on Unity's built-in Default (0),
                    // Ignore Raycast (2) or UI (5) layers and not named like the player. It
                    // searches inactive objects too, and which match comes first is not defined.
                    var dl = Resources.FindObjectsOfTypeAll<Collider>().FirstOrDefault(c => c != null && !c.isTrigger && c.gameObject.layer != 0 && c.gameObject.layer != 2 && c.gameObject.layer != 5 && !c.gameObject.name.Contains("Spider") && !c.gameObject.name.Contains("Player"));
                    if (dl != null) { WalkableLayer = dl.gameObject.layer; WalkableTag = dl.gameObject.tag; }
                }
                if (spider != null && !_hasDefaultSpawn) { _defaultSpawnPos = spider.transform.position; _defaultSpawnRot = spider.transform.rotation; _hasDefaultSpawn = true; }

                // A new camera each time; depth 99 renders it over cameras with lower depth.
                // SetEditorOpen(false) destroys it.
                var camGO = new GameObject("MapEditor_FreeCam"); _editorCam = camGO.AddComponent<Camera>(); _editorCam.depth = 99f;
                var active = Camera.main ?? Camera.allCameras.FirstOrDefault(c => c.enabled && c != _editorCam);
                if (active != null)
                {
                    _camPos = active.transform.position; var euler = active.transform.eulerAngles;
                    // Euler X comes back in 0..360; 350 becomes −10 here, so the ±89 clamp in
                    // HandleFreeCam works.
                    _yaw = euler.y; _pitch = euler.x > 180f ? euler.x - 360f : euler.x;
                    _editorCam.fieldOfView = active.fieldOfView; _editorCam.clearFlags = active.clearFlags;
                    _editorCam.backgroundColor = active.backgroundColor; _editorCam.cullingMask = active.cullingMask;
                }
                _editorCam.orthographic = _is2DMode;
                if (_is2DMode) _editorCam.orthographicSize = _orthoSize;
                _editorCam.transform.SetPositionAndRotation(_camPos, Quaternion.Euler(_pitch, _yaw, 0f));
                // The overlay cache is refreshed only if the overlay is on; the toggle button
                // refreshes it otherwise.
                if (_showColliders) _cachedColliders = FindObjectsByType<Collider>(FindObjectsSortMode.None).ToList();
                Time.timeScale = 0f; Physics.simulationMode = SimulationMode.Script; AudioListener.pause = true;
            }
            else
            {
                // The asset spawner draws only inside the editor, so it closes with it.
                _showMapList = false; PrefabSpawner.IsOpen = false;
                // Hidden here because UpdateGizmoTransform is not called while closed.
                _moveGizmoRoot.SetActive(false); _rotGizmoRoot.SetActive(false);
                if (_playerStartObj != null) _playerStartObj.SetActive(false);
                
                if (_editorCam != null) { Destroy(_editorCam.gameObject); _editorCam = null; }
                
                // Bakes non-unit scale of Solid* and *_Clone meshes into a mesh copy and resets
                // the transform scale to one. A cube at (3, 0.3, 3) gets vertices at (±1.5, ±0.15,
                // ±1.5) and scale (1, 1, 1), so it looks and collides the same.
                foreach (var mf in FindObjectsByType<MeshFilter>(FindObjectsSortMode.None))
                {
                    var go = mf.gameObject;
                    if (!(go.name.StartsWith("Solid") || go.name.EndsWith("_Clone"))) continue;
                    Vector3 sc = go.transform.localScale;
                    // Unit-scale objects need nothing, and a null mesh has nothing to bake.
                    if (sc == Vector3.one || mf.sharedMesh == null) continue;

                    // Copying keeps other users of the original mesh unchanged. If a mesh baked at
                    // (2, 1, 1) is later stretched by (1, 3, 1), the copy's record becomes (2, 3,
                    // 1).
                    Mesh dm = Instantiate(mf.sharedMesh);
                    // The scale baked so far is kept per mesh, so SaveMap still writes the full
                    // size. A clone shares its source's mesh, and so its record.
                    _bakedScale[dm] = Vector3.Scale(sc, _bakedScale.TryGetValue(mf.sharedMesh, out Vector3 baked) ? baked : Vector3.one);
                    var verts = dm.vertices.ToList();
                    foreach (int i in Enumerable.Range(0, verts.Count)) verts[i] = Vector3.Scale(verts[i], sc);
                    // Normals are recalculated because non-uniform scaling changes them; bounds
                    // must fit the moved vertices.
                    dm.SetVertices(verts); dm.RecalculateBounds(); dm.RecalculateNormals();
                    mf.sharedMesh = dm;

                    // Box size and centre scale axis by axis, so the box keeps matching the mesh.
                    var bc = go.GetComponent<BoxCollider>(); if (bc != null) { bc.size = Vector3.Scale(bc.size, sc); bc.center = Vector3.Scale(bc.center, sc); }
                    // A sphere collider cannot stretch, so it takes the largest axis and encloses
                    // the shape.
                    var sphc = go.GetComponent<SphereCollider>(); if (sphc != null) { sphc.radius *= Mathf.Max(sc.x, Mathf.Max(sc.y, sc.z)); sphc.center = Vector3.Scale(sphc.center, sc); }
                    // Treats the capsule as running along Y: height takes the Y factor and radius
                    // the larger of X and Z.
                    var cc = go.GetComponent<CapsuleCollider>(); if (cc != null) { cc.radius *= Mathf.Max(sc.x, sc.z); cc.height *= sc.y; cc.center = Vector3.Scale(cc.center, sc); }
                    // Points the collider at the scaled copy so it matches the now-unit transform.
                    var mc = go.GetComponent<MeshCollider>(); if (mc != null) { mc.sharedMesh = null; mc.sharedMesh = dm; }
                    // Must come last; leaving the old scale would apply it a second time on top of
                    // the baked vertices.
                    go.transform.localScale = Vector3.one;
                }

                // SyncTransforms pushes the editor's moves to physics before simulation goes back
                // to FixedUpdate.
                Time.timeScale = 1f; Physics.SyncTransforms(); Physics.simulationMode = SimulationMode.FixedUpdate; AudioListener.pause = false;
                // This guard is what RespawnAtCheckpoint needs: without a checkpoint it reads
                // _playerStartObj directly.
                if (spider != null && (_hasActiveCheckpoint || _playerStartObj != null)) RespawnAtCheckpoint(spider);
            }
            Plugin.Instance?.SetPauseState(IsOpen);
        }

        /// <summary>
        /// The editor camera while it exists, otherwise the main camera; it can be null, and
        /// callers check.
        /// </summary>
        private Camera ActiveCam => _editorCam != null ? _editorCam : Camera.main;
        /// <summary>
        /// Reads the pointer through the Input System when its members resolved, otherwise through
        /// the legacy Input API. The result is in pixels from the bottom-left, with z 0.
        /// </summary>
        private Vector3 GetMouseScreenPos(object mouse)
        {
            if (mouse != null && _posProp != null && _readVec2 != null) { Vector2 v = (Vector2)_readVec2.Invoke(_posProp.GetValue(mouse), null); return new Vector3(v.x, v.y, 0f); }
            return Input.mousePosition;
        }

        /// <summary>
        /// In 2D it snaps yaw to the nearest 90° and levels pitch, so the view looks along a world
        /// axis; then it backs the camera 12 units off the selection or the player. Yaw 130 gives
        /// round(1.44) = 1, so 90°. The flag flips even when no camera exists.
        /// </summary>
        private void Toggle2DMode()
        {
            _is2DMode = !_is2DMode; Camera cam = ActiveCam; if (cam == null) return;
            cam.orthographic = _is2DMode;
            if (_is2DMode) { cam.orthographicSize = _orthoSize; 
                _yaw = Mathf.Round(_yaw / 90f) * 90f; _pitch = 0f;
                var targetT = Plugin.SelectedObject != null ? Plugin.SelectedObject.transform : GameObject.Find("PlayerSpider")?.transform;
                if (targetT != null) { Quaternion r = Quaternion.Euler(0, _yaw, 0); _camPos = targetT.position - r * Vector3.forward * 12f; }
                _status = "2D Mode ON: WASD Pan | Q/E Zoom | Spawns lock to 2D plane!";
            } else _status = "3D Mode ON: WASD+QE Fly | Right-Drag Look";
        }

        /// <summary>
        /// Uses unscaled time because the editor holds timeScale at 0, which would make scaled
        /// delta time zero. Shift multiplies speed by 2.5: 12 becomes 30 units per second.
        /// </summary>
        private void HandleFreeCam(object kb)
        {
            Camera cam = ActiveCam; if (cam == null) return; float dt = Time.unscaledDeltaTime;
            float fast = IsHeld(kb, _shiftProp) ? 2.5f : 1f;
            // 2D: W/S and Up/Down pan along world Y, A/D and Left/Right along the camera's flat
            // right, and Q/E zoom out and in at 8 units per second.
            if (_is2DMode)
            {
                cam.orthographic = true; Quaternion r = Quaternion.Euler(0, _yaw, 0); Vector3 md = Vector3.zero;
                if (IsHeld(kb, _wProp) || IsHeld(kb, _upProp)) md += Vector3.up;
                if (IsHeld(kb, _sProp) || IsHeld(kb, _downProp)) md += Vector3.down;
                if (IsHeld(kb, _aProp) || IsHeld(kb, _leftProp)) md += r * Vector3.left;
                if (IsHeld(kb, _dProp) || IsHeld(kb, _rightProp)) md += r * Vector3.right;
                if (IsHeld(kb, _qProp)) _orthoSize = Mathf.Clamp(_orthoSize + 8f * fast * dt, 1.5f, 40f);
                if (IsHeld(kb, _eProp)) _orthoSize = Mathf.Clamp(_orthoSize - 8f * fast * dt, 1.5f, 40f);
                // Normalising keeps diagonal moves as fast as straight ones; a zero vector stays
                // zero.
                _camPos += md.normalized * (_camSpeed * fast * dt); cam.orthographicSize = _orthoSize;
                cam.transform.SetPositionAndRotation(_camPos, r);
            }
            else
            {
                cam.orthographic = false; var mouse = _mouseProp?.GetValue(null); var mPos = GetMouseScreenPos(mouse);
                // Right-drag turns 0.25° per pixel. Pitch subtracts the Y delta because screen Y
                // grows upward.
                if (mouse != null && IsBtnHeld(mouse, _rightBtnProp)) { Vector3 d = mPos - _lastMousePos; _yaw += d.x * 0.25f; _pitch = Mathf.Clamp(_pitch - d.y * 0.25f, -89f, 89f); }
                // Updated every frame even without a drag, so pressing the right button does not
                // jump the view by the distance moved since the last drag.
                _lastMousePos = mPos;
                // Arrows turn yaw at 90° per second and pitch at 70° per second.
                if (IsHeld(kb, _leftProp)) _yaw -= 90f * dt; if (IsHeld(kb, _rightProp)) _yaw += 90f * dt;
                if (IsHeld(kb, _upProp)) _pitch = Mathf.Clamp(_pitch - 70f * dt, -89f, 89f);
                if (IsHeld(kb, _downProp)) _pitch = Mathf.Clamp(_pitch + 70f * dt, -89f, 89f);
                Quaternion r = Quaternion.Euler(_pitch, _yaw, 0); Vector3 md = Vector3.zero;
                if (IsHeld(kb, _wProp)) md += r * Vector3.forward; if (IsHeld(kb, _sProp)) md += r * Vector3.back;
                if (IsHeld(kb, _aProp)) md += r * Vector3.left; if (IsHeld(kb, _dProp)) md += r * Vector3.right;
                // Q and E move along world Y, whatever the pitch.
                if (IsHeld(kb, _eProp)) md += Vector3.up; if (IsHeld(kb, _qProp)) md += Vector3.down;
                _camPos += md.normalized * (_camSpeed * fast * dt); cam.transform.SetPositionAndRotation(_camPos, r);
            }
        }

        /// <summary>
        /// Left-button handling, in three states. Released ends any drag. Held with a grabbed axis
        /// continues that drag. On a fresh press it tries the gizmo handles first, then the nearest
        /// scene collider, then renderer bounds of editor objects.
        /// </summary>
        private void HandleGizmoAndSelection()
        {
            Camera cam = ActiveCam; var mouse = _mouseProp?.GetValue(null); var leftBtn = mouse != null ? _leftBtnProp?.GetValue(mouse) : null;
            if (leftBtn == null || cam == null) return;
            bool lmbDown = (bool)_keyPressedProp.GetValue(leftBtn); bool lmbHeld = (bool)_keyIsPressedProp.GetValue(leftBtn);
            Vector3 mScreen = GetMouseScreenPos(mouse);

            // Releasing also re-arms the single player lift used by Resize.
            if (!lmbHeld) { _dragAxis = -1; _playerLifted = false; }
            else
            {
                var target = Plugin.SelectedObject;
                Ray ray = cam.ScreenPointToRay(mScreen);
                // Indexes 0..2 match the gizmo lists and _dragAxis.
                List<Vector3> locAxes = new List<Vector3> { Vector3.right, Vector3.up, Vector3.forward };

                if (_dragAxis >= 0 && target != null)
                {
                    if (_mode == ToolMode.Rotate)
                    {
                        // Rotation is about a world axis because the rotate gizmo stays
                        // world-aligned. Each frame takes the angle from the grab direction to the
                        // cursor and applies it to the grab-time rotation. With the Y ring, moving
                        // from the +X side to the +Z side gives −90°, which turns +X onto +Z, so
                        // the object follows the cursor.
                        Vector3 spinAxis = locAxes[_dragAxis];
                        if (_dragPlane.Raycast(ray, out float enter))
                        {
                            Vector3 curDir = (ray.GetPoint(enter) - target.transform.position).normalized;
                            float delta = Vector3.SignedAngle(_dragStartDir, curDir, spinAxis);
                            target.transform.rotation = Quaternion.AngleAxis(delta, spinAxis) * _dragStartRot;
                        }
                    }
                    else
                    {
                        // Resize follows the object's own axis turned into world space, and Move a
                        // world axis, matching how UpdateGizmoTransform orients each gizmo.
                        Vector3 tAxis = _mode == ToolMode.Resize ? target.transform.TransformDirection(locAxes[_dragAxis]) : locAxes[_dragAxis];
                        if (_dragPlane.Raycast(ray, out float enter))
                        {
                            // Subtracting the grab offset stops the object jumping so that its
                            // pivot sits under the cursor. Move measures the slide from the grab
                            // position it is added to; Resize from the unmoved pivot.
                            Vector3 hitPoint = ray.GetPoint(enter) - _dragHitOffset;
                            // Projects the cursor's offset onto the axis. For Move along X from
                            // (0, 0, 0) with the corrected hit at (2.5, 1, 0), slide is 2.5 and
                            // the object goes to (2.5, 0, 0).
                            float slide = Vector3.Dot(hitPoint - (_mode == ToolMode.Move ? _dragStartVal : target.transform.position), tAxis);
                            if (_mode == ToolMode.Move) target.transform.position = _dragStartVal + tAxis * slide;
                            else
                            {
                                var playerObj = GameObject.Find("PlayerSpider");
                                if (playerObj != null)
                                {
                                    // The player is unparented, kept at unit scale and nudged up
                                    // 0.25 once per drag, so resizing a platform it stands on
                                    // neither stretches it nor traps it inside.
                                    if (playerObj.transform.parent != null) playerObj.transform.SetParent(null, true);
                                    playerObj.transform.localScale = Vector3.one;             
                                    if (!_playerLifted) { playerObj.transform.position += Vector3.up * 0.25f; _playerLifted = true; }
                                }
                                // One world unit of drag adds one unit of local scale: start (3,
                                // 0.3, 3) on axis 0 with slide 1.2 gives (4.2, 0.3, 3). The 0.05
                                // floor keeps scale from reaching zero or going negative.
                                Vector3 sc = _dragStartVal; sc[_dragAxis] = Mathf.Max(0.05f, _dragStartVal[_dragAxis] + slide);
                                target.transform.localScale = sc;
                            }
                        }
                    }
                    // Physics runs in script mode while editing, so colliders see the new
                    // transform only after this sync; later raycasts depend on it.
                    Physics.SyncTransforms();
                }
                else
                {
                    // Picking happens only on the press frame, never while the button is held over
                    // empty space.
                    if (!lmbDown) return;
                    // GUI rects count Y from the top and the mouse from the bottom. The 115 cut
                    // covers the 112-high toolbar, so toolbar clicks never select.
                    float guiY = Screen.height - mScreen.y;
                    if (guiY <= 115f) return;
                    // These rects block clicks over the asset panel and the map list. The list
                    // window drawn by DrawSavedMapsWindow spans x from w−272 to w−12 and y
                    // 116..376, inside the blocked area.
                    if (PrefabSpawner.IsOpen && mScreen.x >= 20 && mScreen.x <= 460 && guiY >= 120 && guiY <= 535) return;
                    if (_showMapList && mScreen.x >= Screen.width - 275 && guiY >= 115 && guiY <= 385) return;

                    if (target != null)
                    {
                        var handles = _mode == ToolMode.Rotate ? _rotRings : _gizmoAxes;
                        // Triggers count and hits are sorted nearest first. The first hit
                        // belonging to a handle starts the drag and returns, so grabbing a handle
                        // never changes the selection.
                        foreach (var h in Physics.RaycastAll(ray, 500f, -1, QueryTriggerInteraction.Collide).OrderBy(h => h.distance))
                        {
                            foreach (int i in Enumerable.Range(0, 3))
                            {
                                if (h.transform.IsChildOf(handles[i]))
                                {
                                    _dragAxis = i;
                                    // The rotate plane passes through the pivot with the ring's
                                    // axis as normal; the grab direction is from pivot to hit
                                    // point.
                                    if (_mode == ToolMode.Rotate) { _dragStartRot = target.transform.rotation; _dragPlane = new Plane(locAxes[i], target.transform.position); _dragPlane.Raycast(ray, out float en); _dragStartDir = (ray.GetPoint(en) - target.transform.position).normalized; }
                                    else
                                    {
                                        _dragStartVal = _mode == ToolMode.Move ? target.transform.position : target.transform.localScale;
                                        Vector3 tAxis = _mode == ToolMode.Resize ? target.transform.TransformDirection(locAxes[i]) : locAxes[i];
                                        // Axis × (forward × axis) is the part of the camera's
                                        // forward that is perpendicular to the axis. The plane
                                        // therefore contains the axis and faces the camera as much
                                        // as it can. When looking straight down the axis that part
                                        // is zero, and the plane simply faces the camera.
                                        Vector3 pNormal = Vector3.Cross(tAxis, Vector3.Cross(cam.transform.forward, tAxis)).normalized;
                                        if (pNormal.sqrMagnitude == 0) pNormal = -cam.transform.forward;
                                        _dragPlane = new Plane(pNormal, target.transform.position);
                                        _dragPlane.Raycast(ray, out float en); _dragHitOffset = ray.GetPoint(en) - target.transform.position;
                                    }
                                    return;
                                }
                            }
                        }
                    }

                    // The nearest hit that is not part of a gizmo.
                    var hit = Physics.RaycastAll(ray, 500f, -1, QueryTriggerInteraction.Collide).Where(h => !h.transform.IsChildOf(_moveGizmoRoot.transform) && !h.transform.IsChildOf(_rotGizmoRoot.transform)).OrderBy(h => h.distance).FirstOrDefault();
                    if (hit.collider != null)
                    {
                        var selGO = hit.collider.gameObject;
                        // Walks up the parents. It stops at the first parent ending in _Spawned or
                        // _Clone, or containing "door". Otherwise it climbs into small groups (at
                        // most 3 children, not scene roots, not named Environment or Room). A mesh
                        // under "Table" (2 children) under a root "Room_A" selects Table.
                        for (Transform root = selGO.transform; root.parent != null; root = root.parent)
                        {
                            string pName = root.parent.name;
                            if (pName.EndsWith("_Spawned") || pName.EndsWith("_Clone") || pName.IndexOf("door", StringComparison.OrdinalIgnoreCase) >= 0) { selGO = root.parent.gameObject; break; }
                            if (root.parent.parent != null && root.parent.childCount <= 3 && !root.parent.name.Contains("Environment") && !root.parent.name.Contains("Room")) { selGO = root.parent.gameObject; }
                        }
                        Plugin.SelectedObject = selGO; _status = "Selected: " + selGO.name;
                    }
                    else
                    {
                        // With no collider hit, objects stripped of collision stay pickable: the
                        // nearest enabled renderer of an editor-named object whose bounds the ray
                        // enters within 500 units.
                        GameObject closest = null; float distMin = 500f;
                        foreach (var r in FindObjectsByType<Renderer>(FindObjectsSortMode.None))
                        {
                            if (!r.enabled || !r.gameObject.activeInHierarchy) continue;
                            if (r.transform.IsChildOf(_moveGizmoRoot.transform) || r.transform.IsChildOf(_rotGizmoRoot.transform)) continue;
                            
                            string n = r.gameObject.name;
                            bool isSpawn = n.StartsWith("Solid") || n == "PlayerStart" || n.EndsWith("_Spawned") || n.EndsWith("_Clone");
                            if (!isSpawn) continue;
                            
                            if (r.bounds.IntersectRay(ray, out float d) && d >= 0 && d < distMin) { distMin = d; closest = r.gameObject; }
                        }
                        // Clicking empty space clears the selection.
                        if (closest != null) { Plugin.SelectedObject = closest; _status = "Selected: " + closest.name; }
                        else { Plugin.SelectedObject = null; _status = "Deselected (Click Resume or F12 to play)."; }
                    }
                }
            }
        }

        /// <summary>
        /// Shows one gizmo at the selection: world-aligned for Move and Rotate, object-aligned for
        /// Resize, with larger tips in Resize. Size follows distance: 10 units gives 2.4, 2 units
        /// gives 0.48, raised to the 0.85 floor. In 2D, orthographic size 6 gives 6·1.4·0.24 ≈ 2.0.
        /// </summary>
        private void UpdateGizmoTransform()
        {
            var target = Plugin.SelectedObject; Camera cam = ActiveCam;
            if (!IsOpen || target == null) { _moveGizmoRoot.SetActive(false); _rotGizmoRoot.SetActive(false); return; }
            bool isRot = _mode == ToolMode.Rotate;
            _moveGizmoRoot.SetActive(!isRot); _rotGizmoRoot.SetActive(isRot);
            Transform ga = isRot ? _rotGizmoRoot.transform : _moveGizmoRoot.transform;
            ga.position = target.transform.position; ga.rotation = _mode == ToolMode.Resize ? target.transform.rotation : Quaternion.identity;
            if (!isRot) foreach (int i in Enumerable.Range(0, 3)) _gizmoTips[i].localScale = _mode == ToolMode.Resize ? new Vector3(0.46f, 0.46f, 0.46f) : new Vector3(0.34f, 0.34f, 0.34f);
            if (cam != null) { float d = _is2DMode ? _orthoSize * 1.4f : Vector3.Distance(cam.transform.position, target.transform.position); ga.localScale = Vector3.one * Mathf.Clamp(d * 0.24f, 0.85f, 6f); }
        }

        /// <summary>
        /// Draws green world-space boxes around cached colliders with GL lines, after the scene
        /// renders. Collider.bounds is axis-aligned, so a rotated box shows as its enclosing box.
        /// Destroyed entries in the cache are skipped by the null check.
        /// </summary>
        private void OnRenderObject()
        {
            // Syncs first so bounds reflect edits made while physics is in script mode.
            if (!IsOpen || !_showColliders || _wireMat == null) return; Physics.SyncTransforms(); _wireMat.SetPass(0); GL.Begin(GL.LINES); GL.Color(Color.green);
            // Vertices 0–3 are the bottom corners and 4–7 the top ones in the same order. The
            // pairs are four bottom edges, four top edges and four verticals, twelve in all.
            var ri = new List<int> { 0, 1, 2, 3, 4, 5, 6, 7, 0, 1, 2, 3 }; var rj = new List<int> { 1, 2, 3, 0, 5, 6, 7, 4, 4, 5, 6, 7 };
            foreach (var col in _cachedColliders)
            {
                if (col == null || !col.enabled || !col.gameObject.activeInHierarchy || col.transform.IsChildOf(_moveGizmoRoot.transform) || col.transform.IsChildOf(_rotGizmoRoot.transform)) continue;
                Bounds b = col.bounds; Vector3 c = b.center, ex = b.extents;
                var vt = new List<Vector3> { c + new Vector3(-ex.x, -ex.y, -ex.z), c + new Vector3(ex.x, -ex.y, -ex.z), c + new Vector3(ex.x, -ex.y, ex.z), c + new Vector3(-ex.x, -ex.y, ex.z), c + new Vector3(-ex.x, ex.y, -ex.z), c + new Vector3(ex.x, ex.y, -ex.z), c + new Vector3(ex.x, ex.y, ex.z), c + new Vector3(-ex.x, ex.y, ex.z) };
                foreach (int i in Enumerable.Range(0, 12)) { GL.Vertex(vt[ri[i]]); GL.Vertex(vt[rj[i]]); }
            }
            GL.End();
        }

        /// <summary>
        /// Draws the editor toolbar in immediate-mode GUI. The 112-high box matches the click
        /// cut-off in HandleGizmoAndSelection. Row one holds tools and spawns, row two acts on the
        /// selection and map files, row three holds the palette and status.
        /// </summary>
        private void OnGUI()
        {
            if (!IsOpen) return; float w = Screen.width;
            GUI.Box(new Rect(0, 0, w, 112), "");
            if (GUI.Button(new Rect(10, 8, 66, 26), _mode == ToolMode.Move ? "▶ Move" : "Move")) _mode = ToolMode.Move;
            if (GUI.Button(new Rect(80, 8, 72, 26), _mode == ToolMode.Rotate ? "▶ Rotate" : "Rotate")) _mode = ToolMode.Rotate;
            if (GUI.Button(new Rect(156, 8, 72, 26), _mode == ToolMode.Resize ? "▶ Resize" : "Resize")) _mode = ToolMode.Resize;
            if (GUI.Button(new Rect(232, 8, 54, 26), "+ Cube")) SpawnShape(PrimitiveType.Cube, false);
            if (GUI.Button(new Rect(290, 8, 54, 26), "+ Ramp")) SpawnShape(PrimitiveType.Cube, true);
            if (GUI.Button(new Rect(348, 8, 64, 26), "+ Cylinder")) SpawnShape(PrimitiveType.Cylinder, false);
            if (GUI.Button(new Rect(416, 8, 60, 26), "+ Sphere")) SpawnShape(PrimitiveType.Sphere, false);
            
            GUI.backgroundColor = new Color(1f, 0.35f, 0.35f);
            if (GUI.Button(new Rect(480, 8, 76, 26), "+ Kill Block")) PlaceKillBlock();
            if (GUI.Button(new Rect(560, 8, 64, 26), "+ Spear")) PlaceKillSpear();
            GUI.backgroundColor = Color.white;
            if (GUI.Button(new Rect(628, 8, 88, 26), "+ Player Start")) PlacePlayerStart();
            if (GUI.Button(new Rect(720, 8, 88, 26), "+ Checkpoint")) PlaceCheckpoint();
            // Finds the spawner component in the scene and toggles it; nothing happens if none
            // exists.
            if (GUI.Button(new Rect(812, 8, 96, 26), PrefabSpawner.IsOpen ? "▶ Game Assets" : "+ Game Assets")) { var spawner = UnityEngine.Object.FindFirstObjectByType<PrefabSpawner>(); if (spawner != null) spawner.ToggleOpen(!PrefabSpawner.IsOpen); }
            // Turning the overlay on refreshes the collider cache it draws from.
            if (GUI.Button(new Rect(912, 8, 88, 26), _showColliders ? "Colliders: ON" : "Colliders: OFF")) { _showColliders = !_showColliders; if (_showColliders) _cachedColliders = FindObjectsByType<Collider>(FindObjectsSortMode.None).ToList(); }
            if (GUI.Button(new Rect(1004, 8, 72, 26), _is2DMode ? "View: 2D" : "View: 3D")) Toggle2DMode();
            if (GUI.Button(new Rect(1080, 8, 80, 26), "Clear Level")) ClearLevel();
            if (GUI.Button(new Rect(w - 118, 8, 108, 26), "Resume (F12)")) SetEditorOpen(false);

            var sel = Plugin.SelectedObject; GUI.Label(new Rect(12, 44, 200, 22), "Target: " + (sel != null ? sel.name : "(Click 3D Object)"));
            if (sel != null)
            {
                if (sel.transform.parent != null && GUI.Button(new Rect(216, 42, 92, 26), "Select Parent ▲")) { Plugin.SelectedObject = sel.transform.parent.gameObject; _status = "Parent: " + Plugin.SelectedObject.name; }
                // Zeroes world rotation.
                if (GUI.Button(new Rect(312, 42, 46, 26), "Flat")) { sel.transform.rotation = Quaternion.identity; Physics.SyncTransforms(); }
                // Sets only the transform scale to one; geometry baked on an earlier resume keeps
                // its size.
                if (GUI.Button(new Rect(362, 42, 70, 26), "Reset Size")) { sel.transform.localScale = Vector3.one; Physics.SyncTransforms(); }
                // A copy 0.6 above the original, with the _Clone suffix that saving, scale baking
                // and selection look for. The new copy becomes the selection.
                if (GUI.Button(new Rect(436, 42, 56, 26), "Clone")) { var c = UnityEngine.Object.Instantiate(sel, sel.transform.position + Vector3.up * 0.6f, sel.transform.rotation); c.name = sel.name + "_Clone"; RegisterSpawned(c); Plugin.SelectedObject = c; Physics.SyncTransforms(); _cachedColliders = FindObjectsByType<Collider>(FindObjectsSortMode.None).ToList(); _status = "Cloned '" + c.name + "'!"; }
                if (GUI.Button(new Rect(496, 42, 68, 26), "To Silky")) { Plugin.SummonToPlayer(sel); Physics.SyncTransforms(); }
                // Clearing _playerStartObj lets PlacePlayerStart make a new marker later.
                if (GUI.Button(new Rect(568, 42, 58, 26), "Delete")) { if (sel == _playerStartObj) _playerStartObj = null; SpawnedObjects.Remove(sel); Destroy(sel); Plugin.SelectedObject = null; _cachedColliders = FindObjectsByType<Collider>(FindObjectsSortMode.None).ToList(); _status = "Deleted!"; }
                if (GUI.Button(new Rect(630, 42, 78, 26), "+ Collision")) { int add = BuildSolidCollision(sel); _cachedColliders = FindObjectsByType<Collider>(FindObjectsSortMode.None).ToList(); _status = $"Built {add} solid collider(s) on '{sel.name}'!"; }
                if (GUI.Button(new Rect(712, 42, 78, 26), "- Collision")) { int rem = RemoveAllCollision(sel); _cachedColliders = FindObjectsByType<Collider>(FindObjectsSortMode.None).ToList(); _status = $"Removed {rem} collider(s) from '{sel.name}'!"; }
                
                // Shown as on only when the object's root is on the discovered walkable layer, so
                // with no layer found it always reads OFF.
                bool web = WalkableLayer != 0 && sel.layer == WalkableLayer;
                if (GUI.Button(new Rect(794, 42, 78, 26), web ? "Web: ON" : "Web: OFF")) { SetWebbable(sel, !web); _status = !web ? "'" + sel.name + "' is now WEBBABLE!" : "'" + sel.name + "' is now UNWEBBABLE!"; }
            }

            // This text decides the file used by Save and Load.
            _mapName = GUI.TextField(new Rect(w - 385, 43, 125, 24), _mapName);
            if (GUI.Button(new Rect(w - 255, 42, 74, 26), "Save Map")) { SaveMap(); RefreshSavedMaps(); }
            if (GUI.Button(new Rect(w - 177, 42, 76, 26), "Load Map")) LoadMap();
            if (GUI.Button(new Rect(w - 97, 42, 85, 26), _showMapList ? "Maps ▲" : "Maps ▼")) { _showMapList = !_showMapList; if (_showMapList) RefreshSavedMaps(); }

            // The names list runs parallel to the colours, by index.
            List<Color> cols = new List<Color> { Color.white, new Color(0.95f, 0.25f, 0.25f), new Color(1f, 0.55f, 0.1f), new Color(1f, 0.9f, 0.2f), new Color(0.25f, 0.85f, 0.35f), new Color(0.2f, 0.85f, 0.95f), new Color(0.25f, 0.5f, 1f), new Color(0.75f, 0.35f, 0.95f), new Color(0.22f, 0.24f, 0.28f) };
            List<string> names = new List<string> { "Wht", "Red", "Org", "Yel", "Grn", "Cyn", "Blu", "Pur", "Drk" };
            foreach (int i in Enumerable.Range(0, cols.Count)) { GUI.backgroundColor = cols[i]; if (GUI.Button(new Rect(12 + i * 42, 76, 38, 24), names[i])) { if (sel != null) { ApplyColor(sel, cols[i]); _status = "Painted '" + sel.name + "' " + names[i] + "!"; } } }
            // Same order as RespawnAtCheckpoint: checkpoint, then player start.
            GUI.backgroundColor = Color.white; string sp = _hasActiveCheckpoint ? "Spawn: Checkpoint" : (_playerStartObj != null ? "Spawn: PlayerStart" : "Spawn: Default");
            GUI.Label(new Rect(400, 78, w - 414, 24), _status + "  |  " + sp + " | " + (_is2DMode ? "2D" : "3D"));

            // Drawn last so it sits above the toolbar.
            if (_showMapList) DrawSavedMapsWindow(w);
        }

        /// <summary>
        /// Gives every renderer under the target a new material in the chosen colour. The shader is
        /// the first lit shader found, cached across calls, or else the renderer's own shader. Both
        /// the URP _BaseColor and the built-in _Color are set when present, since either pipeline's
        /// shader may be in use.
        /// </summary>
        public static void ApplyColor(GameObject target, Color col)
        {
            if (target == null) return;
            if (_cachedLitShader == null) _cachedLitShader = Shader.Find("Universal Render Pipeline/Lit") ?? Shader.Find("Universal Render Pipeline/Simple Lit") ?? Shader.Find("Standard");
            foreach (var r in target.GetComponentsInChildren<Renderer>(true))
            {
                if (r == null) continue;
                Material m = new Material(_cachedLitShader != null ? _cachedLitShader : r.sharedMaterial.shader);
                if (m.HasProperty("_BaseColor")) m.SetColor("_BaseColor", col);
                if (m.HasProperty("_Color")) m.SetColor("_Color", col);
                m.color = col;
                r.material = m;
            }
        }

        /// <summary>
        /// Sets layer and tag on the whole hierarchy, inactive children included. Turning webbing
        /// off, or having no walkable layer yet, puts everything on layer 0 and "Untagged",
        /// replacing any layer the children had.
        /// </summary>
        public static void SetWebbable(GameObject target, bool canWeb)
        {
            if (target == null) return;
            int layer = canWeb && WalkableLayer != 0 ? WalkableLayer : 0;
            string tag = canWeb && WalkableLayer != 0 ? WalkableTag : "Untagged";
            foreach (var t in target.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.layer = layer;
                t.gameObject.tag = tag;
            }
        }

        /// <summary>
        /// Maps live in a CustomMaps folder under the BepInEx plugin path, created when missing. A
        /// blank name falls back to MyCustomMap and spaces are trimmed: "  Lava " becomes
        /// Lava.json.
        /// </summary>
        private string GetMapSavePath()
        {
            string folder = Path.Combine(Paths.PluginPath, "debugunlocker", "CustomMaps");
            Directory.CreateDirectory(folder);
            string safeName = string.IsNullOrWhiteSpace(_mapName) ? "MyCustomMap" : _mapName.Trim();
            return Path.Combine(folder, safeName + ".json");
        }

        /// <summary>
        /// Writes the map by hand as JSON, with invariant culture so numbers always use '.'
        /// whatever the locale. The list is SpawnedObjects plus active scene objects named Solid*,
        /// *_Spawned or *_Clone whose direct parent is not already listed. The player start is left
        /// out of the items and written as top-level fields instead.
        /// </summary>
        public void SaveMap()
        {
            try
            {
                // Drops destroyed entries so they are neither saved nor rescanned later.
                SpawnedObjects.RemoveAll(g => g == null);
                HashSet<GameObject> saveList = new HashSet<GameObject>(SpawnedObjects);
                foreach (var go in FindObjectsByType<GameObject>(FindObjectsSortMode.None))
                {
                    if (go == null || !go.activeInHierarchy || go == _playerStartObj) continue;
                    if (go.name.StartsWith("Solid") || go.name.EndsWith("_Spawned") || go.name.EndsWith("_Clone"))
                    {
                        if (go.transform.parent == null || !saveList.Contains(go.transform.parent.gameObject)) saveList.Add(go);
                    }
                }

                var ci = System.Globalization.CultureInfo.InvariantCulture;
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("{");

                bool hasPS = _playerStartObj != null;
                Vector3 psPos = hasPS ? _playerStartObj.transform.position : Vector3.zero;
                Quaternion psRot = hasPS ? _playerStartObj.transform.rotation : Quaternion.identity;
                sb.AppendLine("  \"hasPlayerStart\": " + (hasPS ? "true" : "false") + ",");
                sb.AppendLine($"  \"spx\": {psPos.x.ToString(ci)}, \"spy\": {psPos.y.ToString(ci)}, \"spz\": {psPos.z.ToString(ci)},");
                sb.AppendLine($"  \"srx\": {psRot.x.ToString(ci)}, \"sry\": {psRot.y.ToString(ci)}, \"srz\": {psRot.z.ToString(ci)}, \"srw\": {psRot.w.ToString(ci)},");

                sb.AppendLine("  \"items\": [");
                List<string> items = new List<string>();
                foreach (GameObject go in saveList)
                {
                    // Inactive objects, such as those ClearLevel hid, are not saved.
                    if (go == null || !go.activeInHierarchy) continue;

                    // Solid* items are rebuilt from primitives when loaded; any other item is
                    // copied from a scene object named by sourceName.
                    bool isP = go.name.StartsWith("Solid");
                    string rawN = go.name;
                    // Strips suffixes repeatedly, 8 characters for _Spawned and 6 for _Clone.
                    // "Crate_Clone_Spawned" becomes "Crate_Clone" and then "Crate", the name
                    // LoadMap searches for.
                    while (rawN.EndsWith("_Spawned") || rawN.EndsWith("_Clone"))
                    {
                        if (rawN.EndsWith("_Spawned")) rawN = rawN.Substring(0, rawN.Length - 8);
                        if (rawN.EndsWith("_Clone")) rawN = rawN.Substring(0, rawN.Length - 6);
                    }
                    // Ramps and kill blocks are saved as cubes, with their shape kept by rotation
                    // and scale.
                    int shp = (int)(go.name.Contains("Cylinder") || go.name.Contains("Checkpoint") ? PrimitiveType.Cylinder : (go.name.Contains("Sphere") ? PrimitiveType.Sphere : PrimitiveType.Cube));

                    // Transform scale; for an unbaked object this is the whole size.
                    Vector3 pos = go.transform.position; Quaternion rot = go.transform.rotation; Vector3 scl = go.transform.localScale;
                    // Scale baked into the mesh on resume counts in, so a loaded object gets its
                    // size back.
                    var smf = go.GetComponent<MeshFilter>(); if (smf != null && smf.sharedMesh != null && _bakedScale.TryGetValue(smf.sharedMesh, out Vector3 baked)) scl = Vector3.Scale(scl, baked);
                    // Colour comes from the first renderer found; alpha is not saved.
                    Color col = go.GetComponentInChildren<Renderer>() != null ? go.GetComponentInChildren<Renderer>().material.color : Color.white;
                    // True when any enabled non-trigger collider exists in the hierarchy; triggers
                    // alone count as no collision.
                    bool hasCol = go.GetComponentsInChildren<Collider>(true).Any(col => col.enabled && !col.isTrigger);
                    // Read from the root's layer only.
                    bool isW = WalkableLayer != 0 && go.layer == WalkableLayer;

                    // Only double quotes are escaped in names.
                    string esc = go.name.Replace("\"", "\\\"");
                    string escS = rawN.Replace("\"", "\\\"");

                    // Each item is a flat object with no braces inside, which the brace-matching
                    // regex in LoadMap needs.
                    items.Add($"    {{\n" +
                              $"      \"name\": \"{esc}\",\n" +
                              $"      \"sourceName\": \"{escS}\",\n" +
                              $"      \"isPrimitive\": {(isP ? "true" : "false")},\n" +
                              $"      \"primType\": {shp},\n" +
                              $"      \"px\": {pos.x.ToString(ci)}, \"py\": {pos.y.ToString(ci)}, \"pz\": {pos.z.ToString(ci)},\n" +
                              $"      \"rx\": {rot.x.ToString(ci)}, \"ry\": {rot.y.ToString(ci)}, \"rz\": {rot.z.ToString(ci)}, \"rw\": {rot.w.ToString(ci)},\n" +
                              $"      \"sx\": {scl.x.ToString(ci)}, \"sy\": {scl.y.ToString(ci)}, \"sz\": {scl.z.ToString(ci)},\n" +
                              $"      \"cr\": {col.r.ToString(ci)}, \"cg\": {col.g.ToString(ci)}, \"cb\": {col.b.ToString(ci)},\n" +
                              $"      \"hasCollision\": {(hasCol ? "true" : "false")},\n" +
                              $"      \"webbable\": {(isW ? "true" : "false")}\n" +
                              $"    }}");
                }
                sb.AppendLine(string.Join(",\n", items));
                sb.AppendLine("  ]");
                sb.AppendLine("}");

                string path = GetMapSavePath();
                // An existing file of the same name is overwritten.
                File.WriteAllText(path, sb.ToString());
                _status = $"Saved '{Path.GetFileName(path)}' ({items.Count} objects)!";
            }
            catch (Exception ex) { _status = "Save Error: " + ex.Message; }
        }

        /// <summary>
        /// Loads the map named in the text field. It destroys the current editor objects except the
        /// player start, restores the start pose, and rebuilds each item from a primitive or from a
        /// scene object found by sourceName. Items whose source is missing are counted and skipped.
        /// Any exception ends up in the status line.
        /// </summary>
        public void LoadMap()
        {
            try
            {
                string path = GetMapSavePath();
                // A missing file leaves the current level untouched.
                if (!File.Exists(path)) { _status = "Not found: CustomMaps/" + Path.GetFileName(path); return; }
                string json = File.ReadAllText(path);

                // The player start is spared so PlacePlayerStart can reuse it below.
                foreach (GameObject go in SpawnedObjects) if (go != null && go != _playerStartObj) Destroy(go);
                SpawnedObjects.Clear(); _hasActiveCheckpoint = false; Plugin.SelectedObject = null;

                // An exact text match on how SaveMap writes the flag, single space included.
                if (json.Contains("\"hasPlayerStart\": true"))
                {
                    // PlacePlayerStart first puts the marker in front of the camera; the saved
                    // pose then overrides it.
                    PlacePlayerStart();
                    float spx = ExtractFloat(json, "spx"), spy = ExtractFloat(json, "spy"), spz = ExtractFloat(json, "spz");
                    // Defaulting srw to 1 turns a missing rotation into identity instead of an
                    // all-zero quaternion.
                    float srx = ExtractFloat(json, "srx"), sry = ExtractFloat(json, "sry"), srz = ExtractFloat(json, "srz"), srw = ExtractFloat(json, "srw", 1f);
                    _playerStartObj.transform.SetPositionAndRotation(new Vector3(spx, spy, spz), new Quaternion(srx, sry, srz, srw));
                }

                // Lookup by name, ignoring case, over every loaded object including inactive ones.
                // The first object seen with a name wins, and _Spawned or _Clone copies are
                // skipped so the source is the original.
                Dictionary<string, GameObject> possible = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
                foreach (var go in Resources.FindObjectsOfTypeAll<GameObject>()) { if (go == null || go.name.EndsWith("_Spawned") || go.name.EndsWith("_Clone")) continue; if (!possible.ContainsKey(go.name)) possible[go.name] = go; }

                int loaded = 0, missing = 0;
                // Matching starts at the items key; each brace pair without inner braces is one
                // item.
                int startIdx = json.IndexOf("\"items\"");
                if (startIdx >= 0)
                {
                    string itemsSection = json.Substring(startIdx);
                    foreach (Match m in Regex.Matches(itemsSection, @"\{[^{}]*\}"))
                    {
                        SavedMapItem item = JsonUtility.FromJson<SavedMapItem>(m.Value);
                        if (item == null || string.IsNullOrEmpty(item.name)) continue;

                        GameObject g = null;
                        if (item.isPrimitive)
                        {
                            // The spear is not a Unity primitive, so its cone mesh and convex
                            // collider are rebuilt here.
                            if (item.name.StartsWith("SolidKillSpear") || item.sourceName == "SolidKillSpear")
                            {
                                g = new GameObject("SolidKillSpear");
                                MeshFilter sMesh = g.AddComponent<MeshFilter>();
                                sMesh.sharedMesh = CreateSpearMesh();
                                g.AddComponent<MeshRenderer>();
                                MeshCollider mc = g.AddComponent<MeshCollider>();
                                mc.sharedMesh = sMesh.sharedMesh;
                                mc.convex = true;
                            }
                            else
                                g = GameObject.CreatePrimitive((PrimitiveType)item.primType);
                        }
                        else
                        {
                            if (possible.TryGetValue(item.sourceName, out GameObject src))
                            {
                                // The source may be inactive, so the copy and its whole hierarchy
                                // are switched on.
                                g = Instantiate(src);
                                g.SetActive(true);
                                foreach (var t in g.GetComponentsInChildren<Transform>(true)) t.gameObject.SetActive(true);
                            }
                            else { missing++; continue; }
                        }

                        // The saved name, suffixes included, is restored, so saving again and the
                        // kill/checkpoint checks still recognise the object.
                        g.name = item.name;
                        g.transform.SetPositionAndRotation(new Vector3(item.px, item.py, item.pz), new Quaternion(item.rx, item.ry, item.rz, item.rw));
                        // The saved scale already includes any baked factor, and it is applied to
                        // a fresh, unbaked mesh.
                        g.transform.localScale = new Vector3(item.sx, item.sy, item.sz);
                        ApplyColor(g, new Color(item.cr, item.cg, item.cb, 1f));
                        RegisterSpawned(g);
                        
                        // Files written before the webbable key existed get webbing on, except for
                        // kill objects. The field alone cannot tell a missing key from true.
                        bool web = m.Value.Contains("\"webbable\"") ? item.webbable : (!item.name.StartsWith("SolidKillBlock") && !item.name.StartsWith("SolidKillSpear"));
                        SetWebbable(g, web);
                        // Copies get mesh colliders rebuilt or stripped to match the flag.
                        // Primitives already carry a collider and lose it only when saved without
                        // one.
                        if (!item.isPrimitive)
                        {
                            if (item.hasCollision) BuildSolidCollision(g); else RemoveAllCollision(g);
                        }
                        else if (!item.hasCollision)
                        {
                            RemoveAllCollision(g);
                        }
                        loaded++;
                    }
                }
                // Refreshes the overlay cache and reports loaded and missing counts.
                Physics.SyncTransforms(); _cachedColliders = FindObjectsByType<Collider>(FindObjectsSortMode.None).ToList(); _status = missing > 0 ? $"Loaded {loaded} objects ({missing} missing - click Load All Levels first!)" : $"Loaded '{Path.GetFileName(path)}' ({loaded} objects)!";
            }
            catch (Exception ex) { _status = "Load Error: " + ex.Message; }
        }

        /// <summary>
        /// Finds the first "key": number pair anywhere in the text. Quoting the key keeps "spx"
        /// from matching inside another key. "\"spy\": -3.5" gives −3.5; an absent or unparsable
        /// value gives the fallback.
        /// </summary>
        private float ExtractFloat(string json, string key, float fallback = 0f)
        {
            var m = Regex.Match(json, "\"" + key + "\"\\s*:\\s*([-0-9.eE+]+)");
            var g = m.Success ? m.Groups[1] : null;
            return g != null && float.TryParse(g.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float r) ? r : fallback;
        }

        /// <summary>
        /// Lists map names without the .json extension, sorted, for the list window.
        /// </summary>
        private void RefreshSavedMaps()
        {
            string folder = Path.Combine(Paths.PluginPath, "debugunlocker", "CustomMaps");
            Directory.CreateDirectory(folder);
            _savedMapFiles = Directory.GetFiles(folder, "*.json").Select(f => Path.GetFileNameWithoutExtension(f)).OrderBy(n => n).ToList();
        }

        /// <summary>
        /// A 260×260 box 12 pixels from the right edge at y 116, with one 28-pixel row per map.
        /// Clicking a row sets the name, closes the list and loads at once, replacing the current
        /// editor objects.
        /// </summary>
        private void DrawSavedMapsWindow(float screenW)
        {
            float ww = 260f, wh = 260f, wx = screenW - ww - 12f, wy = 116f;
            GUI.Box(new Rect(wx, wy, ww, wh), "Saved Custom Maps");
            if (GUI.Button(new Rect(wx + ww - 64f, wy + 4f, 56f, 20f), "Refresh")) RefreshSavedMaps();
            _mapListScroll = GUI.BeginScrollView(new Rect(wx + 8f, wy + 30f, ww - 16f, wh - 38f), _mapListScroll, new Rect(0, 0, ww - 36f, _savedMapFiles.Count * 28f));
            foreach (int i in Enumerable.Range(0, _savedMapFiles.Count))
            {
                string mapName = _savedMapFiles[i];
                if (GUI.Button(new Rect(0f, i * 28f, ww - 36f, 25f), mapName))
                {
                    _mapName = mapName; _showMapList = false; LoadMap();
                }
            }
            GUI.EndScrollView();
        }

        /// <summary>
        /// Roots of the two gizmos built in Awake; never null after it.
        /// </summary>
        private GameObject _moveGizmoRoot, _rotGizmoRoot;
        /// <summary>
        /// The single player-start marker, kept out of SpawnedObjects and saved as separate fields.
        /// </summary>
        private GameObject _playerStartObj;
        /// <summary>
        /// Each list holds exactly three entries, X, Y, Z, in BuildGizmos order.
        /// </summary>
        private List<Transform> _gizmoAxes = new List<Transform>(), _gizmoTips = new List<Transform>(), _rotRings = new List<Transform>();
        /// <summary>
        /// −1 means no drag; 0..2 is the grabbed axis.
        /// </summary>
        private int _dragAxis = -1;
        /// <summary>
        /// Keeps the Resize player lift to once per drag.
        /// </summary>
        private bool _playerLifted = false;
        /// <summary>
        /// Set when a handle is grabbed and reused for every frame of that drag.
        /// </summary>
        private Plane _dragPlane;
        /// <summary>
        /// Cursor hit minus pivot at grab time.
        /// </summary>
        private Vector3 _dragHitOffset;
        /// <summary>
        /// Snapshot of scene colliders for the overlay. Refreshed after edits and may hold
        /// destroyed entries.
        /// </summary>
        private List<Collider> _cachedColliders = new List<Collider>();
        /// <summary>
        /// Keyed by mesh instance; the accumulated factor a mesh was baked with, so SaveMap can
        /// restore full size.
        /// </summary>
        private Dictionary<Mesh, Vector3> _bakedScale = new Dictionary<Mesh, Vector3>();
        /// <summary>
        /// Static because ApplyColor is static; found once and reused.
        /// </summary>
        private static Shader _cachedLitShader = null;
        private Vector3 _defaultSpawnPos; private Quaternion _defaultSpawnRot;

        /// <summary>
        /// A red 3×0.5×3 cube 4 units ahead of the camera, or at (0, 2, 0) with no camera. Its
        /// SolidKillBlock name is what CheckCheckpointsAndRespawn treats as lethal; it is made
        /// unwebbable.
        /// </summary>
        private void PlaceKillBlock()
        {
            var cam = ActiveCam; Vector3 f = cam != null ? cam.transform.position + cam.transform.forward * 4f : Vector3.up * 2f;
            GameObject k = GameObject.CreatePrimitive(PrimitiveType.Cube); k.name = "SolidKillBlock";
            k.transform.position = f; k.transform.localScale = new Vector3(3f, 0.5f, 3f);
            ApplyColor(k, new Color(0.95f, 0.12f, 0.12f)); RegisterSpawned(k); SetWebbable(k, false);
            Physics.SyncTransforms(); Plugin.SelectedObject = k; _cachedColliders = FindObjectsByType<Collider>(FindObjectsSortMode.None).ToList();
            _status = "Placed Kill Block (unwebbable — touching it respawns Silky)!";
        }

        /// <summary>
        /// The spear uses a convex mesh collider, which the Collider.ClosestPoint call in the kill
        /// check supports.
        /// </summary>
        private void PlaceKillSpear()
        {
            var cam = ActiveCam; Vector3 f = cam != null ? cam.transform.position + cam.transform.forward * 4f : Vector3.up * 2f;
            GameObject sp = new GameObject("SolidKillSpear"); sp.transform.position = f; sp.transform.localScale = new Vector3(1.4f, 2.6f, 1.4f);
            MeshFilter mf = sp.AddComponent<MeshFilter>(); mf.sharedMesh = CreateSpearMesh();
            sp.AddComponent<MeshRenderer>(); MeshCollider mc = sp.AddComponent<MeshCollider>();
            mc.sharedMesh = mf.sharedMesh; mc.convex = true;
            ApplyColor(sp, new Color(1f, 0.18f, 0.12f)); RegisterSpawned(sp); SetWebbable(sp, false);
            Physics.SyncTransforms(); Plugin.SelectedObject = sp; _cachedColliders = FindObjectsByType<Collider>(FindObjectsSortMode.None).ToList();
            _status = "Placed Kill Spear (rotate or scale to point anywhere)!";
        }

        /// <summary>
        /// A cone filling a unit box like Unity's primitives: apex at (0, 0.5, 0), base centre at
        /// (0, −0.5, 0) and 16 rim points of radius 0.5. That is 18 vertices and 32 triangles, 16
        /// for the side and 16 for the base.
        /// </summary>
        private static Mesh CreateSpearMesh()
        {
            int sides = 16;
            List<Vector3> verts = new List<Vector3> { new Vector3(0, 0.5f, 0), new Vector3(0, -0.5f, 0) };
            foreach (int i in Enumerable.Range(0, sides))
            {
                float angle = i * 2f * Mathf.PI / sides;
                verts.Add(new Vector3(Mathf.Cos(angle) * 0.5f, -0.5f, Mathf.Sin(angle) * 0.5f));
            }
            List<int> tris = new List<int>();
            foreach (int i in Enumerable.Range(0, sides))
            {
                // Rim indices start at 2; the wrap closes the cone, since i = 15 gives next = 2.
                int curr = i + 2, next = (i + 1) % sides + 2;
                tris.Add(0); tris.Add(next); tris.Add(curr);
                tris.Add(1); tris.Add(curr); tris.Add(next);
            }
            Mesh m = new Mesh { name = "SpearConeMesh" };
            m.SetVertices(verts); m.SetTriangles(tris, 0); m.RecalculateNormals(); m.RecalculateBounds();
            return m;
        }

        /// <summary>
        /// A flat 2.2×0.15×2.2 pad 3.5 ahead of the camera. It is webbable and becomes a checkpoint
        /// through its SolidCheckpoint name.
        /// </summary>
        private void PlaceCheckpoint()
        {
            var cam = ActiveCam; Vector3 f = cam != null ? cam.transform.position + cam.transform.forward * 3.5f : Vector3.up * 1.5f;
            GameObject p = GameObject.CreatePrimitive(PrimitiveType.Cylinder); p.name = "SolidCheckpoint";
            p.transform.position = f; p.transform.localScale = new Vector3(2.2f, 0.15f, 2.2f);
            ApplyColor(p, new Color(0.65f, 1f, 0.15f)); RegisterSpawned(p); SetWebbable(p, true);
            Physics.SyncTransforms(); Plugin.SelectedObject = p; _cachedColliders = FindObjectsByType<Collider>(FindObjectsSortMode.None).ToList();
            _status = "Placed Checkpoint Pad (step on it while playing to save spawn)!";
        }

        /// <summary>
        /// Runs each frame while the editor is closed. Touching a kill object or falling below −120
        /// respawns the player, but only when a checkpoint or player start exists. Reaching a pad
        /// records it as the checkpoint.
        /// </summary>
        private void CheckCheckpointsAndRespawn(object kb)
        {
            var spider = GameObject.Find("PlayerSpider"); if (spider == null) return;
            Vector3 pPos = spider.transform.position;

            foreach (var go in SpawnedObjects)
            {
                if (go == null || !go.activeInHierarchy) continue;
                if (go.name.StartsWith("SolidKillBlock") || go.name.StartsWith("SolidKillSpear"))
                {
                    // Only a collider on the object itself counts, not on its children.
                    var cc = go.GetComponent<Collider>();
                    if (cc != null)
                    {
                        // ClosestPoint returns the point itself when it lies inside, so the
                        // distance is 0 and the kill fires. The 0.35 margin is measured from the
                        // player's pivot.
                        Vector3 closest = cc.ClosestPoint(pPos);
                        if (Vector3.Distance(pPos, closest) <= 0.35f && (_hasActiveCheckpoint || _playerStartObj != null))
                        { RespawnAtCheckpoint(spider); return; }
                    }
                }
                else if (go.name.StartsWith("SolidCheckpoint"))
                {
                    float d = Vector3.Distance(pPos, go.transform.position);
                    // A fixed 2.2-unit 3D distance from the pad's centre, whatever the pad's
                    // scale.
                    if (d <= 2.2f)
                    {
                        Vector3 cpPos = go.transform.position + Vector3.up * 0.6f;
                        // A pad more than 0.5 from the current checkpoint counts as new, so
                        // standing on the active pad does not repaint it each frame.
                        if (!_hasActiveCheckpoint || Vector3.Distance(_activeCheckpointPos, cpPos) > 0.5f)
                        {
                            _activeCheckpointPos = cpPos; _activeCheckpointRot = go.transform.rotation; _hasActiveCheckpoint = true;
                            // The new pad turns green; a previously active pad keeps its colour.
                            ApplyColor(go, new Color(0.15f, 1f, 0.55f));
                        }
                    }
                }
            }
            if (pPos.y < -120f && (_hasActiveCheckpoint || _playerStartObj != null))
            {
                RespawnAtCheckpoint(spider);
            }
        }

        /// <summary>
        /// Needs a checkpoint or a player start. The start is used 0.5 above its pivot. Velocity is
        /// zeroed on non-kinematic bodies so the player does not carry momentum into the new spot.
        /// </summary>
        private void RespawnAtCheckpoint(GameObject spider)
        {
            Vector3 rPos = _hasActiveCheckpoint ? _activeCheckpointPos : _playerStartObj.transform.position + Vector3.up * 0.5f;
            Quaternion rRot = _hasActiveCheckpoint ? _activeCheckpointRot : _playerStartObj.transform.rotation;
            spider.transform.SetPositionAndRotation(rPos, rRot);
            foreach (var r in spider.GetComponentsInChildren<Rigidbody>(true)) if (!r.isKinematic) { r.linearVelocity = Vector3.zero; r.angularVelocity = Vector3.zero; }
        }

        /// <summary>
        /// Keeps one marker, made on first use and moved after that. Without a camera it goes to
        /// the recorded default spawn, or (0, 1.5, 0).
        /// </summary>
        private void PlacePlayerStart()
        {
            var cam = ActiveCam; Vector3 spot = cam != null ? cam.transform.position + cam.transform.forward * 3.5f : (_hasDefaultSpawn ? _defaultSpawnPos : Vector3.up * 1.5f);
            if (_playerStartObj == null)
            {
                _playerStartObj = GameObject.CreatePrimitive(PrimitiveType.Cylinder); _playerStartObj.name = "PlayerStart";
                _playerStartObj.transform.localScale = new Vector3(1.1f, 0.12f, 1.1f);
                ApplyColor(_playerStartObj, Color.cyan);
                // As a trigger it shows the spot without blocking the player.
                Collider c = _playerStartObj.GetComponent<Collider>(); if (c != null) c.isTrigger = true;
            }
            _playerStartObj.SetActive(true); _playerStartObj.transform.position = spot;
            if (cam != null)
            {
                Vector3 dir = Vector3.ProjectOnPlane(cam.transform.forward, Vector3.up);
                // Faces the camera's horizontal heading. Looking almost straight down leaves a
                // flat part under 0.1 long, and the old rotation is kept.
                if (dir.sqrMagnitude > 0.01f) _playerStartObj.transform.rotation = Quaternion.LookRotation(dir);
            }
            Physics.SyncTransforms(); Plugin.SelectedObject = _playerStartObj; _status = "Placed PlayerStart (hidden while playing)!";
        }

        /// <summary>
        /// Hides the level rather than destroying it. Each active scene root is deactivated with
        /// its colliders disabled, unless it is the editor, a gizmo, the editor or main camera's
        /// rig, holds an AudioListener, or its name contains a protected word. A second pass hides
        /// duct and hub objects anywhere below.
        /// </summary>
        private void ClearLevel()
        {
            var spider = GameObject.Find("PlayerSpider"); if (spider != null && spider.transform.parent != null) spider.transform.SetParent(null, true);
            var root = spider != null ? spider.transform.root : null;
            // Protected words, matched anywhere in a name, ignoring case.
            List<string> pk = new List<string> { "PlayerSpider", "TargetTransform", "InputTransform", "Camera", "Cinemachine", "Light", "Directional", "EventSystem", "Manager", "System", "Console", "MapEditor", "Player", "Spider", "UI", "HUD", "Canvas", "Audio" };
            int rem = 0; var roots = SceneManager.GetActiveScene().GetRootGameObjects();
            foreach (var r in roots)
            {
                if (!r.activeSelf || r == gameObject || r == _moveGizmoRoot || r == _rotGizmoRoot) continue;
                if (_editorCam != null && r == _editorCam.gameObject) continue; if (Camera.main != null && r == Camera.main.transform.root.gameObject) continue;
                if (r.GetComponentInChildren<AudioListener>(true) != null) continue;
                if (pk.Any(k => r.name.IndexOf(k, StringComparison.OrdinalIgnoreCase) >= 0)) continue;
                if (root != null && r.transform == root)
                {
                    foreach (int i in Enumerable.Range(0, r.transform.childCount))
                    {
                        Transform c = r.transform.GetChild(i); if (!c.gameObject.activeSelf) continue;
                        bool prot = (spider != null && (c == spider.transform || spider.transform.IsChildOf(c))) || pk.Any(k => c.name.IndexOf(k, StringComparison.OrdinalIgnoreCase) >= 0);
                        if (!prot) { foreach (var col in c.GetComponentsInChildren<Collider>(true)) col.enabled = false; c.gameObject.SetActive(false); rem++; }
                    }
                }
                else
                {
                    // Colliders are disabled as well as the object deactivated.
                    foreach (var col in r.GetComponentsInChildren<Collider>(true)) col.enabled = false;
                    r.SetActive(false); rem++;
                }
            }

            // Only active objects are found here, so those hidden above are not counted twice.
            foreach (var go in FindObjectsByType<GameObject>(FindObjectsSortMode.None))
            {
                // The player and its children are never hidden.
                if (spider != null && (go.transform == spider.transform || go.transform.IsChildOf(spider.transform))) continue;
                if (go.name == "LevelEntryAirDuct" || go.name.StartsWith("duct_", StringComparison.OrdinalIgnoreCase) || go.name.IndexOf("Hub", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    foreach (var col in go.GetComponentsInChildren<Collider>(true)) col.enabled = false; go.SetActive(false); rem++;
                }
            }
            Plugin.SelectedObject = null; Physics.SyncTransforms();
            // The count covers both passes.
            _cachedColliders = FindObjectsByType<Collider>(FindObjectsSortMode.None).ToList(); _status = $"Cleared {rem} level objects & hid Hub/AirDuct!";
        }

        /// <summary>
        /// Spawns a shape 4 units ahead of the camera. In 2D the depth matches the selection or
        /// player, so the shape lands in their plane: a camera at z −12 looking +Z with the player
        /// at z 0 spawns at distance 12.
        /// </summary>
        private void SpawnShape(PrimitiveType type, bool angledRamp)
        {
            var cam = ActiveCam; Vector3 spot = cam != null ? cam.transform.position + cam.transform.forward * 4f : Vector3.up * 2f;
            if (_is2DMode && cam != null)
            {
                var tgt = Plugin.SelectedObject != null ? Plugin.SelectedObject.transform : GameObject.Find("PlayerSpider")?.transform;
                float dist = tgt != null ? Vector3.Dot(tgt.position - cam.transform.position, cam.transform.forward) : 12f;
                spot = cam.transform.position + cam.transform.forward * dist;
            }
            GameObject s = GameObject.CreatePrimitive(type);
            // "Solid" plus the enum name gives SolidCube, SolidCylinder or SolidSphere; SaveMap
            // reads the shape back from those names.
            s.name = angledRamp ? "SolidRamp" : "Solid" + type; s.transform.position = spot;
            ApplyColor(s, angledRamp ? new Color(1f, 0.6f, 0.15f) : new Color(0.85f, 0.9f, 0.95f));
            RegisterSpawned(s); SetWebbable(s, true);
            if (angledRamp)
            {
                s.transform.localScale = new Vector3(3f, 0.3f, 3.5f);
                // Tilted 25° about its local X, starting from the camera's facing.
                if (cam != null) s.transform.rotation = Quaternion.LookRotation(cam.transform.forward) * Quaternion.Euler(-25f, 0, 0);
            }
            else if (type == PrimitiveType.Cube) s.transform.localScale = new Vector3(3f, 0.3f, 3f);
            // Forces a solid, enabled collider so the shape can be stood on.
            Collider c = s.GetComponent<Collider>(); if (c != null) { c.enabled = true; c.isTrigger = false; }
            Physics.SyncTransforms(); Plugin.SelectedObject = s; _cachedColliders = FindObjectsByType<Collider>(FindObjectsSortMode.None).ToList();
            _status = "Spawned solid '" + s.name + "' (webbable)!";
        }

        /// <summary>
        /// Replaces every collider under the target with a mesh collider per visible mesh, and
        /// moves the hierarchy onto the walkable layer and tag once known. Colliders are convex
        /// when any non-kinematic rigidbody exists, since Unity dynamic bodies need convex mesh
        /// colliders. With no usable mesh, a unit box goes on the root. Returns how many colliders
        /// were added.
        /// </summary>
        public static int BuildSolidCollision(GameObject target)
        {
            if (target == null) return 0;
            foreach (var t in target.GetComponentsInChildren<Transform>(true))
            {
                // Cleared so the objects can be moved again after this.
                t.gameObject.isStatic = false;
                if (WalkableLayer != 0) { t.gameObject.layer = WalkableLayer; t.gameObject.tag = WalkableTag; }
            }
            // Immediate removal, so the old colliders are gone before the new ones are added.
            foreach (var c in target.GetComponentsInChildren<Collider>(true)) DestroyImmediate(c);
            bool anyDynamic = target.GetComponentsInChildren<Rigidbody>(true).Any(rb => !rb.isKinematic);
            int colliderCount = 0;
            foreach (var mf in target.GetComponentsInChildren<MeshFilter>(true))
            {
                if (mf.sharedMesh == null) continue;
                // Meshes whose renderer is disabled get no collider.
                var mr = mf.GetComponent<MeshRenderer>(); if (mr != null && !mr.enabled) continue;
                MeshCollider mc = mf.gameObject.AddComponent<MeshCollider>(); mc.sharedMesh = mf.sharedMesh;
                mc.convex = anyDynamic; mc.isTrigger = false; colliderCount++;
            }
            if (colliderCount == 0) { var bc = target.AddComponent<BoxCollider>(); bc.size = Vector3.one; colliderCount = 1; }
            Physics.SyncTransforms(); return colliderCount;
        }

        /// <summary>
        /// Removes every collider in the hierarchy, triggers included, and returns how many there
        /// were.
        /// </summary>
        public static int RemoveAllCollision(GameObject target)
        {
            if (target == null) return 0;
            Collider[] cols = target.GetComponentsInChildren<Collider>(true); int count = cols.Length;
            foreach (var c in cols) DestroyImmediate(c);
            Physics.SyncTransforms(); return count;
        }

        /// <summary>
        /// A missing key property or control reads as not held.
        /// </summary>
        private bool IsHeld(object kb, PropertyInfo prop) { var v = prop?.GetValue(kb); return v != null && (bool)_keyIsPressedProp.GetValue(v); }
        /// <summary>
        /// The same check for mouse buttons, which also expose isPressed.
        /// </summary>
        private bool IsBtnHeld(object m, PropertyInfo prop) { var v = prop?.GetValue(m); return v != null && (bool)_keyIsPressedProp.GetValue(v); }
    }
}
