/*
 * Empty abstract MonoBehaviour base that testovaci_trida and ghjghjghj both extend.
 */
using UnityEngine;

using LANNETEC.Engine;

namespace LANNETEC.Game {
    public abstract class class2 : MonoBehaviour {
        
    }
}
