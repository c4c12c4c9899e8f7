/*
 * Holds one news-feed item and builds it from JSON; every field starts at a default, so a missing
 * key keeps empty text or the creation time in UTC.
 */
using System;

using GameSparks.Core;

public class FeedNews {
	public string Title;
	public string Description;
	public string Image;
	public DateTime Date;

	private FeedNews()
	{
		this.Title = string.Empty;
		this.Description = string.Empty;
		this.Image = string.Empty;
		this.Date = DateTime.UtcNow;
	}

	public static FeedNews FromJson(string json) {
		var data = new FeedNews ();

		// Null or empty JSON yields an item holding only those defaults, never a null result.
		if (!string.IsNullOrEmpty(json))
		{
			var jobj = JSONObject.Create(json);
			if (JMng._JMng.HasField("Title", jobj))
				data.Title = JMng._JMng.GetStringField ("Title", jobj);
			if (JMng._JMng.HasField("Description", jobj))
				data.Description = JMng._JMng.GetStringField ("Description", jobj);
			if (JMng._JMng.HasField("Image", jobj))
				data.Image = JMng._JMng.GetStringField ("Image", jobj);
			if (JMng._JMng.HasField("Date", jobj))
				data.Date = DBData.DBUtils.DateTimeFromMilliseconds(JMng._JMng.GetDoubleField("Date", jobj));		
		}
		return data;
	}
}
