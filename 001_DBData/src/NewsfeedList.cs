/*
 * Runs the newsfeed popup with two tabs: news rows from INews and feed rows from FeedNews.
 * TrytoGetNews uses the lists cached by NewsPreload, opens only when CanOpen allows it, and hands
 * control back through a callback when the popup closes. Open instead fetches fresh lists. Rows
 * are pooled and reused by index, built a batch at a time in coroutines and shown together at the
 * end. A last-checked time stored in PlayerPrefs decides whether the feed has unseen items and
 * which tab opens first.
 */
using System.Collections;
using System.Collections.Generic;
using DBData;
using UnityEngine;
using UnityEngine.UI;

public class NewsfeedList : MVCElement
{
    [SerializeField]
    private GameObject m_root;

    [SerializeField]
    private GameObject m_listItemPrefab;

    [SerializeField]
    private GameObject m_feedItemPrefab;

    [SerializeField]
    private GameObject m_loading;

    [SerializeField]
    private ScrollRect m_newsScroll;

    [SerializeField]
    private ScrollRect m_feedScroll;

    [SerializeField]
    private NewsInviteItem m_inviteCard;

    [SerializeField]
    private GameObject m_spinsCard;

    [SerializeField]
    private Button m_feedToggleButton;

    [SerializeField]
    private Button m_newsToggleButton;

    /// <summary>
    /// Set by TrytoGetNews and cleared by Open; when it is set, Close calls it instead of turning
    /// gestures back on.
    /// </summary>
    private System.Action newsClosed;
    /// <summary>
    /// Pool of the news rows, reused by index in InstantiateList.
    /// </summary>
    private List<UnityEngine.GameObject> m_invitePool = new List<GameObject>();
    private List<UnityEngine.GameObject> m_feedPool = new List<GameObject>();
    private List<UnityEngine.GameObject> m_newsList = new List<GameObject>();
    private List<FeedHUDHandler> m_feedList = new List<FeedHUDHandler>();
    private List<FeedNews> m_loadedFeed = new List<FeedNews>();
    private List<INews> m_loadedNews = new List<INews>();
    private List<DBData.SocialInfo> m_invites = new List<DBData.SocialInfo>();
    /// <summary>
    /// Set true when Open receives the feed and false when InstantiateFeedList ends; while it is
    /// true, ShowFeedList shows the loading object instead of the feed scroll.
    /// </summary>
    private bool m_feedListLoading = false;
    /// <summary>
    /// Cleared by every SwitchPanels call, and Open calls SwitchPanels before it builds, so the
    /// feed tab can be opened automatically only when no tab switch has happened yet.
    /// </summary>
    private bool isFirstLoad = true;

    public void OnEnable()
    {
        // The back button closes this popup only while it is enabled.
        app.hudManager.interactionManager.AddBackButtonPriority(BackButton);
        SoundManager.instance.TransitionAudioSnapshots("Generic Overlay", SoundManager.instance.shortSnapshotTransitionTime, false);
        SoundManager.instance.PlaySoundEffect("Play_PopUpOpen");
    }

    public void OnDisable()
    {
        app.hudManager.interactionManager.RemoveBackButtonPriority(BackButton);
        SoundManager.instance.TransitionBackSnapshot(SoundManager.instance.shortSnapshotTransitionTime);
        SoundManager.instance.PlaySoundEffect("Play_PopUpClose");
    }

    public void BackButton()
    {
        if (m_root.activeInHierarchy)
        {
            Close();
        }
    }

    /// <summary>
    /// Appends to any invites already held; an empty or null list is replaced first, and duplicates
    /// are not filtered. Close clears the list.
    /// </summary>
    public void SetupInvites(List<DBData.SocialInfo> inviteInfos)
    {
        if (m_invites == null || m_invites.Count == 0)
            m_invites = new List<DBData.SocialInfo>();

        for (int i = 0; i < inviteInfos.Count; i++)
        {
            m_invites.Add(inviteInfos[i]);
        }
    }

    /// <summary>
    /// Requests the news first, then the feed, and calls preloadCB only after both are stored;
    /// preloadCB may be null.
    /// </summary>
    public void NewsPreload(System.Action preloadCB)
    {
        NewsDB.GetNews((news) =>
        {
            Debug.Log("TrytoGetNews news");
            m_loadedNews = news;
            NewsDB.GetFeed((newsFeed) =>
            {
                Debug.Log("TrytoGetNews newsfeed");
                m_loadedFeed = newsFeed;
                
                if (preloadCB != null)
                    preloadCB();
            });
        });
    }

