/// <summary>
/// One of the menu's screens, which MainMenuController shows and hides.
/// </summary>
public interface IMainManuCanvas
{
    void Show(MainMenuController mainMenuController);

    void Hide();
}
