using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using LANNETEC.Engine;
using UnityEditor;
using UnityEngine;
using UnityStandIn;
using Xunit;

// The project keeps static state (settings, managers, open windows, assets) that nothing resets.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LANNETEC.Tests
{
    /// <summary>
    /// The one project folder of the run, made the working directory before any project code runs.
    /// </summary>
    internal static class Project
    {
        public const string BoolType = "LANNETEC.Engine.PropertyBool";

        public static readonly string Folder;

        static Project()
        {
            Folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "lannetec-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Directory.SetCurrentDirectory(Folder);
            // The host finds menu items and MonoBehaviours among the loaded assemblies only.
            _ = typeof(Settings).Assembly;
            AppDomain.CurrentDomain.ProcessExit += (sender, args) => DeleteFolder();
        }

        private static void DeleteFolder()
        {
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        /// <summary>Closes every open window, so that no window of another test leaks in.</summary>
        public static void CloseWindows()
        {
            foreach (EditorWindow window in Host.Windows.ToList())
            {
                window.Close();
            }
        }

        /// <summary>What the action printed: dialog, log and error lines.</summary>
        public static string Printed(Action action)
        {
            TextWriter old = Console.Out;
            StringWriter writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(old);
            }
            return writer.ToString();
        }

        /// <summary>The focused window's lines of the last frame without their numbers: kind "text" state.</summary>
        public static List<string> Lines()
        {
            return Host.Screen.Select(l => Regex.Replace(l, "^#[0-9]+ ", "")).ToList();
        }

        public static string Focused()
        {
            return Host.WindowTitles().Single(t => t.StartsWith("* ")).Substring(2);
        }

        /// <summary>The number of the first line of that kind whose text, without indentation, is that text.</summary>
        public static string Find(string kind, string text)
        {
            foreach (string line in Host.Screen)
            {
                Match m = Regex.Match(line, "^#([0-9]+) " + kind + " \"(.*)\"");
                if (m.Success && m.Groups[2].Value.Trim() == text)
                {
                    return m.Groups[1].Value;
                }
            }
            throw new InvalidOperationException("No " + kind + " \"" + text + "\" on the screen:\n" + string.Join("\n", Host.Screen));
        }

        /// <summary>A Boolean attribute as the editor makes one: its settings, no values yet.</summary>
        public static PropertyBool Bool(string name, string machineName, bool defaultValue = false, int valueCount = 1)
        {
            PropertyBool p = new PropertyBool();
            p.Name = name;
            p.MachineName = machineName;
            p.DefaultValue = defaultValue;
            p.ValueCount = valueCount;
            p.Unpack(new string[0]);
            return p;
        }

        public static PropertyRecord Record(PropertyBase property, string type = BoolType)
        {
            PropertyRecord record = ScriptableObject.CreateInstance<PropertyRecord>();
            record.PropertyType = type;
            record.PropertySerialized = property.ToSerialized(BoolType);
            return record;
        }

        public static PropertyBool Read(PropertyRecord record)
        {
            return (PropertyBool)PropertyBase.FromSerialized(record.PropertyType, record.PropertySerialized);
        }
    }

    /// <summary>Every test class derives from this, so the project folder is current first.</summary>
    public abstract class ProjectTest
    {
        protected ProjectTest()
        {
            // Reading the folder runs Project's static constructor first.
            _ = Project.Folder;
        }
    }
}
