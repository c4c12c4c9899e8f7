/*
 * Keeps the static state for offering rewarded videos that grant a resource, with one
 * ResourcesAdsInfo per resource type. PopulateCachedAdsInfo caches the server AdsInfo rows and the
 * current day. PopulateResourceList then copies each row's last-interaction day and watch count
 * into the matching resourcesList entry, zeroing the count when that day differs from curDay.
 * GetIndexUpdate walks resourcesList round-robin from the entry after currentAdIndex to pick the
 * next resource to offer, and UpdateIndex stores that pick in currentAdIndex and adsAvailable.
 * resourcesList must be filled before any of this runs, because the methods that read it never
 * check it for null.
 */
using DBData;
using System.Collections.Generic;
using UnityEngine;

public static class AdsUtils 
{
    /// <summary>
    /// Last list passed to PopulateCachedAdsInfo; PopulateResourceList falls back to it when called
    /// without a list.
    /// </summary>
    public static List<DBData.AdsInfo> cachedAdsInfo = null;
    public static List<ResourcesAdsInfo> resourcesList = null;
    /// <summary>
    /// Index into resourcesList of the resource on offer, or -1 after UpdateIndex finds none;
    /// GetIndexUpdate starts its search one past it.
    /// </summary>
    public static int currentAdIndex = 0;
    public static int rewardedVideoTimer = 0;

    /// <summary>
    /// Mirrors whether the last UpdateIndex found a resource; IsAdAvailable returns it.
    /// </summary>
    public static bool adsAvailable = false;
    /// <summary>
    /// Set when GetIndexUpdate chooses a resource and cleared by LogOfferAdEvent, so each choice
    /// produces at most one offer log.
    /// </summary>
    public static bool logAvailable = false;

    /// <summary>
    /// Day value compared with each resource's lastInteraction; a mismatch means the stored watch
    /// count belongs to an earlier day and is reset.
    /// </summary>
    public static int curDay = 0;

    //PopulateResourceList -> UpdateListVideosWatched -> UpdateIndex(Most Important) -> IsAdAvailable or GetCurrentResource (on UI refresh)

    public static ResourcesAdsInfo GetResourceInfoByName(string resourceName)
    {
        // Matches on the enum's name and returns null when no entry has that type.
        return resourcesList.Find(x => x.type.ToString() == resourceName);
    }

    public static ResourcesAdsInfo GetResourceInfoByName(UserResourcesKey resourceName)
    {
        return resourcesList.Find(x => x.type == resourceName);
    }

    public static void PopulateCachedAdsInfo(List<DBData.AdsInfo> adsInfo, int day)
    {
        cachedAdsInfo = adsInfo;
        curDay = day;
    }

    public static void PopulateResourceList(List<DBData.AdsInfo> adsInfo = null)
    {
        // Exits only when both the given list and the cache are null or empty. A non-null but
        // empty list is not replaced by the cache, so the loop then finds no rows and changes
        // nothing.
        if (adsInfo == null || adsInfo.Count == 0)
        {
            if (cachedAdsInfo == null || cachedAdsInfo.Count == 0)
                return;
        }

        if (adsInfo == null)
            adsInfo = cachedAdsInfo;

        for (int i = 0; i < resourcesList.Count; i++)
        {
            // Looks up the server row for this entry's resource type; entries with no row keep
            // their current values.
            DBData.AdsInfo currentResource = adsInfo.Find(x => resourcesList[i].type == x.Resource);
            if (currentResource != null)
            {
                resourcesList[i].lastInteraction = currentResource.LastInteractionDate;
                // Compares the stored day with curDay: a row from an earlier day counts as zero
                // videos watched, otherwise the server's WatchedTimes is kept.
                if (resourcesList[i].HasTimeToRefreshPassed)
                {
                    resourcesList[i].videosPerRefreshWatched = 0;
                }
                else
                    resourcesList[i].videosPerRefreshWatched = currentResource.WatchedTimes;
            }
        }
    }

