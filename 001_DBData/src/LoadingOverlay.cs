/*
 * Manages a shared loading layer under one root object: a fullscreen loading screen with an
 * animated percentage bar, a lighter overlay, and a connection-failure panel with one button. Each
 * Show method activates the root together with its own panel. Each dismissal deactivates its panel
 * and calls CheckDisableRoot, which hides the root and destroys the spawned loading prefab only
 * when all three panels are inactive. Bar progress runs in a single coroutine held in
 * progressRoutine, which is stopped before a new one starts.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoadingOverlay : MonoBehaviour
{
	[SerializeField]
	private GameObject m_root;
	[SerializeField]
	private GameObject m_fullscreenLoading;
	[SerializeField]
	private GameObject m_loadingOverlay;
	[SerializeField]
	private GameObject m_connectionFail;
	[SerializeField]
	private GameObject m_downloadPanel;
	[SerializeField]
	private Slider m_loadingBar;
	[SerializeField]
	private TextMeshProUGUI m_connectionFailText;
	[SerializeField]
	private Button m_button;

	public DownloadPopup m_downloadPopup;

	public GameObject m_loadingPrefab;
	public Transform m_loadingParent;
	public Camera loadingCamera;
	public GameObject m_subLoadingText;
	public GameObject m_loadingText;

	/// <summary>
	/// Holds the single running bar animation, so a new percentage or a dismissal can stop it.
	/// </summary>
	private Coroutine progressRoutine;

	private GameObject m_loadingObject;

	public void ShowFullScreenLoading(bool showLoading)
	{
		// The loading prefab is spawned lazily and reused until CheckDisableRoot destroys it.
		if (!m_loadingObject)
			m_loadingObject = GameObject.Instantiate(m_loadingPrefab, m_loadingParent, false);

		if (!showLoading && progressRoutine != null)
			StopCoroutine(progressRoutine);

		m_loadingText.SetActive(showLoading);
		m_loadingBar.gameObject.SetActive(showLoading);

		m_subLoadingText.Deactivate();
		
		m_root.Activate();
		m_fullscreenLoading.Activate();
	}

	public void DismissFullScreenLoading()
	{
		if (progressRoutine != null)
			StopCoroutine(progressRoutine);
		progressRoutine = null;

		m_loadingText.Deactivate();
		m_loadingBar.normalizedValue = 0;
		SetLoadingText("0%");

		// While ShowingError is set, the bar and the fullscreen panel stay up and the root is not
		// released.
		if (GamesparksPlugin.Instance.ShowingError) return;
		m_loadingBar.gameObject.Deactivate();
		m_subLoadingText.gameObject.Deactivate();
		m_fullscreenLoading.Deactivate();
		CheckDisableRoot();
	}

	public void SetLoadingPercentage(int perc)
	{
		m_loadingBar.gameObject.Activate();

		if (progressRoutine != null)
			StopCoroutine(progressRoutine);
		// Maps the percent to the bar's normalized target; for example, 45 becomes 0.45.
		progressRoutine = StartCoroutine(ProgressbarRoutine((float)perc / 100));
	}

	public void SetLoadingText(string txtLoading)
	{
		m_loadingText.Activate();
		m_loadingText.GetComponent<TextMeshProUGUI>().text = txtLoading;
	}

	private System.Collections.IEnumerator ProgressbarRoutine(float perc)
	{
		while(m_loadingBar.normalizedValue != perc)
		{
			float current = m_loadingBar.normalizedValue;
			// Each frame the bar moves by a Time.deltaTime fraction of the remaining gap, so it
			// eases in. For example, going from 0.2 toward 0.45 with a deltaTime of 0.02 gives
			// 0.205.
			float normalizedPerc = Mathf.Lerp(current, perc, Time.deltaTime);
			// If float precision stops the value from moving while time advances, the bar snaps to
			// the target so the loop can end.
			if (normalizedPerc == current && Time.deltaTime > 0)
				normalizedPerc = perc;
			SetLoadingText(((int)(normalizedPerc * 100)) + "%");

			m_loadingBar.normalizedValue = normalizedPerc;
			if (normalizedPerc == perc)
				yield break;
			yield return null;
		}
	}

	public void ShowOverlay()
	{
		m_root.Activate();
		m_loadingOverlay.Activate();
	}
	
	public void DismissOverlay()
	{
		m_loadingOverlay.SetActive(false);
		CheckDisableRoot();
	}
	
	public void ShowConnectionFailDontClose(string text, System.Action onClose)
	{
		DismissOverlay();
		ShowFullScreenLoading(false);
		
		m_connectionFail.Activate();
		m_connectionFailText.text = text;
				
		m_button.onClick.RemoveAllListeners();
		m_button.onClick.AddListener(()=>
		{
			onClose();
		});
	}
	
	public void ShowConnectionFailedPopup(string text, System.Action onClose)
	{
		DismissOverlay();
		ShowFullScreenLoading(false);
		
		m_connectionFail.Activate();
		m_connectionFailText.text = text;
				
		m_button.onClick.RemoveAllListeners();
		m_button.onClick.AddListener(()=>
		{
			DismissFullScreenLoading();
			m_connectionFail.Deactivate();
			onClose();
			CheckDisableRoot();
			
		});
	}

	private void CheckDisableRoot()
	{
		//Check if there is some activated object
		if (!m_fullscreenLoading.activeSelf && !m_loadingOverlay.activeSelf && !m_connectionFail.activeSelf)
		{
			m_root.Deactivate();
			if (m_loadingObject)
				Destroy(m_loadingObject);
		}
	}
}
