/*
 * Empty abstract step between class2 and ZZZ, adding no members.
 */
using UnityEngine;

using LANNETEC.Engine;

namespace LANNETEC.Game {
    public abstract class ghjghjghj : class2 {
        
    }
}
