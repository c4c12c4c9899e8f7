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

        // The movie has ended: the Loading scene may activate now, and isDone follows.
        async.allowSceneActivation = true;
        while (!async.isDone)
        {
            yield return null;
        }
        SceneManager.UnloadSceneAsync("Splash");
	}
}
