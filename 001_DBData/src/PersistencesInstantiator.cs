/*
 * On Awake, instantiates each of the three prefabs unless an active object with the matching
 * component already exists, so reloading this scene creates no duplicates.
 */
using UnityEngine;

public class PersistencesInstantiator : MonoBehaviour {
    public GameObject saveAndLoad;
    public GameObject soundManager;
    public GameObject application;

    // Use this for initialization
    void Awake() {
		CreateObject<SaveAndLoadPreferences>(saveAndLoad);
		CreateObject<SoundManager>(soundManager);
		CreateObject<MVCApplication>(application);
    }

	private void CreateObject<T>(GameObject gameObjectToInstantiate) where T : Component {
		if (FindObjectOfType<T>() == null) {
			Instantiate(gameObjectToInstantiate);
		}
	}
}
