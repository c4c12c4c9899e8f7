// Stand-in for Unity Cloud Diagnostics' bug reporting client (namespace
// Unity.Cloud.BugReporting.Plugin). Nothing is sent anywhere: a report is logged with what it was
// given and reported back as not sent.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Cloud.BugReporting.Plugin
{
	public static class UnityBugReporting
	{
		/// <summary>
		/// The client, made by Configure.
		/// </summary>
		public static BugReportingClient CurrentClient { get; private set; }

		public static void Configure()
		{
			if (CurrentClient == null)
			{
				CurrentClient = new BugReportingClient();
			}
		}
	}

	/// <summary>
	/// In Unity this drives the client once a frame; here there is nothing to drive.
	/// </summary>
	public class UnityBugReportingUpdater
	{
	}

	public class BugReportingClient
	{
		/// <summary>
		/// There is no screen to capture: the callback gets a screenshot of the asked size at once.
		/// </summary>
		public void TakeScreenshot(int maximumWidth, int maximumHeight, Action<BugReportScreenshot> callback)
		{
			callback(new BugReportScreenshot { Width = maximumWidth, Height = maximumHeight });
		}

		/// <summary>
		/// A new report whose device metadata names the platform and the application version.
		/// </summary>
		public void CreateBugReport(Action<BugReport> callback)
		{
			BugReport report = new BugReport();
			report.DeviceMetadata.Add(new BugReportNamedValue("Platform", Application.platform.ToString()));
			report.DeviceMetadata.Add(new BugReportNamedValue("Version", Application.version));
			callback(report);
		}

		/// <summary>
		/// Logs the report; with no network it is not sent, so the callback gets false.
		/// </summary>
		public void SendBugReport(BugReport report, Action<bool, BugReport> callback)
		{
			Debug.Log("Bug report (not sent): " + report.Summary
				+ " | dimensions " + string.Join(", ", report.Dimensions)
				+ " | fields " + string.Join(", ", report.Fields));
			callback(false, report);
		}
	}
}
