// Stand-in for the Google Play services binding type Com.Google.Android.Gms.Games.Stats.Stats_LoadPlayerStatsResultObject: a placeholder only.
namespace Com.Google.Android.Gms.Games.Stats
{
	public class Stats_LoadPlayerStatsResultObject
	{
	}
}
