/*
 * Base class for scene objects. Awake registers the scene in application.loadedScenes under
 * currentScene and hides it, and StartScene shows it, makes it current, finds the HUDManager and
 * activates and orders its controller. OnDestroy removes the registration only when the entry
 * still points to this instance.
 */
using UnityEngine;

public class MVCScene : MonoBehaviour {

    public Scenes currentScene;
    public MVCApplication application;
    public InGameObjectReferences inGameObjectReferences;
    public MVCModel model;
    public MVCView view;
    public MVCController controller;
    public HUDManager hudManager;

    void Awake() {

        application = MVCApplication.instance;
        application.loadedScenes[currentScene] = this;

        gameObject.Deactivate();
    }

    public virtual void StartScene() {
        gameObject.Activate();

        application.curScene = this;
        hudManager = FindObjectOfType<HUDManager>();
        if ( controller != null ) {
            controller.gameObject.SetActive(true);
            controller.OrderControllers();
        }

    }

    public void Notify(string action, Object target = null, params object[] data) {

        controller.OnNotification(action, target, data);

    }

    void OnDestroy() {
        if ( application.loadedScenes[currentScene] == this ) {
            application.loadedScenes.Remove(currentScene);
        }
    }
}
