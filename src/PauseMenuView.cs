/*
 * Abstract pause UI driven by PauseHandler: it shows or hides the pause panel, pause button, quit
 * button and countdown text, and reports whether pausing is allowed.
 */
using System;
using UnityEngine;
public abstract class PauseMenuView : UIPanelHelper
{
    public abstract bool CanPause();
    public abstract void SetHandler(PauseHandler handler);
    public abstract void ShowCountDownText(String newText);
    public abstract void ShowPause();
    public abstract void ShowPauseButton(bool show);
    public abstract void HidePause();
    public abstract void HideQuitButton();
}
