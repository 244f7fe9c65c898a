// Stand-in for Unity (not Unity): the hooks through which the stand-in prints, and the note that
// tells the editor host when the project's scripts under Assets/ have changed.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityStandIn
{
    public static class Output
    {
        // Console.Out is read at each call, so that a caller's Console.SetOut is honoured.
        public static void Line(string text)
        {
            Console.Out.WriteLine(text);
        }
    }

    public static class Scripts
    {
        // Set by AssetDatabase.ImportAsset / Refresh when a .cs under Assets/ changed; the host
        // resets it when it reloads the scripts.
        public static bool Changed;

        private static Dictionary<string, (long Length, DateTime Written)> _snapshot;

        // Records every .cs under Assets/ of the working directory (path, length, last write).
        public static void Snapshot()
        {
            _snapshot = Scan();
        }

        // True when a .cs under Assets/ was added, removed or changed since the last Snapshot
        // (with no snapshot yet, every script counts as new).
        internal static bool DifferFromSnapshot()
        {
            Dictionary<string, (long Length, DateTime Written)> now = Scan();
            Dictionary<string, (long Length, DateTime Written)> before = _snapshot ?? new Dictionary<string, (long Length, DateTime Written)>();
            if (now.Count != before.Count)
            {
                return true;
            }
            foreach (KeyValuePair<string, (long Length, DateTime Written)> file in now)
            {
                if (!before.TryGetValue(file.Key, out (long Length, DateTime Written) old) || old != file.Value)
                {
                    return true;
                }
            }
            return false;
        }

        // True for a path (relative to the working directory) of a .cs file under Assets/.
        internal static bool IsScript(string path)
        {
            string full = System.IO.Path.GetFullPath(path);
            string assets = System.IO.Path.GetFullPath("Assets") + System.IO.Path.DirectorySeparatorChar;
            return full.StartsWith(assets, StringComparison.Ordinal)
                && full.EndsWith(".cs", StringComparison.OrdinalIgnoreCase);
        }

        private static Dictionary<string, (long Length, DateTime Written)> Scan()
        {
            var files = new Dictionary<string, (long Length, DateTime Written)>();
            string assets = System.IO.Path.GetFullPath("Assets");
            if (!Directory.Exists(assets))
            {
                return files;
            }
            foreach (string file in Directory.EnumerateFiles(assets, "*.cs", SearchOption.AllDirectories))
            {
                var info = new FileInfo(file);
                files[file] = (info.Length, info.LastWriteTimeUtc);
            }
            return files;
        }
    }
}
