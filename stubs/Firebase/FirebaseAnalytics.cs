// Stand-in for the Firebase SDK's Firebase.Analytics (FirebaseAnalytics, Parameter): nothing is sent
// anywhere; each event, user property and screen is written to the log as it is given.
using System;
using System.Globalization;
using UnityEngine;

namespace Firebase.Analytics
{
	public class Parameter
	{
		public string Name { get; private set; }

		public object Value { get; private set; }

		public Parameter(string parameterName, string parameterValue)
		{
			Name = parameterName;
			Value = parameterValue;
		}

		public Parameter(string parameterName, long parameterValue)
		{
			Name = parameterName;
			Value = parameterValue;
		}

		public Parameter(string parameterName, double parameterValue)
		{
			Name = parameterName;
			Value = parameterValue;
		}

		public override string ToString()
		{
			return Name + "=" + Convert.ToString(Value, CultureInfo.InvariantCulture);
		}
	}

	public static class FirebaseAnalytics
	{
		public const string EventAppOpen = "app_open";
		public const string EventEarnVirtualCurrency = "earn_virtual_currency";
		public const string EventSpendVirtualCurrency = "spend_virtual_currency";
		public const string EventTutorialBegin = "tutorial_begin";
		public const string EventTutorialComplete = "tutorial_complete";

		public const string ParameterItemName = "item_name";
		public const string ParameterStartDate = "start_date";
		public const string ParameterValue = "value";
		public const string ParameterVirtualCurrencyName = "virtual_currency_name";

		/// <summary>
		/// Names are not checked here: the Firebase SDK drops events whose names are empty, too
		/// long or break its naming rules, but this stub logs any name as given.
		/// </summary>
		public static void LogEvent(string name)
		{
			Debug.Log("Firebase Analytics: event " + name);
		}

		public static void LogEvent(string name, params Parameter[] parameters)
		{
			Debug.Log("Firebase Analytics: event " + name + " {" + string.Join(", ", (object[])parameters) + "}");
		}

		public static void SetUserProperty(string name, string property)
		{
			Debug.Log("Firebase Analytics: user property " + name + "=" + property);
		}

		public static void SetCurrentScreen(string screenName, string screenClass)
		{
			Debug.Log("Firebase Analytics: screen " + screenName + " (" + screenClass + ")");
		}
	}
}
