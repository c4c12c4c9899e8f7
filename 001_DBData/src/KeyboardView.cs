/*
 * Reads the characters typed each frame on the WebGL player and passes them on only while the
 * keyboard flag is set. The handler for the current platform is chosen in OnEnable, and
 * EnableKeyboard and DisableKeyboard toggle the flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class KeyboardView : MVCElement {
    private delegate void OsInput();

    public List<string> keyList;
    private OsInput osInput;
    public bool isKeyBoardEnabled = true;

    void OnEnable()
    {
        if (Application.platform == RuntimePlatform.OSXEditor)
        {
            osInput += MacInput;
        }
        else if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            osInput += WindowsInput;
        }
    }

    void OnDisable()
    {
        if (Application.platform == RuntimePlatform.OSXEditor)
        {
            osInput -= MacInput;
        }
    }

    void Update()
    {
        if (osInput != null)
        {
            osInput();
        }
    }

    /// <summary>
    /// Input.inputString holds the characters typed this frame. Frames where it is empty are
    /// skipped.
    /// </summary>
    void WindowsInput()
    {
        if (Input.anyKey && isKeyBoardEnabled)
        {
            if (!string.IsNullOrEmpty(Input.inputString))
            {
                SendInputMessage(Input.inputString);
            }
        }
    }

    void MacInput()
    {
        if (isKeyBoardEnabled)
        {

        }
    }

    public void EnableKeyboard()
    {
        isKeyBoardEnabled = true;
    }

    public void DisableKeyboard()
    {
        isKeyBoardEnabled = false;
    }

    void SendInputMessage(string validKey)
    {
    }
}
