/*
 * Settings popup that shows and edits the music, sound and video-recording preferences. Init loads
 * each toggle from the current state, with music and sound shown as the inverse of their mute
 * flags. Show attaches the change handlers and Close removes them. Turning video recording on
 * where it isn't supported opens an info popup and switches the toggle back off.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityHelpers;

public class SettingsPopup : InGamePopup
{
	public Button restoreButton;
	public GameObject restorePanel;
	public Toggle videoRecordingToggleButton;
	public Toggle musicToggle;
	public Toggle soundToggle;
	private object infoData;
	private ShowBasePopupCommand infoPopup;

	public override void Init(object data)
	{
		base.Init(data);
		infoData = new PopupData<string>(I2.Loc.ScriptLocalization.Get("VIDEO_NOT_SUPPORTED"));
		videoRecordingToggleButton.isOn = DataBank.userModel.IsVideoRecordingAvaliable;
		musicToggle.isOn = !MonoSingleton<ThemeMusic>.instance.Mute;
		soundToggle.isOn = !Garravel.MonoSingleton<SoundManager>.instance.SoundMute;
		restoreButton.interactable = false;
		restorePanel.SetActive(false);
	}

	private void OnRestoreButtonClickedHandler()
	{
		MonoSingleton<ApplicationManager>.instance.GetPurchaseManager.RestorePurchases();
	}

	public override void Show(PopupManager popupManager, Popup parentPopup)
	{
		base.Show(popupManager, parentPopup);
		MonoSingleton<ApplicationManager>.instance.AdsManager.ShowInterstitial(AdsManager.AD_TYPE.SETTINGS);
		// Listeners are attached after Init has set isOn, so when Init runs first the initial
		// values don't call the handlers.
		videoRecordingToggleButton.onValueChanged.AddListener(
			OnVideoRecordingToggleButtonChangeHandler);
		musicToggle.onValueChanged.AddListener(OnMusicChange);
		soundToggle.onValueChanged.AddListener(OnSoundChange);
	}

	private void OnMusicChange(bool toggleState)
	{
		// A checked toggle means music plays, so the mute flag is its inverse.
		MonoSingleton<ThemeMusic>.instance.Mute = !toggleState;
	}

	private void OnSoundChange(bool toggleState)
	{
		Garravel.MonoSingleton<SoundManager>.instance.SoundMute = !toggleState;
	}

	private void OnVideoRecordingToggleButtonChangeHandler(bool toggleState)
	{
		if (!MonoSingleton<ApplicationManager>.instance.VideoRecordingManager.IsSupported())
		{
			infoData = new PopupData<string>(I2.Loc.ScriptLocalization.Get("VIDEO_NOT_SUPPORTED"));
			// A new info popup opens only if none has been created yet or the previous one's Popup
			// is gone.
			if (infoPopup == null || infoPopup.Popup == null)
			{
				infoPopup = new ShowBasePopupCommand(PopupNames.INFO_POPUP, infoData);
				infoPopup.Execute(this);
				// Forcing isOn to false raises onValueChanged again, so this handler runs a second
				// time with false.
				videoRecordingToggleButton.isOn = false;
			}
		}
		else
		{
			// The preference is stored only where recording is supported.
			DataBank.userModel.IsVideoRecordingAvaliable = toggleState;
		}
	}

	public override void OnEscapeButton()
	{
		Close();
	}

	public override void Close()
	{
		restoreButton.onClick.RemoveAllListeners();
		videoRecordingToggleButton.onValueChanged.RemoveAllListeners();
		musicToggle.onValueChanged.RemoveAllListeners();
		soundToggle.onValueChanged.RemoveAllListeners();
		base.Close();
	}
}
