/*
 * Fills a reward card from a ShopData.RewardItem. Each slot in m_items shows one reward entry's
 * sprite, count and localized title, and surplus or unloadable slots are hidden. Texts follow the
 * current language through a subscription to the localization switch event. OnDisable drops that
 * subscription together with an optional countdown that deactivates the card when its end time
 * passes.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RewardItemView : MVCElement
{
    public TextMeshProUGUI m_titleText;
    public TextMeshProUGUI m_descriptionText;
    /// <summary>
    /// Index i of each array below belongs to reward entry i; m_title, m_valueItems and
    /// m_backgroundItems may be empty, and their slot parts are then skipped.
    /// </summary>
    public List<GameObjectArray> m_items;
    public TextMeshProUGUI[] m_title;
    public TextMeshProUGUI[] m_valueItems;
    public GameObject[] m_backgroundItems;
    public Image[] m_spriteItems;

    private ShopData.RewardItem m_rewardItem;
    public ShopData.RewardItem RewardItem
    {
        get
        {
            return m_rewardItem;
        }
    }

    public void Setup(ShopData.RewardItem rewardItem)
    {
        m_rewardItem = rewardItem;

        for (int i = 0; i < m_items.Count; i++)
        {
            //rewards
            if (i < RewardItem.Items.Count)
            {

                for (int j = 0; j < m_items[i].gameObjects.Length; j++)
                {
                    m_items[i].gameObjects[j].Activate();
                    SetActiveItem(i, true);
                }

                double value = 0;

                ShopData shopItem = ShopData.LoadItem(RewardItem.Items[i]);

                // An entry that does not load as ShopData leaves its slot hidden.
                if(shopItem != null)
                {
                    if (shopItem is ShopData.ShopItem)
                    {
                        ResourceImgColor resImageColor = app.inGameObjectReferences.GetImageColor((shopItem as ShopData.ShopItem).ValueResource);
                        // A per-id image in rewardImages overrides the resource's default sprite.
                        if (app.inGameObjectReferences.rewardImages.Exists(ri => ri.rewardId.Equals(shopItem.ID)))
                        {
                            m_spriteItems[i].sprite = app.inGameObjectReferences.rewardImages.Find(ri => ri.rewardId.Equals(shopItem.ID)).image;
                        }
                        else
                        {
                            m_spriteItems[i].sprite = resImageColor.sprite;
                        }
                        // The card title material is set per slot, so the last resolved slot's
                        // material is the one that remains.
                        m_titleText.fontMaterial = resImageColor.titleMaterial;
                    }
                    else if (shopItem is ShopData.SubscriptionShopItem)
                    {
                        SubscriptionImgColor subscriptionImgColor = app.inGameObjectReferences.GetImageColor((shopItem as ShopData.SubscriptionShopItem).ValueResource);
                        if (app.inGameObjectReferences.rewardImages.Exists(ri => ri.rewardId.Equals(shopItem.ID)))
                        {
                            m_spriteItems[i].sprite = app.inGameObjectReferences.rewardImages.Find(ri => ri.rewardId.Equals(shopItem.ID)).image;
                        }
                        else
                        {
                            m_spriteItems[i].sprite = subscriptionImgColor.sprite;
                        }
                        m_titleText.fontMaterial = subscriptionImgColor.titleMaterial;
                    }
                    Vector2 curImageSize = m_spriteItems[i].sprite.rect.size;
                    Vector2 curImagePivot = m_spriteItems[i].sprite.pivot;
                    m_spriteItems[i].SetNativeSize();
                    // Sprite.pivot is in pixels while the RectTransform wants 0 to 1; a 200 by 100
                    // sprite with pivot (100, 20) gives (0.5, 0.2), so the art keeps its anchor
                    // after SetNativeSize.
                    m_spriteItems[i].rectTransform.pivot = new Vector2(curImagePivot.x / curImageSize.x, curImagePivot.y / curImageSize.y);

                    value = shopItem.Value;
                    if (m_valueItems.Length > 0)
                        m_valueItems[i].text = string.Format("<size=-8>x</size>{0}", value.ToFormattedString());
                }
                else
                {
                    for (int j = 0; j < m_items[i].gameObjects.Length; j++)
                    {
                        m_items[i].gameObjects[j].Deactivate();
                    }
                }
            }
            else
            {
                for (int j = 0; j < m_items[i].gameObjects.Length; j++)
                {
                    m_items[i].gameObjects[j].Deactivate();
                }
            }
        }

        // Removing before adding keeps repeated Setup calls from subscribing twice.
        Localization.Instance.OnLanguageSwitchEvent -= OnLanguageSwitch;
        Localization.Instance.OnLanguageSwitchEvent += OnLanguageSwitch;

        OnLanguageSwitch();
    }

    TimerRoutine m_timerRoutine;

    /// <summary>
    /// Remaining time is taken once from UTC now and then reduced by each tick's elapsed seconds,
    /// truncated to whole milliseconds. With an end 10 s away and ticks every second, the card
    /// deactivates around the tenth tick.
    /// </summary>
    public void SetupTimer(DateTime endtime)
    {
        TimeSpan timeRemaining = endtime - DateTime.UtcNow;

        float totalElapsed = 0;
        m_timerRoutine = TimerRoutine.CreateTimer(gameObject, 1f,
        (elapsed) =>
        {
            totalElapsed += elapsed;
            timeRemaining = timeRemaining.Subtract(new TimeSpan(0, 0, 0, 0, (int)(elapsed * 1000)));

            if (timeRemaining.TotalSeconds <= 0)
                gameObject.Deactivate();
        });
    }

    /// <summary>
    /// Shows or hides one slot's background, value and title; empty arrays are skipped, and
    /// non-empty ones must reach index.
    /// </summary>
    public void SetActiveItem(int index, bool setActive)
    {
        if (m_backgroundItems.Length > 0)
            m_backgroundItems[index].SetActive(setActive);
        if (m_valueItems.Length > 0)
            m_valueItems[index].gameObject.SetActive(setActive);
        if (m_title.Length > 0)
            m_title[index].gameObject.SetActive(setActive);
    }

    /// <summary>
    /// Card texts use the reward Id and the Id plus "_d". Slot titles use the resource's
    /// localization key for shop items and "subscription_" plus the resource name for other
    /// entries.
    /// </summary>
    public void OnLanguageSwitch()
    {
        m_titleText.text = Localization.Instance.GetText(RewardItem.Id);
        m_descriptionText.text = Localization.Instance.GetText(RewardItem.Id + "_d");
        for (int i = 0; i < m_items.Count; i++)
        {
            //rewards
            if (i < RewardItem.Items.Count)
            {
                ShopData shopItem = ShopData.LoadItem(RewardItem.Items[i]);

                if (shopItem != null && m_title.Length > 0)
                {
                    if (shopItem is ShopData.ShopItem)
                    {
                        m_title[i].text = Localization.Instance.GetText(ExtensionDBData.LocalizationKey((shopItem as ShopData.ShopItem).ValueResource));
                    }
                    else
                    {
                        m_title[i].text = Localization.Instance.GetText("subscription_" + (shopItem as ShopData.SubscriptionShopItem).ValueResource.ToString());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Both cleanups run on every disable, so a re-enabled card gets no language updates or
    /// countdown until Setup or SetupTimer runs again.
    /// </summary>
    public void OnDisable()
    {
        Localization.Instance.OnLanguageSwitchEvent -= OnLanguageSwitch;

        if (m_timerRoutine != null)
        {
            m_timerRoutine.StopTimer();
        }
    }
}
