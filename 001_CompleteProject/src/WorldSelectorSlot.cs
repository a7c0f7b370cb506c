/*
 * One world button. Init disables it for an inactive world; for an active world it adds a click
 * handler. The handler writes the world name and index to MainMenuController's static fields,
 * which LevelSelectorCanvas.Show reads, then switches to the level selector.
 */
using UnityEngine;

using UnityEngine.UI;
public class WorldSelectorSlot : MonoBehaviour
{
    private string worldName;
    public Button playButton;
    private MainMenuController mainMenuController;
    private bool isActive = false;
	private int worldIndex;

   /// <summary>
   /// Each Init call on an active slot adds one more listener.
   /// </summary>
   public void Init(MainMenuController mainMenuController, string worldName, bool isActive ,int worldIndex)
    {
        this.mainMenuController = mainMenuController;
        this.worldName = worldName;
        this.isActive = isActive;
		this.worldIndex = worldIndex;
        if (isActive == false)
        {
            playButton.interactable = false;
        }
        else
        {
            playButton.onClick.AddListener(() => OnPlayButtonTouchHandler());
        }
    }
    
    private void OnPlayButtonTouchHandler()
    {
        MainMenuController.currentSelectedCategory = worldName;
		MainMenuController.currentWorldIndex = worldIndex;
        mainMenuController.ShowCorrectCanvas(MainMenuController.LastScreen.LEVEL_SELECTOR);
    }

}
