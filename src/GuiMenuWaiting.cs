/*
 * Message panel: Show sets the title and body, skipping any label left unassigned, then displays
 * the panel; Close hides it.
 */
using UnityEngine;

public class GuiMenuWaiting : UIPanelHelper
{
	public UILabel titleLabel;

	public UILabel bodyLabel;

	private void Start()
	{
	}

	private void Update()
	{
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	public void Show(string title, string message)
	{
		if (this.titleLabel)
		{
			this.titleLabel.text = title;
		}
		if (this.bodyLabel)
		{
			this.bodyLabel.text = message;
		}
		base.Show();
	}

	public void OnCloseClicked()
	{
		Debug.Log("closing window");
		base.Hide();
	}
}
