using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
	// the game's billing and ads plugins over the SDK stand-ins, as the shop and the chests call them.
	public class PluginTests
	{
		public PluginTests()
		{
			Engine.Reset();
		}

		[Fact]
		public void EveryPurchaseIsReportedAsFailed()
		{
			List<string> results = new List<string>();
			System.Action<string, bool> report = (id, success) => results.Add(id + " " + success);

			// bought at once, before the store has initialised: unpaid
			InAppPlugin.Instance.BuyProduct("kingboom_gems_1", report);
			Assert.True(Engine.RunUntil(() => results.Count == 1, 10));

			// the same product again, paid this time: the receipt is refused
			StoreStandIn.PayNextPurchase = true;
			InAppPlugin.Instance.BuyProduct("kingboom_gems_1", report);
			Assert.True(Engine.RunUntil(() => results.Count == 2, 10));

			// a product that the store does not sell
			InAppPlugin.Instance.BuyProduct("kingboom_unknown", report);
			Assert.True(Engine.RunUntil(() => results.Count == 3, 10));
			Engine.Run(5);

			Assert.Equal(new[] { "kingboom_gems_1 False", "kingboom_gems_1 False", "kingboom_unknown False" }, results);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AWatchedVideoRewardsThenCloses()
		{
			List<string> calls = new List<string>();

			// preload, as the chest popup does before offering the video
			AdsPlugin.Instance.VideoReward(false, () => calls.Add("rewarded"), code => calls.Add("error " + code), () => calls.Add("loaded"));
			Assert.True(Engine.RunUntil(() => calls.Count == 1, 10));
			Assert.Equal("loaded", calls[0]);
			Assert.True(AdsPlugin.Instance.VideoLoaded());

			AdsPlugin.Instance.VideoReward(true, () => calls.Add("rewarded"), code => calls.Add("error " + code), () => calls.Add("closed"));
			Assert.True(Engine.RunUntil(() => calls.Count == 3, 10));

			// the video is used up: showing again reports the SDK's "not available"
			AdsPlugin.Instance.VideoReward(true, () => calls.Add("rewarded"), code => calls.Add("error " + code), () => calls.Add("closed"));
			Assert.True(Engine.RunUntil(() => calls.Count == 4, 10));
			Engine.Run(5);

			Assert.Equal(new[] { "loaded", "rewarded", "closed", "error " + CAS.AdErrorCode.VIDEO_NOT_AVAILABLE }, calls);
		}
	}
}
