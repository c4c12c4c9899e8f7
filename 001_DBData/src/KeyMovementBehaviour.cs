using System.Collections;
using UnityEngine;

/// <summary>
/// A claimed key flying from the claim button to the key counter of the treasure screen; on
/// arrival the counter is refreshed and the key removed.
/// </summary>
public class KeyMovementBehaviour : MVCElement
{
    public float moveTime = 1f;

    /// <summary>
    /// Starts the flight; TreasuresController keeps the returned routine so it can stop it.
    /// </summary>
    public Coroutine StartCoroutine()
    {
        return StartCoroutine(Co_MoveToKeyCount());
    }

    IEnumerator Co_MoveToKeyCount()
    {
        Vector3 startPosition = transform.position;
        Transform keyCount = app.hudManager.treasureHUDHandler.KeyCount.transform;
        float timer = 0f;

        while (timer < 1f)
        {
            timer = Mathf.Min(1f, timer + Time.deltaTime / moveTime);
            transform.position = Vector3.Lerp(startPosition, keyCount.position, timer);
            yield return null;
        }

        app.hudManager.treasureHUDHandler.UpdateKeyCountText();
        Destroy(gameObject);
    }
}
