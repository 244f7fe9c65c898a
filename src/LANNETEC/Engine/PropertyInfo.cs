using System;

namespace LANNETEC.Engine
{
    /// <summary>
    /// LANNETEC.Engine.PropertyInfo - Names a property type: the readable name shown in the editors,
    /// the machine name that keys it, and its description.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PropertyInfo : Attribute
    {
        public string Name { get; set; }

        public string MachineName { get; set; }

        public string Description { get; set; }
    }
}
