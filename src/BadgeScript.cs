using UnityEngine;

/// <summary>
/// A new-items badge: SetCount shows the number on countLabel, and the badge's widgets are shown
/// only while the count is above zero.
/// </summary>
public class BadgeScript : MonoBehaviour
{
	public UILabel countLabel;

	public void SetCount(int count)
	{
		if (countLabel)
		{
			countLabel.text = count.ToString();
		}
		foreach (UIWidget widget in GetComponentsInChildren<UIWidget>(true))
		{
			widget.enabled = count > 0;
		}
	}
}
