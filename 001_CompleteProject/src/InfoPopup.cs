using UnityEngine.UI;
using System.Reflection;

public class InfoPopup : InGamePopup {
    public Text infoText;

    public override void Init(object data) {
        base.Init(data);
        // data needs a public string property "info", e.g. new { info = "Hi" }.
        string info = (string)data.GetType().GetProperty("info").GetValue(data, null);
        infoText.text = info;
    }

    public override void OnEscapeButton() {
        Close();
    }
}
