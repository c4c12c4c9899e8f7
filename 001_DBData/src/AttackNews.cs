/*
 * Builds news records about actions between players from JSON text. Each of the four news types
 * has a private constructor that fills defaults and a static FromJson that creates an instance.
 * FromJson then overwrites only the fields present in the parsed object, reading each through
 * JMng._JMng. The shared fields live in INews, so every FromJson repeats the same UserId,
 * SenderId, SenderSocialInfo and Date reads before its own fields. Null or empty input skips
 * parsing and returns the defaults unchanged.
 */
using DBData;

using System;

/// <summary>
/// Base for the news types below. Their constructors set UserId, SenderSocialInfo and Date but not
/// SenderId or IsVIP, which keep the language defaults null and false unless assigned.
/// </summary>
public class INews
{
    public string UserId;
    public string SenderId;
    public SocialInfo SenderSocialInfo;
    /// <summary>
    /// Defaults to the construction time in UTC. FromJson replaces it with the value that
    /// DBUtils.DateTimeFromMilliseconds builds from the numeric Date field.
    /// </summary>
    public DateTime Date;
    public bool IsVIP;
}

public class AttackNews : INews
{
    public int BuildingId;
    public bool Defense;
    public bool BuildingProtected;

    /// <summary>
    /// Private, so instances come only from FromJson. The values set here are what the caller gets
    /// for any field the JSON omits.
    /// </summary>
    private AttackNews()
    {
        UserId = string.Empty;
        SenderSocialInfo = new SocialInfo(string.Empty, string.Empty, string.Empty, string.Empty);
        Date = DateTime.UtcNow;
        // -1 is what remains when the JSON has no BuildingId field.
        BuildingId = -1;
        Defense = false;
        BuildingProtected = false;
    }

    /// <summary>
    /// A field is copied only when HasField reports it. For input {"BuildingId":5} the result has
    /// BuildingId 5, an empty UserId, a null SenderId, Defense and BuildingProtected false, and
    /// Date set to the current UTC time.
    /// </summary>
    public static AttackNews FromJson( string json)
    {
        AttackNews news = new AttackNews();

        if (!string.IsNullOrEmpty(json))
        {
            JSONObject data = JSONObject.Create(json);

            if (JMng._JMng.HasField("UserId", data))
            {
                news.UserId = JMng._JMng.GetStringField("UserId", data);
            }
            if (JMng._JMng.HasField("SenderId", data))
            {
                news.SenderId = JMng._JMng.GetStringField("SenderId", data);
            }
            if (JMng._JMng.HasField("SenderSocialInfo", data))
            {
                // The nested object is read back out as a JSON string and parsed separately by
                // SocialInfo.FromJson, which replaces the empty placeholder from the constructor.
                news.SenderSocialInfo = SocialInfo.FromJson(JMng._JMng.GetJSONString("SenderSocialInfo", data));
            }
            if (JMng._JMng.HasField("Date", data))
            {
                news.Date = DBUtils.DateTimeFromMilliseconds(JMng._JMng.GetDoubleField("Date", data));
            }
            if (JMng._JMng.HasField("BuildingId", data))
            {
                news.BuildingId = JMng._JMng.GetIntField("BuildingId", data);
            }
            if (JMng._JMng.HasField("Defense", data))
            {
                news.Defense = JMng._JMng.GetBoolField("Defense", data);
            }
            if (JMng._JMng.HasField("BuildingProtected", data))
            {
                news.BuildingProtected = JMng._JMng.GetBoolField("BuildingProtected", data);
            }
        }
        return news;
    }
}

/// <summary>
/// Follows the same parsing pattern as AttackNews, with Cash as its only extra field; Cash stays 0
/// when the key is absent.
/// </summary>
public class StealNews : INews
{
    public double Cash;

    private StealNews()
    {
        UserId = string.Empty;
        SenderSocialInfo = new SocialInfo(string.Empty, string.Empty, string.Empty, string.Empty);
        Date = DateTime.UtcNow;
        Cash = 0;
    }

    public static StealNews FromJson(string json)
    {
        StealNews news = new StealNews();

        if (!string.IsNullOrEmpty(json))
        {
            JSONObject data = JSONObject.Create(json);

            if (JMng._JMng.HasField("UserId", data))
            {
                news.UserId = JMng._JMng.GetStringField("UserId", data);
            }
            if (JMng._JMng.HasField("SenderId", data))
            {
                news.SenderId = JMng._JMng.GetStringField("SenderId", data);
            }
            if (JMng._JMng.HasField("SenderSocialInfo", data))
            {
                news.SenderSocialInfo = SocialInfo.FromJson(JMng._JMng.GetJSONString("SenderSocialInfo", data));
            }
            if (JMng._JMng.HasField("Date", data))
            {
                news.Date = DBUtils.DateTimeFromMilliseconds(JMng._JMng.GetDoubleField("Date", data));
            }
            if (JMng._JMng.HasField("Cash", data))
            {
                news.Cash = JMng._JMng.GetDoubleField("Cash", data);
            }
        }
        return news;
    }
}

/// <summary>
/// Carries only the shared INews fields; its FromJson reads the same four keys as the others and
/// nothing else.
/// </summary>
public class InviteNews : INews
{

    private InviteNews()
    {
        UserId = string.Empty;
        SenderSocialInfo = new SocialInfo(string.Empty, string.Empty, string.Empty, string.Empty);
        Date = DateTime.UtcNow;
    }

    public static InviteNews FromJson(string json)
    {
        InviteNews news = new InviteNews();

        if (!string.IsNullOrEmpty(json))
        {
            JSONObject data = JSONObject.Create(json);


            if (JMng._JMng.HasField("UserId", data))
            {
                news.UserId = JMng._JMng.GetStringField("UserId", data);
            }
            if (JMng._JMng.HasField("SenderId", data))
            {
                news.SenderId = JMng._JMng.GetStringField("SenderId", data);
            }
            if (JMng._JMng.HasField("SenderSocialInfo", data))
            {
                news.SenderSocialInfo = SocialInfo.FromJson(JMng._JMng.GetJSONString("SenderSocialInfo", data));
            }
            if (JMng._JMng.HasField("Date", data))
            {
                news.Date = DBUtils.DateTimeFromMilliseconds(JMng._JMng.GetDoubleField("Date", data));
            }
        }
        return news;
    }
}

/// <summary>
/// Differs from InviteNews only by type; both parse exactly the same four keys.
/// </summary>
public class ReferralNews : INews
{

    private ReferralNews()
    {
        UserId = string.Empty;
        SenderSocialInfo = new SocialInfo(string.Empty, string.Empty, string.Empty, string.Empty);
        Date = DateTime.UtcNow;
    }

    public static ReferralNews FromJson(string json)
    {
        ReferralNews news = new ReferralNews();

        if (!string.IsNullOrEmpty(json))
        {
            JSONObject data = JSONObject.Create(json);


            if (JMng._JMng.HasField("UserId", data))
            {
                news.UserId = JMng._JMng.GetStringField("UserId", data);
            }
            if (JMng._JMng.HasField("SenderId", data))
            {
                news.SenderId = JMng._JMng.GetStringField("SenderId", data);
            }
            if (JMng._JMng.HasField("SenderSocialInfo", data))
            {
                news.SenderSocialInfo = SocialInfo.FromJson(JMng._JMng.GetJSONString("SenderSocialInfo", data));
            }
            if (JMng._JMng.HasField("Date", data))
            {
                news.Date = DBUtils.DateTimeFromMilliseconds(JMng._JMng.GetDoubleField("Date", data));
            }
        }
        return news;
    }
}
