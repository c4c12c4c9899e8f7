/*
 * Shows the leaderboard division-promotion popup and grants its reward. Static Setup creates one
 * instance from the popups handler's prefab and calls Init. A static flag makes any further Setup
 * call run onClose at once until FinishClaim clears the flag. Init sets the flow screen and game
 * status, saves and blocks input, and fills the reward slots, crowns, division graphic and star
 * range. It then plays the first-time or promote animation. Claim chains callbacks: it reads Exp,
 * promotes on the server, buys the reward, shows its effects, and may show the leagues unlock
 * before FinishClaim tears the popup down and calls onClose.
 */
using DBData;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardPromotionHUDHandler : MVCElement
{
    public Animator m_animator;
    public Image m_oldCrown;
    public Image m_newCrown;
    public Transform m_divisionGroupParent;
    public List<GameObjectArray> m_items;
    public TextMeshProUGUI[] m_valueItems;
    public Image[] m_spriteItems;
    public TextMeshProUGUI m_startStars;
    public TextMeshProUGUI m_endStars;
    public Button m_claimButton;

    private ShopData.RewardItem m_rewardItem;
    private bool m_isFirstTime;
    private string m_lbName = string.Empty;
    public Action m_onClose;
    private static bool m_alreadySetup = false;

    public static void Setup(DivisionPromoted divisionPromoted, Action onClose)
    {
        // The audio snapshot changes even on the early-return path below, and that path does not
        // transition it back.
        SoundManager.instance.TransitionAudioSnapshots("Generic Overlay", SoundManager.instance.shortSnapshotTransitionTime);

        // m_alreadySetup is static, so it is shared by every instance. Only FinishClaim resets it.
        if (m_alreadySetup)
        {
            onClose();
            return;
        }
        m_alreadySetup = true;

        LeaderboardPromotionHUDHandler promotionHUD = Instantiate(MVCApplication.instance.hudManager.popUpsHandler.leaderboardPromotionPopupPrefab, MVCApplication.instance.hudManager.popUpsHandler.transform, false);
        promotionHUD.Init(divisionPromoted, onClose);
    }

    private void Init(DivisionPromoted divisionPromoted, Action onClose)
    {
        FlowManager.SetScreen(FlowManager.screen.LeaderboardsPromotion);

        if (app.gameStatus != GameStatus.LEADERBOARD_PROMOTED)
        {
            UserDB.UpdateGameplayStatus(GameStatus.LEADERBOARD_PROMOTED);
        }

        m_claimButton.interactable = true;

        // The current touch state is saved before touches are disabled, so RestorePreviousState in
        // FinishClaim can bring it back.
        app.hudManager.interactionManager.SavePreviousState();
        app.hudManager.interactionManager.DisableAllTouches();
        app.hudManager.interactionManager.BlockBackButton = true;

        m_onClose = onClose;
        m_lbName = divisionPromoted.LeaderboardConfig.Name;

        int divisionRank = divisionPromoted.LeaderboardConfig.DivisionRank;

        // The reward comes from the division at the config's current DivisionRank, the division
        // being joined.
        m_rewardItem = ShopData.RewardItem.Load(divisionPromoted.LeaderboardConfig.Divisions[divisionRank].joinedDivisionReward);


        List<ShopData> rewards = new List<ShopData>();
        for (int i = 0; i < m_rewardItem.Items.Count; i++)
        {
            rewards.Add(ShopData.LoadItem(m_rewardItem.Items[i]));
        }

        // Slots from rewards.Count onward are hidden. For example, 2 rewards and 4 slots hide
        // slots 2 and 3.
        for (int i = rewards.Count; i < m_items.Count; i++)
        {
            for (int j = 0; j < m_items[i].gameObjects.Length; j++)
            {
                m_items[i].gameObjects[j].Deactivate();
            }
        }

        int counter = 0;
        foreach (ShopData reward in rewards)
        {
            // Rewards past the number of slots are not shown. m_spriteItems and m_valueItems are
            // indexed in step with m_items, so they need as many entries.
            if (counter < m_items.Count)
            {
                for (int j = 0; j < m_items[counter].gameObjects.Length; j++)
                {
                    m_items[counter].gameObjects[j].Activate();
                }

                // A sprite registered for the reward ID wins. Otherwise the resource sprite is
                // chosen by the item's type.
                if (app.inGameObjectReferences.rewardImages.Exists(ri => ri.rewardId.Equals(reward.ID)))
                {
                    m_spriteItems[counter].sprite = app.inGameObjectReferences.rewardImages.Find(ri => ri.rewardId.Equals(reward.ID)).image;
                }
                else if (reward is ShopData.ShopItem)
                {
                    m_spriteItems[counter].sprite = app.inGameObjectReferences.GetImageColor((reward as ShopData.ShopItem).ValueResource).sprite;
                }
                else if (reward is ShopData.SubscriptionShopItem)
                {
                    m_spriteItems[counter].sprite = app.inGameObjectReferences.GetImageColor((reward as ShopData.SubscriptionShopItem).ValueResource).sprite;
                }

                m_valueItems[counter].text = string.Format("<size=-8>x</size>{0}", NumberFormatter.ToFormattedString(reward.Value));
            }

            counter++;
        }

        m_newCrown.sprite = app.inGameObjectReferences.leaderboardDivisions[divisionRank].crownSprite;
        m_newCrown.SetNativeSize();

        // A PreviousDivision below 0 means there is no earlier division. The old crown is left as
        // it is, and the FirstTime animation is chosen below.
        if (divisionPromoted.PreviousDivision > -1)
        {
            m_oldCrown.sprite = app.inGameObjectReferences.leaderboardDivisions[divisionPromoted.PreviousDivision].crownSprite;
            m_oldCrown.SetNativeSize();
        }

        GameObject divisionPrefab = Instantiate(app.inGameObjectReferences.leaderboardDivisions[divisionRank].divisionPrefab, m_divisionGroupParent, false);
        divisionPrefab.name = "grpDivision";
        divisionPrefab.SetActive(true);
        divisionPrefab.GetComponent<DivisionGroupItem>().Timer.text.gameObject.Deactivate();
        // Placed first among m_divisionGroupParent's children.
        divisionPrefab.transform.SetAsFirstSibling();

        // The star range shows only when a next division exists. With 5 divisions and rank 4, the
        // check 5 < 5 fails and both texts keep their prefab values.
        if (divisionRank + 1 < divisionPromoted.LeaderboardConfig.Divisions.Count)
        {
            m_startStars.text = divisionPromoted.LeaderboardConfig.Divisions[divisionRank].value.ToString();
            m_endStars.text = divisionPromoted.LeaderboardConfig.Divisions[divisionRank+1].value.ToString();
        }

        gameObject.SetActive(true);

        m_isFirstTime = divisionPromoted.PreviousDivision < 0;
        m_animator.SetTrigger(m_isFirstTime? "FirstTime" : "Promote");
    }

    public void Claim()
    {
        // Disabled so a second tap cannot start another claim chain. Init is where it becomes
        // interactable again.
        m_claimButton.interactable = false;
        InventoryManager.instance.GetResource(UserResourcesKey.Exp, expAmount =>
        {
            LeaderboardManager.PromoteLeaderboardDivision(m_lbName, expAmount, true, playerStatus =>
            {
                // The server's player status replaces the local status and game status that Init
                // set to LEADERBOARD_PROMOTED.
                app.model.UserModel.PlayerStatus = playerStatus;
                app.gameStatus = playerStatus.GameStatus;

                // Hidden here but not destroyed until FinishClaim.
                gameObject.SetActive(false);

                // The callback shows the reward effects without checking its success argument.
                app.controller.shopController.BuyProduct(ShopData.ItemKind.REWARD, m_rewardItem.Id, success =>
                    {
                        app.hudManager.storeConfirmationHUDHandler.SetupToShowFX(m_rewardItem, () => {
                            app.hudManager.upperHUDHandler.UpdateMainTexts();
                            // A first-time promotion shows the leagues unlock popup first, and
                            // that popup calls FinishClaim when it is done.
                            if (m_isFirstTime)
                            {
                                app.hudManager.popUpsHandler.featureUnlockPopup.ShowGenericImageUnlocked(GenericImageUnlockedContent.type.leagues, FinishClaim);
                            }
                            else
                            {
                                FinishClaim();
                            }
                        });
                    });
            });
        });
    }

    private void FinishClaim()
    {
        // Unity destroys the object after the current frame, so the rest of this method still
        // runs.
        Destroy(gameObject);

        FlowManager.BackPreviousScreen(FlowManager.screen.LeaderboardsPromotion);
        app.hudManager.interactionManager.RestorePreviousState();

        // Clearing the static flag lets the next Setup call create a new popup.
        m_alreadySetup = false;

        SoundManager.instance.TransitionBackSnapshot(SoundManager.instance.shortSnapshotTransitionTime);
        // onClose runs last, after screen, input and audio are restored.
        m_onClose();
    }
}
