/*
 * Runs start-up loading as a chain: it loads the remote config, then the server JSON, then the
 * asset version, then the main scene, and moves the loading overlay percentage forward along the
 * way. Each step runs inside the previous step's callback, so the order is fixed, and a step that
 * never calls back stalls everything after it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Loading : MonoBehaviour {

	public static void StartLoading(){
		int percentageStep = 5;

		MVCApplication.instance.scenesManager.loadingOverlay.SetLoadingPercentage(percentageStep);

		RemoteConfigPlugin.Instance.LoadRemoteConfig(()=>{

			MetaDB.GetJson(

				(sJson)=>{

					MVCApplication application = MVCApplication.instance;

					application.serverJsonManager = new JSONManager(sJson);

					AssetsManager.instance.GetVersion(()=>{

						PlayerPrefs.SetString("ProjectVersion",AssetsManager.instance.versionRef);

						percentageStep = 55;

						MVCApplication.instance.scenesManager.loadingOverlay.SetLoadingPercentage(percentageStep);

						percentageStep = 60;

						MVCApplication.instance.scenesManager.loadingOverlay.SetLoadingPercentage(percentageStep);

						// Load Main scene
						application.scenesManager.LoadScene(Scenes.MainScene, true,
										()=>{
											(application.loadedScenes[Scenes.MainScene] as MVCMainScene).StartScene();
										},
										(perc)=>{
											percentageStep = 65;
											int to = 85;
											// Maps scene progress perc from 0–1 onto 65–85; for
											// example, perc 0.5 gives 65 + 0.5 × 20 = 75.
											MVCApplication.instance.scenesManager.loadingOverlay.SetLoadingPercentage((int)( percentageStep +  (perc*(to-percentageStep)) ));
										}
									);

					});

				},null

			);

		});

	}
}
