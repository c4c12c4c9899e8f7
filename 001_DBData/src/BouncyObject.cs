/*
 * Adds a temporary squash-and-jump wobble to its GameObject. Start records the local position and
 * scale, hands Bounce to ExecuteDelayed with a random 0.1–0.8 second delay, and hands
 * DestroyBouncy to ExecuteDelayed with duration. DestroyBouncy removes the iTween components,
 * restores the recorded transform and removes this component.
 */
using UnityEngine;

public class BouncyObject : MonoBehaviour
{
    Vector3 originalPosition;
    Vector3 originalScale;
    public float duration = 5.5f;

    void Start()
    {
        // Must run before any tween moves the object, so that SetOriginalValues can restore the
        // starting transform.
        GetOriginalValues();
        this.ExecuteDelayed(DestroyBouncy, duration);
        this.ExecuteDelayed(Bounce, GetRandomDelay());
    }

    void Bounce()
    {
        // Each GetRandomBounce call draws new values, so x comes from one draw and y from another.
        iTween.ScaleTo(gameObject,
                        iTween.Hash("x", GetRandomBounce().x,
                                    "y", GetRandomBounce().y,
                                    "easeType", iTween.EaseType.easeInSine,
                                    "time", 0.4f,
                                    "loopType", iTween.LoopType.pingPong));

        // Moves up 2.5–3.5 units and back in a ping-pong loop that lasts until DestroyBouncy runs.
        iTween.MoveBy(gameObject,
                    iTween.Hash("y", GetRandomJump(),
                                "easeType", iTween.EaseType.easeOutSine,
                                "time", 0.4f,
                                "loopType", iTween.LoopType.pingPong));
    }

    private Vector2 GetRandomBounce()
    {
        float bounceX = Random.Range(0.8f, 0.9f);
        float bounceY = Random.Range(1.15f, 1.25f);
        Vector2 bounce = new Vector2(bounceX, bounceY);
        return bounce;
    }

    private float GetRandomJump()
    {
        float random = Random.Range(2.5f, 3.5f);
        return random;
    }

    private float GetRandomDelay()
    {
        float random = Random.Range(0.1f, 0.8f);
        return random;
    }

    public void GetOriginalValues()
    {
        originalPosition = gameObject.transform.localPosition;
        originalScale = gameObject.transform.localScale;
    }

    public void SetOriginalValues()
    {
        gameObject.transform.localPosition = originalPosition;
        gameObject.transform.localScale = originalScale;
    }

    void DestroyBouncy()
    {
        iTween[] i = GetComponents<iTween>();
        for (int j = 0; j < i.Length; j++)
        {
            Destroy(i[j]);
        }
        SetOriginalValues();
        // Removes only this component; the GameObject stays.
        Destroy(this);
    }
}
