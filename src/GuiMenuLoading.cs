/*
 * Loading panel that shows a title and message and, while shown, runs a coroutine that can close
 * the shared load screen. Show starts the coroutine by name and Hide stops it by the same name, so
 * the string must match the method name.
 */
using System.Collections;
using UnityEngine;

public class GuiMenuLoading : GenericLoadingMenuView 
{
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

    public override void UpdateMessage(string message)
    {
        if(bodyLabel)
        {
            bodyLabel.text = message;
        }
    }

    public void Show(string title, string message)
    {
        if (titleLabel)
        {
            titleLabel.text = title;
        }

        if (bodyLabel)
        {
            bodyLabel.text = message;
        }

        this.Show();

        StartCoroutine("LoadingTimeoutCheck");
    }

    public void Hide()
    {
        base.Hide();

        StopCoroutine("LoadingTimeoutCheck");
    }

    IEnumerator LoadingTimeoutCheck()
    {
        // Polls at most 10 times, 1.5 seconds apart, about 15 seconds in all. Losing reachability
        // ends the wait early, and either way the load screen is then hidden.
        for(int x=0; x<10; x++)
        {
            Debug.Log("Checking network reachability");
            if (Application.internetReachability == NetworkReachability.NotReachable)
                break;

            yield return new WaitForSeconds(1.5f);
        }

        GameHud.GetInstance.HideLoadScreen();
    }

    #region button handlers

    public void OnCloseClicked()
    {
        Debug.Log("closing window");
        Hide();
    }

    #endregion
}
