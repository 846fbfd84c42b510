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
			case "click": Click(arg); break;
			case "type": Type(arg); break;
			case "swipe": Swipe(arg); break;
			case "tilt": Input.acceleration = new Vector3(float.Parse(arg, CultureInfo.InvariantCulture), Input.acceleration.y, Input.acceleration.z); break;
			default: Say("unknown command: " + line); break;
		}
	}

	/// The active objects with that name, or the one at that path.
	static IEnumerable<GameObject> Find(string name)
	{
		if (name.Contains("/"))
		{
			GameObject at = GameObject.Find(name);
			return at == null ? new GameObject[0] : new[] { at };
		}
		return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(go => go.name == name);
	}

	/// An NGUI tap on the active, clickable object of that name.
	static void Click(string name)
	{
		GameObject target = Find(name).Where(ScreenText.Offered)
			.OrderByDescending(Runtime.ShownAt).FirstOrDefault();
		if (target == null) Say("click: no active button " + name);
		else UICamera.Click(target);
	}

	/// Types into the input field of that name and submits it, or sets the slider of that name to a value from 0 to 1.
	static void Type(string arg)
	{
		int space = arg.IndexOf(' ');
		string name = space < 0 ? arg : arg.Substring(0, space);
		string text = space < 0 ? "" : arg.Substring(space + 1);
		UIFixedSpriteScrollBar slider = Find(name).Select(go => go.GetComponent<UIFixedSpriteScrollBar>()).FirstOrDefault(s => s != null);
		if (slider != null)
		{
			slider.scrollValue = float.Parse(text, CultureInfo.InvariantCulture);
			return;
		}
		UIInput input = Find(name).Select(go => go.GetComponent<UIInput>()).FirstOrDefault(i => i != null);
		if (input == null)
		{
			Say("type: no active input " + name);
			return;
		}
		input.text = text;
		input.gameObject.SendMessage("OnSubmit", text, SendMessageOptions.DontRequireReceiver);
	}

	/// A finger drawn across the screen over a few frames.
	static void Swipe(string direction)
	{
		var d = new Vector2(direction == "left" ? -1 : direction == "right" ? 1 : 0, direction == "up" ? 1 : direction == "down" ? -1 : 0);
		if (d.x == 0f && d.y == 0f)
		{
			Say("swipe: left, right, up or down");
			return;
		}
		var start = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
		for (int i = 0; i <= 4; i++)
		{
			var touch = new Touch
			{
				fingerId = 0,
				position = new Vector2(start.x + d.x * 50f * i, start.y + d.y * 50f * i),
				deltaPosition = i == 0 ? new Vector2(0f, 0f) : new Vector2(d.x * 50f, d.y * 50f),
				phase = i == 0 ? TouchPhase.Began : i == 4 ? TouchPhase.Ended : TouchPhase.Moved,
			};
			Input.QueueTouchFrame(new List<Touch> { touch });
		}
	}
}
