/*
 * Queries the Flurry rewards Installs endpoint over SSL for this device and turns the JSON reply
 * into a Bucks total. FetchInstallsAfterTimestamp records the caller's timestamp and sends a
 * request unless one is running. OnData parses one or many incentivizedInstall records into Reward
 * objects. It sums the currency cookie of those installed after that timestamp and reports the
 * total and newest install time through gotCrackBucksDelegate.
 */
using UnityEngine;
using System.Collections.Generic;
using FLU;
using MiniJSON;

public class FlurryRewardsService : FLU.Service {
    public RequestFactory requestFactory;

    /// reward data:
    /// - udid: string
    /// - installTimestamp: string (in UTC milliseconds)
    /// - referralTimestamp: string (in UTC milliseconds)
    /// - cookie: name/value pair
    public delegate void GotCrackBucksDelegate(int count, double latestTimestamp);
    public GotCrackBucksDelegate gotCrackBucksDelegate;

    /// <summary>
    /// Seconds value passed to the last fetch; OnData counts only installs strictly newer than it.
    /// </summary>
    private double currentTimestamp;

    public FlurryRewardsService() {
        requestFactory = new RequestFactory("api.flurry.com");
        requestFactory.useSSL = true;
    }

    public void FetchInstallsAfterTimestamp(double timestamp) {
        if(IsRunning()) return;

        currentTimestamp = timestamp;

        var parameters = new Dictionary<string, string>();
        parameters["apiAccessCode"] = "YOUR_FLURRY_API_ACCESS_CODE";
        // The paid iOS build uses the full-version key; every other platform uses the free key.
        if (GameConstants.app_platform == "iOS-Payed")
        {
            parameters["apiKey"] = GameConstants.FLURRY_KEY_FULL;
        }
        else
        {
            parameters["apiKey"] = GameConstants.FLURRY_KEY_FREE;
        }
        
        parameters["UDID"] = iPhoneUDID.GetUDID();
        parameters["phoneIdPrefix"] = "IPHONE";

        var url = requestFactory.BuildRequest("/rewards/Installs", parameters);
        Execute(url);
    }

    protected override void OnData(byte[] data) {
        var str = System.Text.Encoding.UTF8.GetString(data);
        var rewards = new List<Reward>();

        // Any parse or cast failure is swallowed here; the rewards collected before it are still
        // summed in finally.
        try {
            var dict = (Dictionary<string, object>)Json.Deserialize(str);
            // This early return still runs the finally block, so the delegate fires with total 0
            // and the unchanged timestamp.
            if(!dict.ContainsKey("incentivizedInstall")) return;

            var rewardData = dict["incentivizedInstall"];
            // Only one value. Will be a Dictionary<string, object>.
            if(rewardData.GetType() == typeof(Dictionary<string, object>)) {
                var reward = new Reward((Dictionary<string, object>)rewardData);
                if(reward.isValid) rewards.Add(reward);
            }
            // multiple values, will be a list<object>.
            else if(rewardData.GetType() == typeof(List<object>)) {
                foreach(var entry in (List<object>)rewardData) {
                    var entryDict = (Dictionary<string, object>)entry;
                    var reward = new Reward(entryDict);
                    if(reward.isValid) rewards.Add(reward);
                }
            }
        }
        catch { }

        finally {
            var total = 0;
            var latestTimestamp = currentTimestamp;

            foreach(var reward in rewards) {
                // Example: currentTimestamp 100 with rewards at 90 (currency 5), 120 (currency 3)
                // and 150 (currency x). Only 120 counts, giving total 3 and latest 120. The 150
                // entry fails int.TryParse, so it neither adds nor advances the timestamp.
                if(reward.installTimestamp > currentTimestamp && reward.cookies.ContainsKey("currency")) {
                    var amount = 0;
                    if(int.TryParse(reward.cookies["currency"], out amount)) {
                        total += amount;

                        if(reward.installTimestamp > latestTimestamp) {
                            latestTimestamp = reward.installTimestamp;
                        }
                    }
                }
            }

            if(gotCrackBucksDelegate != null) gotCrackBucksDelegate(total, latestTimestamp);
        }

        // Reached after finally unless the missing-key return above was taken.
        base.OnData(data);
    }

    protected override void OnFailed(string error) {
        base.OnFailed(error);
        UtilScript.Log("AppCircle failed: " + error);
    }

    public class Reward {
        public bool isValid;

        public string udid;
        public double installTimestamp;
        public double referralTimestamp;
        public Dictionary<string, string> cookies;

        /// <summary>
        /// Timestamps arrive as millisecond strings and are kept in seconds, e.g. 1500000000000
        /// becomes 1500000000. Any missing field or wrong cast leaves isValid false; only one
        /// cookie name/value pair is read.
        /// </summary>
        public Reward(Dictionary<string, object> jsonObject) {
            try {
                udid = (string)jsonObject["udid"];
                installTimestamp = double.Parse((string)jsonObject["installTimestamp"]) / 1000.0;
                referralTimestamp = double.Parse((string)jsonObject["referralTimestamp"]) / 1000.0;

                cookies = new Dictionary<string, string>();
                if(jsonObject.ContainsKey("cookie")) {
                    var cookieDict = (Dictionary<string, object>)jsonObject["cookie"];
                    string key = (string)cookieDict["@name"];
                    string val = (string)cookieDict["@value"];
                    cookies[key] = val;
                }

                isValid = true;
            }
            catch {
                isValid = false;
            }
        }
    }
}
