/*
 * Fills a popup with a localized title and two caller-supplied body texts, then activates it. The
 * button runs the caller's close callback and then deactivates the popup.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DownloadPopup : MonoBehaviour
{
	public TextMeshProUGUI txTitle;
	public TextMeshProUGUI txUpperBody;
	public TextMeshProUGUI txLowerBody;
	public TextMeshProUGUI txConfirmation;
	public Button btConfirmation;

	public void ShowDownloadPopup(String upperText, String lowerText, Action onClose)
	{
		txTitle.text = Localization.Instance.GetText("network_downloadTitle");
		txUpperBody.text = upperText;
		txLowerBody.text = lowerText;
		
		// Cleared first so that reopening the popup never stacks callbacks from earlier calls.
		btConfirmation.onClick.RemoveAllListeners();
		btConfirmation.onClick.AddListener(() =>
		{
			onClose();
			gameObject.Deactivate();
		});
		
		gameObject.Activate();
	}
}
