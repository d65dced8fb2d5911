// The start: does the Unity player's part for the built game. It builds and registers the two scenes,
// loads scene 0 and runs the frame loop on the commands typed on standard input (see README).
using System;
using UnityEngine.Host;

namespace BBreaker.Start
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Scenes.Register();
			Engine.LoadScene((int)Scene.Intro);
			string line;
			while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
			{
				if (!Commands.Execute(line, Console.Out))
				{
					break;
				}
			}
			return 0;
		}
	}
}
