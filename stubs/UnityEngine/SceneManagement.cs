// Stand-in for Unity's SceneManager (engine stand-in, not the real engine): scenes are builders the host registers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public int buildIndex { get; }
        internal Scene(int buildIndex) { this.buildIndex = buildIndex; }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        static int pending = -1;
        static Scene active = new Scene(-1);

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        /// <summary>The scene last loaded (build index -1 before any).</summary>
        public static Scene GetActiveScene() => active;

        /// <summary>Happens at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            if (!builders.ContainsKey(sceneBuildIndex))
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings.");
            else pending = sceneBuildIndex;
        }

        /// <summary>sceneUnloaded(old), every root not kept by DontDestroyOnLoad destroyed, the builder, sceneLoaded(new).</summary>
        internal static void processPendingLoad()
        {
            if (pending < 0) return;
            int index = pending;
            pending = -1;
            if (active.buildIndex >= 0)
                foreach (UnityAction<Scene> a in sceneUnloaded?.GetInvocationList() ?? new Delegate[0])
                    guard(() => a(active));
            foreach (GameObject g in Engine.objects.ToArray())
                if (!g.destroyed && g.transform.parent is null && !g.prefab && !g.keepOnLoad) Engine.destroyNow(g);
            active = new Scene(index);
            guard(builders[index]);
            // Each listener is called separately under guard, so one that throws is logged and the
            // later ones still run. In Unity, a throwing listener stops the ones after it.
            foreach (UnityAction<Scene, LoadSceneMode> a in sceneLoaded?.GetInvocationList() ?? new Delegate[0])
                guard(() => a(active, LoadSceneMode.Single));
        }

        static void guard(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        internal static void clear()
        {
            builders.Clear();
            pending = -1;
            active = new Scene(-1);
            sceneLoaded = null;
            sceneUnloaded = null;
        }
    }
}
