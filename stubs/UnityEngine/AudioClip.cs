// Stand-in for Unity's UnityEngine.AudioClip (no sound): a blank, zero-length placeholder with a name.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private AudioClip()
		{
		}

		/// <summary>Makes a blank placeholder clip.</summary>
		public static AudioClip Create(string name)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			return clip;
		}
	}
}
