/*
 * Builds an INews entry from a JSON string. It starts from defaults of empty strings, an all-empty
 * SocialInfo and the current UTC time, then overwrites only the fields present in the JSON.
 */
using System;

using DBData;
using GameSparks.Api.Responses;
using GameSparks.Core;

public class AcceptedNews : INews {
	private AcceptedNews ()
	{
		this.UserId = string.Empty;
		this.SenderSocialInfo = new SocialInfo(string.Empty, string.Empty, string.Empty, string.Empty);
		this.Date = DateTime.UtcNow;
    }

    public static AcceptedNews FromJson(string json) {
        var data = new AcceptedNews ();

		// A null or empty string returns the defaults untouched, and SenderId is then left unset.
		if (!string.IsNullOrEmpty(json))
		{
			var jobj = JSONObject.Create(json);
			if (JMng._JMng.HasField("UserId", jobj))
				data.UserId = JMng._JMng.GetStringField ("UserId", jobj);
			if (JMng._JMng.HasField("SenderId", jobj))
				data.SenderId = JMng._JMng.GetStringField ("SenderId", jobj);
			if (JMng._JMng.HasField("SenderSocialInfo", jobj))
				data.SenderSocialInfo = SocialInfo.FromJson(JMng._JMng.GetJSONString("SenderSocialInfo", jobj));
			if (JMng._JMng.HasField("Date", jobj))
				data.Date = DBUtils.DateTimeFromMilliseconds(JMng._JMng.GetDoubleField("Date", jobj));		
		}
        return data;
    }
}
