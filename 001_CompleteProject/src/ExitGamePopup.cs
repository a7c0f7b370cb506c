/*
 * Confirmation popup for leaving the game: Yes quits the application, while No or the escape
 * button closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExitGamePopup : Popup {

	public Button yesButton;
	public Button noButton;

	public override void Init(object data) {
		base.Init(data);
		noButton.onClick.AddListener(()=>OnNoButtonTouchHandler());
		yesButton.onClick.AddListener(()=>OnYesButtonTouchHandler());
	}

	private void OnYesButtonTouchHandler() {
		Application.Quit();
	}

	private void OnNoButtonTouchHandler() {
		Close();
	}

	public override void Close() {
		base.Close();
		// Clearing listeners here keeps a later Init from stacking duplicate click handlers on the
		// same buttons.
		noButton.onClick.RemoveAllListeners();
		yesButton.onClick.RemoveAllListeners();
	}

	public override void OnEscapeButton() {
		Close();
	}
}
