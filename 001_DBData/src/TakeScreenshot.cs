/*
 * Captures the screen after enabling a dedicated camera for one frame. On a device it saves the
 * capture as a PNG and opens the native share sheet. The optional DisposableAction runs last, in
 * the editor as well.
 */
using System.Collections;
using System.IO;
using UnityEngine;

public class TakeScreenshot : MonoBehaviour
{
    public Camera m_screenshot;

    public void Screenshot(string text, DisposableAction action)
    {
        StartCoroutine(ProcessScreeShot(text, action));
    }

    IEnumerator ProcessScreeShot(string text, DisposableAction action)
    {
        m_screenshot.enabled = true;
        // Reading pixels must wait until the frame has finished rendering, so the extra camera's
        // output is in the capture.
        yield return new WaitForEndOfFrame();
        Texture2D image = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        image.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
        image.Apply();
        m_screenshot.enabled = false;

        // In the editor the image is captured but not saved or shared.
        if (!Application.isEditor)
        {
            byte[] bytes = image.EncodeToPNG();
            // The file name uses local time to the second.
            string filePath = Path.Combine(Application.persistentDataPath, System.DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png");
            File.WriteAllBytes(filePath, bytes);

            NativeShare.Share("share text",
               filePath,
               "google.com.br",
               "",
               "text/html",
               false,
               "Select sharing app");
        }

        if (action != null)
        {
            action.Run();
        }
    }
}
