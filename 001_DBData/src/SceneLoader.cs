using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene loader.
/// </summary>
public class SceneLoader : MVCElement {
	
	/// <summary>
	/// Scene to load; both a button click and SceneLoadCommand start the same delayed load.
	/// </summary>
	public Scenes sceneToLoad;
    
    public float loadDelay;
    
    private Button button;
    private bool hasPressed;
    
    /// <summary>
    /// Method called by the UI event (ButtonClick)
    /// </summary>
    public void SceneLoadCommand()
    {
        // hasPressed is only set here, not by the button listener.
        this.LoadScene(this.loadDelay);
        this.hasPressed = true;
    }
      
	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
        this.button = GetComponent<Button>();
		this.AddListenerToButton();
	}

	/// <summary>
	/// Subscribe the delegate method on the button click.
	/// </summary>
	private void AddListenerToButton()
	{
        // With no Button on this object, only a warning is logged, and SceneLoadCommand is the
        // only way to start a load.
        if (this.button != null)
            this.button.onClick.AddListener(() => { this.LoadScene(this.loadDelay); });
        else
            Debug.LogWarning("SceneLoader script failure!\nButton not found in component: " + this.gameObject.name);
	}

	/// <summary>
	/// Loads the scene.
	/// </summary>
	public void LoadScene(float delay)
	{
        // Invoke finds the method by name, so renaming DelayedLoadScene means changing this string
        // too.
        this.Invoke("DelayedLoadScene", delay);
	}

	/// <summary>
	/// Delayeds the load scene.
	/// </summary>
	private void DelayedLoadScene()
	{
		app.scenesManager.LoadScene(this.sceneToLoad, true);
	}
}
