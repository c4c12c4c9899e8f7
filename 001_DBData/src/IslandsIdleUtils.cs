/*
 * Computes idle gold output per island from worker counts in IslandsIdleModel, then sums it per
 * day, per second, or over elapsed time. The static app field must be assigned before any call.
 * Reading a rate can append an entry to WorkersPerIslands.
 */
using UnityEngine;
using System;

public static class IslandsIdleUtils
{
	public static MVCApplication app;

	/// <summary>
	/// Zero workers yields 0. Otherwise the result is the increase term plus
	/// InitialWorkerRates[workers-1], so 2 workers read index 1.
	/// </summary>
	public static int GetTotalGoldGeneratedPerDayWithIsland (int islandNumber)
	{		
		int totalGoldIncreasedRate = GetTotalGoldIncreasedRatePerDay (islandNumber);
		int currentWorkers = app.model.IslandsIdleModel.WorkersPerIslands [islandNumber];

		if (currentWorkers == 0) {
			return 0;
		}

		return totalGoldIncreasedRate + app.model.IslandsIdleModel.InitialWorkerRates [currentWorkers - 1];
	}

	/// <summary>
	/// Previews output with one more worker, capped at 5. At 5 workers the offset becomes 0, so the
	/// preview equals the current value.
	/// </summary>
	public static int GetNextTotalGoldGeneratedPerDayWithIsland (int islandNumber)
	{
		int currentWorkers = app.model.IslandsIdleModel.WorkersPerIslands [islandNumber] + 1;

		if (currentWorkers == 0) {
			currentWorkers = 1;
		} else if (currentWorkers > 5) {
			currentWorkers = 5;
		}
		int totalGoldIncreasedRate = GetTotalGoldIncreasedRatePerDay (islandNumber, currentWorkers - app.model.IslandsIdleModel.WorkersPerIslands [islandNumber]);

		return totalGoldIncreasedRate + app.model.IslandsIdleModel.InitialWorkerRates [currentWorkers - 1];
	}

	/// <summary>
	/// The loop assigns rather than adds, so the result is IncreaseWorkerRates[n-1] * islandNumber,
	/// where n is workers plus offset. Island 0 always gives 0.
	/// </summary>
	static int GetTotalGoldIncreasedRatePerDay (int islandNumber, int offset = 0)
	{
		int totalGoldIncreasedRate = 0;

		if (islandNumber >= app.model.IslandsIdleModel.WorkersPerIslands.Count + offset) {
			app.model.IslandsIdleModel.WorkersPerIslands.Add (0);
		}

		for (int i = 0; i < app.model.IslandsIdleModel.WorkersPerIslands [islandNumber] + offset; i++) {			
			totalGoldIncreasedRate = app.model.IslandsIdleModel.IncreaseWorkerRates [i] * islandNumber;
		}

		return totalGoldIncreasedRate;
	}

	/// <summary>
	/// Returns the absolute gap between the two dates in days. A gap of half of secondsInDay gives
	/// 0.5, whichever date is later.
	/// </summary>
	private static float GetFilledTimes (DateTime date1, DateTime date2)
	{
		double seconds = (date1 - date2).TotalSeconds;
		if (seconds < 0) {
			seconds *= -1;
		}
		return Convert.ToSingle (seconds / totalSecondsPerDay);
	}

	public static double GetTotalGoldGeneratedPerSecond ()
	{
		int islandCount = app.model.IslandsModel.NumberOfIslands;

		double totalGold = 0;

		for (int i = 0; i < islandCount; i++) {
			totalGold += GetTotalGoldGeneratedPerDayWithIsland (i); 					
		}

		return totalGold / totalSecondsPerDay;
	}

	public static double GetTotalGoldGeneratedPerDay ()
	{
		int islandCount = app.model.IslandsModel.NumberOfIslands;

		double totalGold = 0;

		for (int i = 0; i < islandCount; i++) {
			totalGold += GetTotalGoldGeneratedPerDayWithIsland (i); 					
		}

		return totalGold;
	}

	public static double TotalGoldGeneratedSinceLastInteraction (DateTime lastInteractionDate)
	{
		float interactionSpan = GetFilledTimes (lastInteractionDate, app.serverTime);
		double totalGoldPerDay = GetTotalGoldGeneratedPerDay ();

		return totalGoldPerDay * interactionSpan;
	}

	private static double totalSecondsPerDay = Constants.TimeValues.secondsInDay;
}
