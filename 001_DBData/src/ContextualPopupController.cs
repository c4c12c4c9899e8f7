/*
 * Loads contextual popups from the server into the model, decides which ones the player should
 * see, and shows one of them at random. On the "start.two" notification, PreloadPopups parses each
 * server entry into an IPopup and appends it to the model's PopupList. PreloadPromotions caches
 * shop promotions in loadedPromotions, and ShowPopup and CanShowPopups turn those into
 * BundlePopups, leaving out offers the player already bought. A popup is eligible when CheckIfSeen
 * says it is unseen, using a last-seen time kept in PlayerPrefs under "lastSeen_" plus a key, a
 * server-set recurrence, the popup's start time and a five-hour urgency window before its end.
 * ExecuteViablePopups shows the chosen popup and writes its last-seen time back under that same
 * key.
 */
using GameSparks.Core;
using UnityEngine;
using System;
using System.Collections.Generic;
using DBData;
using GameSparks.Api.Responses;

public class ContextualPopupController : InGamePlayNotifiable
{
	private Action OnClose;
	/// <summary>
	/// Filled only by PreloadPromotions, so bundle popups can be offered only after that call has
	/// completed.
	/// </summary>
	private List<Promotion> loadedPromotions = new List<Promotion>();

	public override void MVCStart()
	{
	}

	public override void OnInGamePlayNotification(string action, UnityEngine.Object target, params object[] data)
	{
		switch (action)
		{
			case "start.one":
				break;
			case "start.two":
			{
				PreloadPopups();
				break;
			}
			default:
				break;
		}
	}

	/// <summary>
	/// Every PopupType value, Info or otherwise, is currently built as an InfoPopup from the same
	/// JSON; only the PopupType field selects the branch.
	/// </summary>
	public void PreloadPopups()
	{
		PopupsDB.GetPopups((List<GSData> popupList) =>
		{
			foreach (var p in popupList)
			{
				IPopup popup;
				JSONObject json = JSONObject.Create(p.JSON);
				// Enum.Parse throws if the "PopupType" string does not match a PopupTypes name,
				// which stops the loop for the remaining entries.
				PopupTypes popupType = (PopupTypes)Enum.Parse(typeof(PopupTypes), JMng._JMng.GetStringField("PopupType", json));

				switch (popupType)
				{
					case PopupTypes.Info:
						popup = new InfoPopup().FromJson(p.JSON);
						break;
					default:
						popup = new InfoPopup().FromJson(p.JSON);
						break;
				}

				app.model.ContextualPopupModel.PopupList.Add(popup);
			}
		});
	}
	
	/// <summary>
	/// The key is the Title for an InfoPopup and the OfferID for a BundlePopup, and is empty for
	/// any other type. With no stored value, the default is 99 days ago, so a never-shown popup
	/// counts as long unseen.
	/// </summary>
	public DateTime GetPopupLastSeenTime(IPopup currPopup)
	{
		var key = string.Empty;

		if (currPopup is InfoPopup)
		{
			key = currPopup.Title;
		}
		else if (currPopup is BundlePopup)
		{
			key = ((BundlePopup) currPopup).OfferID;
		}

		DateTime lastSeen = DateTime.Parse(PlayerPrefs.GetString("lastSeen_" + key, DateTime.Now.ToUniversalTime().AddDays(-99).ToString()));

		return lastSeen;
	}

