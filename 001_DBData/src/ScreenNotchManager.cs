/*
 * Sizes UI bars for screen notches on device models listed in server JSON. Instance lazily creates
 * one GameObject that persists across scenes. ApplyNotch sets a RectTransform's height to this
 * device's top or bottom value. Until a match is found, each call starts its own coroutine that
 * waits for MVCApplication and its serverJsonManager, reads the "NotchCanvas" table and then
 * applies the size.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScreenNotchManager : MonoBehaviour
{
    private static ScreenNotchManager _instance = null;

    private bool m_notchDetected;
    private int m_top;
    private int m_bottom;
    public static ScreenNotchManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("ScreenNotchManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<ScreenNotchManager>();
            }

            return _instance;
        }
    }

    List<CanvasOffset> m_canvasOffset = new List<CanvasOffset>();

    public void ApplyNotch(RectTransform rect, bool top)
    {
        // Once a device match is stored, later calls resize at once without a coroutine.
        if (!m_notchDetected)
        {
            StartCoroutine(CO_ApplyNotch(rect, top));
            return;
        }

        //Resize for notch
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, top ? m_top : m_bottom);
        rect.hasChanged = true;
    }

    private IEnumerator CO_ApplyNotch(RectTransform rect, bool top)
    {
        if (!m_notchDetected)
        {
            // Waits one frame before running detection.
            yield return null;
        }

        yield return StartCoroutine(DetectNotch());
        // A device missing from the list keeps the rect's own size.
        if (m_notchDetected)
            ApplyNotch(rect, top);
    }

    private IEnumerator DetectNotch()
    {
        // Waits frame by frame because the app and its JSON manager may not exist yet.
        while (MVCApplication.instance == null)
        {
            yield return null;
        }

        while (MVCApplication.instance.serverJsonManager == null)
        {
            yield return null;
        }

        //Get dictionary
        Dictionary<string, List<int>> notchDictionary = MVCApplication.instance.serverJsonManager.GetDictionaryOfIntList("NotchCanvas");

        // Keys are compared exactly with SystemInfo.deviceModel. Each list holds the top height
        // first and the bottom height second.
        foreach (string deviceModel in notchDictionary.Keys)
        {
            if (deviceModel == SystemInfo.deviceModel)
            {
                m_notchDetected = true;
                m_top = notchDictionary[deviceModel][0];
                m_bottom = notchDictionary[deviceModel][1];
                break;
            }
        }
    }

    private void OnDestroy()
    {
        Destroy(gameObject);
    }
}
