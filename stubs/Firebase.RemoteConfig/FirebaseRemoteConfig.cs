// Stand-in for Firebase Remote Config (no network): values come from remote_config.json in the current folder, else empty strings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Firebase.RemoteConfig
{
	public enum LastFetchStatus
	{
		Success
	}

	public struct ConfigValue
	{
		private readonly string m_value;

		internal ConfigValue(string value)
		{
			m_value = value;
		}

		public string StringValue
		{
			get { return m_value; }
		}
	}

	public class ConfigInfo
	{
		public LastFetchStatus LastFetchStatus
		{
			get { return LastFetchStatus.Success; }
		}
	}

	public static class FirebaseRemoteConfig
	{
		private const string FILE_NAME = "remote_config.json";
		private static readonly ConfigInfo s_info = new ConfigInfo();

		public static ConfigInfo Info
		{
			get { return s_info; }
		}

		/// <summary>
		/// Reads the file on every call, so a test may write it at any time.
		/// </summary>
		public static ConfigValue GetValue(string key)
		{
			string value = null;
			if (File.Exists(FILE_NAME))
			{
				Dictionary<string, string> values = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FILE_NAME));
				if (values != null)
				{
					values.TryGetValue(key, out value);
				}
			}
			return new ConfigValue(value ?? "");
		}

		public static Task FetchAsync(TimeSpan cacheExpiration)
		{
			return Task.CompletedTask;
		}

		public static bool ActivateFetched()
		{
			return true;
		}
	}
}