	/// <summary>
	/// Returns false, meaning "show it", when the popup was last seen before its StartTime, when it
	/// is urgent, or when the recurrence has passed. Example: recurrence 3600 s and last seen two
	/// hours ago gives timeDif = +1 h, which is at least 0, so false.
	/// </summary>
	public bool CheckIfSeen(IPopup currPopup)
	{
		DateTime lastSeenTime = GetPopupLastSeenTime(currPopup);

		TimeSpan recurrence = new TimeSpan(0, 0, app.serverJsonManager.GetIntField("ContexualPopupRecurrence", null));

		var timeDif = DateTime.Now.AddMilliseconds(-recurrence.TotalMilliseconds) - lastSeenTime;
		if (lastSeenTime < currPopup.StartTime || CheckIfUrgent(currPopup) || timeDif.TotalMilliseconds >= 0)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Urgent means at most 5 hours remain (this also holds after EndTime) and the popup was last
	/// seen more than 5 hours before EndTime. Example: EndTime 18:00, now 14:00, last seen 12:00,
	/// which is earlier than 13:00, so true. Once shown at 14:00, it is no longer urgent.
	/// </summary>
	public bool CheckIfUrgent(IPopup currPopup)
	{
		var hoursRemaining = currPopup.EndTime - DateTime.UtcNow;
		var popupEndTime = currPopup.EndTime;
		var lastSeenTime = GetPopupLastSeenTime(currPopup);

		if (hoursRemaining.TotalHours <= 5 && lastSeenTime < popupEndTime.AddHours(-5))
		{
			return true;
		}

		return false;
	}

	public void PreloadPromotions(Action preloadCB = null)
	{
		app.controller.shopController.GetPromotions((List<Promotion> promotions)=>
		{
			loadedPromotions = promotions;

			if (preloadCB != null)
			{
				preloadCB();
			}
		});
	}

	/// <summary>
	/// Popups in the model list are filtered by type and by CheckIfSeen. For Bundle,
	/// promotion-based popups are added inside the purchases callback, so the popup is shown
	/// asynchronously.
	/// </summary>
	public void ShowPopup(PopupTypes popupType, Action closeCB = null)
	{
		var viablePopups = new List<IPopup>();

		for(var i=0; i<app.model.ContextualPopupModel.PopupList.Count; i++)
		{
			var popup = app.model.ContextualPopupModel.PopupList[i];
			if (popup.PopupType == popupType && !CheckIfSeen(popup))
			{
				viablePopups.Add(app.model.ContextualPopupModel.PopupList[i]);
			}
		}

		if (popupType == PopupTypes.Bundle)
		{
			app.controller.shopController.GetUserPurchases((purchasesInfo) =>
			{
				for (int i = 0; i < loadedPromotions.Count; i++)
				{
					BundlePopup popup = new BundlePopup();
					popup.LoadFromPromotion(loadedPromotions[i]);

					if (!purchasesInfo.ItemsPurchased.ContainsKey(loadedPromotions[i].OfferID) && !CheckIfSeen(popup))
					{
						viablePopups.Add(popup);
					}
				}

				ExecuteViablePopups(viablePopups, closeCB);
			}, true);
		}
		else
		{
			ExecuteViablePopups(viablePopups, closeCB);
		}
	}

	/// <summary>
	/// The callback runs only for the Bundle type; for any other type canShowCB is never invoked.
	/// </summary>
	public void CanShowPopups(PopupTypes popupType, Action<bool> canShowCB)
	{
		if (popupType == PopupTypes.Bundle)
		{
			app.controller.shopController.GetUserPurchases((purchasesInfo) =>
			{
				var popups = new List<IPopup>();
				for (int i = 0; i < loadedPromotions.Count; i++)
				{
					BundlePopup popup = new BundlePopup();
					popup.LoadFromPromotion(loadedPromotions[i]);

					if (!purchasesInfo.ItemsPurchased.ContainsKey(loadedPromotions[i].OfferID) && !CheckIfSeen(popup))
					{
						popups.Add(popup);
					}
				}

				if (popups.Count > 0)
				{
					canShowCB(true);
				}
				else
				{
					canShowCB(false);
				}
			}, true);
		}
	}

	/// <summary>
	/// Range(int, int) excludes its upper bound, so rnd is a valid index. With an empty list,
	/// closeCB runs immediately so the caller's flow still continues.
	/// </summary>
	private void ExecuteViablePopups(List<IPopup> viablePopups, Action closeCB)
	{
		if (viablePopups.Count > 0)
		{
			var rnd = UnityEngine.Random.Range(0, viablePopups.Count);
			app.hudManager.popUpsHandler.contextualPopup.Setup(viablePopups[rnd], closeCB);

			if (viablePopups[rnd] is InfoPopup)
			{
				// Stored as local DateTime.Now text, which GetPopupLastSeenTime reads back with
				// DateTime.Parse.
				PlayerPrefs.SetString("lastSeen_" + viablePopups[rnd].Title, DateTime.Now.ToString()); 
			}
			else if (viablePopups[rnd] is BundlePopup)
			{
				PlayerPrefs.SetString("lastSeen_" + ((BundlePopup) viablePopups[rnd]).OfferID, DateTime.Now.ToString());
			}

		}
		else
		{
			if (closeCB != null)
			{
				closeCB();
			}
		}
	}
}
