/*
 * Mirrors every Unity log message into an on-screen list by instantiating msgPrefab under parent,
 * subscribing only while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class Debugger : MonoBehaviour
{
    public Transform parent;
    public GameObject msgPrefab;

    private void OnEnable()
    {
        Application.logMessageReceived += LogMessage;
    }

    private void OnDisable()
    {
        Application.logMessageReceived -= LogMessage;
    }
    public void LogMessage(string message, string stackTrace, LogType type)
    {
        // Warnings turn yellow, errors red and exceptions cyan; other types keep the prefab's
        // color.
        Text log = (Instantiate(msgPrefab, parent) as GameObject).GetComponent<Text>();
        if (type == LogType.Warning)
        {
            log.color = Color.yellow;
        }
        else if (type == LogType.Error)
        {
            log.color = Color.red;
        }

        if (type == LogType.Exception)
        {
            log.color = Color.cyan;
        }

        log.text = message;
    }
}
