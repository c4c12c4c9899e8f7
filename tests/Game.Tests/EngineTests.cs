using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// the game's own timing helpers running over the engine stand-in's frames.
	public class EngineTests
	{
		// a bare behaviour to run the game's coroutines on
		public class Host : MonoBehaviour
		{
		}

		public EngineTests()
		{
			Engine.Reset();
		}

		static Host NewHost(string name)
		{
			return new GameObject(name).AddComponent<Host>();
		}

		[Fact]
		public void ExecuteDelayedWaitsItsDelayAndStopsWithItsObject()
		{
			Host host = NewHost("host");
			List<string> calls = new List<string>();

			Assert.NotNull(host.ExecuteDelayed(() => calls.Add("half"), 0.5f));
			Engine.Run(10);
			Assert.Empty(calls);
			Assert.True(Engine.RunUntil(() => calls.Count == 1, 10));
			Assert.InRange(Time.time, 0.49f, 0.6f);

			// deactivating the host ends the wait: the call never comes
			host.ExecuteDelayed(() => calls.Add("dropped"), 0.2f);
			host.gameObject.SetActive(false);
			Engine.Run(30);
			Assert.Equal(new[] { "half" }, calls);

			// on an inactive host the plain form does nothing; the one with a parameter calls at once
			Assert.Null(host.ExecuteDelayed(() => calls.Add("inactive"), 0.1f));
			host.ExecuteDelayed<string>(calls.Add, "at once", 5f);
			Engine.Run(10);
			Assert.Equal(new[] { "half", "at once" }, calls);
		}

		[Fact]
		public void ExecuteAfterActiveWaitsForTheObjectAndSkipsADestroyedOne()
		{
			Host host = NewHost("host");
			GameObject panel = new GameObject("panel");
			panel.SetActive(false);
			GameObject gone = new GameObject("gone");
			gone.SetActive(false);
			List<string> calls = new List<string>();

			host.ExecuteAfterActive(panel, () => calls.Add("panel"));
			host.ExecuteAfterActive(gone, () => calls.Add("gone"));
			Engine.Run(10);
			Assert.Empty(calls);

			panel.SetActive(true);
			Object.Destroy(gone);
			Assert.True(Engine.RunUntil(() => calls.Count > 0, 5));
			Engine.Run(10);
			Assert.Equal(new[] { "panel" }, calls);
		}

		[Fact]
		public void TimerTicksOnceActiveUntilStopped()
		{
			new GameObject("application").AddComponent<MVCApplication>().AwakeApplication();
			GameObject clock = new GameObject("clock");
			clock.SetActive(false);
			int ticks = 0;

			TimerRoutine timer = TimerRoutine.CreateTimer(clock, 0.1f, elapsed => ticks++);
			Engine.Run(10);
			Assert.Equal(0, ticks);

			// one tick at the start, then one every 0.1 s (3 frames): about ten in a second
			clock.SetActive(true);
			Engine.Run(30);
			Assert.InRange(ticks, 9, 11);

			timer.StopTimer();
			int stoppedAt = ticks;
			Engine.Run(30);
			Assert.Equal(stoppedAt, ticks);
		}

		[Fact]
		public void SequencerRunsInOrderWithDelaysAndHoldsAtAPause()
		{
			Host host = NewHost("host");
			List<string> calls = new List<string>();
			MethodSequencer sequencer = new MethodSequencer();
			sequencer.AddToQueue(() => calls.Add("first"));
			sequencer.AddToQueue<string, int>((s, n) => calls.Add(s + n), "second", 2, 0.5f);
			sequencer.PauseSequence();
			sequencer.AddToQueue(() => calls.Add("third"));

			sequencer.StartSequence(host);
			Engine.Run(3);
			Assert.Equal(new[] { "first" }, calls);
			Assert.True(Engine.RunUntil(() => calls.Count == 2, 20));
			Assert.Equal("second2", calls[1]);

			Engine.Run(30);
			Assert.True(sequencer.isPaused);
			Assert.Equal(2, calls.Count);

			sequencer.ResumeSequence();
			Assert.True(Engine.RunUntil(() => calls.Count == 3, 5));
			Assert.Equal("third", calls[2]);
		}

		[Fact]
		public void ALateAnswerReachesOnlyALiveObject()
		{
			// as the game hands a server callback to a panel with addAction: the answer comes frames later
			Host server = NewHost("server");
			Host open = NewHost("open panel");
			Host closed = NewHost("closed panel");
			List<string> answers = new List<string>();

			DisposableAction<string> toOpen = open.addAction<string>(a => answers.Add("open " + a));
			DisposableAction<string> toClosed = closed.addAction<string>(a => answers.Add("closed " + a));
			server.ExecuteDelayed<string>(toOpen.Run, "42", 0.2f);
			server.ExecuteDelayed<string>(toClosed.Run, "42", 0.2f);
			Object.Destroy(closed.gameObject);
			Engine.Run(10);
			Assert.Equal(new[] { "open 42" }, answers);

			// an object that was inactive when its answer came stays deaf after it comes back
			open.gameObject.SetActive(false);
			toOpen.Run("43");
			open.gameObject.SetActive(true);
			toOpen.Run("44");
			Assert.Equal(new[] { "open 42" }, answers);
		}
	}
}
