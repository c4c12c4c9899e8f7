using System;
using System.IO;
using Xunit;
using UnityEngine;

namespace Game.Tests
{
	// Issue 17: the intro's tutorial, settings and languages, screen navigation and local notifications.
	public class TutorialSettingsTests : IDisposable
	{
		readonly string m_folder = Path.Combine(Path.GetTempPath(), "job17-" + Guid.NewGuid().ToString("N"));

		public TutorialSettingsTests()
		{
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", m_folder);
			Engine.Reset();
		}

		public void Dispose()
		{
			Engine.Reset();
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
			if (Directory.Exists(m_folder))
				Directory.Delete(m_folder, true);
		}

		// ---- the rules

		[Fact]
		public void FlowManagerStacksTheOpenScreensAndGoesBackOnlyFromTheTopOne()
		{
			new GameObject("FlowManager").AddComponent<FlowManager>();

			FlowManager.SetScreen(FlowManager.screen.Loading);
			FlowManager.SetScreen(FlowManager.screen.Settings);
			FlowManager.SetScreen(FlowManager.screen.Stats);
			Assert.Equal("Stats", FlowManager.CurrentOpenedScreen);

			// a screen that is not on top does not close
			FlowManager.BackPreviousScreen(FlowManager.screen.Settings);
			Assert.Equal("Stats", FlowManager.CurrentOpenedScreen);
			Assert.Equal("Stats", FlowManager.CurrentScreen);

			// closing the top one shows the one below it again, as a screen change
			FlowManager.BackPreviousScreen();
			Assert.Equal("Settings", FlowManager.CurrentOpenedScreen);
			Assert.Equal("Settings", FlowManager.CurrentScreen);

			// a screen removed from under the top one is skipped when going back
			FlowManager.SetScreen(FlowManager.screen.Menu);
			FlowManager.RemoveScreen(FlowManager.screen.Settings);
			FlowManager.BackPreviousScreen(FlowManager.screen.Menu);
			Assert.Equal("Loading", FlowManager.CurrentOpenedScreen);
			Assert.Equal("Loading", FlowManager.CurrentScreen);
		}
	}
}
