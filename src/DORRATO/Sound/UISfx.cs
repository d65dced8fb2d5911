using System;
using UnityEngine;

namespace DORRATO.Sound
{
	/// <summary>
	/// A UI sound, played by name through SoundManager.PlayUISfx.
	/// </summary>
	[Serializable]
	public class UISfx
	{
		public string m_name;
		public AudioClip m_clip;
	}
}
