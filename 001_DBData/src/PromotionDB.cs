/*
 * Fetches promotions and delivers, as a list, those whose Version passes
 * VersionManager.StringVersionCheck.
 */
using System;
using System.Collections.Generic;

using DBData;
using GameSparks.Api.Responses;
using GameSparks.Core;

public class PromotionDB {
    public PromotionDB()
    {
    }

    public static void GetPromotions(Action<List<Promotion>> promotionsCB, Action<string> errorCB = null) {
		GamesparksPlugin.Instance.GetRawFromDB ("GetPromotions", delegate(LogEventResponse response) {
			// If the response lacks a Promotions list, promotionsCB is not invoked; entries
			// without a Version key are skipped.
			if (response != null && response.ScriptData != null && response.ScriptData.ContainsKey ("Promotions")) {
				var promotions = new List<Promotion>();

				var data = response.ScriptData.GetGSDataList ("Promotions");
				for (int i = 0; i < data.Count; i++) {
                    if (data[i].ContainsKey("Version") && VersionManager.StringVersionCheck(data[i].GetString("Version")))
                    {
                        // Kept entries retain server order.
                        promotions.Add(Promotion.FromJson(data[i].JSON));
                    }					
				}
					
				promotionsCB (promotions);
			}
		}, errorCB);
    }
}
