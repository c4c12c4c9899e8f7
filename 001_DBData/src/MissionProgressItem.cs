/*
 * Plays one mission-progress emoji: when the item is enabled it fires its ShowItem animation
 * trigger after a delay, and Setup loads the pet's emoji skeleton, loops a star or laugh animation
 * and then destroys the item.
 */
using Spine.Unity;
using UnityEngine;

public class MissionProgressItem : MVCElement
{
    [SerializeField]
    private SkeletonAnimation m_skeletonAnimation = null;

    private Animator m_animator = null;

    private void OnEnable()
    {
        m_animator = GetComponent<Animator>();
        // The delay is the parent's child count at enable time, so items enabled when more
        // siblings exist wait longer before appearing.
        this.ExecuteDelayed<string>(m_animator.SetTrigger, "ShowItem", transform.parent.childCount);
    }

    public void Setup(PetType petType, bool isCompleted)
    {
        AssetsManager.instance.AssignEmoji(petType, m_skeletonAnimation, "Normal", () =>
        {
            m_skeletonAnimation.Initialize(true);
            if (isCompleted)
            {
                m_skeletonAnimation.AnimationState.SetAnimation(0, "star", true);
            }
            else {

                m_skeletonAnimation.AnimationState.SetAnimation(0, "laugh", true);
            }

            // Applies the new animation at once so the current track entry exists before its
            // duration is read.
            m_skeletonAnimation.Update(0f);
            // Destroys the item after one run of the chosen animation, even though the animation
            // is set to loop.
            this.ExecuteDelayed(Destroy, gameObject, m_skeletonAnimation.AnimationState.GetCurrent(0).animation.duration);
        }
        );
    }
}
