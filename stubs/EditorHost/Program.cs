// The stand-in host that plays the Unity editor's part (not Unity): the program's start and its command loop.
using System;
using System.IO;
using System.Reflection;

namespace EditorHost
{
    /// <summary>
    /// <c>EditorHost &lt;project-folder&gt; [script]</c>: opens the folder as the project, reloads its
    /// scripts, then runs the commands of the script file or of standard input, one a line.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 2)
            {
                Console.Error.WriteLine("usage: EditorHost <project-folder> [script]");
                return 2;
            }
            // The script path is taken before the working directory changes.
            string scriptPath = args.Length == 2 ? Path.GetFullPath(args[1]) : null;
            if (scriptPath != null && !File.Exists(scriptPath))
            {
                Console.Error.WriteLine("no such script: " + scriptPath);
                return 2;
            }
            Directory.CreateDirectory(args[0]);
            Directory.SetCurrentDirectory(args[0]);

            // Loads the project's assembly before anything, so that its menu items and reload
            // callbacks are found among the loaded assemblies.
            Assembly project = typeof(LANNETEC.Settings).Assembly;

            UnityStandIn.Host.ScriptReload = ScriptReloader.Reload;
            Run(ScriptReloader.Reload);

            TextReader input = scriptPath != null ? new StreamReader(scriptPath) : Console.In;
            using (input)
            {
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    string command = line.Trim();
                    if (command.Length == 0 || command.StartsWith("#", StringComparison.Ordinal))
                    {
                        continue;
                    }
                    UnityStandIn.Output.Line("> " + command);
                    if (Commands.IsQuit(command))
                    {
                        break;
                    }
                    Run(() => Commands.Execute(command));
                }
            }
            return 0;
        }

        /// <summary>Runs one step; an error is printed and the host goes on.</summary>
        private static void Run(Action step)
        {
            try
            {
                step();
            }
            catch (Exception e)
            {
                UnityStandIn.Output.Line("error: " + MessageOf(e));
            }
        }

        /// <summary>The message of the exception that the reflection call wrapped.</summary>
        internal static string MessageOf(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            return e.Message;
        }
    }
}
