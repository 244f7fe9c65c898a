using UnityEngine;


public class Quick : MonoBehaviour

{

    // Use this for initialization

    void Start()

    {



    }



    // Update is called once per frame

    void Update()

    {



    }



    /// <summary>
    /// Immediate-mode GUI: the button's click result is ignored, so pressing it has no effect.
    /// </summary>
    void OnGUI()

    {

        GUI.Label(new Rect(25, 20, 100, 100), "Gold: 10");

        GUI.Button(new Rect(20, 60, 100, 30), "Upgrade (20)");

    }
}
