/*
 * Starts every active ParticleSystem on the FXList entry at the given index, including those on
 * its children.
 */
using UnityEngine;

public class AnimatorEventPlayFX : MonoBehaviour
{
    [SerializeField] 
    public GameObject[] FXList;

	void Start ()
	{
	}

	public void PlayParticle(int ParticleNumber){
	    ParticleSystem[] Particles =  FXList[ParticleNumber].GetComponentsInChildren<ParticleSystem>();

        foreach (var Particle in Particles)
        {
            Particle.Play();
        }
	}
}
