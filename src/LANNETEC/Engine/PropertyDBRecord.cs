using System;
using System.Collections.Generic;

using UnityEngine;

namespace LANNETEC.Engine {
    /// <summary>
    /// Record pairing a property's machine name with the machine name of the class that holds it.
    /// </summary>
    [Serializable]
    public class PropertyDBRecord {
        [SerializeField]
        public string machineClassName;
        [SerializeField]
        public string machinePropertyName;

        public PropertyDBRecord(string machineClassName, string machinePropertyName) {
            this.machineClassName = machineClassName;
            this.machinePropertyName = machinePropertyName;
        }
    }

    [Serializable]
    public class PropertiesDB : ScriptableObject {
        [SerializeField]
        public List<PropertyDBRecord> database;
    }
}
