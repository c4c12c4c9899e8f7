/*
 * Gives every component shared access to the application instance and its current scene.
 */
using UnityEngine;

public class MVCElement : MonoBehaviour
{
    public MVCApplication app
    {
        get { return MVCApplication.instance; }
    }

    public MVCScene scene
    {
        get { return MVCApplication.instance.curScene; }
    }
}
