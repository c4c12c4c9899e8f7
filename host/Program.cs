using System;
using UnityEngine;

namespace Host
{
	// The start: boots the game from the Splash scene, prints its log as it runs (Debug writes to the
	// console), then the exceptions that the frames logged and the screen reached.
	public static class Program
	{
		public static int Main(string[] args)
		{
			Console.WriteLine("Data folder: " + Application.persistentDataPath);
			Boot.Start();
			Boot.Run(Boot.FrameLimit, true);

			Console.WriteLine();
			Console.WriteLine("---- " + Engine.Exceptions.Count + " exception(s) logged by the frames");
			foreach (string exception in Engine.Exceptions)
				Console.WriteLine(exception);
			Console.WriteLine("---- after " + Time.frameCount + " frames (" + Time.time.ToString("0.0") + " s of game time)");
			Console.WriteLine("Reached: " + Boot.Reached);
			Console.WriteLine("Screen: " + Boot.Screen());
			return 0;
		}
	}
}
