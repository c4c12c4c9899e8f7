/*
 * Loads player news and the news feed through GameSparks events. GetNews parses each result entry
 * by its type tag, then asks SocialManager for every sender's purchases to mark VIP senders, so
 * its callback fires only after two round trips. GetFeed tags its request with the remote-config
 * version and a fixed platform. IPopup fills its fields from JSON one by one, in the same way the
 * news types do.
 */
using System;
using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;

public class NewsDB {
    public NewsDB()
    {
    }
    public static void GetNews(Action<List<INews>> newsCB, Action<string> error = null) {
        GamesparksPlugin.Instance.SendRequest("GetNews", delegate(LogEventResponse response) {
            List<INews> newsArray = new List<INews>();

            if (response.ScriptData != null && response.ScriptData.ContainsKey("result")) {
                var data = response.ScriptData.GetGSDataList("result");

                foreach (var value in data) {

                    // Entries whose type matches none of the four names are dropped without
                    // notice.
                    var type = value.GetString("type");
                    if (type.Equals("AttackNews"))
                        newsArray.Add (AttackNews.FromJson (value.JSON));
                    if (type.Equals("StealNews"))
                        newsArray.Add (StealNews.FromJson (value.JSON));
                    if (type.Equals("ReferralNews"))
                        newsArray.Add (ReferralNews.FromJson (value.JSON));
                    if (type.Equals("AcceptedNews"))
                        newsArray.Add (AcceptedNews.FromJson (value.JSON));
                }
                            
            }

            // Ids are collected in news order and may repeat when one sender has several items.
            List<string> playersIds = new List<string>();
            for (int i = 0; i < newsArray.Count; i++)
                playersIds.Add(newsArray[i].SenderId);
            
            SocialManager.GetUsersInfo(playersIds, new List<string>{"PurchasesInfo"}, delegate(Dictionary<string, GSData> gsData) {
                // If no user data comes back, the list is still delivered with IsVIP untouched; a
                // sender absent from the dictionary is likewise skipped.
                if (gsData != null) {
                    for (int i = 0; i < newsArray.Count; i++) {
                        if (gsData.ContainsKey(newsArray[i].SenderId)) {
                            DBData.PurchasesInfo info = (DBData.PurchasesInfo)DBData.PurchasesInfo.FromJson(gsData[newsArray[i].SenderId].GetGSData("PurchasesInfo").JSON);
                            // IsVIP is true only when the sender's subscriptions contain the VIP
                            // key.
                            newsArray[i].IsVIP = info.Subscriptions.ContainsKey(DBData.SubscriptionTypes.VIP);
                        }
                    }
                }
                newsCB(newsArray);
            });
		}, error);
    }

    public static void GetFeed(Action<List<FeedNews>> feedNewsCB, Action<string> error = null) {
		var requestData = new GSRequestData ();
		requestData.AddString("version", MetaDB.CurVersion);
		// The platform value is a fixed string, whatever device runs the code.
		requestData.AddString("appPlatform", "Android");
		GamesparksPlugin.Instance.GetRawFromDB("GetNewsFeed", requestData, delegate(LogEventResponse response) {
			List<FeedNews> feedNews = new List<FeedNews>();

			// Missing script data or a missing result key still yields a call with an empty list.
			if (response.ScriptData != null && response.ScriptData.ContainsKey("result")) {
				var data = response.ScriptData.GetGSDataList("result");

				foreach (var value in data) {
					feedNews.Add(FeedNews.FromJson(value.JSON));
				}

			}
            feedNewsCB(feedNews);
		}, error);
    }
}

[System.Serializable]
public abstract class IPopup {
	public string Title;
	public string SubTitle;
	public bool ShowTimer;
	public string Description;
	public string Image;
	public DateTime StartTime;
	public DateTime EndTime;
	public PopupTypes PopupType;

	/// <summary>
	/// Fills the popup argument, not this instance. An empty string leaves every field as it was,
	/// and an unknown PopupType name makes Enum.Parse throw.
	/// </summary>
	public void FromJsonObj<T>(T popup, string json) where T : IPopup {

		if (!string.IsNullOrEmpty(json)) {
			var jobj = JSONObject.Create(json);

			if (JMng._JMng.HasField("Title", jobj)) 
				popup.Title = JMng._JMng.GetStringField("Title", jobj);
			if (JMng._JMng.HasField("Description", jobj)) 
				popup.Description = JMng._JMng.GetStringField("Description", jobj);
			if (JMng._JMng.HasField("SubTitle", jobj)) 
				popup.SubTitle = JMng._JMng.GetStringField("SubTitle", jobj);
			if (JMng._JMng.HasField("ShowTimer", jobj)) 
				popup.ShowTimer = JMng._JMng.GetBoolField("ShowTimer", jobj);
			if (JMng._JMng.HasField("Image", jobj)) 
				popup.Image = JMng._JMng.GetStringField("Image", jobj);
			if (JMng._JMng.HasField("PopupType", jobj)) 
				popup.PopupType = (PopupTypes) Enum.Parse(typeof(PopupTypes), JMng._JMng.GetStringField("PopupType", jobj));
			if (JMng._JMng.HasField("StartTime", jobj))
				popup.StartTime = DBData.DBUtils.DateTimeFromMilliseconds(JMng._JMng.GetDoubleField("StartTime", jobj));
			if (JMng._JMng.HasField("EndTime", jobj))
				popup.EndTime = DBData.DBUtils.DateTimeFromMilliseconds(JMng._JMng.GetDoubleField("EndTime", jobj));		
		}
	}

	/// <summary>
	/// Each popup type supplies its own action; executedCB is optional.
	/// </summary>
	public abstract void ExecuteEvent(Action executedCB = null);



}
