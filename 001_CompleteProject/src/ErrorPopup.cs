/*
 * Popup that shows its Init data as text through ToString, so that data must not be null; escape
 * closes it.
 */
using UnityEngine.UI;

public class ErrorPopup : InGamePopup {
    public Text errorMessage;

    public override void Init(object data) {
        base.Init(data);
        errorMessage.text = data.ToString();
    }

    public override void Show(PopupManager popupManager, Popup parentPopup) {
        base.Show(popupManager, parentPopup);
    }

    public override void OnEscapeButton() {
        Close();
    }
}
