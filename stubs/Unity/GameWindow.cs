// Part of the stand-in for Unity (not Unity): the "Game" window that UnityStandIn.Host.Play
// opens; its OnGUI sends OnGUI to every MonoBehaviour of the scene, as the game view does.
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace UnityStandIn
{
    internal sealed class GameWindow : EditorWindow
    {
        private void OnGUI()
        {
            foreach (GameObject go in Scene.Objects.ToList())
            {
                foreach (Component component in Scene.ComponentsOf(go).ToList())
                {
                    if (component is MonoBehaviour && component != null)
                    {
                        Messages.Send(component, "OnGUI");
                    }
                }
            }
        }
    }
}
