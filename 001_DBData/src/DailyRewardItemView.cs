/*
 * Shows one day slot of a daily-reward streak. Setup loads the slot's shop items, fills each image
 * and amount text by the item's position, and picks a state by comparing the slot's order index
 * with the user's current streak. SetDailyState fires the matching animator trigger and stores the
 * state, so OnEnable can play it again once Setup has run. ClaimTodayReward acts only in the Today
 * state: it hides the shared hand pointer, sends the claim through the daily controller and marks
 * the slot Claimed. SetupHand moves the HUD's hand pointer onto the first slot when that slot is
 * today's.
 */
using DBData;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardItemView : MVCElement
{
    public TMPro.TextMeshProUGUI dailyTitleText;
    public TMPro.TextMeshProUGUI dailyNumberText;
    public List<Image> itemImages;
    public List<TMPro.TextMeshProUGUI> itemValuesText;
    public Animator animatorComponent;

    private bool hasBeenClaimed = false;
    private int orderIndex;
    private List<ShopData> rewardItems;
    private DailyState dailyState;

    private ShopData.RewardItem DailyItem;

    private bool hasLoaded = false;

    public enum DailyState
    {
        Claimed = 0,
        Today,
        Disabled
    }

    public void Setup(ShopData.RewardItem dailyItem, int dailyOrderIndex)
    {
        orderIndex = dailyOrderIndex;
        DailyItem = dailyItem;
        // Slots below the streak count as claimed: a streak of 3 marks slots 0, 1 and 2 as
        // claimed, and slot 3 is the next one.
        hasBeenClaimed = orderIndex < app.model.UserModel.Rewards.DailyRewards.CurrentStreak ? true : false;
        rewardItems = new List<ShopData>();

        // Items that load as neither ShopItem nor SubscriptionShopItem are dropped, so rewardItems
        // can be shorter than dailyItem.Items. The next loop indexes itemImages and itemValuesText
        // by position in rewardItems, so both lists need at least that many entries.
        for (int i = 0; i < dailyItem.Items.Count; i++)
        {
            ShopData shopLibraryItem = ShopData.LoadItem(dailyItem.Items[i]);
            if (shopLibraryItem is ShopData.ShopItem)
            {
                rewardItems.Add((ShopData.LoadItem(dailyItem.Items[i]) as ShopData.ShopItem));
            }
            else if (shopLibraryItem is ShopData.SubscriptionShopItem)
            {
                rewardItems.Add((ShopData.LoadItem(dailyItem.Items[i]) as ShopData.SubscriptionShopItem));
            }
        }

        for (int i = 0; i < rewardItems.Count; i++)
        {
            if (rewardItems[i] is ShopData.ShopItem)
            {
                ResourceImgColor resource = app.inGameObjectReferences.GetImageColor((rewardItems[i] as ShopData.ShopItem).ValueResource);

                // A sprite registered for this reward ID in rewardImages takes priority over the
                // resource's default sprite. The font material always comes from the resource
                // lookup.
                if (app.inGameObjectReferences.rewardImages.Exists(ri => ri.rewardId.Equals(rewardItems[i].ID)))
                {
                    itemImages[i].sprite = app.inGameObjectReferences.rewardImages.Find(ri => ri.rewardId.Equals(rewardItems[i].ID)).image;
                }
                else
                {
                    itemImages[i].sprite = resource.sprite;
                }
                itemValuesText[i].fontMaterial = resource.titleMaterial;
            }
            else if (rewardItems[i] is ShopData.SubscriptionShopItem)
            {
                SubscriptionImgColor resource = app.inGameObjectReferences.GetImageColor((rewardItems[i] as ShopData.SubscriptionShopItem).ValueResource);

                if (app.inGameObjectReferences.rewardImages.Exists(ri => ri.rewardId.Equals(rewardItems[i].ID)))
                {
                    itemImages[i].sprite = app.inGameObjectReferences.rewardImages.Find(ri => ri.rewardId.Equals(rewardItems[i].ID)).image;
                }
                else
                {
                    itemImages[i].sprite = resource.sprite;
                }
                itemValuesText[i].fontMaterial = resource.titleMaterial;
            }

            // Size and pivot are read before SetNativeSize, then the pixel pivot is divided by the
            // sprite size to get the 0..1 pivot a RectTransform uses. For example, pivot (64, 32)
            // on a 128x128 sprite gives (0.5, 0.25).
            Vector2 imageSize = itemImages[i].sprite.rect.size;
            Vector2 imagePivot = itemImages[i].sprite.pivot;
            itemImages[i].SetNativeSize();
            itemImages[i].rectTransform.pivot = new Vector2(imagePivot.x / imageSize.x, imagePivot.y / imageSize.y);

            if (rewardItems[i] is ShopData.ShopItem)
            {
                // Shop items show "x" plus the formatted amount, while subscription items show
                // localized text keyed by the item ID.
                itemValuesText[i].text = "x" + NumberFormatter.ToFormattedString(rewardItems[i].Value, false);
            }
            else if (rewardItems[i] is ShopData.SubscriptionShopItem)
            {
                itemValuesText[i].text = Localization.Instance.GetText(rewardItems[i].ID);
            }
        }

        // The day label is 1-based, so slot 0 shows day 1.
        dailyNumberText.text = string.Format(Localization.Instance.GetText("store_daily_dayNumber"), orderIndex + 1);
        // Today needs both the streak to equal this slot and the controller to allow a claim.
        // Otherwise slots at or past the streak are Disabled: with streak 3 and no claim allowed,
        // slot 3 shows Disabled.
        if (app.model.UserModel.Rewards.DailyRewards.CurrentStreak == orderIndex && app.controller.dailyController.CanClaim())
        {
            SetDailyState(DailyState.Today);

            if (orderIndex == 0)
            {
                SetupHand();
            }
        }
        else if (!hasBeenClaimed)
        {
            SetDailyState(DailyState.Disabled);
        }
        else
        {
            SetDailyState(DailyState.Claimed);
        }

        // Set last so OnEnable does not replay a state until Setup has chosen one.
        hasLoaded = true;
    }

    void OnEnable()
    {
        // On re-enable the stored state's trigger is fired again.
        if(hasLoaded)
        {
            SetDailyState(dailyState);
        }
    }

    public void SetDailyState(DailyState state)
    {
        switch (state)
        {
            case DailyState.Disabled:
                // Each trigger is handed to app.ExecuteAfterActive together with the animator's
                // GameObject instead of being set directly.
                app.ExecuteAfterActive(animatorComponent.gameObject, () => { animatorComponent.SetTrigger("Disabled"); });
                break;
            case DailyState.Claimed:
                app.ExecuteAfterActive(animatorComponent.gameObject, () => { animatorComponent.SetTrigger("Claimed"); });
                break;
            case DailyState.Today:
                app.ExecuteAfterActive(animatorComponent.gameObject, () => { animatorComponent.SetTrigger("Today"); });
                // Only the Today state changes the title text. The other states leave it as it
                // was.
                dailyTitleText.text = Localization.Instance.GetText("store_daily_today");
                break;
            default:
                break;
        }

        // The state is stored after every call, including an unknown value that fires no trigger.
        dailyState = state;
    }

    public void ClaimTodayReward()
    {
        // After the first claim the state becomes Claimed, so repeated taps do nothing.
        if (dailyState == DailyState.Today)
        {
            app.hudManager.dailyRewardHUDHandler.handSpine.gameObject.Deactivate();
            SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");
            app.controller.dailyController.SendClaimDaily(DailyItem.Id);
            SetDailyState(DailyState.Claimed);
        }
    }

    private void SetupHand()
    {
        // SetParent with false keeps local values, so the position and scale set next are relative
        // to this slot.
        app.hudManager.dailyRewardHUDHandler.handSpine.SetParent(gameObject.transform, false);

        app.hudManager.dailyRewardHUDHandler.handSpine.anchoredPosition = new Vector2(0, -50);
        app.hudManager.dailyRewardHUDHandler.handSpine.localScale =  new Vector3(0.6f, 0.6f, 0.6f);

        app.hudManager.dailyRewardHUDHandler.handSpine.gameObject.Activate();
    }
}
