// Stand-in for the Google Play services binding types in Com.Google.Android.Gms.Common.Api that the game's files name: placeholders only.
namespace Com.Google.Android.Gms.Common.Api
{
	public class Status
	{
	}

	public class PendingResult<R>
	{
	}

	public class GoogleApiClient
	{
	}
}
