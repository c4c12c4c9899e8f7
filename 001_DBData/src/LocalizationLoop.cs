/*
 * Cycles a text label through randomly picked localization keys, switching every waitingTime
 * seconds. Each key is shown once per round before any key repeats.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class LocalizationLoop : MonoBehaviour
{
	public TextMeshProUGUI textComponent;
	public List<string> localizationList = new List<string>();
	public List<string> pastText = new List<string>();
	public float waitingTime;

	private void Start()
	{
		textComponent = GetComponent<TextMeshProUGUI>();
		StartCoroutine(SetText());
	}

	IEnumerator SetText()
	{
		int randomIndex = Random.Range(0, localizationList.Count);
		// Rerolls once per frame until it picks a key that has not been shown this round.
		while(pastText.Contains(localizationList[randomIndex]))
		{
			randomIndex = Random.Range(0, localizationList.Count);
			yield return null;
		}

		textComponent.text = Localization.Instance.GetText(localizationList[randomIndex]);
		pastText.Add(localizationList[randomIndex]);

		// Once every key has been shown, the history resets and a new round begins.
		if (pastText.Count >= localizationList.Count)
			pastText = new List<string>();
		yield return new WaitForSeconds(waitingTime);
		StartCoroutine(SetText());
	}

}
