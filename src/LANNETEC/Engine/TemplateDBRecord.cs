/*
 * Holds one serializable pair: a template's machine name and the name of its parent class, both
 * set by the constructor.
 */
using System;

using UnityEngine;

namespace LANNETEC.Engine {
    [Serializable]
    public class TemplateDBRecord {
        [SerializeField]
        public string machineName;
        [SerializeField]
        public string parentClass;

        public TemplateDBRecord(string machineName, string parentClass) {
            this.machineName = machineName;
            this.parentClass = parentClass;
        }
    }
}
