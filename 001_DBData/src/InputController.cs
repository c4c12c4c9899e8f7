/*
 * Holds string key bindings and takes input notifications by key string.
 */
using System.Collections.Generic;
using UnityEngine;

public class InputController : MVCElement
{
	public Dictionary<string,string> keyBindings;

	public void OnInputNotification(string validKey)
	{
	}
}
