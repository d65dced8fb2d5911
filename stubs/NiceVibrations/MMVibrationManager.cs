// Stand-in for the Nice Vibrations plug-in's MoreMountains.NiceVibrations (no device): Haptic logs the type.
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
	public enum HapticTypes
	{
		LightImpact,
		MediumImpact,
		HeavyImpact
	}

	public static class MMVibrationManager
	{
		public static void Haptic(HapticTypes type)
		{
			Debug.Log("[Haptic] " + type);
		}
	}
}
