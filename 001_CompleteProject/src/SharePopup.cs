/*
 * Share popup offering image, video, Facebook and Twitter sharing of the screenshots manager's
 * shareTexture. The video button follows VideoRecordingManager.IsAvaliable(): it is disabled in
 * Init and on enable when no video is available, and Show only gives it a listener when one is.
 * Close clears the listeners on all four buttons.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityHelpers;

public class SharePopup : InGamePopup
{
	public Button shareImageButton;
	public Button shareVideoButton;
	public Button shareFacebookButton;
	public Button shareTwitterButton;

	public override void Init(object data)
	{
		base.Init(data);
		if (!MonoSingleton<ApplicationManager>.instance.VideoRecordingManager.IsAvaliable())
		{
			shareVideoButton.interactable = false;
		}
	}

	public override void Show(PopupManager popupManager, Popup parentPopup)
	{
		base.Show(popupManager, parentPopup);

		if (MonoSingleton<ApplicationManager>.instance.VideoRecordingManager.IsAvaliable())
		{
			// Listeners are added on each Show and cleared in Close, so a Show followed by Close
			// leaves none behind.
			shareVideoButton.onClick.AddListener(OnShareVideoButtonTouchHandler);
		}

		shareImageButton.onClick.AddListener(OnShareImageButtonTouchHandler);
		shareFacebookButton.onClick.AddListener(OnShareFacebookButtonTouchHandler);
		shareTwitterButton.onClick.AddListener(OnShareTwitterButtonTouchHandler);
	}

	private void OnShareVideoButtonTouchHandler()
	{
		if (MonoSingleton<ApplicationManager>.instance.VideoRecordingManager.IsAvaliable())
		{
			MonoSingleton<ApplicationManager>.instance.VideoRecordingManager.ShowPreviewViewController();
		}

		// After the preview, the button is enabled or disabled to match whether a video is still
		// available.
		UpdateVideoShareButton();
	}

	private void UpdateVideoShareButton()
	{
		if (MonoSingleton<ApplicationManager>.instance.VideoRecordingManager.IsAvaliable())
		{
			shareVideoButton.interactable = true;
		}
		else
		{
			shareVideoButton.interactable = false;
		}
	}


	private void OnShareImageButtonTouchHandler()
	{
		// The image, Facebook and Twitter paths all send the same shareTexture from the
		// screenshots manager.
		MonoSingleton<ApplicationManager>.instance.GetShareManager.ShareImage2(MonoSingleton<ApplicationManager>.instance.GetScreenshotsManager.shareTexture);
	}

	private void OnShareFacebookButtonTouchHandler()
	{
		MonoSingleton<ApplicationManager>.instance.GetShareManager.ShareFacebook(MonoSingleton<ApplicationManager>.instance.GetScreenshotsManager.shareTexture);
	}

	private void OnShareTwitterButtonTouchHandler()
	{
		MonoSingleton<ApplicationManager>.instance.GetShareManager.ShareTwitter(MonoSingleton<ApplicationManager>.instance.GetScreenshotsManager.shareTexture);
	}

	private void OnEnable()
	{
		// Refreshes the video button each time the popup's GameObject becomes active.
		UpdateVideoShareButton();
	}

	public override void OnEscapeButton()
	{
		Close();
	}

	public override void Close()
	{
		shareVideoButton.onClick.RemoveAllListeners();
		shareImageButton.onClick.RemoveAllListeners();
		shareFacebookButton.onClick.RemoveAllListeners();
		shareTwitterButton.onClick.RemoveAllListeners();
		base.Close();
	}
}
