/*
 * Scrolls a renderer's main texture continuously by lowering its offset each physics step.
 * scrollSpeed moves y and scrollSpeed2 moves x, in UV units per second.
 */
using UnityEngine;

public class textureScroller : MonoBehaviour
{
    public float scrollSpeed = 0.9f;
    public float scrollSpeed2 = 0.9f;
    public Renderer MaterialToScroll;

    private Vector2 currentOffset;
    // Use this for initialization
    void Start()
    {
        // Reading .material gives this renderer its own material instance, so other renderers are
        // unaffected.
        currentOffset = MaterialToScroll.material.GetTextureOffset("_MainTex");
    }

    void FixedUpdate()
    {
        // Inside FixedUpdate, deltaTime is the fixed step: at 0.02 seconds and speed 0.9, the
        // offset drops by 0.018 per step.
        float yScrollValue = Time.deltaTime * scrollSpeed;
        float xScrollValue = Time.deltaTime * scrollSpeed2;

        currentOffset.x -= xScrollValue;
        currentOffset.y -= yScrollValue;

        MaterialToScroll.material.SetTextureOffset("_MainTex", currentOffset);
    }

}
