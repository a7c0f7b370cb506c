/*
 * Runs one round of a level: Start reads the selected level from the data bank, builds it through
 * LevelBuilder, sets up walls, line drawing and the tutorial, and wires the buttons and the
 * obstacle event. The first successful line starts the dots and moving obstacles. A round ends
 * through EndGame(bool), either a win when dots find each other or a loss from an obstacle
 * destroyed on a line, and the _finished flag lets only the first call through. EndGame sends the
 * result as a queued CallSave, whose handlers credit the reward or store the result offline, then
 * waits in particleDelay before showing the result popup. Exit and replay go through Clean and
 * then change scene through the task manager.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class GameManager : MonoBehaviour
{
    public const int RESULT_WON = 1;
    public const int RESULT_LOSE = 0;
    /// <summary>
    /// Static, so a value set before the scene loads is still there at Start, which shows the hint
    /// once and clears it.
    /// </summary>
    public static bool SHOW_HINT_ON_START = false;

    /// <summary>
    /// Event name dispatched once the dots start moving.
    /// </summary>
    public const string startLevel = "startLevel";

    private TaskManager _taskManager;
    private DrawLineManager _drawLineManager;
    private WallController _wallController;
    private LevelBuilder _levelBuilder;
    public Button exitButton;
    public Button replayButton;
    private bool _startGameplay = false;
    public DotController[] dots;
    private TutorialManager _tutorialManager;
    public Button hintButton;
    LevelObject levelObject;
    /// <summary>
    /// Coins for this round: the level's coin value on a first completion, 0 when the level is
    /// already finished.
    /// </summary>
    int currentReward;
    DataBank _dataBank;
    /// <summary>
    /// Dots whose findDots this class subscribed to, kept so EndGame and Clean can detach the same
    /// handlers.
    /// </summary>
    private List<DotController> dotsHandler = new List<DotController>();
    private bool _finished;
    private ParticleSystem winParticles;
    private bool emit = false;
    private int particleUpdateCounter = 0;
    private bool _pauseApp;
    /// <summary>
    /// Currency read before the result is sent, so the popup is given the balance from before any
    /// reward is credited.
    /// </summary>
    private int coinsBeforeReward;
    /// <summary>
    /// Read by SendResultSuccessfulHandler to decide whether the round's reward is credited.
    /// </summary>
    private bool _currentRoundResult;
    /// <summary>
    /// Hold the most recent request and its offline copy; each SendResult call replaces both.
    /// </summary>
    CallSave callSave;
    OfflineModel offlineModel;

    void Start()
    {
        this._dataBank = UnityHelpers.MonoSingleton<ApplicationManager>.instance.DataBank;
        levelObject = this._dataBank.levelObjecByName[MainMenuController.currentSelectedLevel];
        if (!levelObject.finished)
        {
            currentReward = levelObject.levelDefinition.coins;
        }
        else
        {
            currentReward = 0;
        }

        _taskManager = UnityHelpers.MonoSingleton<ApplicationManager>.instance.GetTaskManager;
        _levelBuilder = GetComponent<LevelBuilder>();

        #region NEW_LEVEL_BUILDER
        // Must run before _tutorialManager.Init, which reads GetCurrentLevelDefinition, and before
        // StartDots, which reads GetMovingObjects.
        _levelBuilder.BuildLevel(MainMenuController.currentSelectedLevel);
        #endregion

        _wallController = GetComponent<WallController>();
        _wallController.Init(WallController.WALL_TYPE.BOTTOM_LEFT_RIGHT);

        // element initialization
        _drawLineManager = GetComponent<DrawLineManager>();
        // event from line drawer
        _drawLineManager.drawSuccess += onDrawLineSuccess;
        // call pool manager with init
        _drawLineManager.Init();

        _tutorialManager = GetComponent<TutorialManager>();
        _tutorialManager.Init(_levelBuilder.GetCurrentLevelDefinition);


        #region initializations
        // back button listener 
        exitButton.onClick.AddListener(() =>
        {
            EndGame();
        });
        // replay button listener
        replayButton.onClick.AddListener(() =>
        {
            ReplayGame();
        });
        // hint event
        hintButton.onClick.AddListener(() =>
        {
            ShowHint();
        });
        #endregion

        // Recording started here is stopped in particleDelay once the round has ended.
        if (UnityHelpers.MonoSingleton<ApplicationManager>.instance.VideoRecordingManager.IsAvaliable())
        {
            UnityHelpers.MonoSingleton<ApplicationManager>.instance.VideoRecordingManager.StartRecording();
        }
        // destroyed on moving obstacle listener
        EventManager.StartListening(EventName.DESTROY_ON_LINE_OBSTACLE, DestroyOnLineObstacleHandler);

        if (SHOW_HINT_ON_START)
        {
            ShowHint();
            SHOW_HINT_ON_START = false;
        }
    }

    /// <summary>
    /// An obstacle destroyed on a line counts as a lost round.
    /// </summary>
    private void DestroyOnLineObstacleHandler()
    {
        EndGame(false);
    }

    /// <summary>
    /// Only the first successful line starts the dots; every later line only hides the hint.
    /// </summary>
    void onDrawLineSuccess()
    {
        if (!_startGameplay)
        {
            _startGameplay = true;
            StartDots();
        }
        _tutorialManager.HideHint();
    }

    /// <summary>
    /// Every dot is run, but only dots with checkCollision are subscribed to findDots and kept in
    /// dotsHandler. Moving obstacles are activated after the dots, then startLevel is dispatched.
    /// </summary>
    void StartDots()
    {
        for (int i = 0, length = dots.Length; i < length; i++)
        {
            if (dots[i].checkCollision)
            {
                dots[i].findDots += OnAllDotsFindHandler;
                this.dotsHandler.Add(dots[i]);
            }
            dots[i].Run();
        }
        this._levelBuilder.GetMovingObjects.ForEach((MovingObstacle element) =>
        {
            element.Active();
        });
        GarraVel.Evt.Dispatch(startLevel);
    }

    /// <summary>
    /// On a loss the dots keep moving for 0.1 s before they are stopped; a win stops them at once.
    /// </summary>
    IEnumerator StopDots()
    {
        yield return new WaitForSeconds(.1f);
        StopDotsKinematics();
    }
    void StopDotsKinematics()
    {
        for (int i = 0, length = dots.Length; i < length; i++)
        {
            dots[i].Stop();
        }
    }

    /// <summary>
    /// _finished is set before anything else, so any further call from a dot or an obstacle returns
    /// early. A win sends currentReward and a loss sends 0. outside only adds the fall-out sound.
    /// </summary>
    public void EndGame(bool result, bool outside = false)
    {
        if (this._finished)
        {
            return; // avoid multiple end
        }

        this._finished = true;
        this._currentRoundResult = result;
        BlockButtons();

        this._levelBuilder.StopAllObjects();
        foreach (DotController dot in this.dotsHandler)
        {
            dot.findDots -= OnAllDotsFindHandler;
        }
        this.dotsHandler.Clear();
        if (result)
        {
            StopDotsKinematics();
        }
        else
        {
            StartCoroutine(StopDots());
        }
        _drawLineManager.StopAllLines();

        // Read before SendResult, because a successful send credits the reward and would change
        // this value.
        this.coinsBeforeReward = this._dataBank.getActualCurrency();

        if (result)
        {
            this.SendResult(_levelBuilder.levelName, currentReward, GameManager.RESULT_WON);
        }
        else
        {
            this.SendResult(_levelBuilder.levelName, 0, GameManager.RESULT_LOSE);
        }

        float eatDuration = 0;
        //for achivments
        if (result)
        {
            UnityHelpers.MonoSingleton<ApplicationManager>.instance.AchivmentManager.UpdateAchivmentStatus(AchivmentManager.LEVEL_FINISHED, true, MainMenuController.lastPlayLevel.levelDefinition.index);
            // An empty nextLevel skips the lookup. A failed lookup is swallowed, leaving
            // lastPlayLevel and the world index unchanged.
            if (levelObject.levelDefinition.nextLevel.Length > 0)
            {
                try
                {
                    LevelObject nextLevel = this._dataBank.levelObjecByName[levelObject.levelDefinition.nextLevel];
                    // The next level is only marked current when this level was not already marked
                    // finished.
                    if (!levelObject.finished)
                    {
                        nextLevel.isCurrent = true;
                    }
                    MainMenuController.lastPlayLevel = nextLevel;
                    MainMenuController.currentWorldIndex = nextLevel.levelDefinition.worldIndex;

                }
                catch (Exception) { }
            }

            // The eat duration stretches the popup delay. If Eat returns 1.4 the wait is 1.4 s; if
            // it returns 0.5 the 0.9 s floor applies.
            eatDuration = EatDot();
            StartCoroutine(particleDelay(result, eatDuration));
            ShowWinParticle();
        }
        else
        {
            StartCoroutine(particleDelay(result, 0f));
        }

        if (outside)
        {
            Garravel.MonoSingleton<SoundManager>.instance.PlaySound(SoundType.game_dot_fall_out, 1f, 1f);
        }
    }

    /// <summary>
    /// Waits at least 0.9 s. A loss shows the popup at once; a win first saves a screenshot of the
    /// camera named GameplayCamera and shows the popup in onFinish, whatever its success flag.
    /// </summary>
    IEnumerator particleDelay(bool result, float eatDuration)
    {
        yield return new WaitForSeconds(Mathf.Max(0.9f, eatDuration));

        if (UnityHelpers.MonoSingleton<ApplicationManager>.instance.VideoRecordingManager.IsAvaliable())
        {
            UnityHelpers.MonoSingleton<ApplicationManager>.instance.VideoRecordingManager.StopRecording();
        }

        if (!result)
        {
            ShowResultPopup(result);
        }
        else
        {
            UnityHelpers.MonoSingleton<ApplicationManager>.instance.GetScreenshotsManager.onFinish = (bool success) =>
            {
                ShowResultPopup(result);
            };
            UnityHelpers.MonoSingleton<ApplicationManager>.instance.GetScreenshotsManager.SaveScreenToDisk(GameObject.Find("GameplayCamera").GetComponent<Camera>(), _levelBuilder.levelName);
        }
    }

    /// <summary>
    /// Only exit and replay are disabled; the hint button stays interactable.
    /// </summary>
    private void BlockButtons()
    {
        exitButton.interactable = false;
        replayButton.interactable = false;
    }

    void OnAllDotsFindHandler(DotController dot)
    {
        EndGame(true);
    }

    /// <summary>
    /// Places the win effect by folding the dot positions: the first is taken as it is and each
    /// later one is lerped in halfway. Dots at (0,2,0) and (4,0,0) give (2,1,0). A running value
    /// still at the origin is replaced rather than averaged. Then 40 particles are emitted from a
    /// prefab loaded from Resources.
    /// </summary>
    void ShowWinParticle()
    {
        Vector3 v = Vector3.zero;

        for (int i = 0; i < dots.Length; i++)
        {
            if (v != Vector3.zero)
            {
                v = Vector3.Lerp(v, dots[i].transform.position, 0.5f);
            }
            else
            {
                v = dots[i].transform.position;
            }
        }

        var particleObject = Resources.Load("Particles/WinParticles") as GameObject;
        var particle = Instantiate(particleObject);
        particle.transform.position = v;
        winParticles = particle.GetComponent<ParticleSystem>();
        winParticles.GetComponent<ParticleSystem>().Emit(40);
    }

    /// <summary>
    /// Keeps the last main dot and the last non-main dot found. When either is missing it returns 0
    /// and nothing is eaten, though the collision sound still plays.
    /// </summary>
    float EatDot()
    {
        Garravel.MonoSingleton<SoundManager>.instance.PlaySound(SoundType.game_dotsCollision, 1f, 1f);
        DotController mainDot = null;
        DotController smallDot = null;

        foreach (DotController d in dots)
        {
            if (d.isMainDot)
            {
                mainDot = d;
            }
            else
            {
                smallDot = d;
            }
        }

        if (mainDot && smallDot)
            return mainDot.Eat(smallDot);
        return 0;
    }

    /// <summary>
    /// A win shows the replay popup for a level that was already finished and the result popup
    /// otherwise; a loss first shows an interstitial ad, then the lose popup.
    /// </summary>
    void ShowResultPopup(bool result)
    {
        ShowBasePopupCommand showResult;
        if (result)
        {
            if (this.levelObject.finished)
            {
                showResult = new ShowBasePopupCommand(PopupNames.REPLAY_LEVEL_POPUP, this.coinsBeforeReward);
            }
            else
            {
                showResult = new ShowBasePopupCommand(PopupNames.RESULT_GAME_POPUP, this.coinsBeforeReward);
            }
        }
        else
        {
            UnityHelpers.MonoSingleton<ApplicationManager>.instance.AdsManager.ShowInterstitial(AdsManager.AD_TYPE.RESULT_POPUP, true);
            showResult = new ShowBasePopupCommand(PopupNames.LOSE_GAME_POPUP, this.coinsBeforeReward);
        }
        showResult.Execute(null);
    }

    private void SendResult(string levelName, int softValue, int result)
    {
        // The offline copy is built alongside the request so that SendResultFailedHandler can hand
        // it to the OfflineManager.
        this.offlineModel = new OfflineModel();
        this.offlineModel.levelName = levelName;
        this.offlineModel.currency = softValue;
        this.offlineModel.result = result;

        this.callSave = new CallSave(levelName, softValue, result);
        this.callSave.successful += this.SendResultSuccessfulHandler;
        this.callSave.failed += this.SendResultFailedHandler;
        UnityHelpers.MonoSingleton<ApplicationManager>.instance.CommunicationManager.AddToQueue(this.callSave);
    }

    /// <summary>
    /// Detaches both handlers, then credits currentReward only when the round was won.
    /// </summary>
    private void SendResultSuccessfulHandler(string result)
    {
        this.callSave.successful -= this.SendResultSuccessfulHandler;
        this.callSave.failed -= this.SendResultFailedHandler;
        if (this._currentRoundResult)
        {
            this._dataBank.AddResourceItemByTypeId(ResourceParser.TYPE_SC, this.currentReward);
        }
        this.callSave = null;
    }

    /// <summary>
    /// On failure the result is kept by the OfflineManager instead of being credited here.
    /// </summary>
    private void SendResultFailedHandler(string result)
    {
        this.callSave.successful -= this.SendResultSuccessfulHandler;
        this.callSave.failed -= this.SendResultFailedHandler;
        this.callSave = null;
        UnityHelpers.MonoSingleton<ApplicationManager>.instance.OfflineManager.AddLevel(this.offlineModel);
    }

    private void ShowHint()
    {
        this._tutorialManager.ShowHint();
    }

    /// <summary>
    /// Sends a loss with 0 coins and reloads the Game scene through the task manager.
    /// </summary>
    public void ReplayGame()
    {
        Clean();
        SendResult(_levelBuilder.levelName, 0, GameManager.RESULT_LOSE);
        SceneChangeTask taskScene = this.gameObject.AddComponent<SceneChangeTask>();
        taskScene.sceneName = "Game";
        _taskManager.AddTask(taskScene, 0, "Go to menu scene");
        _taskManager.StartTasks();
    }

    /// <summary>
    /// Leaving to the menu also sends a loss with 0 coins and shows a level-selector interstitial
    /// before the scene change.
    /// </summary>
    public void EndGame()
    {
        Clean();
        SendResult(_levelBuilder.levelName, 0, GameManager.RESULT_LOSE);
        UnityHelpers.MonoSingleton<ApplicationManager>.instance.AdsManager.ShowInterstitial(AdsManager.AD_TYPE.LEVEL_SELECTOR, false);

        SceneChangeTask taskScene = this.gameObject.AddComponent<SceneChangeTask>();
        taskScene.sceneName = "Menu";
        _taskManager.AddTask(taskScene, 0, "Go to menu scene");
        _taskManager.StartTasks();
    }


    /// <summary>
    /// Runs from ReplayGame, EndGame() and OnDestroy, so it can run more than once. Setting
    /// dotsHandler to null after the first run makes later runs skip that block. The application
    /// camera is re-enabled only when the application has been initialised.
    /// </summary>
    private void Clean()
    {

        if (ApplicationManager.InitApplication && UnityHelpers.MonoSingleton<ApplicationManager>.instance != null)
        {
            UnityHelpers.MonoSingleton<ApplicationManager>.instance.applicationCamera.enabled = true;
        }
        exitButton.onClick.RemoveAllListeners();
        replayButton.onClick.RemoveAllListeners();
        hintButton.onClick.RemoveAllListeners();
        // Leaving ends the round, so a dot falling out before the scene unloads sends no second result.
        this._finished = true;
        if (this.dotsHandler != null)
        {
            foreach (DotController dot in this.dotsHandler)
            {
                dot.findDots -= OnAllDotsFindHandler;
            }
            this.dotsHandler.Clear();
            this.dotsHandler = null;
        }

        if (this._tutorialManager != null)
        {
            this._tutorialManager.HideHint();
        }

        if (this._drawLineManager != null)
        {
            this._drawLineManager.drawSuccess -= onDrawLineSuccess;
        }

        EventManager.StopListening(EventName.DESTROY_ON_LINE_OBSTACLE, DestroyOnLineObstacleHandler);
    }

    private void OnDestroy()
    {
        Clean();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // Pausing freezes gameplay by setting the time scale to 0, and resuming sets it back to 1.
        this._pauseApp = pauseStatus;
        if (pauseStatus)
        {
            Time.timeScale = 0f;
        }
        else
        {
            Time.timeScale = 1f;
        }
    }
}
