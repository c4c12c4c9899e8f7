/*
 * Shows or hides a popup while telling FlowManager about its screen, and calls the callback given
 * to Show each time Close runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SimplePopup : MonoBehaviour
{
	[SerializeField] private FlowManager.screen currentScreen;
	private Action m_onClose;

	public void Show (Action onClose)
	{
		FlowManager.SetScreen(currentScreen);
		this.gameObject.SetActive (true);
		m_onClose = onClose;
	}
	
	public void Close()
	{
		FlowManager.BackPreviousScreen();
		this.gameObject.SetActive (false);
		if (m_onClose != null)
			m_onClose ();
	}

}
