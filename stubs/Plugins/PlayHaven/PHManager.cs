// Stand-in for PlayHaven's PHManager: reward and virtual-goods-promotion events, and the VGP result report.
using UnityEngine;

public class PHManager
{
	public enum VGPResult { PH_VGP_RESULT_SUCCESS, PH_VGP_RESULT_NOTFILLED, PH_VGP_RESULT_INVALIDITEM }

	public delegate void RewardDelegate(string name, int quantity);

	public delegate void VGPDelegate(string productIdentifier);

	public static event RewardDelegate RewardHandler;
	public static event VGPDelegate VGPHandler;

	public static readonly PHManager GetInstance = new PHManager();

	public void ReportVGPResult(VGPResult result)
	{
		Debug.Log("PlayHaven: VGP result " + result);
	}
}
