/*
 * On Start, makes the first child's particle system collide against the boat collider by using
 * that collider's transform as collision plane 0.
 */
using UnityEngine;

public class ParticleColliderSetter : MVCElement
{
    private ParticleSystem ps;

    private void Start()
    {
        SetPlaneCollider();
    }

    private void SetPlaneCollider()
    {
        transform
            .GetChild(0)
            .GetComponent<ParticleSystem>()
            .collision.SetPlane(0, app.inGameObjectReferences.boatCollider.transform);
    }
}
