/*
 * Popup shown when a game is lost, offering replay, menu and hint. Every button, and escape,
 * queues a SceneChangeTask on this object into the shared TaskManager, starts it, then closes the
 * popup. Replay and hint reload the Game scene, and hint also sets GameManager.SHOW_HINT_ON_START
 * first. Menu and escape load Menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoseGamePopup:InGamePopup {
    public Button replayButton;
    public Button menuButton;
    public Button hintButton;

    private TaskManager _taskManager;

    public override void Init(object data) {
        base.Init(data);

        _taskManager = ApplicationManager.instance.GetTaskManager;

        menuButton.onClick.AddListener(delegate {
            this.OnMenuButtonTouchHandler();
        });

        replayButton.onClick.AddListener(delegate {
            this.OnReplayButtonTouchHandler();
        });

        hintButton.onClick.AddListener(delegate {
            this.OnHintButtonTouchHandler();
        });

        // The hint button is shown only outside a tutorial and when a hint exists; with no
        // TutorialManager, it keeps its current state.
        TutorialManager tutorialManager = TutorialManager.current;
        if (tutorialManager) {
            hintButton.gameObject.SetActive(!tutorialManager.IsTutorial() && tutorialManager.HasHint());
        }
    }

    /// <summary>
    /// The static flag is set before the scene change so that the reloaded game can read it.
    /// </summary>
    void OnHintButtonTouchHandler() {
        GameManager.SHOW_HINT_ON_START = true;

        SceneChangeTask sceneChangeTask = this.gameObject.AddComponent<SceneChangeTask>();
        sceneChangeTask.sceneName = "Game";
        _taskManager.AddTask(sceneChangeTask, 0, "Go to menu scene");
        _taskManager.StartTasks();
        this.Close();
    }

    void OnReplayButtonTouchHandler() {
        SceneChangeTask sceneChangeTask = this.gameObject.AddComponent<SceneChangeTask>();
        sceneChangeTask.sceneName = "Game";
        _taskManager.AddTask(sceneChangeTask, 0, "Go to menu scene");
        _taskManager.StartTasks();
        this.Close();
    }

    void OnMenuButtonTouchHandler() {
        SceneChangeTask sceneChangeTask = this.gameObject.AddComponent<SceneChangeTask>();
        sceneChangeTask.sceneName = "Menu";
        _taskManager.AddTask(sceneChangeTask, 0, "Go to menu scene");
        _taskManager.StartTasks();

        this.Close();
    }

    /// <summary>
    /// Clears the listeners so that a later Init does not attach them twice.
    /// </summary>
    public override void Close() {
        menuButton.onClick.RemoveAllListeners();
        replayButton.onClick.RemoveAllListeners();
        hintButton.onClick.RemoveAllListeners();
        base.Close();
    }

    public override void OnEscapeButton() {
        SceneChangeTask sceneChangeTask = this.gameObject.AddComponent<SceneChangeTask>();
        sceneChangeTask.sceneName = "Menu";
        _taskManager.AddTask(sceneChangeTask, 0, "Go to menu scene");
        _taskManager.StartTasks();
        this.Close();
    }

    
}
