// Stand-in for Unity's EditorUtility.DisplayDialog (not Unity): prints the dialog through
// UnityStandIn.Output and returns the answer the host queued (UnityStandIn.Host.Answer), the OK
// button when none is queued.
using UnityStandIn;

namespace UnityEditor
{
    public static partial class EditorUtility
    {
        /// <summary>
        /// Prints `dialog: title | message -> answer`. A dialog without a cancel button always
        /// answers OK.
        /// </summary>
        public static bool DisplayDialog(string title, string message, string ok, string cancel = "")
        {
            bool yes = Host.NextAnswer() || string.IsNullOrEmpty(cancel);
            Output.Line("dialog: " + title + " | " + ScreenLine.Escape(message) + " -> " + (yes ? ok : cancel));
            return yes;
        }
    }
}
