/*
 * Makes device authentication send a persistent ID: a GUID stored in PlayerPrefs on first use
 * replaces any deviceId already in the request's JSON.
 */
using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using UnityEngine.SceneManagement;
using GameSparks.Core;
using UnityEngine;

public class ExtendedDeviceAuthentication : DeviceAuthenticationRequest
{
    public void SetGUID()
    {
        // A fresh GUID is generated on each call but kept only when nothing is stored yet.
        var id = PlayerPrefs.GetString("GameSpakrs_GUID", Guid.NewGuid().ToString());
        PlayerPrefs.SetString("GameSpakrs_GUID", id);
        ((Dictionary<string, object>)JSONData).Remove("deviceId");
        ((Dictionary<string, object>)JSONData).Add("deviceId", id);
    }
}
