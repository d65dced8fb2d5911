/*
 * Each call forwards to Unity's Debug only when its own level is at least the stored minimum. The
 * enum order is Trace, Info, Warning, Error, None, so SetLevel(Level.None) silences every call.
 */
using UnityEngine;

namespace DORRATO
{
	/// <summary>
	/// Leveled log over UnityEngine.Debug; messages below the current level are dropped.
	/// </summary>
	public static class Log
	{
		public enum Level
		{
			Trace,
			Info,
			Warning,
			Error,
			None,
		}

		/// <summary>
		/// Starts at Trace, so every message is logged until SetLevel is called.
		/// </summary>
		private static Level s_level = Level.Trace;

		public static void SetLevel(Level level)
		{
			s_level = level;
		}

		public static void Trace(string message)
		{
			if (Level.Trace >= s_level)
			{
				Debug.Log(message);
			}
		}

		public static void Trace(string format, params object[] args)
		{
			if (Level.Trace >= s_level)
			{
				Debug.Log(string.Format(format, args));
			}
		}

		public static void Info(string message)
		{
			if (Level.Info >= s_level)
			{
				Debug.Log(message);
			}
		}

		public static void Warning(string message)
		{
			if (Level.Warning >= s_level)
			{
				Debug.LogWarning(message);
			}
		}

		public static void Error(string message)
		{
			if (Level.Error >= s_level)
			{
				Debug.LogError(message);
			}
		}
	}
}
