/*
 * Holds scene references to the game's popups so other code can reach them through one handler. It
 * also shows or hides a looping loading spinner and triggers the screen fade.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class PopUpsHandler : MonoBehaviour
{
	public BuildPopUpHandler buildPopUp;
	public LowerMessageBoxPopUp BottomMessageBox;
	public ChestPopupHandler chestPopUp;
	public SocialHUDHandler attackTargetSocialHUD;
	public AttackSocialList attackSocialList;
	public StoreHUDHandler storePopup;
	public GameObject rewardsPopUp;
	public Animator screenFader;
	public SocialPopup socialPopup;
	public NewsfeedList newsfeedPopup;
	public AssociateHudHandler associatePopup;
	public SkeletonGraphic loadingSpine;
	public PetHUDHandler petPopup;
	public PetListHUDHandler petListPopup;
	public RateUsHUDHandler rateUsPopup;
	public ContextualOfferHUD contextualOfferPopup;
	public OutOfSpinsContextualHUD outOfSpinsContextualHUD;
	public FeatureUnlockedHUDHandler featureUnlockPopup;
	public QuestHUDManager petQuestsPopup;
	public ContextualPopupHUDHandler contextualPopup;
	public ChangeDisplayNameHUDHandler changeDisplayNamePopup;
	public DecisionPopupHUDHandler decisionPopup;
	public FriendsLeaderboard FriendsLeaderboardPopup;
    public LeaderboardPromotionHUDHandler leaderboardPromotionPopupPrefab;
    public LeaderboardResultsHUDHandler leaderboardResultPopupPrefab;
    public Transform canvas770;

    public void OpenLoadingOnRequest()
	{
		// Initialize(false) sets up the skeleton only if it is not set up yet, so the animation
		// state exists before loading_loop is assigned. Showing and hiding act on the spinner's
		// parent, so the whole overlay around it toggles.
		loadingSpine.Initialize(false);
		loadingSpine.AnimationState.SetAnimation(0, "loading_loop", true);
		loadingSpine.transform.parent.gameObject.Activate();
	}

	public void CloseLoadingOnRequest()
	{
		loadingSpine.transform.parent.gameObject.Deactivate();
	}

	/// <summary>
	/// Plays the screen fade that covers a scene change, such as the move to the steal islands.
	/// </summary>
	public void FadeScreen()
	{
		screenFader.SetTrigger("fade");
	}
}
