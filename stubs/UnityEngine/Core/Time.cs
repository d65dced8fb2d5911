// Stand-in for Unity's Time and Input: game time advanced by the frame loop, input fed by the start's commands.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Game time, advanced once per frame by Advance and scaled by timeScale, plus mouse-button-0
	/// and key input that EndFrame clears after each frame.
	/// </summary>
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; private set; }
		/// <summary>
		/// Fixed at 0.02 with no setter here, unlike Unity, where fixedDeltaTime can be set.
		/// </summary>
		public static float fixedDeltaTime { get; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }

		internal static void Advance(float frameTime)
		{
			frameCount++;
			unscaledDeltaTime = frameTime;
			deltaTime = frameTime * timeScale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			time = 0f;
			deltaTime = 0f;
			unscaledDeltaTime = 0f;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27,
	}

	public static class Input
	{
		private static readonly bool[] s_held = new bool[3];
		private static readonly bool[] s_down = new bool[3];
		private static readonly bool[] s_up = new bool[3];
		private static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();

		public static bool multiTouchEnabled { get; set; } = true;
		public static Vector3 mousePosition { get; private set; }

		public static bool GetMouseButtonDown(int button)
		{
			return s_down[button];
		}

		public static bool GetMouseButton(int button)
		{
			return s_held[button];
		}

		public static bool GetMouseButtonUp(int button)
		{
			return s_up[button];
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_keysDown.Contains(key);
		}

		/// <summary>The start's input: press, move or lift mouse button 0, press a key for one frame.</summary>
		public static void Press(float x, float y)
		{
			mousePosition = new Vector3(x, y, 0f);
			s_down[0] = true;
			s_held[0] = true;
		}

		public static void Move(float x, float y)
		{
			mousePosition = new Vector3(x, y, 0f);
		}

		public static void Release()
		{
			s_held[0] = false;
			s_up[0] = true;
		}

		public static void PressKey(KeyCode key)
		{
			s_keysDown.Add(key);
		}

		internal static void EndFrame()
		{
			s_down[0] = false;
			s_up[0] = false;
			s_keysDown.Clear();
		}
	}
}
