/*
 * Single-button dialog. Each Show variant only fills the title and body labels, when they are
 * assigned, and shows the panel; the captions and delegates passed in are not stored. Closing
 * plays the click sound and hides the panel.
 */
using UnityEngine;

public class GuiMenuOK : GenericDialog {
    public UILabel titleLabel;
    public UILabel bodyLabel;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    public void Show(string title, string message)
    {
        Debug.Log("GuiMenuOK:Show");
        // Either label may be left unassigned, in which case its text is skipped.
        if (titleLabel)
        {
            titleLabel.text = title;
        }

        if (bodyLabel)
        {
            bodyLabel.text = message;
        }

        this.Show();
    }

    public override void ShowYesNo(string title, string body, string yes, string no, OnYesClicked yesDelegate, OnNoClicked noDelegate)
    {
        if (titleLabel)
        {
            titleLabel.text = title;
        }

        if (bodyLabel)
        {
            bodyLabel.text = body;
        }

        this.Show();
    }

    public override void ShowOk(string title, string body, string yes, OnYesClicked yesDelegate)
    {
        if (titleLabel)
        {
            titleLabel.text = title;
        }

        if (bodyLabel)
        {
            bodyLabel.text = body;
        }

        this.Show();
    }

    public override void ShowNoButtons(string title, string body)
    {
        if (titleLabel)
        {
            titleLabel.text = title;
        }

        if (bodyLabel)
        {
            bodyLabel.text = body;
        }

        this.Show();
    }

    #region button handlers
    public void OnCloseClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        Debug.Log("GuiMenuOK:closing window");
        Hide();
    }
    #endregion
}
