/*
 * Turns this object's GraphicRaycaster off while InteractionManager reports touches blocked, and
 * back on when they are unblocked.
 */
using UnityEngine;
using UnityEngine.UI;


public class GraphicRayCasterIM : MonoBehaviour
{
    GraphicRaycaster m_raycaster;
    /// <summary>
    /// The raycaster is looked up lazily, once, and then cached.
    /// </summary>
    GraphicRaycaster Raycaster 
    {
        get
        {
            if (m_raycaster == null)
            {
                m_raycaster = GetComponent<GraphicRaycaster>();   
            }
            return m_raycaster;
        }
    }

	/// <summary>
	/// Subscribing only while enabled means a disabled object does not react to block events.
	/// </summary>
	private void OnEnable()
	{
		InteractionManager.OnTouchBlockEvent += OnTouchBlock;
	}
	private void OnDisable()
	{
		InteractionManager.OnTouchBlockEvent -= OnTouchBlock;
	}

	void OnTouchBlock(bool blocked)
	{
        Raycaster.enabled = !blocked;
	}
}
