using System;

using UnityEngine;

namespace LANNETEC.Engine
{
    /// <summary>
    /// Contains a generic serialized property
    /// </summary>
    [Serializable]
    public class PropertyRecord : ScriptableObject
    {
        /// <summary>
        /// The Serialized value of the specific actual property instance
        /// </summary>
        [SerializeField]
        public string PropertySerialized = null;
        /// <summary>
        /// Type name used to pick the PropertyBase subtype when deserializing PropertySerialized.
        /// </summary>
        [SerializeField]
        public string PropertyType = "";
        [SerializeField]
        public string ClassMachineName = "";
        [SerializeField]
        public string PropertyMachineName = "";
    }
}
