// The start's "show": what the screen holds, as text.
using System.Linq;
using UnityEngine;

public static class ScreenText
{
	public static void Show()
	{
		Debug.Output("--- screen ---");
	}
}
