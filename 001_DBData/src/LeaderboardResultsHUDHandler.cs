/*
 * Shows end-of-season results for a leaderboard room and lets the player claim the reward. Setup
 * sets the screen, blocks input and requests social and purchase data for every player. In that
 * callback it picks a reward tier from the player count, builds the division graphic and dates,
 * and creates one list item per other player in descending score order. The local player's item is
 * added last, at the bottom. A queued animation then moves that item up to the player's real
 * place, swapping ranks and raising the reward tier as it passes others. ClaimReward asks the
 * server for the reward and buys it when the returned room has an Id. Close restores state,
 * destroys the object and calls onClose.
 */
using DBData;
using GameSparks.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardResultsHUDHandler : MVCElement
{
    [SerializeField]
    private Animator m_animator;
    [SerializeField]
    private UserPictureHUD[] m_headRankPictures;
    [SerializeField]
    private GameObject m_leaderboardItem;
    [SerializeField]
    private Transform m_itemParent;
    [SerializeField]
    private RankGroupLeaderboardItem m_rankgroupItem;
    [SerializeField]
    private Transform m_divisionParent;
    [SerializeField]
    private TextMeshProUGUI m_startDate;
    [SerializeField]
    private TextMeshProUGUI m_endDate;
    [SerializeField]
    private MoveItemOnScroll m_moveItem;
    [SerializeField]
    private Button m_claimButton;

    private LeaderboardRoom m_leaderboardRoom;
    private Action m_onClose;
    private int m_rewardRank;

    private List<FriendLeadeboardItem> m_items = new List<FriendLeadeboardItem>();


    public void Setup(LeaderboardRoom room, Action onClose = null)
    {
        FlowManager.SetScreen(FlowManager.screen.LeaderboardsResults);

        m_claimButton.interactable = true;

        app.hudManager.interactionManager.SavePreviousState();
        app.hudManager.interactionManager.DisableAllTouches();
        app.hudManager.interactionManager.BlockBackButton = true;

        m_onClose = onClose;

        m_leaderboardRoom = room;

        List<string> playerIds = room.Players.Keys.ToList();
        SoundManager.instance.TransitionAudioSnapshots("Generic Overlay", SoundManager.instance.shortSnapshotTransitionTime);
        SocialManager.GetUsersInfo(playerIds, new List<string>() { "SocialInfo", "PurchasesInfo" }, gsData =>
        {
            // Every head picture is first reset with an empty user id, and the loop below fills
            // them in.
            foreach (UserPictureHUD pic in m_headRankPictures)
            {
                pic.GetUserPicture(string.Empty, SocialManager.SocialCodeTypes.UserId);
            }

            // The walk goes from the last key toward the first and stops at the first key not
            // above PlayerCount, so some key must be at or below it. With keys [1, 3, 10] and 5
            // players, 10 is skipped and 3 is chosen.
            List<int> rewardKeys = room.Rewards.Keys.ToList();
            int idx = rewardKeys.Count - 1;
            while (room.PlayerCount < rewardKeys[idx]) { idx--;}

            m_rewardRank = rewardKeys[idx];

            m_rankgroupItem.Setup(room.LeaderboardName, room.Division, room.Rewards[m_rewardRank], m_rewardRank);

            GameObject divisionPrefab = Instantiate(app.inGameObjectReferences.leaderboardDivisions[room.Division].divisionPrefab, m_divisionParent, false);
            divisionPrefab.name = "grpDivision";
            divisionPrefab.SetActive(true);
            divisionPrefab.GetComponent<DivisionGroupItem>().Timer.text.gameObject.Deactivate();

            m_startDate.text = room.StartDate.DateTimeFromMilliseconds().ToShortDateString();
            m_endDate.text = room.EndSeasonDate.DateTimeFromMilliseconds().ToShortDateString();

            // Players are ordered by entry value, highest first.
            var orderedPlayers = from kvp in room.Players orderby kvp.Value descending select kvp;

            int itemCounter = 0;
            int playerIndex = 0;
            int pictureCounter = 0;

            // Instantiante and Setup items
            foreach (KeyValuePair<string, LeaderboardEntry> entry in orderedPlayers)
            {
                // A player with no data, or no section of this kind, gets an empty PurchasesInfo
                // or a SocialInfo of empty strings.
                PurchasesInfo purchasesInfo = gsData.ContainsKey(entry.Key) && gsData[entry.Key].ContainsKey("PurchasesInfo") ?
                    PurchasesInfo.FromJson(gsData[entry.Key].GetGSData("PurchasesInfo").JSON) :
                    new PurchasesInfo();

                SocialInfo tmpSocialinfo = gsData.ContainsKey(entry.Key) && gsData[entry.Key].ContainsKey("SocialInfo") ?
                    SocialInfo.FromJson(gsData[entry.Key].GetGSData("SocialInfo").JSON) :
                    new SocialInfo(string.Empty, string.Empty, string.Empty, string.Empty);

                bool tmpIsVip = purchasesInfo.Subscriptions.ContainsKey(SubscriptionTypes.VIP);

                // The first players in score order, including the local player, fill the head
                // pictures. tmpHead copies the counter so each lambda keeps its own index.
                if (pictureCounter < m_headRankPictures.Length)
                {
                    int tmpHead = pictureCounter;
                    this.ExecuteAfterActive(m_headRankPictures[tmpHead].gameObject, () =>
                    {
                        m_headRankPictures[tmpHead].GetUserPicture(tmpSocialinfo, tmpIsVip);
                    });
                    pictureCounter++;
                }

                // The local player gets no item in this loop. playerIndex records how many other
                // players came before them: a player in third place gets playerIndex 2.
                if (entry.Key == GamesparksPlugin.Instance.UserID)
                {
                    playerIndex = itemCounter;
                    continue;
                }
                // The pre-increment makes item indexes 1-based, so the top other player gets index
                // 1.
                m_items.Add(InstantiateItem(++itemCounter, (int)entry.Value.Value, entry.Value.GlobalRank, tmpSocialinfo, tmpIsVip));
            }

            PurchasesInfo playerPurchasesInfo = gsData.ContainsKey(
                GamesparksPlugin.Instance.UserID) && gsData[GamesparksPlugin.Instance.UserID].ContainsKey("PurchasesInfo") ?
                PurchasesInfo.FromJson(gsData[GamesparksPlugin.Instance.UserID].GetGSData("PurchasesInfo").JSON) :
                new PurchasesInfo();

            SocialInfo playerSocialinfo = gsData.ContainsKey(
                GamesparksPlugin.Instance.UserID) && gsData[GamesparksPlugin.Instance.UserID].ContainsKey("SocialInfo") ?
                SocialInfo.FromJson(gsData[GamesparksPlugin.Instance.UserID].GetGSData("SocialInfo").JSON) :
                new SocialInfo(string.Empty, string.Empty, string.Empty, string.Empty);

            bool playerIsVip = playerPurchasesInfo.Subscriptions.ContainsKey(SubscriptionTypes.VIP);

            // The local player's item is created last, with the highest index, so it starts at the
            // bottom. With 5 players, the others get 1 to 4 and the player gets 5.
            FriendLeadeboardItem playerItem = InstantiateItem(++itemCounter, (int)room.Players[GamesparksPlugin.Instance.UserID].Value,
                room.Players[GamesparksPlugin.Instance.UserID].GlobalRank, playerSocialinfo, playerIsVip);

            // Setup animation
            MethodSequencer sequencer = new MethodSequencer();
            // The queued calls run once StartSequence is called at the end of this callback.
            sequencer.AddToQueue<string>(m_animator.SetTrigger, "Show", .1f);
            // Forcing a position of the player
            sequencer.AddToQueue<int>(m_moveItem.ForceViewPortTo, itemCounter - 1, 0);

            // If the player is the last one, just finish the animation
            if (itemCounter - 1 == playerIndex)
            {
                // itemCounter - 1 equals the number of other players. It matches playerIndex only
                // when nobody ranked below the player, so no movement is needed.
                sequencer.AddToQueue(FinishAnimation, 4f);
            }
            else
            {
                // Any first tier reached other than 20 plays the prize sound and refreshes the
                // rank group.
                int rewardCurrentDivision = 20; // dummy index to reproduce sound and set reward prize
                sequencer.AddToQueue<int, int, Action<int>>(m_moveItem.StartSequence, itemCounter - 1, playerIndex, (position) =>
                {
                    // position is zero-based, so newRank is 1-based. The loop stops at the first
                    // key from the end that is at or below newRank. With keys [1, 3, 10] and
                    // newRank 4, 10 is skipped and 3 is chosen. The move-up sound plays once for
                    // each key checked.
                    int newRank = position + 1;
                    for (int i = rewardKeys.Count - 1; i >= 0; i--)
                    {
                        SoundManager.instance.PlaySoundEffect("Leaderboard_resultsMoveUp");
                        if (newRank >= rewardKeys[i])
                        {
                            m_rewardRank = rewardKeys[i];
                            if (m_rewardRank != rewardCurrentDivision)
                            {
                                SoundManager.instance.PlaySoundEffect("Leaderboard_resultsPrize" + rewardKeys[i]);
                                m_rankgroupItem.Setup(room.LeaderboardName, room.Division, room.Rewards[m_rewardRank], m_rewardRank);
                                rewardCurrentDivision = m_rewardRank;
                            }
                            break;
                        }
                    }
                    // The player's item and the item it passes swap displayed ranks. At position
                    // 2, the player shows rank 3 and m_items[2], which was rank 3, shows rank 4.
                    playerItem.UpdateRank(position + 1);
                    m_items[position].UpdateRank(position + 2);

                    // The sequence ends when the moving item reaches the player's real place.
                    if (position == playerIndex)
                    {
                        FinishAnimation();
                    }
                }, 5f);

            }

            // The popup is activated only after every item has been built.
            gameObject.SetActive(true);
            sequencer.StartSequence(this);
        });
    }

    private void PositionChanged()
    {
    }

    private void FinishAnimation()
    {
        // The Finish trigger fires first, then viewport tracking stops.
        MethodSequencer sequencer = new MethodSequencer();
        sequencer.AddToQueue<string>(m_animator.SetTrigger, "Finish", 0f);
        sequencer.AddToQueue(m_moveItem.StopChecktingViewPort, 3f);
        sequencer.StartSequence(this);
    }

    private FriendLeadeboardItem InstantiateItem(int index, int value, int globalRank, SocialInfo socialInfo, bool isVip)
    {
        // A low index also refreshes the head picture at that index.
        if(index < m_headRankPictures.Length)
        {
            m_headRankPictures[index].GetUserPicture(socialInfo, isVip);
        }

        GameObject item = Instantiate(m_leaderboardItem, m_itemParent, false);
        FriendLeadeboardItem itemComponent = item.GetComponent<FriendLeadeboardItem>();
        // The sibling index follows the item's rank number, so the list under m_itemParent is
        // ordered by rank.
        itemComponent.transform.SetSiblingIndex(index);
        itemComponent.gameObject.Activate();
        itemComponent.FillData(index, value, socialInfo, isVip, globalRank);
        return itemComponent;
    }

    public void ClaimReward()
    {
        // Disabled so the reward cannot be claimed twice.
        m_claimButton.interactable = false;
        // Uses m_rewardRank as it stands after the animation, which may have raised it from the
        // starting tier.
        ShopData.RewardItem rewardItem = ShopData.RewardItem.Load(m_leaderboardRoom.Rewards[m_rewardRank]);
        LeaderboardManager.RewardLeaderboardResult(m_leaderboardRoom.LeaderboardName, (room, serverTime) =>
        {
            // The app's server time is updated from the reply's millisecond timestamp.
            app.serverTime = ExtensionDBData.DateTimeFromMilliseconds(serverTime);
            // An empty room Id skips the purchase and only closes.
            if (!string.IsNullOrEmpty(room.Id))
            {
                app.controller.shopController.BuyProduct(ShopData.ItemKind.REWARD, rewardItem.Id, _=>
                {
                    app.hudManager.storeConfirmationHUDHandler.SetupToShowFX(rewardItem, () => {
                    app.hudManager.upperHUDHandler.UpdateMainTexts();
                    Close();
                });
                });
            }
            else
            {
                Close();
            }
        });
    }

    private void Close()
    {
        // Pairs with SavePreviousState in Setup.
        app.hudManager.interactionManager.RestorePreviousState();
        SoundManager.instance.TransitionBackSnapshot(SoundManager.instance.shortSnapshotTransitionTime);
        FlowManager.BackPreviousScreen(FlowManager.screen.LeaderboardsResults);

        // onClose is optional, so it is invoked only when set.
        gameObject.SetActive(false);
        Destroy(gameObject);

        m_onClose?.Invoke();
    }
}
