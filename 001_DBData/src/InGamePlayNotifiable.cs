/*
 * Abstract base for scene elements that, once enabled, wait frame by frame until the MVC
 * application reference exists. Each then registers itself in the controller's scene list, replays
 * any start notifications already raised, and subscribes to the start event. Disabling undoes both
 * the subscription and the registration. Subclasses implement MVCStart and the notification
 * handler.
 */
using System ;
using System.Collections ;
using UnityEngine;

using Spine.Unity;
using TMPro;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class InGamePlayNotifiable : MVCElement
{
	
	void OnEnable(){
		StartCoroutine( WaitForMVCApplication() );
	}

	IEnumerator WaitForMVCApplication()
	{
		while( app == null )
		{
			yield return new WaitForEndOfFrame();
		}

		app.controller.sceneControllers.Add( this );

		// Replays phases that were already reached, so an element enabled late still receives
		// them.
		if( app.Start1 )
		    OnInGamePlayNotification( "start.one", ( UnityEngine.Object )this );

		if( app.Start2 )
			OnInGamePlayNotification( "start.two", ( UnityEngine.Object )this );

		if( app.StartCompleted)
			MVCStart();
		
		app.mvcStart += new MVCApplication.MVCStart(MVCStart);


	}

	void OnDisable(){
		if( app != null )
		{
			app.mvcStart -= new MVCApplication.MVCStart( MVCStart ); 

			if( app.controller != null && app.controller.sceneControllers != null )
				app.controller.sceneControllers.Remove( this );
		}
	}

	public abstract void MVCStart();

	public abstract void OnInGamePlayNotification(string action, UnityEngine.Object target, params object[] data);
}
