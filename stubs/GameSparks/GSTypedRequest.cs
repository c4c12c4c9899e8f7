// Stand-in for the GameSparks SDK's typed request and response bases (GameSparks.Core.GSTypedRequest and
// GSTypedResponse): a request is its JSON data with an "@class" name; Send hands the JSON text to the
// game-server stand-in through GS, and the reply's JSON arrives on a later frame as the typed response.
using System;
using System.Collections.Generic;

namespace GameSparks.Core
{
	public abstract class GSTypedRequest<IN, OUT>
		where IN : GSTypedRequest<IN, OUT>
		where OUT : GSTypedResponse
	{
		protected readonly GSRequestData request = new GSRequestData();

		protected GSTypedRequest(string requestClass)
		{
			request.AddString("@class", requestClass);
		}

		/// <summary>
		/// The request's fields; the object behind it is a Dictionary&lt;string, object&gt;.
		/// </summary>
		public IDictionary<string, object> JSONData
		{
			get { return request.BaseData; }
		}

		public string JSONString
		{
			get { return request.JSON; }
		}

		/// <summary>
		/// The in-process server always answers (on the next frame), so no request times out.
		/// </summary>
		public IN SetMaxResponseTimeInMillis(int millis)
		{
			return (IN)this;
		}

		public void Send(Action<OUT> callback)
		{
			GS.Send(JSONString, reply =>
			{
				OUT response = (OUT)Activator.CreateInstance(typeof(OUT), reply);
				if (callback != null)
				{
					callback(response);
				}
			});
		}
	}

	public class GSTypedResponse
	{
		protected readonly GSData response;

		public GSTypedResponse(GSData response)
		{
			this.response = response ?? new GSData();
		}

		public GSData Errors
		{
			get { return response.GetGSData("error"); }
		}

		public bool HasErrors
		{
			get { return response.ContainsKey("error"); }
		}

		public GSData ScriptData
		{
			get { return response.GetGSData("scriptData"); }
		}
	}

	/// <summary>
	/// A read-only sequence of response entries.
	/// </summary>
	public class GSEnumerable<T> : IEnumerable<T>
	{
		private readonly List<T> m_items;

		public GSEnumerable(IEnumerable<T> items)
		{
			m_items = new List<T>(items);
		}

		public IEnumerator<T> GetEnumerator()
		{
			return m_items.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return m_items.GetEnumerator();
		}
	}
}
