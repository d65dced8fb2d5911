// The start's typed commands: wait, click, touch/drag/release, key escape, pause/resume, screen, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;

namespace BBreaker.Start
{
	/// <summary>
	/// Turns each typed line into one input or engine call. Execute returns false on "quit" or once
	/// Engine.QuitRequested is set, and Program's read loop stops on false.
	/// </summary>
	public static class Commands
	{
		/// <summary>Runs one command line; false when the program should end.</summary>
		public static bool Execute(string line, TextWriter output)
		{
			// Splits into at most two parts, the command word and the rest, so "click Stage 12"
			// keeps "Stage 12" as one name. A blank line gives no words and does nothing.
			string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				return true;
			}
			string rest = words.Length > 1 ? words[1].Trim() : "";
			switch (words[0])
			{
				case "wait":
					// The invariant culture makes "0.5" parse with a dot on any locale. A missing
					// or non-numeric value makes float.Parse throw.
					Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture));
					break;
				case "click":
					Click(rest, output);
					break;
				case "touch":
				case "drag":
					// Only the first two numbers, x then y, are used and any extra are ignored.
					// Fewer than two throw when xy[1] is read.
					float[] xy = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
					if (words[0] == "touch")
					{
						UnityEngine.Input.Press(xy[0], xy[1]);
					}
					else
					{
						UnityEngine.Input.Move(xy[0], xy[1]);
					}
					Engine.Frame();
					break;
				case "release":
					UnityEngine.Input.Release();
					Engine.Frame();
					break;
				case "key":
					if (rest != "escape")
					{
						output.WriteLine("unknown key: " + rest);
						break;
					}
					UnityEngine.Input.PressKey(KeyCode.Escape);
					Engine.Frame();
					break;
				case "pause":
				case "resume":
					// One call serves both commands: true for pause, false for resume.
					Engine.ApplicationPause(words[0] == "pause");
					break;
				case "screen":
					ScreenPrinter.Print(output);
					break;
				case "quit":
					return false;
				default:
					output.WriteLine("unknown command: " + line.Trim());
					break;
			}
			// Even after a handled command the result follows Engine.QuitRequested, so a command
			// that made the game request quitting also ends the loop.
			return !Engine.QuitRequested;
		}

		// By the control's name, else by a text it shows (a stage number on the map).
		private static void Click(string name, TextWriter output)
		{
			List<Selectable> controls = ScreenPrinter.Controls().ToList();
			// An exact name match wins over a match on shown text. Among several matches, the
			// first in the order Controls returns is taken.
			Selectable control = controls.FirstOrDefault(c => c.name == name)
				?? controls.FirstOrDefault(c => c.GetComponentsInChildren<Text>().Any(t => t.enabled && t.text == name));
			if (control != null)
			{
				Button button = control as Button;
				if (button != null)
				{
					button.onClick.Invoke();
				}
				else
				{
					// Controls yields only buttons and toggles, so a control that is not a Button
					// is a Toggle. The toggle is flipped by setting isOn.
					Toggle toggle = (Toggle)control;
					toggle.isOn = !toggle.isOn;
				}
				Engine.Frame();
				return;
			}
			output.WriteLine("no active button or toggle named " + name);
		}
	}
}
