using System;

using UnityEngine;
using UnityEditor;

using LANNETEC.Engine;

namespace LANNETEC.Game {
    /// <summary>
    /// testovaci trida pro ladeni editoru
    /// </summary>
    public abstract class ZZZ : ghjghjghj {

        /// <summary>aa: aa</summary>        
        [NonSerialized]
        [Space(10)]
        [Header("Basic Attributes")]
        [Tooltip("aa: aa")] public string aa = "";

        /// <summary>aaaa: aaaa</summary>        
        [NonSerialized]
        [Tooltip("aaaa: aaaa")] public string aaaa = "";
    }
}
