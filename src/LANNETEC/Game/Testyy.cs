using System;

using UnityEngine;
using UnityEditor;

using LANNETEC.Engine;

namespace LANNETEC.Game {
    /// <summary>
    /// testovaci trida pro ladeni editoru
    /// </summary>
    public class testyy : testovaci_trida {

        /// <summary>
        /// c: c
        /// </summary>        
        [SerializeField]
        [Tooltip("c: c")] public new const string c = "";

        /// <summary>Maxium Life Points: Maximum life points of a unit.</summary>        
        [SerializeField]
        [Range(0, 10000)]
        [Tooltip("Maxium Life Points: Maximum life points of a unit.")] public new const int max_life = 50;

        /// <summary>aaxy: aa</summary>        
        [Space(10)]
        [Header("Basic Attributes")]        
        [SerializeField]
        [Tooltip("aaxy: aa")] public new string aay = "1,2,3...";

        /// <summary>ggg: ggg</summary>        
        [Space(10)]
        [Header("Test Attributes")]        
        [SerializeField]
        [Tooltip("ggg: ggg")] public new string ggg = "sfsdf";

        /// <summary>zzzz: zzzz</summary>        
        [SerializeField]
        [Tooltip("zzzz: zzzz")] public new string zzzz = "adadasd";

        /// <summary>Life Points: Current life points of a unit</summary>        
        [Space(10)]
        [Header("Unit Attributes")]        
        [SerializeField]
        [Range(0, 10000)]
        [Tooltip("Life Points: Current life points of a unit")] public new int life = 0;        
    }
}
