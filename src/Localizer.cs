using LocalizationBrinerex;
using UnityEngine;

/// <summary>
/// Base for labels bound to a translation Key; subclasses decide how the resolved text is drawn.
/// </summary>
public abstract class Localizer : MonoBehaviour {
    public string Key;

    private void Start() {
        RefreshLocalization();

        //Refresh the text whenever game language has changed.
        Translator.DataReloaded -= RefreshLocalization;
        Translator.DataReloaded += RefreshLocalization;
    }
    private void OnDestroy() {
        Translator.DataReloaded -= RefreshLocalization;
    }

    //Call this function to reload the localization relevant to this label.
    public void RefreshLocalization()
    {
        // A null Key leaves the current text untouched; a missing Key shows "NULL".
        if (Key == null)
            return;

        string str;
        if (Translator.Instance.TryGetString(Key, out str))
            ApplyString(str);
        else
            ApplyString("NULL");
    }

    //Implement this behavior when label receives new string.
    //This is where you can implement where the text is actually drawn.
    protected abstract void ApplyString(string str);
}
