/*
 * Cycles through a list of strings with next and previous buttons, wrapping at both ends. Each
 * step shows the current string in a label, raises OnChangeEvent with it and plays a click sound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class UISelectableText : MonoBehaviour
{
	public Button m_nextButton;
	public Button m_prevButton;

	public List<string> Texts = new List<string>();
	public TextMeshProUGUI m_text;
	private int index;

	public event OnChange OnChangeEvent;

	public string Selected { get {
			if(Texts.Count > 0)
				return Texts[index];
			return String.Empty;
	}}

	public delegate void OnChange(string text);
	void Awake()
	{
		m_nextButton.onClick.AddListener( () => { Next(); } );
		m_prevButton.onClick.AddListener( () => { Previous(); } );
	}

	/// <summary>
	/// When the list is non-empty, initialIndex must lie within 0 to Count - 1; on an empty list
	/// the label is cleared and the index stays unchanged.
	/// </summary>
	public void Setup(int initialIndex = 0)
	{
		if(Texts.Count > 0) {
			m_text.text = Texts[initialIndex];
			index = initialIndex;
		} else {
			m_text.text = String.Empty;
		}
	}

	private void Next() {
		if (Texts.Count <= 0)
			return;

		// Wraps past the last entry to 0, so with three texts index 2 goes to 0; Previous wraps 0
		// to Count - 1.
		index++;
		if( index >= Texts.Count)
		{
			index = 0;
		}

		m_text.text = Texts[index];

		if (OnChangeEvent != null)
			OnChangeEvent(Texts[index]);

		SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
	}
	private void Previous() {

		if (Texts.Count <= 0)
			return;

		index--;
		if( index < 0)
		{
			index = Texts.Count-1;
		}

		m_text.text = Texts[index];

		if (OnChangeEvent != null)
			OnChangeEvent(Texts[index]);

		SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
	}
}
