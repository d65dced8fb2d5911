// Stand-in for Unity's UnityEngine.QualitySettings: holds vSyncCount (nothing is drawn).
namespace UnityEngine
{
	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
	}
}
