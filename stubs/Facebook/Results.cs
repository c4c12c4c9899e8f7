// Stand-in for the Facebook SDK's result interfaces (Facebook.Unity.IResult, ILoginResult,
// IGraphResult, IAppRequestResult, IShareResult) and one plain result that carries them:
// either cancelled or failed with an error, as every call ends here.
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;

namespace Facebook.Unity
{
	public interface IResult
	{
		string Error { get; }

		IDictionary<string, object> ResultDictionary { get; }

		string RawResult { get; }

		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
	}

	public interface IAppRequestResult : IResult
	{
	}

	public interface IShareResult : IResult
	{
	}

	class FacebookResult : ILoginResult, IGraphResult, IAppRequestResult, IShareResult
	{
		public string Error { get; private set; }

		public IDictionary<string, object> ResultDictionary { get; private set; }

		public string RawResult { get; private set; }

		public bool Cancelled { get; private set; }

		FacebookResult(Dictionary<string, object> answer)
		{
			ResultDictionary = answer;
			RawResult = Json.Serialize(answer);
		}

		public static FacebookResult Cancel()
		{
			FacebookResult result = new FacebookResult(new Dictionary<string, object> { { "cancelled", true } });
			result.Cancelled = true;
			return result;
		}

		public static FacebookResult Fail(string error)
		{
			FacebookResult result = new FacebookResult(new Dictionary<string, object> { { "error", error } });
			result.Error = error;
			return result;
		}
	}
}
