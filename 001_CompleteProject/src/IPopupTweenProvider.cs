/// <summary>
/// Moves a popup in and out; PopupManager sets it up before the first popup.
/// </summary>
public interface IPopupTweenProvider
{
    void Initialize();
}
