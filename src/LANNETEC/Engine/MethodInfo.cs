/*
 * An attribute allowed only on methods that stores one description string; Description reads and
 * writes a private field hidden from debugger variable views, so the text is seen there only
 * through the property.
 */
using System;
using System.Diagnostics;

namespace LANNETEC.Engine
{
    /// <summary>
    /// LANNETEC.Engine.MethodInfo
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class MethodInfo : Attribute
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _displayValue;

        /// <summary>
        /// LANNETEC.Engine.MethodInfo
        /// </summary>
        public MethodInfo() { }

        /// <summary>
        /// LANNETEC.Engine.MethodInfo.Description
        /// </summary>
        public string Description
        {
            get
            {
                // Yields null until Description is assigned, since the field has no initializer.
                return _displayValue;
            }
            set
            {
                _displayValue = value;
            }
        }
    }
}
