/*
 * Turns two groups of map HUD objects on and off: the world-map panel together with its workers
 * button, and the map canvas's upper part, bottom part and variable button. The methods keep no
 * state and only change whether these objects are active.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MapHUDHandler : MonoBehaviour {
    public GameObject worldMapPanel;
    public GameObject goToWorkersButton;
    public GameObject mapCanvasbottomPart;
    public GameObject mapCanvasUpperPart;
    public GameObject mapCanvasVariableButton;
    
    public void ShowMapHUD()
    {
        worldMapPanel.Activate();
        goToWorkersButton.Activate();
    }

    public void HideMapHUD()
    {
        worldMapPanel.Deactivate();
        goToWorkersButton.Deactivate();
    }

    public void HideHUDSOnComplete()
    {
        mapCanvasbottomPart.Deactivate();
        mapCanvasUpperPart.Deactivate();
        mapCanvasVariableButton.Deactivate();
    }

    public void ShowHUDSOnComplete()
    {
        mapCanvasbottomPart.Activate();
        mapCanvasUpperPart.Activate();
        mapCanvasVariableButton.Activate();
    }
}
