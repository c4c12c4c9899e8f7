/*
 * Wraps Unity's Resources loading. LoadAsync starts a ResourceRequest and hands it to a Downloader
 * component on a new GameObject, which polls the request once per frame and then passes the loaded
 * asset to the callback.
 */
using System;
using UnityEngine;

public class Asset
{
    public static void UnloadAsset(UnityEngine.Object obj)
    {
        Resources.UnloadAsset(obj);
    }

    public static T Load<T>(string path) where T : UnityEngine.Object
    {
        return Resources.Load<T>(path);
    }

    public static T[] LoadAll<T>(string path) where T : UnityEngine.Object
    {
        return Resources.LoadAll<T>(path);
    }

    public static void LoadAsync<T>(string path, Action<T> objCB) where T : UnityEngine.Object
    {
        ResourceRequest request = Resources.LoadAsync<T>(path);
        // The callback runs later, after the request reports isDone, not during this call.
        Downloader.Create(request, objCB);
    }

    class Downloader: MonoBehaviour
    {
        public static void Create<T>(ResourceRequest request, Action<T> objCB) where T : UnityEngine.Object
        {
            // Each asynchronous load creates its own GameObject to host the coroutine.
            Downloader requester = new GameObject("RsrLoader").AddComponent<Downloader>();
            requester.StartCoroutine(requester.WaitRequest(request,  objCB));
        }
        System.Collections.IEnumerator WaitRequest<T>(ResourceRequest request, Action<T> objCB) where T : UnityEngine.Object
        {
            while(!request.isDone)
            {
                yield return null;
            }
            // The asset is cast to T; if the load found nothing, the callback receives null.
            objCB((T)request.asset);
        }
    }
}
