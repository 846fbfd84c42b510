/*
 * Grants a one-time coin reward per campaign key when remote settings enable it, checking at start
 * and again on every settings change; a stored flag keyed by the campaign keeps each campaign from
 * paying twice.
 */
using UnityEngine;

public class LaunchRewards : MonoBehaviour
{
	void Awake()
	{
		FetchSettings.SettingsChangedEvent += CheckReward;
	}
	
	void OnDestroy()
	{
		FetchSettings.SettingsChangedEvent -= CheckReward;
	}

	// Use this for initialization
	void Start()
	{
		CheckReward();
	}
	
	void CheckReward(){
		FetchSettings fs = FetchSettings.GetInstance;
		if(fs == null)
			return;
		
		string rewardKey = "StartRewardsFull";
		// Free iOS builds read their own settings block, and every other platform reads the full
		// one.
		if(GamePlatform.app_platform == "iOS-Free")
			rewardKey = "StartRewardsFree";
		
		if(!fs.GetSetting<bool>(false, rewardKey, "Enabled")){
			return;
		}
		
		int coins = fs.GetSetting<int>(1, rewardKey, "Amount");
		string key = fs.GetSetting<string>("defaultCampaign", rewardKey, "CampaignKey");
		
		string appRewardKey = "LaunchRewards_" + key;
		if(KeychainPrefs.GetInt(appRewardKey, 0) == 0){
			//award coins
			KeychainPrefs.SetInt(appRewardKey, 1);
			//add coins
			InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Bucks, coins, InventoryManager.TransactionType.Earned);
			KeychainPrefs.SetInt(GuiMenuStats.LIFE_COINS_KEY, KeychainPrefs.GetInt(GuiMenuStats.LIFE_COINS_KEY) + coins);
		}
	}
}
