/*
 * Popup that fills its images with the sprite of the last played level's world. On close or Escape
 * it returns to the Menu scene with the world selector as the last screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldCompletedPopup : InGamePopup {
    public Sprite[] worldSprites;
    public Image[] images;

    public override void Init (object data)
    {
        base.Init (data);

        // Any failure, such as a world index past the end of worldSprites, is ignored and leaves
        // the remaining images unchanged.
        try{
            foreach(Image image in images){
                image.sprite = worldSprites[MainMenuController.lastPlayLevel.levelDefinition.worldIndex];
            }
        }
        catch(System.Exception){
        }
    }

    public override void OnEscapeButton ()
    {
        OnCloseButtonTouchHandler();
    }

    public override void OnCloseButtonTouchHandler ()
    {
        // Menu state is set before the scene change task is queued and started.
        MainMenuController.lastScreen = MainMenuController.LastScreen.WORLD_SELECTOR;
        MainMenuController.currentWorldIndex = MainMenuController.lastPlayLevel.levelDefinition.worldIndex;
        
        SceneChangeTask sceneChangeTask = this.gameObject.AddComponent<SceneChangeTask>();
        sceneChangeTask.sceneName = "Menu";
        ApplicationManager.instance.GetTaskManager.AddTask(sceneChangeTask, 0, "Go to menu scene");
        ApplicationManager.instance.GetTaskManager.StartTasks();
                
        Close();
    }
}
