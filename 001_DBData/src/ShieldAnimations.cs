/*
 * Plays a Spine shield animation. Each time the object is enabled, it rebuilds the SkeletonGraphic
 * with the chosen skin, plays "appear" then the break animation, and hides the object after four
 * seconds. PrepareShield picks the timed or normal skin, animation and sound, so it must run
 * before enabling to change that play. PlaySound plays the chosen sound.
 */
using UnityEngine;
using Spine.Unity;

public class ShieldAnimations : MonoBehaviour {

    private string skinName = "normal";
    private string animationName = "break";
    private string animationSound = AudioNames.Attack_ShieldBreak.ToString();


    private void OnEnable()
    {
        var graphic = GetComponent<SkeletonGraphic>();
        graphic.initialSkinName = skinName;
        graphic.Initialize(true);
        graphic.AnimationState.SetAnimation(0, "appear", false);
        graphic.AnimationState.AddAnimation(0, animationName, false, 0f);

        this.Invoke("DisableGameObject", 4.0f);
    }

    public void PrepareShield(bool timed)
    {
        skinName = timed ? "time" : "normal";
        animationName = timed ? "breakTime" : "break";
        animationSound = timed ? AudioNames.Attack_TimedShieldBreak.ToString() : AudioNames.Attack_ShieldBreak.ToString();
    }

    public void PlaySound()
    {
        SoundManager.instance.PlaySoundEffect(animationSound);
    }

    private void DisableGameObject()
    {
        this.gameObject.SetActive(false);
    }
}
