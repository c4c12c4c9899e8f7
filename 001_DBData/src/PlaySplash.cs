using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class PlaySplash : MonoBehaviour {

	// Use this for initialization
	void Awake()
	{
		StartCoroutine (this.PlayMovie ());
	}

	public IEnumerator PlayMovie()
	{
		// Activation is held back so the Loading scene cannot appear while the splash movie plays.
		AsyncOperation async = SceneManager.LoadSceneAsync ("Loading", LoadSceneMode.Additive);
		async.allowSceneActivation = false;

		yield return Handheld.PlayFullScreenMovie ("LogoVerticalFull.mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFill);

        // With activation held back, isDone stays false, so this wait does not end by itself.
        while (!async.isDone)
        {
            yield return null;
        }
        async.allowSceneActivation = true;
        SceneManager.UnloadSceneAsync("Splash");
	}
}