    private static void UpdateResourceStats(string resourceName)
    {
        ResourcesAdsInfo resource = GetResourceInfoByName(resourceName);

        // Only the watch count is reset here; lastInteraction keeps its old day.
        if (curDay != resource.lastInteraction)
        {
            resource.videosPerRefreshWatched = 0;
        }
    }

    private static void UpdateResourceStats(ResourcesAdsInfo rai)
    {

        if (curDay != rai.lastInteraction)
        {
            rai.videosPerRefreshWatched = 0;
        }
    }

    public static bool CanShowAd(string resourceName)
    {
        ResourcesAdsInfo selectedResource = GetResourceInfoByName(resourceName);
        // Resets the count first if the day changed, then returns true exactly when the watched
        // count has reached videosPerRefresh.
        UpdateResourceStats(selectedResource);

        if (selectedResource.HasWatchedAllVideosPerRefresh)
            return true;

        return false;
    }

    public static int GetResourcesReward(string resourceName)
    {
        ResourcesAdsInfo selectedResource = GetResourceInfoByName(resourceName);
        return selectedResource.valuePerVideo;
    }

    public static void UpdateListVideosWatched()
    {
        for (int i = 0; i < resourcesList.Count; i++)
        {
            // Unlike PopulateResourceList, this also stamps lastInteraction with curDay, so
            // HasTimeToRefreshPassed reads false afterwards until curDay changes.
            if (resourcesList[i].HasTimeToRefreshPassed)
            {
                resourcesList[i].videosPerRefreshWatched = 0;
                resourcesList[i].lastInteraction = curDay;    
            }
        }
    }

    public static void GetIndexUpdate(System.Action<int> currentIndex)
    {
        // Outside the default gameplay state no resource is offered, and the callback receives -1
        // at once.
        if (MVCApplication.instance.gameStatus != GameStatus.GAMEPLAY_DEFAULT)
        {
            currentIndex(-1);
            return;
        }
        InventoryManager.instance.GetResources(DActionExtension.addAction<UserResources>(MVCApplication.instance, (usrResources) =>
        {
            int chosenIndex = -1;

            // The search starts one past the current offer and wraps. With 3 entries and
            // currentAdIndex 1, the loop visits 2, 0, then 1, so the current resource comes last;
            // with currentAdIndex -1 it starts at 0.
            int candidateIndex = (currentAdIndex + 1 < resourcesList.Count) ? currentAdIndex + 1 : 0;

            for (int i = 0; i < resourcesList.Count; i++)
            {
                // A candidate qualifies when it still has videos left this refresh, the player
                // holds less of that resource than walletThreshold, and the player's island number
                // has reached islandToStart.
                if (!resourcesList[candidateIndex].HasWatchedAllVideosPerRefresh)
                {
                    if (candidateIndex != currentAdIndex || (candidateIndex == currentAdIndex && chosenIndex == -1))
                    {
                        if (usrResources[resourcesList[candidateIndex].type] < resourcesList[candidateIndex].walletThreshold)
                        {

                            if (MVCApplication.instance.model.IslandsModel.PlayerIsland.IslandNumber >= resourcesList[candidateIndex].islandToStart)
                            {
                                chosenIndex = candidateIndex;
                            }
                        }
                    }
                }

                // Stops at the first qualifying resource other than the current one; the current
                // one can only be chosen on the final step, when nothing else qualified.
                if (candidateIndex != currentAdIndex && chosenIndex != -1)
                {
                    break;
                }

                candidateIndex++;
                if (candidateIndex >= resourcesList.Count)
                {
                    candidateIndex = 0;
                }
            }

            if (chosenIndex != -1)
            {
                // Arms a single offer log for LogOfferAdEvent.
                logAvailable = true;
            }

            currentIndex(chosenIndex);
        }), true, true);
    }

