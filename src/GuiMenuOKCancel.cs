/*
 * Dialog offering Yes/No, a single OK, or no buttons. A result reaches the caller in one of two
 * ways. The Show overload with a target and function name sends a bool message (true for yes or
 * OK, false for cancel), while ShowYesNo and ShowOk store delegates to invoke. Each variant shows
 * the panel and then enables only the buttons it uses.
 */
using UnityEngine;

public class GuiMenuOKCancel : GenericDialog {
    public UILabel titleLabel;
    public UILabel bodyLabel;
    public UIButton yesButton;
    public UIButton noButton;
    public UIButton okButton;

    /// <summary>
    /// Target and function name stay set until the four-argument Show replaces them, so a later
    /// delegate-based dialog still messages an earlier target.
    /// </summary>
    private string functionName;
    private GameObject target;

    /// <summary>
    /// Other Show variants do not clear these. ShowOk replaces only the yes delegate, so any
    /// earlier no delegate is kept.
    /// </summary>
    private GenericDialog.OnYesClicked yesClickDelegate;
    private GenericDialog.OnNoClicked noClickDelegate;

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

    /// <summary>
    /// This overload leaves button visibility as the last variant set it.
    /// </summary>
    public void Show(string title, string message, GameObject newTarget, string newFunctionName)
    {
        Debug.Log("GuiMenuOK:Show");

        this.target = newTarget;
        this.functionName = newFunctionName;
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

    public override void ShowYesNo(string title, string body, string yes, string no, GenericDialog.OnYesClicked yesDelegate, GenericDialog.OnNoClicked noDelegate)
    {
        yesClickDelegate = yesDelegate;
        noClickDelegate = noDelegate;

        if (titleLabel)
        {
            titleLabel.text = title;
        }
        
        if (bodyLabel)
        {
            bodyLabel.text = body;
        }
        this.Show();

        if (yesButton)
        {
            NGUITools.SetActive(yesButton.gameObject, true);
        }
        if (noButton)
        {
            NGUITools.SetActive(noButton.gameObject, true);
        }
        if (okButton)
        {
            NGUITools.SetActive(okButton.gameObject, false);
        }
    }

    public override void ShowOk(string title, string body, string yes, GenericDialog.OnYesClicked yesDelegate)
    {
        yesClickDelegate = yesDelegate;

        if (titleLabel)
        {
            titleLabel.text = title;
        }

        if (bodyLabel)
        {
            bodyLabel.text = body;
        }
        this.Show();

        if (yesButton)
        {
            NGUITools.SetActive(yesButton.gameObject, false);
        }
        if (noButton)
        {
            NGUITools.SetActive(noButton.gameObject, false);
        }
        if (okButton)
        {
            NGUITools.SetActive(okButton.gameObject, true);
        }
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

        if (yesButton)
        {
            NGUITools.SetActive(yesButton.gameObject, false);
        }
        if (noButton)
        {
            NGUITools.SetActive(noButton.gameObject, false);
        }
        if (okButton)
        {
            NGUITools.SetActive(okButton.gameObject, false);
        }
    }

    #region button handlers

    public void OnCancelClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        Debug.Log("GuiMenuOKCancel:OnCancelClicked");
        if (this.target)
        {
            // With default options, Unity reports an error if nothing on the target has a method
            // of this name.
            this.target.SendMessage(this.functionName, false);
        }
        // Hides before running the delegate, so a delegate that opens another dialog is not hidden
        // by this one.
        this.Hide();

        if (noClickDelegate != null)
        {
            noClickDelegate.Invoke();
        }
    }

    public void OnOkClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        Debug.Log("GuiMenuOKCancel:OnOkClicked");
        // OK and Yes act the same: both send true and run the yes delegate.
        if (this.target)
        {
            this.target.SendMessage(this.functionName, true);
        }
        this.Hide();

        if (yesClickDelegate != null)
        {
            yesClickDelegate.Invoke();
        }
    }

    public void OnYesClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        Debug.Log("GuiMenuOKCancel:OnYesClicked");
        if (this.target)
        {
            this.target.SendMessage(this.functionName, true);
        }
        this.Hide();

        if (yesClickDelegate != null)
        {
            yesClickDelegate.Invoke();
        }
    }
    #endregion
}
