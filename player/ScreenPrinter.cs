// The start's `screen` command: the open UI layers with their visible texts and clickable controls, and the
// board's bricks with their durability.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;
using DORRATO.UI;

namespace BBreaker.Start
{
	/// <summary>
	/// Controls feeds the click lookup in Commands, and Print writes the screen command's dump.
	/// Both walk every root in Engine.Roots.
	/// </summary>
	public static class ScreenPrinter
	{
		/// <summary>Active, interactable buttons and toggles that a tap can reach; the top popup's first.</summary>
		public static IEnumerable<Selectable> Controls()
		{
			List<Selectable> all = new List<Selectable>();
			foreach (GameObject root in Engine.Roots.ToArray())
			{
				// GetComponentsInChildren skips inactive objects by default, so only active
				// controls are gathered. Other Selectable types are dropped.
				all.AddRange(root.GetComponentsInChildren<Selectable>().Where(s => s.interactable && (s is Button || s is Toggle)));
			}
			// A modal popup covers what lies under it: only it and the layers opened over it take taps.
			UIManager ui = UIManager.Instance;
			if (ui != null && ui.IsModalOpen)
			{
				List<Transform> popups = ui.m_popupLayer.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToList();
				// The top popup is the last active one that is not a tip. Skip(top) keeps it and
				// every popup after it. If all open popups are tips, FindLastIndex gives -1 and
				// all are kept.
				int top = popups.FindLastIndex(t => t.GetComponent<UILayer>().m_layerType != UILayer.Type.Tip);
				all = all.Where(s => popups.Skip(top).Contains(s.GetComponentInParent<UILayer>().transform)).ToList();
			}
			// The walk lists parents before children and earlier siblings before later ones.
			// Reversing puts the last-listed controls, such as the top popup's, first.
			all.Reverse();
			return all;
		}

		public static void Print(TextWriter output)
		{
			List<KeyValuePair<string, string>> lines = new List<KeyValuePair<string, string>>();
			foreach (GameObject root in Engine.Roots.ToArray())
			{
				if (root.activeInHierarchy)
				{
					Collect(root.transform, "[Scene] " + root.name, lines);
				}
			}
			// Lines come in walk order, so a header is printed whenever the section differs from
			// the previous line's. A section that returns later is headed again.
			string section = null;
			foreach (KeyValuePair<string, string> line in lines)
			{
				if (line.Key != section)
				{
					section = line.Key;
					output.WriteLine(section);
				}
				output.WriteLine("  " + line.Value);
			}
			// Only the first board found among the roots is printed.
			BrickPlayBoard board = Engine.Roots.Select(r => r.GetComponentInChildren<BrickPlayBoard>()).FirstOrDefault(b => b != null);
			if (board != null)
			{
				output.WriteLine("[Board] score " + board.Score);
				foreach (Destroyable brick in board.GetComponentsInChildren<Destroyable>())
				{
					Vector3 p = brick.transform.position;
					// Positions round to one decimal in the current culture, e.g. 2.34 prints as
					// 2.3.
					output.WriteLine(string.Format("  brick {0} at ({1:0.0}, {2:0.0}) durability {3}", brick.name, p.x, p.y, brick.CurDurability));
				}
			}
		}

		/// <summary>
		/// A UILayer on t starts a new section for t and its subtree; otherwise the parent's
		/// section carries on. Inactive children and their subtrees are skipped. Newlines become "
		/// / " so each entry stays on one line.
		/// </summary>
		private static void Collect(Transform t, string section, List<KeyValuePair<string, string>> lines)
		{
			UILayer layer = t.GetComponent<UILayer>();
			if (layer != null)
			{
				section = "[" + layer.m_layerType + "] " + layer.name;
			}
			Text text = t.GetComponent<Text>();
			if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
			{
				lines.Add(new KeyValuePair<string, string>(section, "text: " + text.text.Replace("\n", " / ")));
			}
			Selectable control = t.GetComponent<Selectable>();
			if (control != null && control.interactable && (control is Button || control is Toggle))
			{
				Toggle toggle = control as Toggle;
				string state = toggle == null ? "button " : "toggle ";
				// A toggle line shows its state, e.g. "toggle Sound [on]".
				lines.Add(new KeyValuePair<string, string>(section, state + t.name + (toggle == null ? "" : toggle.isOn ? " [on]" : " [off]")));
			}
			foreach (Transform child in t)
			{
				if (child.gameObject.activeSelf)
				{
					Collect(child, section, lines);
				}
			}
		}
	}
}
