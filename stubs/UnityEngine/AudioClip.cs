// Stand-in for Unity's UnityEngine.AudioClip (no sound): a blank, zero-length placeholder with a name.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private AudioClip()
		{
		}
	}
}
