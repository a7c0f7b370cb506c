using System.Collections.Generic;
using Garravel;
using I2.Loc;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityHelpers;

/// <summary>
/// Interstitials by the place that asks for them: while the config's ads flag is on, each place shows
/// one every n-th time it asks (its modulo flag, kept by UserModel); a forced one shows at once.
/// Reward videos go through UnityAdsManager, which ends a watched one in UI_DOUBLE_COINS_REWARD.
/// </summary>
public class AdsManager : MonoBehaviour
{
	public enum AD_TYPE
	{
		RESULT_POPUP,
		LEVEL_SELECTOR,
		SETTINGS
	}

	private UnityAdsManager unityAdsManager;
	private readonly Dictionary<AD_TYPE, int> requests = new Dictionary<AD_TYPE, int>();

	void Awake()
	{
		unityAdsManager = gameObject.SafeComponent<UnityAdsManager>();
	}

	public void ShowInterstitial(AD_TYPE type, bool force = false)
	{
		UserModel userModel = DataBank.userModel;
		if (!userModel.AdsActive)
		{
			return;
		}
		if (!force)
		{
			int count;
			requests.TryGetValue(type, out count);
			requests[type] = ++count;
			int modulo = GetModulo(userModel, type);
			if (modulo <= 0 || count % modulo != 0)
			{
				return;
			}
		}
		Advertisement.Show();
	}

	private static int GetModulo(UserModel userModel, AD_TYPE type)
	{
		switch (type)
		{
			case AD_TYPE.RESULT_POPUP:
				return userModel.AdsResultPopupMod;
			case AD_TYPE.LEVEL_SELECTOR:
				return userModel.AdsLevelSelectorMod;
			default:
				return userModel.AdsSettingsMod;
		}
	}

	/// <summary>
	/// A reward video with the wait canvas over the game; without one ready, an error popup over the
	/// popup that asked.
	/// </summary>
	public void ShowVideo(Popup popup)
	{
		if (unityAdsManager.isVideoReady())
		{
			unityAdsManager.waitingPopup = MonoSingleton<ApplicationManager>.instance.waitCanvas;
			unityAdsManager.waitingPopup.SetActive(true);
			unityAdsManager.showVideo();
		}
		else
		{
			new ShowBasePopupCommand(PopupNames.ERROR_POPUP, ScriptLocalization.Get("CHECK_INTERNET_CONNECTION")).Execute(popup);
		}
	}

	public bool isAnyAdActive()
	{
		return Advertisement.isShowing;
	}
}
