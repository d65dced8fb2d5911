using System;
using UnityEngine;

namespace DORRATO.Sound
{
	/// <summary>
	/// An effect sound setting, played by SoundManager.PlayFx.
	/// </summary>
	[Serializable]
	public class Sfx
	{
		public enum PlayMode
		{
			None,
			NewObject,
			Ignore,
		}

		public AudioClip m_audipClip;
		public AudioClip[] m_randomAudipClip;
		public float m_volume = 1f;
		public PlayMode m_playMode = PlayMode.None;
		public float m_overrapTime;
	}
}
