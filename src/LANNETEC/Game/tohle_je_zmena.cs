/*
 * Empty abstract MonoBehaviour with no members, outside the class2 hierarchy.
 */
using UnityEngine;

using LANNETEC.Engine;

namespace LANNETEC.Game {
    public abstract class tohle_je_zmena : MonoBehaviour {
        
    }
}