    public static void LogOfferAdEvent()
    {
        if (logAvailable)
        {
            // Cleared before the resource lookup, so repeated calls log once per selection.
            logAvailable = false;

            InventoryManager.instance.GetResources(DActionExtension.addAction<UserResources>(MVCApplication.instance, (usrResources) =>
            {
                // Reads currentAdIndex when the callback runs, so it relies on UpdateIndex having
                // stored a non-negative index.
                Firebase.Analytics.FirebaseAnalytics.LogEvent("Ads_VideoOffered",
                    new Firebase.Analytics.Parameter("ResourceOffered", resourcesList[currentAdIndex].type.ToString()),
                    new Firebase.Analytics.Parameter("Placement", "RouletteBunny"),
                    new Firebase.Analytics.Parameter("OfferedNumber", resourcesList[currentAdIndex].videosPerRefreshWatched.ToString()));

				UserResourcesKey resource = resourcesList[currentAdIndex].type;

                AnalyticsPlugin.LogEvent("Ads", new Dictionary<string, string>() {
					{ "Island_Progress", ((int)(IslandUtils.PlayerIslandCompletedPercentage() * 100.0f)).ToString() },
					{ "Screen", FlowManager.screen.Roulette.ToString() },
					{ "Wallet_Shields", usrResources[UserResourcesKey.Shields].ToString() },
					{ "Resource", resource.ToString() },
					{ "Resource_Value", usrResources.ToString() },
					{ "Resource_Value_Wallet", usrResources[resource].ToString() },
					{ "Status", "Offered" }
                });

                AnalyticsPlugin.LogAppsFlyerOnly("Offered", new Dictionary<string, string>() {
                    { "Island_Progress", ((int)(IslandUtils.PlayerIslandCompletedPercentage() * 100.0f)).ToString() },
                    { "Screen", FlowManager.screen.Roulette.ToString() },
                    { "Wallet_Shields", usrResources[UserResourcesKey.Shields].ToString() },
                    { "Resource", resource.ToString() },
                    { "Resource_Value", resourcesList[currentAdIndex].type.ToString() },
                    { "Resource_Value_Wallet", usrResources[resource].ToString() }
                });
            }), true, true);
        }
    }

    public static void UpdateIndex()
    {
        // The index arrives through the callback, so currentAdIndex and adsAvailable change only
        // when GetIndexUpdate invokes it.
        GetIndexUpdate((index) =>
        {
            currentAdIndex = index;

            if (currentAdIndex >= 0)
            {
                adsAvailable = true;
            }
            else
            {
                adsAvailable = false;
            }
        });
    }
    public static ResourcesAdsInfo GetCurrentResource()
    {
        // Valid only while currentAdIndex is non-negative, that is, after UpdateIndex found a
        // resource; check IsAdAvailable first.
        return resourcesList[currentAdIndex];
    }

    public static bool IsAdAvailable()
    {
        return adsAvailable;
    }

}

/// <summary>
/// Per-resource ad settings and progress: the video limit per refresh of curDay, the reward per
/// video, and the wallet and island gates that GetIndexUpdate checks.
/// </summary>
public class ResourcesAdsInfo
{
    public DBData.UserResourcesKey type;
    public int videosPerRefresh;
    public int valuePerVideo;
    public int lastInteraction;
    /// <summary>
    /// Videos watched since the day in lastInteraction; reset to 0 whenever that day no longer
    /// matches curDay.
    /// </summary>
    public int videosPerRefreshWatched;
    /// <summary>
    /// This resource is offered only while the player's amount of it is strictly below this value.
    /// </summary>
    public int walletThreshold;
    /// <summary>
    /// Lowest player island number at which this resource can be offered.
    /// </summary>
    public int islandToStart;


    public bool HasWatchedAllVideosPerRefresh
    {
        get
        {
            // True once the count reaches the limit, e.g. limit 3 after 3 views; a limit of 0
            // always reads true.
            return (videosPerRefresh <= videosPerRefreshWatched);
        }
    }

    public bool HasTimeToRefreshPassed
    {
        get
        {
            return (AdsUtils.curDay != lastInteraction);
        }
    }
}
