/*
 * A menu canvas with three buttons. Play switches to the world selector, the reset button calls
 * Game Center's ResetAllAchievements and logs the status it returns, and the third calls
 * CheatManager.Test. Show stores the controller that the play handler uses, so it must run before
 * any click.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms.GameCenter;

public class ScreenWithPlayButtonCanvas : MonoBehaviour, IMainManuCanvas
{
	public Button playButton;
	public Button unlockAllLevelsButton;
	private MainMenuController mainMenuController;
	public Button resetAchievements;
	
	public void OnPlayButtonTouchHandler()
	{
		mainMenuController.ShowCorrectCanvas(MainMenuController.LastScreen.WORLD_SELECTOR);
	}

	/// <summary>
	/// Each call adds a listener to every button; Hide removes them all.
	/// </summary>
	public void Show(MainMenuController mainMenuController)
	{
		this.mainMenuController = mainMenuController;
		playButton.onClick.AddListener(()=>OnPlayButtonTouchHandler());
		resetAchievements.onClick.AddListener(()=>ResetAchievementsHandler());
		unlockAllLevelsButton.onClick.AddListener(()=>CheatManager.Test());
	}
	private void ResetAchievementsHandler(){
		GameCenterPlatform.ResetAllAchievements(ResetFinished);
	}
	private void ResetFinished(bool status){
		Debug.Log("Reset achiv : "+status);
	}

	public void Hide()
	{
		playButton.onClick.RemoveAllListeners();
		resetAchievements.onClick.RemoveAllListeners();
		unlockAllLevelsButton.onClick.RemoveAllListeners();
	}

}
