using UnityEngine;

/// <summary>
/// One island page of the idle workers scroll. IdleScrollManager marks locked pages and scales the
/// page through idleIslandRect; the workers HUD reads the flags and puts the workers panel at
/// workersAnchor.
/// </summary>
public class IdleIsland : MonoBehaviour
{
    public bool isLocked;
    public bool isComingSoon;
    public bool isCurrentIsland;
    public RectTransform idleIslandRect;
    public Transform workersAnchor;
}
