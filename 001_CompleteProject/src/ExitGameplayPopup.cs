/*
 * Confirmation popup for leaving gameplay: once shown it freezes the game by setting
 * Time.timeScale to 0; Yes closes it and calls EndGame on the GameManager of the object named
 * -GameplayManagers, while No or escape only close it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExitGameplayPopup:Popup
{
    public Button yesButton;
    public Button noButton;

    public override void Init(object data)
    {
        base.Init(data);
        noButton.onClick.AddListener(delegate
        {
            this.OnNoButtonTouchHandler();
        });

        yesButton.onClick.AddListener(delegate
        {
            this.OnYesButtonTouchHandler();
        });
    }
    public override void OnShowed()
    {
        base.OnShowed();
        Time.timeScale = 0;
    }
    void OnYesButtonTouchHandler()
    {
        this.Close();
        GameObject.Find("-GameplayManagers").GetComponent<GameManager>().EndGame();
    }

    void OnNoButtonTouchHandler()
    {
        this.Close();
    }

    /// <summary>
    /// Puts time back to normal speed, then removes the button listeners so the next Init does not
    /// add duplicates.
    /// </summary>
    public override void Close()
    {
        Time.timeScale = 1;
        base.Close();
        noButton.onClick.RemoveAllListeners();
        yesButton.onClick.RemoveAllListeners();
    }

    public override void OnEscapeButton()
    {
        Close();
    }
}
