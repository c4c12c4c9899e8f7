/*
 * Serializable pairing of a font key with a font and size, which Localization.GetFont looks up by
 * key.
 */
using UnityEngine;

[System.Serializable]
public class FontFamily {

	public enum fontKey
	{
		Default,
		Button,
		Title,
		Header,
		Body,
		Menu,
		PanelTitle,
		PanelHeader,
		PanelBody
	}

	public fontKey key;
	public Font font;
	public int fontSize;

	public FontFamily(fontKey key)
	{
		this.key = key;
		fontSize = 0;
		font = new Font();
	}
	
}
