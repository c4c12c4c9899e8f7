/*
 * Reveals a TextMeshPro label one character at a time by raising maxVisibleCharacters, then
 * removes its own component after a reading pause. The extension methods add or reuse the
 * component and call SetupText, which starts at once if active or else on the next enable.
 * FillText jumps to the full text but still waits the pause. Disabling stops the effect and
 * destroys the component, so it must be set up again.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using System;

public class TypeWritterText : MonoBehaviour
{
    private TextMeshProUGUI m_text;
    private float m_secondsPerCaracter;
    private float m_secodsForceRead;
    private bool isSetup;
    private bool m_ended;
    private bool m_forceEnded;
    public bool debug;

    public bool ForceEnded { get { return m_forceEnded; } }

    private void OnEnable()
    {
        // Debug mode sets itself up with fixed timings on the label of the same object.
        if(debug)
            SetupText(GetComponent<TextMeshProUGUI>(), 0.01f, 0.5f);

        if(isSetup)
            StartCoroutine(co_WriteText());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        Destroy(this);
    }

    public void SetupText(TextMeshProUGUI text, float secondsPerCaracter, float secondsForceRead)
    {
        StopAllCoroutines();

        isSetup = true;
        m_text = text;
        m_forceEnded = false;
        m_secondsPerCaracter = secondsPerCaracter;
        m_secodsForceRead = secondsForceRead;

        if(isActiveAndEnabled)
            StartCoroutine(co_WriteText());
    }

    /// <summary>
    /// Waits 0.2 seconds, then one interval per character of the last layout's characterCount; ten
    /// characters at 0.05 seconds take about 0.7 seconds before the reading pause.
    /// </summary>
    IEnumerator co_WriteText()
    {
        m_text.maxVisibleCharacters = 0;
        yield return new WaitForSeconds(0.2f);

        while (m_text.maxVisibleCharacters < m_text.textInfo.characterCount)
        {
            m_text.maxVisibleCharacters++;
            yield return new WaitForSeconds(m_secondsPerCaracter);

        }

        yield return null;
        m_ended = true;

        yield return StartCoroutine(co_ForceRead());
    }

    /// <summary>
    /// Destroys only this component, leaving the label fully visible.
    /// </summary>
    IEnumerator co_ForceRead()
    {

        yield return new WaitForSeconds(m_secodsForceRead);
        DestroyImmediate(this);
    }

    /// <summary>
    /// Ignored once the text has ended on its own or was already filled.
    /// </summary>
    public void FillText()
    {
        if(m_ended)
            return;

        m_ended = true;
        StopAllCoroutines();

        m_text.maxVisibleCharacters = m_text.textInfo.characterCount;

        StartCoroutine(co_ForceRead());
    }

    /// <summary>
    /// Returns the substring from the first '&lt;' through the first '&gt;' at or after
    /// startingIndex.
    /// </summary>
    string GetTag(string text, int startingIndex)
    {
        int startingCharIndex = text.IndexOf("<", startingIndex);
        int finalCharIndex = text.IndexOf(">", startingIndex);

        string tag = text.Substring(startingCharIndex, finalCharIndex - startingCharIndex+1);
        return tag;
    }
}

public static class TypeWritterTextExtension
{
    public static void ShowAsTyperWritter(this TextMeshProUGUI me, float secondsPerCaracter, float secondsForceRead)
    {
        var typeWritter = me.gameObject.GetComponent<TypeWritterText>();
        if(typeWritter == null)
            typeWritter = me.gameObject.AddComponent<TypeWritterText>();

        typeWritter.SetupText(me, secondsPerCaracter, secondsForceRead);
    }

    /// <summary>
    /// onFinished runs only when no typewriter component exists; otherwise the text is filled and
    /// the callback is not invoked.
    /// </summary>
    public static void FinishTypeWritter(this TextMeshProUGUI me, Action onFinished)
    {
        var typeWritter = me.gameObject.GetComponent<TypeWritterText>();
        if(typeWritter != null)
        {
            typeWritter.FillText();
        }
		else
		{
			onFinished();
		}
    }
}
