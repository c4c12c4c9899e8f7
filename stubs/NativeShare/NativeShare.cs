// Stand-in for the NativeShare plugin (global class): there is no share sheet, so a share is
// logged with what it would have shared.
using UnityEngine;

public static class NativeShare
{
	public static void Share(string body, string filePath, string url, string subject, string mimeType, bool chooser, string chooserText)
	{
		Debug.Log("NativeShare: " + body + " | file " + filePath + " | url " + url + " | subject " + subject
			+ " | " + mimeType + " | chooser " + chooser + " " + chooserText);
	}
}
