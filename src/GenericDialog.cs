/*
 * Abstract dialog panel contract: subclasses show a title and body with two, one or no buttons,
 * and receive delegates for the yes and no choices.
 */
using UnityEngine;

public abstract class GenericDialog : UIPanelHelper
{
	public delegate void OnYesClicked();
	public delegate void OnNoClicked();
	
	public abstract void ShowYesNo(string title, string body, string yes, string no, OnYesClicked yesDelegate, OnNoClicked noDelegate);
	
	public abstract void ShowOk(string title, string body, string yes, OnYesClicked yesDelegate);
	
	public abstract void ShowNoButtons(string title, string body);
}
