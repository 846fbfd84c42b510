// The start's typed commands: wait, frames, click, type, swipe, tilt, pause, resume, show, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public sealed class Commands
{
	int m_FramesLeft;

	public bool Idle { get { return m_FramesLeft <= 0; } }

	public void FrameDone() { if (m_FramesLeft > 0) m_FramesLeft--; }

	static void Say(string line) { Debug.Output(line); }

	public void Run(string line)
	{
		if (line.Length == 0 || line.StartsWith("#")) return;
		string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		string arg = parts.Length > 1 ? line.Substring(line.IndexOf(' ') + 1).Trim() : "";
		switch (parts[0])
		{
			case "wait": m_FramesLeft = (int)Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) / Time.FrameLength); break;
			case "frames": m_FramesLeft = int.Parse(arg); break;
			case "quit": Application.Quit(); break;
			case "pause": Runtime.ApplicationPause(true); break;
			case "resume": Runtime.ApplicationPause(false); break;
			case "show": ScreenText.Show(); break;
			default: Say("unknown command: " + line); break;
		}
	}

	/// The active object with that name or path.
	public static GameObject Find(string name)
	{
		GameObject found = GameObject.Find(name);
		return found;
	}
}
