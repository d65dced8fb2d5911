/*
 * Each event method formats one line through LogEvent and passes it to Log.Info, so events
 * disappear when the log level is above Info. Initialize only marks the manager ready and reports
 * success at once. Parameters alternate name and value, e.g. LevelStart("Stage", 3) logs
 * "Analytics - level_start mode=Stage level=3".
 */
using DORRATO.Generic;

namespace DORRATO
{
	/// <summary>
	/// Game analytics events. No analytics service is attached, so events are written to the log.
	/// </summary>
	public class AnalyticsManagecr : SystemBehaviour<AnalyticsManagecr>
	{
		public bool IsInitialized { get; private set; }

		public override void Initialize(System.Action<bool> callback)
		{
			IsInitialized = true;
			Log.Trace("Initialize analytics.");

			if (null != callback)
			{
				callback(true);
			}
		}

		public void InAppPurchase(UnityEngine.Purchasing.Product product)
		{
			LogEvent("in_app_purchase", "product", product.definition.id, "price", product.metadata.localizedPriceString);
		}

		public void UseItem(string itemId, string nameTag, string where)
		{
			LogEvent("use_item", "item", itemId, "name", nameTag, "where", where);
		}

		public void LevelStart(string mode, int level)
		{
			LogEvent("level_start", "mode", mode, "level", level);
		}

		public void LevelComplete(string mode, int level)
		{
			LogEvent("level_complete", "mode", mode, "level", level);
		}

		public void LevelFail(string mode, int level)
		{
			LogEvent("level_fail", "mode", mode, "level", level);
		}

		public void LevelReplay(string mode, int level)
		{
			LogEvent("level_replay", "mode", mode, "level", level);
		}

		/// <summary>
		/// Parameters come as name, value pairs.
		/// </summary>
		private void LogEvent(string eventName, params object[] parameters)
		{
			var text = new System.Text.StringBuilder("Analytics - ").Append(eventName);
			// The loop stops when i + 1 reaches the length, so a trailing name without a value is
			// dropped.
			for (int i = 0; i + 1 < parameters.Length; i += 2)
			{
				text.Append(' ').Append(parameters[i]).Append('=').Append(parameters[i + 1]);
			}

			Log.Info(text.ToString());
		}
	}
}
