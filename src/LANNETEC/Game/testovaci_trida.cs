using System;

using UnityEngine;
using UnityEditor;

using LANNETEC.Engine;

namespace LANNETEC.Game {
    /// <summary>
    /// testovaci trida pro ladeni editoru
    /// </summary>
    public abstract class testovaci_trida : class2 {

        /// <summary>
        /// c: c
        /// </summary>        
        [NonSerialized]
        [Tooltip("c: c")] public const string c = "";

        /// <summary>Maxium Life Points: Maximum life points of a unit.</summary>        
        [NonSerialized]
        [Range(0, 10000)]
        [Tooltip("Maxium Life Points: Maximum life points of a unit.")] public const int max_life = 100;

        /// <summary>aaxy: aa</summary>        
        [NonSerialized]
        [Space(10)]
        [Header("Basic Attributes")]
        [Tooltip("aaxy: aa")] public string aay = "";

        /// <summary>ggg: ggg</summary>        
        [NonSerialized]
        [Space(10)]
        [Header("Test Attributes")]
        [Tooltip("ggg: ggg")] public string ggg = "";

        /// <summary>zzzz: zzzz</summary>        
        [NonSerialized]
        [Tooltip("zzzz: zzzz")] public string zzzz = "";

        /// <summary>Life Points: Current life points of a unit</summary>        
        [NonSerialized]
        [Space(10)]
        [Header("Unit Attributes")]
        [Range(0, 10000)]
        [Tooltip("Life Points: Current life points of a unit")] public int life = 0;        

        /// <summary>
        /// Description is in Czech and is read through the MethodInfo attribute.
        /// </summary>
        [MethodInfo(Description = "Zrani jednotku, jejiz zivoty klesnou.")]
        public int injure(int damage)
        {            
            // No lower bound is applied, so damage greater than life drives it negative, and
            // negative damage raises it past the Range limit. The Range attribute only constrains
            // inspector input, not this assignment. Subclasses hide life with new, so this changes
            // only the base field.
            life -= damage;

            // Returns the updated value, e.g. life 100, damage 30 gives 70.
            return (life);
        }
    }
}
