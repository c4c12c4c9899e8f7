/*
 * MonoBehaviour with a static Instance field and an OnTouch event whose handlers receive a
 * GameObject.
 */
using UnityEngine;

public class TouchManager : MonoBehaviour
{
    public static TouchManager Instance;
    public delegate void OnTouch(GameObject gameObject);

    public event OnTouch OnTouchEvent;

    RaycastHit2D hit;
    Vector2 mainTouch;

    void Update()
    {
    }
}
