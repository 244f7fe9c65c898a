// The stand-in host that plays the Unity editor's part (not Unity): the commands, each a call of the stand-in's hooks.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityStandIn;

namespace EditorHost
{
    /// <summary>
    /// One command line: a word, then its arguments. A target is a number, a quoted text (one
    /// token, quotes kept so the stand-in reads it as a text), a plain word or kind:rank.
    /// </summary>
    public static class Commands
    {
        public static bool IsQuit(string command)
        {
            return Split(command, out string rest) == "quit" && rest.Length == 0;
        }

        public static void Execute(string command)
        {
            string verb = Split(command, out string rest);
            string target;
            switch (verb)
            {
                case "menu":
                    Host.RunMenu(Required(rest, "a menu path"));
                    break;
                case "windows":
                    List<string> titles = Host.WindowTitles();
                    Print(titles.Count > 0 ? titles : new List<string> { "(no open windows)" });
                    break;
                case "focus":
                    Host.Focus(Unquote(Required(rest, "a window title")));
                    break;
                case "show":
                    Print(Host.Show());
                    break;
                case "click":
                    Host.Click(Required(rest, "a target"));
                    break;
                case "double-click":
                    Host.DoubleClick(Required(rest, "a target"));
                    break;
                case "type":
                    target = Target(rest, out rest);
                    Host.Type(target, rest);
                    break;
                case "select":
                    target = Target(rest, out rest);
                    Host.Select(target, Unquote(Required(rest, "an option")));
                    break;
                case "drag":
                    target = Target(rest, out rest);
                    string dx = Split(rest, out rest);
                    string dy = Split(rest, out rest);
                    if (rest.Length > 0)
                    {
                        throw new ArgumentException("drag takes a target and two numbers");
                    }
                    Host.Drag(target, Number(dx), Number(dy));
                    break;
                case "answer":
                    if (rest != "yes" && rest != "no")
                    {
                        throw new ArgumentException("answer takes yes or no");
                    }
                    Host.Answer(rest == "yes");
                    break;
                case "play":
                    Host.Play(Required(rest, "a type name"));
                    break;
                case "scene":
                    Print(Scene.Lines());
                    break;
                default:
                    throw new ArgumentException("unknown command: " + verb);
            }
        }

        private static void Print(IEnumerable<string> lines)
        {
            foreach (string line in lines)
            {
                Output.Line(line);
            }
        }

        /// <summary>The first word of the text; the rest, without its leading blanks, goes to <paramref name="rest"/>.</summary>
        private static string Split(string text, out string rest)
        {
            text = text.TrimStart();
            int end = 0;
            while (end < text.Length && !char.IsWhiteSpace(text[end]))
            {
                end++;
            }
            rest = text.Substring(end).TrimStart();
            return text.Substring(0, end);
        }

        /// <summary>The target at the start of the text: a quoted text (with its quotes) or one word.</summary>
        private static string Target(string text, out string rest)
        {
            text = text.TrimStart();
            if (text.StartsWith("\"", StringComparison.Ordinal))
            {
                int close = text.IndexOf('"', 1);
                if (close < 0)
                {
                    throw new ArgumentException("missing closing quote in " + text);
                }
                rest = text.Substring(close + 1).TrimStart();
                return text.Substring(0, close + 1);
            }
            string word = Split(text, out rest);
            return Required(word, "a target");
        }

        private static string Unquote(string text)
        {
            if (text.Length >= 2 && text.StartsWith("\"", StringComparison.Ordinal) && text.EndsWith("\"", StringComparison.Ordinal))
            {
                return text.Substring(1, text.Length - 2);
            }
            return text;
        }

        private static string Required(string text, string what)
        {
            if (text.Length == 0)
            {
                throw new ArgumentException("missing " + what);
            }
            return text;
        }

        private static float Number(string text)
        {
            if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
            {
                throw new ArgumentException("not a number: '" + text + "'");
            }
            return value;
        }
    }
}
