// Stand-in for NGUI's UILabel: text state and its printed size, nothing is drawn.
using UnityEngine;

public class UILabel : UIWidget
{
	public string text = "";

	// Printed size in units of the font size (NGUI multiplies it by localScale for pixels). Without a
	// font, each character is taken as half the line height wide.
	public Vector2 relativeSize
	{
		get
		{
			if (string.IsNullOrEmpty(text)) return new Vector2(0f, 0f);
			string[] lines = text.Split('\n');
			int longest = 0;
			foreach (string line in lines)
			{
				if (line.Length > longest) longest = line.Length;
			}
			return new Vector2(longest * 0.5f, lines.Length);
		}
	}
}
