/*
 * Base for HUD parts that toggle: MoveObject hides with EaseInSine when isEnabled is true and
 * shows with EaseOutSine otherwise. The base ShowHUDAndButton does nothing, and MoveObject never
 * changes isEnabled itself.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class NavigableHUD : MVCElement {
    public GameObject gameObjectReference;
    public GameObject objectButton;
    public RectTransform objectRect;
    public RectTransform buttonRect;

    public bool isEnabled = true;

    public virtual void MoveObject(){
        if (isEnabled)
            ShowHUDAndButton(false, "EaseInSine");
        else
            ShowHUDAndButton(true, "EaseOutSine");
    }

    public virtual void ShowHUDAndButton(bool canShow, string easeType)
    {

    }

    void ScaleRoulette(Vector3 target)
    {

    }
}
