using System.Collections.Generic;
using UnityEngine;
using RadicalLibrary.ExtensionMethods;
using dialogs;
using Radical.FlowManager;
using Radical.Chat;

/// <summary>
/// Holds key bindings as string pairs.
/// </summary>
public class InputController : MVCElement
{
	public Dictionary<string,string> keyBindings;

	/// <summary>
	/// The body is empty, so every notification is ignored.
	/// </summary>
	public void OnInputNotification(string validKey)
	{
	}
}
