// Stand-in for the engine's player loop: the objects of the loaded scenes, the lifecycle calls
// (Awake, OnEnable, Start, Update, LateUpdate, OnPreCull, OnPreRender, OnGUI, OnDisable, OnDestroy),
// the animation events, the end-of-frame destroys and scene loads. Driven by the host, one Step a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        static int nextHandle = 1;
        public string name;
        public readonly int handle = nextHandle++;
        public bool isLoaded = true;
    }

    internal static class EngineLoop
    {
        static readonly List<GameObject> all = new List<GameObject>();
        static readonly List<GameObject> built = new List<GameObject>();
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static int buildDepth;

        internal static readonly SceneData keepScene = new SceneData { name = "DontDestroyOnLoad" };
        internal static SceneData activeScene = new SceneData { name = "" };
        internal static SceneData loadingScene;
        internal static bool assetMode, inFrame, quitRequested;
        internal static event Action Rendered;

        internal static void Register(GameObject go)
        {
            if (assetMode) go.isAsset = true;
            else go.sceneData = loadingScene ?? activeScene;
            all.Add(go);
            if (buildDepth > 0) built.Add(go);
        }

        internal static GameObject[] LiveObjects() => all.Where(g => !g.destroyed && !g.transform.root.gameObject.isAsset).ToArray();

        /// Runs a builder with the lifecycle held back, then wakes what it made, as a scene load does.
        internal static void Build(Action builder)
        {
            buildDepth++;
            try { builder(); }
            finally { buildDepth--; }
            if (buildDepth > 0) return;
            GameObject[] made = built.ToArray();
            built.Clear();
            foreach (GameObject go in made) Refresh(go);
            // What a loaded scene destroys as it wakes (a kept manager's copy) gets no Start or Update.
            if (loadingScene == null) return;
            foreach (var d in destroyQueue.Where(d => d.time <= Time.time && made.Contains((d.obj as Component)?.owner ?? d.obj as GameObject)).ToList())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.obj);
            }
        }

        /// Makes prefabs: objects that belong to no scene and get no lifecycle calls.
        internal static GameObject Asset(Func<GameObject> maker)
        {
            bool was = assetMode;
            assetMode = true;
            try { return maker(); }
            finally { assetMode = was; }
        }

        internal static void KeepOnLoad(GameObject root) => root.sceneData = keepScene;

        internal static void OnComponentAdded(Component c)
        {
            if (buildDepth > 0) { if (!built.Contains(c.gameObject)) built.Add(c.gameObject); return; }
            RefreshComponent(c);
        }

        internal static void Refresh(Component c)
        {
            if (buildDepth > 0) { if (!built.Contains(c.gameObject)) built.Add(c.gameObject); return; }
            RefreshComponent(c);
        }

        internal static void Refresh(GameObject go)
        {
            if (buildDepth > 0) { if (!built.Contains(go)) built.Add(go); return; }
            foreach (GameObject g in go.SelfAndDescendants(true).ToArray())
                foreach (Component c in g.components.ToArray()) RefreshComponent(c);
        }

        static void RefreshComponent(Component c)
        {
            if (c is ParticleSystem ps && !ps.destroyed) ps.OnLiveChanged(ps.owner.isLive);
            if (c is Animation anim && !anim.destroyed) anim.OnLiveChanged(anim.owner.isLive && anim.enabled);
            if (!(c is MonoBehaviour mb) || mb.destroyed || mb.owner.destroyed) return;
            if (mb.owner.isLive && !mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            bool live = !mb.destroyed && mb.owner.isLive;
            bool enable = live && mb.enabled;
            if (enable && !mb.onEnableCalled) { mb.onEnableCalled = true; Call(mb, "OnEnable"); }
            else if (!enable && mb.onEnableCalled) { mb.onEnableCalled = false; Call(mb, "OnDisable"); }
            if (!live) Coroutines.Stop(mb, _ => true);
        }

        internal static void Call(MonoBehaviour mb, string message)
        {
            MethodInfo m = Messages.Find(mb.GetType(), message, 0);
            if (m == null) return;
            try
            {
                // This stub starts any lifecycle method that returns an enumerator as a coroutine.
                // Unity accepts that for Start but reports an error for Awake, Update, LateUpdate
                // and FixedUpdate.
                if (m.Invoke(mb, null) is IEnumerator routine) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.owner.isLive;

        static void CallAll(List<MonoBehaviour> behaviours, string message, Func<MonoBehaviour, bool> filter = null)
        {
            foreach (MonoBehaviour mb in behaviours)
                if (Runs(mb) && (filter == null || filter(mb))) Call(mb, message);
        }

        /// One frame of the player loop.
        internal static void Step()
        {
            inFrame = true;
            try
            {
                Time.Advance();
                var behaviours = LiveObjects().Where(g => g.activeInHierarchy)
                    .SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
                foreach (MonoBehaviour mb in behaviours)
                    if (Runs(mb) && !mb.started) { mb.started = true; Call(mb, "Start"); }
                // This stub calls FixedUpdate exactly once per Step, while Unity calls it zero or
                // more times per frame, as many fixed time steps as fit into the elapsed time.
                CallAll(behaviours, "FixedUpdate", mb => mb.started);
                PhysicsContacts.Step();
                CallAll(behaviours, "Update", mb => mb.started);
                Invocations.Run();
                Coroutines.Run(false);
                foreach (Animation anim in LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Animation>()).ToList())
                    if (!anim.destroyed && anim.enabled) anim.SendEvents();
                CallAll(behaviours, "LateUpdate", mb => mb.started);
                CallAll(behaviours, "OnPreCull", mb => mb.started && mb.GetComponent<Camera>() is Camera cam && cam.enabled);
                CallAll(behaviours, "OnPreRender", mb => mb.started && mb.GetComponent<Camera>() is Camera cam && cam.enabled);
                Rendered?.Invoke();
                // This stub calls OnGUI once per Step, while Unity calls it several times per
                // frame, once for each GUI event such as layout and repaint.
                CallAll(behaviours, "OnGUI", mb => mb.started);
                Coroutines.Run(true);
                // In this stub, destroys that are due take effect only here, after OnGUI and the
                // end-of-frame coroutines. Unity completes them after the current Update loop and
                // before rendering.
                ProcessDestroys();
                SceneManagement.SceneManager.ProcessPending();
                all.RemoveAll(g => g.destroyed);
            }
            finally
            {
                Input.EndFrame();
                inFrame = false;
            }
        }

        internal static void QueueDestroy(Object obj, float delay) => destroyQueue.Add((obj, Time.time + delay));

        static void ProcessDestroys()
        {
            var due = destroyQueue.Where(d => d.time <= Time.time).ToList();
            destroyQueue.RemoveAll(d => d.time <= Time.time);
            foreach (var d in due) DestroyNow(d.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                GameObject[] gos = go.SelfAndDescendants(true).ToArray();
                MonoBehaviour[] mbs = gos.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();
                foreach (MonoBehaviour mb in mbs)
                    if (mb.onEnableCalled) { mb.onEnableCalled = false; Call(mb, "OnDisable"); }
                foreach (MonoBehaviour mb in mbs)
                    if (mb.awoken) Call(mb, "OnDestroy");
                foreach (GameObject g in gos)
                {
                    foreach (Component c in g.components) { c.destroyed = true; Forget(c); }
                    g.destroyed = true;
                }
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.onEnableCalled) { mb.onEnableCalled = false; Call(mb, "OnDisable"); }
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                c.destroyed = true;
                c.owner.components.Remove(c);
                Forget(c);
            }
            else obj.destroyed = true;
        }

        static void Forget(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            Coroutines.Stop(mb, _ => true);
            Invocations.Cancel(mb, null);
        }

        /// Unloads every scene object that is not kept across loads (a Single scene load).
        internal static void ClearScenes()
        {
            foreach (GameObject go in LiveObjects())
                if (go.transform.parent == null && go.sceneData != keepScene) DestroyNow(go);
            all.RemoveAll(g => g.destroyed);
        }

        /// Forgets every object and pending call, as a fresh start of the player (the tests' boot).
        internal static void Reset()
        {
            foreach (GameObject go in all.ToArray())
                if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            all.Clear(); built.Clear(); destroyQueue.Clear();
            buildDepth = 0; assetMode = false; quitRequested = false;
            activeScene = new SceneData { name = "" };
            Resources.Clear();
            Input.Clear();
            Time.Reset();
            // The plug-ins' state is the player's too.
            AkSoundEngine.Reset();
            Rewired.ReInput.Reset();
            DevConsole.Console.Reset();
            vp_Gameplay.Reset();
            I2.Loc.LocalizationManager.Reset();
            Screen.Reset(); QualitySettings.Reset(); Cursor.Reset();
            SteamManager.SignIn(null);
        }

        internal static IEnumerable<GameObject> Roots(SceneData scene) =>
            LiveObjects().Where(g => g.transform.parent == null && g.sceneData == scene);
    }
}