    /// <summary>
    /// Can open when the feed has unseen items (or has never been checked), invites are pending,
    /// any news is cached, or the newsfeed notification flag is set. Even then it returns false
    /// while the pet-quests popup is on its first run and the player's island has reached the
    /// missions requirement.
    /// </summary>
    public bool CanOpen()
    {
        if (!CheckLastInteraction(m_loadedFeed, false)
            || m_invites.Count > 0
            || m_loadedNews.Count > 0
            || app.model.InGameplayModel.canNotify[(int)NotificationType.Newsfeed])
        {
            // Should not show Newsfeed if first Expedition is first step active
            if (app.hudManager.popUpsHandler.petQuestsPopup.isFirstTime && app.model.IslandsModel.PlayerIsland.IslandNumber >= Constants.UnlockIslandRequirement.Missions )
            {
                // Dont show the PopUp
            }
            else
            {
                // Show the popUp
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// When the popup cannot open, the callback runs at once; it is called without a null check, so
    /// it must not be null.
    /// </summary>
    public void TrytoGetNews(System.Action newsClosed)
    {
        if (CanOpen())
        {
            this.newsClosed = newsClosed;
            OpenWithoutLoad();
            // The cached lists are sorted in place by the coroutines, so they stay newest-first
            // afterwards.
            StartInstantiate(m_loadedNews);
            StartCoroutine(InstantiateFeedList(m_loadedFeed));
        }
        else
        {
            newsClosed();
        }
    }

    public void Open()
    {
        newsClosed = null;
        SwitchPanels(true);
        OpenWithoutLoad();
        NewsDB.GetNews((news) =>
        {
            StartCoroutine(InstantiateList(news));
        });

        NewsDB.GetFeed((newsFeed) =>
        {
            m_feedListLoading = true;
            StartCoroutine(InstantiateFeedList(newsFeed));
        });
    }

    /// <summary>
    /// While the feed is still loading, the feed scroll stays hidden; InstantiateFeedList shows it
    /// later by calling OpenFeed or OpenNews.
    /// </summary>
    void ShowFeedList(bool show)
    {
        if (!show)
        {
            m_feedScroll.gameObject.SetActive(false);
            return;
        }

        if (m_feedListLoading)
        {
            m_loading.SetActive(true);
        }
        else
        {
            m_feedScroll.gameObject.SetActive(true);
        }
    }

    public void OpenNews()
    {
        SwitchPanels(true);
    }

    public void OpenFeed()
    {
        SwitchPanels(false);
    }

    /// <summary>
    /// The button sound plays on every switch, including the automatic one made when the feed
    /// finishes building.
    /// </summary>
    public void SwitchPanels(bool isNews)
    {

        SoundManager.instance.PlaySoundEffect("Play_ButtonPressGeneric");

        m_newsScroll.gameObject.SetActive(isNews);

        ShowFeedList(!isNews);

        ToggleTabs(isNews);


        isFirstLoad = false;
    }

    void ToggleTabs(bool isNews)
    {
        m_feedToggleButton.GetComponent<Animator>().SetTrigger(isNews ? "Normal" : "Pressed");
        m_newsToggleButton.GetComponent<Animator>().SetTrigger(isNews ? "Pressed" : "Normal");
    }

    /// <summary>
    /// The spins card shows only if some friend has energy. Old rows are hidden and the loading
    /// object shown before any new rows are built.
    /// </summary>
    void OpenWithoutLoad()
    {
        FlowManager.SetScreen(FlowManager.screen.Newsfeed);
        m_inviteCard.Setup(m_invites);

        SocialManager.instance.GetFriends((friends) =>
        {
            if (friends.Find(f => { return f.HasEnergy == true; }) != null)
            {
                m_spinsCard.SetActive(true);
            }
            else
            {
                m_spinsCard.SetActive(false);
            }
        }, null, false);

        app.hudManager.screenNavigationHandler.ResetLateralMenus(false);
        app.hudManager.interactionManager.DisableGestures();
        ClearList();
        m_root.SetActive(true);
        m_loading.SetActive(true);
    }


    public void StartInstantiate(List<INews> news)
    {
        StartCoroutine(InstantiateList(news));
    }

    /// <summary>
    /// Gestures are turned back on here only when no close callback was given.
    /// </summary>
    public void Close()
    {
        FlowManager.BackPreviousScreen();

        m_invites.Clear();
        m_root.SetActive(false);
        ClearList();
        if (newsClosed != null)
        {
            newsClosed();
        }
        else
        {
            app.hudManager.interactionManager.EnableGestures();
        }
    }

    /// <summary>
    /// Pooled rows are only deactivated and kept for reuse; just the lists of the current rows are
    /// emptied.
    /// </summary>
    public void ClearList()
    {
        foreach (GameObject obj in m_invitePool)
        {
            obj.SetActive(false);
        }
        foreach (GameObject obj in m_feedPool)
        {
            obj.SetActive(false);
        }
        m_newsList.Clear();
        m_feedList.Clear();
    }

    /// <summary>
    /// Returns true only if a stored time exists and no feed item is newer than it. With a stored
    /// time of 1000 and items at 900 and 1200, the result is false. A stored value that cannot be
    /// parsed counts as 0. The new time is written after the comparison, whatever the result.
    /// </summary>
    private bool CheckLastInteraction(List<FeedNews> feedNews, bool setNewTimestamp)
    {
        bool isLastChecked = true;

        if (PlayerPrefs.HasKey("NewsLastChecked"))
        {
            for (int i = 0; i < feedNews.Count; i++)
            {
                double checkTimestamp;
                var feedTimestamp = feedNews[i].Date.MilisecondsFrom1970();

                try
                {
                    checkTimestamp = double.Parse(PlayerPrefs.GetString("NewsLastChecked", "0"));
                }
                catch
                {
                    checkTimestamp = 0;
                }

                if (checkTimestamp < feedTimestamp)
                {
                    isLastChecked = false;
                }
            }
        }
        else
        {
            isLastChecked = false;
        }

        // set seen timestamp
        if (setNewTimestamp)
        {
            PlayerPrefs.SetString("NewsLastChecked", System.DateTime.UtcNow.MilisecondsFrom1970().ToString());
        }

        return isLastChecked;
    }

    /// <summary>
    /// Sorts newest first, reuses or creates a pooled row for each item, fills it and keeps it
    /// hidden, and yields a frame after every 20 rows. All rows are shown together only after the
    /// loading object is hidden.
    /// </summary>
    private IEnumerator InstantiateList(List<INews> news)
    {
        int count = 0;
        // sort by date
        news.Sort((INews a, INews b) =>
        {
            return b.Date.CompareTo(a.Date);
        });

        for (int i = 0; i < news.Count; i++)
        {
            GameObject _listItem;

            if (i >= m_invitePool.Count)
            {
                _listItem = Instantiate(m_listItemPrefab, m_newsScroll.content.transform, false);
                _listItem.GetComponent<RectTransform>().ResetScale();
                _listItem.GetComponent<RectTransform>().ResetPosition();
                m_invitePool.Add(_listItem);
            }
            else
            {
                _listItem = m_invitePool[i];
            }

            m_newsList.Add(_listItem);
            _listItem.GetComponent<NewsHUDHandler>().FillData(news[i]);
            _listItem.SetActive(false);
            count++;

            if (count % 20 == 0)
            {
                yield return null;
            }
        }

        m_loading.SetActive(false);
        foreach (GameObject obj in m_newsList)
        {
            obj.gameObject.SetActive(true);
        }
    }

    private IEnumerator InstantiateFeedList(List<FeedNews> feedNews)
    {
        var count = 0;
        // sort by date
        feedNews.Sort((FeedNews a, FeedNews b) =>
        {
            return b.Date.CompareTo(a.Date);
        });

        for (int i = 0; i < feedNews.Count; i++)
        {
            GameObject _listItem;

            if (i >= m_feedPool.Count)
            {
                _listItem = Instantiate(m_feedItemPrefab, m_feedScroll.content.transform, false);
                _listItem.GetComponent<RectTransform>().ResetScale();
                _listItem.GetComponent<RectTransform>().ResetPosition();
                m_feedPool.Add(_listItem);
            }
            else
            {
                _listItem = m_feedPool[i];
            }
            FeedHUDHandler feedHud = _listItem.GetComponent<FeedHUDHandler>();

            m_feedList.Add(feedHud);
            _listItem.GetComponent<FeedHUDHandler>().SetupData(feedNews[i]);

            if (count % 20 == 0)
            {
                yield return null;
            }
        }
        m_feedListLoading = false;
        m_loading.SetActive(false);
        // This call also records the current time as the last check, so the next CanOpen no longer
        // sees these items as unseen. The feed tab opens only for unseen items on a first load.
        if (!CheckLastInteraction(feedNews, true) && isFirstLoad)
        {
            OpenFeed();
        }
        else
        {
            OpenNews();
        }

        foreach (var feedHud in m_feedList)
        {
            feedHud.gameObject.SetActive(true);
        }
    }
}
