// Stand-in for Unity Cloud Diagnostics' bug reporting data types (namespace
// Unity.Cloud.BugReporting): a report made of named values and a summary.
using System.Collections.Generic;

namespace Unity.Cloud.BugReporting
{
	public class BugReportNamedValue
	{
		public string Name { get; set; }
		public string Value { get; set; }

		public BugReportNamedValue()
		{
		}

		public BugReportNamedValue(string name, string value)
		{
			Name = name;
			Value = value;
		}

		public override string ToString()
		{
			return Name + "=" + Value;
		}
	}

	public class BugReport
	{
		public List<BugReportNamedValue> DeviceMetadata { get; set; }
		public List<BugReportNamedValue> Dimensions { get; set; }
		public List<BugReportNamedValue> Fields { get; set; }
		public string Summary { get; set; }

		public BugReport()
		{
			DeviceMetadata = new List<BugReportNamedValue>();
			Dimensions = new List<BugReportNamedValue>();
			Fields = new List<BugReportNamedValue>();
		}
	}

	/// <summary>
	/// A captured screen; there is no screen here, so it holds only the asked size.
	/// </summary>
	public class BugReportScreenshot
	{
		public int Width { get; set; }
		public int Height { get; set; }
	}
}
