/*
 * Animates one idle worker: on activation it picks a sleeping loop when the piggy bank is full,
 * and otherwise the working loop with a coin particle effect. EnableCoinFX lets outside code
 * toggle the coins, but only while the working loop plays.
 */
using Spine.Unity;
using UnityEngine;

public class IdleWorker : MVCElement 
{
    public SkeletonGraphic workerSpine;
    public string animationName;
    [HideInInspector]
    public int index;
    [SerializeField]
    private WorkersIdleAnimations idleAnimation;
    public ParticleSystem coinFxObj;

    public void ActivateWorker()
    {
        workerSpine.Initialize(false);
        FillAnimationName();

        if (IsPiggyBankFull())
            SetWorkerSleeping();
        else
            SetWorkingAnimation();

        gameObject.SetActive(true);
    }

    public void OnDisable()
	{
        coinFxObj.gameObject.Deactivate();
	}

	public void OnEnable() 
	{
		coinFxObj.Play();
	}

	public void SetWorkerSleeping()
    {
        string idleAnimationName = idleAnimation.ToString();
        workerSpine.AnimationState.SetAnimation( 0, idleAnimationName, true);
        coinFxObj.gameObject.Deactivate();
    }

    public void SetWorkingAnimation()
    {
        workerSpine.AnimationState.SetAnimation(0, animationName, true);
        coinFxObj.gameObject.Activate();
        coinFxObj.Play();
    }

    void FillAnimationName()
    {
        // An empty animationName falls back to the Spine component's starting animation.
        if ((animationName.Length == 0))
            animationName = workerSpine.startingAnimation.ToString();
    }

    bool IsPiggyBankFull()
    {
        float currentPiggyAmount = (float)app.model.IslandsIdleModel.PiggyBankAmount;
        float totalPiggyLimit = app.model.IslandsIdleModel.GetTotalPiggyBankLimit();
        // This is an exact equality test, so the worker sleeps only when the amount matches the
        // limit, and an amount above the limit keeps the working loop.
        return (currentPiggyAmount == totalPiggyLimit);
    }

    public void EnableCoinFX(bool active)
    {
        if (workerSpine && workerSpine.gameObject.activeInHierarchy)
        {
            // A sleeping worker's loop differs from animationName, so its coins stay hidden.
            if(workerSpine.AnimationState.GetCurrent(0).Animation.Name == animationName)
            {
                if(coinFxObj)
                {
                    coinFxObj.gameObject.SetActive(active);
                    if (active)
                        coinFxObj.Play();
                }
            }
        }
        
    }

}
