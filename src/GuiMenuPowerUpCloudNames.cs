/*
 * Fills the icon-caption, name and description labels of the five power-ups from remote settings,
 * each with a built-in default. Nothing changes when no settings instance exists, so the labels
 * keep their scene text until SetPowerUpNames runs with settings present.
 */
using UnityEngine;

public class GuiMenuPowerUpCloudNames : MonoBehaviour
{
    public UILabel boostIconLabel;
    public UILabel jumpStartIconLabel;
    public UILabel magnetIconLabel;
    public UILabel shieldIconLabel;
    public UILabel boltBoosterIconLabel;

    public UILabel boostNameLabel;
    public UILabel jumpStartNameLabel;
    public UILabel magnetNameLabel;
    public UILabel shieldNameLabel;
    public UILabel boltBoosterNameLabel;

    public UILabel boostDescriptionLabel;
    public UILabel jumpStartDescriptionLabel;
    public UILabel magnetDescriptionLabel;
    public UILabel shieldDescriptionLabel;
    public UILabel boltBoosterDescriptionLabel;


    public void SetPowerUpNames()
    {
        FetchSettings settings = FetchSettings.GetInstance;
        if (settings == null)
        {
            return;
        }
        // Each call passes the default text first and the setting key second. Icon captions split
        // into two lines with \n, while the name labels below use the same words on one line.
        boostIconLabel.text = settings.GetSetting<string>("SPEED\nBOOST", "speedBoostIconName");
        jumpStartIconLabel.text = settings.GetSetting<string>("JUMP\nSTART", "jumpStartIconName");
        magnetIconLabel.text = settings.GetSetting<string>("BOLT\nMAGNET", "boltMagnetIconName");
        shieldIconLabel.text = settings.GetSetting<string>("SUPER\nSHIELD", "shieldIconName");
		boltBoosterIconLabel.text = settings.GetSetting<string>("BOLT\nBOOSTER", "boltBoosterIconName");

        boostNameLabel.text = settings.GetSetting<string>("SPEED BOOST", "speedBoostName");
        jumpStartNameLabel.text = settings.GetSetting<string>("JUMP START", "jumpStartName");
        magnetNameLabel.text = settings.GetSetting<string>("BOLT MAGNET", "boltMagnetName");
        shieldNameLabel.text = settings.GetSetting<string>("SUPER SHIELD", "shieldName");
		boltBoosterNameLabel.text = settings.GetSetting<string>("BOLT BOOSTER", "boltBoosterName");

        // Descriptions also default to two-line text; a remote value replaces the whole string,
        // line breaks included.
        boostDescriptionLabel.text = settings.GetSetting<string>("TAP TO ACTIVATE A WICKED BOOST\nOF SPEED!", "speedBoostDescription");
        jumpStartDescriptionLabel.text = settings.GetSetting<string>("BEGIN THE RACE WITH A MASSIVE\nHEADSTART!", "jumpStartDescription");
        magnetDescriptionLabel.text = settings.GetSetting<string>("TAP TO ACTIVATE A MAGNET AURA\nTHAT ATTRACTS NEARBY BOLTS!", "boltMagnetDescription");
        shieldDescriptionLabel.text = settings.GetSetting<string>("EQUIP A SHIELD TO PROTECT YOURSELF\nAGAINST A SINGLE STUMBLE!", "shieldDescription");
		boltBoosterDescriptionLabel.text = settings.GetSetting<string>("INCREASE THE AMOUNT OF SPEED\nGAINED FROM BOLTS!", "boltBoosterDescription");
    }
}
