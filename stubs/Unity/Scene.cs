// Stand-in for Unity's SceneManager and SceneUtility (not Unity): the scenes in the build settings
// are the `path:` lines of ProjectSettings/EditorBuildSettings.asset in the working directory,
// read at each call (no file: no scenes); and the open scene's list of GameObjects for the host.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static int sceneCountInBuildSettings
        {
            get { return UnityStandIn.BuildSettings.ScenePaths().Count; }
        }
    }

    public static class SceneUtility
    {
        // The scene's path, or "" when there is no scene at that index.
        public static string GetScenePathByBuildIndex(int buildIndex)
        {
            List<string> paths = UnityStandIn.BuildSettings.ScenePaths();
            return buildIndex >= 0 && buildIndex < paths.Count ? paths[buildIndex] : "";
        }
    }
}

namespace UnityStandIn
{
    internal static class BuildSettings
    {
        private const string SettingsFile = "ProjectSettings/EditorBuildSettings.asset";

        internal static List<string> ScenePaths()
        {
            var paths = new List<string>();
            if (!System.IO.File.Exists(SettingsFile))
            {
                return paths;
            }
            foreach (string raw in System.IO.File.ReadAllLines(SettingsFile))
            {
                // A scene entry's path line, e.g. "    path: Assets/Scenes/Main.unity" or "  - path: ...".
                string line = raw.Trim();
                if (line.StartsWith("- "))
                {
                    line = line.Substring(2).TrimStart();
                }
                if (line.StartsWith("path:"))
                {
                    paths.Add(line.Substring("path:".Length).Trim());
                }
            }
            return paths;
        }
    }

    // The open scene: every GameObject that was created and not destroyed.
    public static class Scene
    {
        private static readonly List<GameObject> _objects = new List<GameObject>();

        public static IReadOnlyList<GameObject> Objects
        {
            get { return _objects.ToArray(); }
        }

        public static IReadOnlyList<Component> ComponentsOf(GameObject go)
        {
            if (go == null)
            {
                throw new ArgumentNullException(nameof(go));
            }
            return go.Components.ToArray();
        }

        // One line an object: "<name>: <component type full name>, ...", or "(empty scene)".
        public static List<string> Lines()
        {
            var lines = new List<string>();
            foreach (GameObject go in _objects)
            {
                var types = new List<string>();
                foreach (Component component in go.Components)
                {
                    types.Add(component.GetType().FullName);
                }
                lines.Add(go.name + ": " + (types.Count > 0 ? string.Join(", ", types) : "(no components)"));
            }
            if (lines.Count == 0)
            {
                lines.Add("(empty scene)");
            }
            return lines;
        }

        internal static void Add(GameObject go)
        {
            _objects.Add(go);
        }

        internal static void Remove(GameObject go)
        {
            _objects.Remove(go);
        }
    }
}
