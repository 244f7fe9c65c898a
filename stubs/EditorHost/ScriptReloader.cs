// The stand-in host that plays the Unity editor's part (not Unity): compiles and loads the project's scripts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Emit;
using Microsoft.CodeAnalysis.Text;

namespace EditorHost
{
    /// <summary>
    /// The editor's script reload: compiles every .cs under Assets/ of the working directory,
    /// loads the result and runs the [DidReloadScripts] methods.
    /// </summary>
    public static class ScriptReloader
    {
        private const string AssetsFolder = "Assets";

        // The loaded script assemblies, newest first.
        private static readonly List<Assembly> loaded = new List<Assembly>();
        private static List<MetadataReference> references;
        private static bool resolverInstalled;
        private static int compileCount;

        /// <summary>The script assemblies loaded so far, newest first.</summary>
        public static IReadOnlyList<Assembly> Loaded
        {
            get { return loaded; }
        }

        public static void Reload()
        {
            InstallResolver();
            bool compiled = Compile();
            UnityStandIn.Scripts.Snapshot();
            // As in Unity, a failed compile reloads nothing, so no reload callback runs.
            if (compiled)
            {
                RunDidReloadScripts();
            }
        }

        /// <summary>
        /// Compiles the scripts and loads them; false when the compile had errors (they are
        /// printed and nothing new is loaded).
        /// </summary>
        private static bool Compile()
        {
            if (!Directory.Exists(AssetsFolder))
            {
                return true;
            }
            List<string> files = Directory.EnumerateFiles(AssetsFolder, "*.cs", SearchOption.AllDirectories)
                .Select(f => f.Replace('\\', '/'))
                .OrderBy(f => f, StringComparer.Ordinal)
                .ToList();
            if (files.Count == 0)
            {
                return true;
            }

            CSharpParseOptions parseOptions = new CSharpParseOptions(LanguageVersion.Latest);
            List<SyntaxTree> trees = new List<SyntaxTree>();
            foreach (string file in files)
            {
                // The tree's path is what the error lines show: relative, forward slashes.
                SourceText text = SourceText.From(File.ReadAllText(file), System.Text.Encoding.UTF8);
                trees.Add(CSharpSyntaxTree.ParseText(text, parseOptions, file));
            }

            compileCount++;
            CSharpCompilation compilation = CSharpCompilation.Create(
                "Assembly-CSharp-" + compileCount.ToString(CultureInfo.InvariantCulture),
                trees,
                References(),
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary,
                    nullableContextOptions: NullableContextOptions.Disable,
                    allowUnsafe: true));

            using (MemoryStream image = new MemoryStream())
            {
                EmitResult result = compilation.Emit(image);
                // Only errors are printed: the scripts may declare types that the project's
                // assembly has too, which is warning CS0436.
                List<Diagnostic> errors = result.Diagnostics
                    .Where(d => d.Severity == DiagnosticSeverity.Error)
                    .ToList();
                foreach (Diagnostic error in errors)
                {
                    UnityStandIn.Output.Line(Format(error));
                }
                if (!result.Success || errors.Count > 0)
                {
                    return false;
                }
                loaded.Insert(0, Assembly.Load(image.ToArray()));
            }
            return true;
        }

        /// <summary>An error line as Unity's console writes it: <c>Assets/x.cs(3,5): error CS0103: ...</c>.</summary>
        private static string Format(Diagnostic d)
        {
            string message = "error " + d.Id + ": " + d.GetMessage(CultureInfo.InvariantCulture);
            if (!d.Location.IsInSource)
            {
                return message;
            }
            FileLinePositionSpan span = d.Location.GetLineSpan();
            return span.Path + "(" + (span.StartLinePosition.Line + 1).ToString(CultureInfo.InvariantCulture)
                + "," + (span.StartLinePosition.Character + 1).ToString(CultureInfo.InvariantCulture) + "): " + message;
        }

        /// <summary>The runtime's managed assemblies, the stand-in and the project's assembly.</summary>
        private static List<MetadataReference> References()
        {
            if (references != null)
            {
                return references;
            }
            references = new List<MetadataReference>();
            string runtimeDir = Path.GetDirectoryName(typeof(object).Assembly.Location);
            foreach (string dll in Directory.GetFiles(runtimeDir, "*.dll").OrderBy(f => f, StringComparer.Ordinal))
            {
                if (IsManaged(dll))
                {
                    references.Add(MetadataReference.CreateFromFile(dll));
                }
            }
            references.Add(MetadataReference.CreateFromFile(typeof(UnityStandIn.Host).Assembly.Location));
            references.Add(MetadataReference.CreateFromFile(typeof(LANNETEC.Settings).Assembly.Location));
            return references;
        }

        private static bool IsManaged(string path)
        {
            try
            {
                AssemblyName.GetAssemblyName(path);
                return true;
            }
            catch (BadImageFormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Answers Type.GetType for names the project's assembly lacks from the loaded scripts,
        /// newest first.
        /// </summary>
        private static void InstallResolver()
        {
            if (resolverInstalled)
            {
                return;
            }
            resolverInstalled = true;
            AppDomain.CurrentDomain.TypeResolve += (sender, args) =>
            {
                foreach (Assembly assembly in loaded)
                {
                    if (assembly.GetType(args.Name, false) != null)
                    {
                        return assembly;
                    }
                }
                return null;
            };
        }

        /// <summary>
        /// Invokes every static [DidReloadScripts] method, public or not, of every loaded
        /// assembly; of the script assemblies only the newest counts, the older ones are replaced.
        /// </summary>
        private static void RunDidReloadScripts()
        {
            Type attribute = typeof(UnityEditor.Callbacks.DidReloadScripts);
            string unityName = attribute.Assembly.GetName().Name;
            List<MethodInfo> methods = new List<MethodInfo>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (loaded.IndexOf(assembly) > 0)
                {
                    continue;
                }
                // The attribute lives in the stand-in, so only it and assemblies that reference it can use it.
                if (assembly != attribute.Assembly
                    && !assembly.GetReferencedAssemblies().Any(a => a.Name == unityName))
                {
                    continue;
                }
                foreach (Type type in TypesOf(assembly))
                {
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public
                        | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (method.IsDefined(attribute, false))
                        {
                            methods.Add(method);
                        }
                    }
                }
            }
            foreach (MethodInfo method in methods)
            {
                try
                {
                    method.Invoke(null, null);
                }
                catch (Exception e)
                {
                    UnityStandIn.Output.Line("error: " + Program.MessageOf(e));
                }
            }
        }

        private static IEnumerable<Type> TypesOf(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
