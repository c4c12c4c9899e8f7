/*
 * A MonoBehaviour holding a Canvas reference whose Start and Update do nothing.
 */
using TMPro;
using UnityEngine;

public class FontSizer : MonoBehaviour
{
    public Canvas canvas;
    void Start ()
    {
    }
    void Update()
    {
        
    }
}
