using UnityEngine;
using UnityEngine.SceneManagement;
using UnityHelpers;
using Garravel;

/// <summary>
/// The start: lives on "-GameManagers", which stays across scenes. It creates or finds the managers,
/// then runs the start-up chain: config, login with the user config, handshake, offline data, and
/// the menu. The back key goes to the open popup, or asks to quit.
/// </summary>
public class ApplicationManager : MonoSingleton<ApplicationManager>
{
    /// <summary>
    /// Set once the managers exist; a scene opened on its own (as in the editor) runs without them.
    /// </summary>
    public static bool InitApplication { get; private set; }

    public GameObject waitCanvas;
    public Camera applicationCamera;

    public DataBank DataBank { get; private set; }
    public CommunicationManager CommunicationManager { get; private set; }
    public OfflineManager OfflineManager { get; private set; }
    public TaskManager GetTaskManager { get; private set; }
    public PopupManager PopupManager { get; private set; }
    public ShareManager GetShareManager { get; private set; }
    public PurchaseManager GetPurchaseManager { get; private set; }
    public ScreenshotsManager GetScreenshotsManager { get; private set; }
    public AssetBundleManager AssetBundleManager { get; private set; }
    public VideoRecordingManager VideoRecordingManager { get; private set; }
    public AdsManager AdsManager { get; private set; }
    public AchivmentManager AchivmentManager { get; private set; }

    public override void Init()
    {
        DontDestroyOnLoad(gameObject);
        DataBank = new DataBank();
        CommunicationManager = Manager<CommunicationManager>();
        OfflineManager = Manager<OfflineManager>();
        GetTaskManager = Manager<TaskManager>();
        PopupManager = Manager<PopupManager>();
        GetShareManager = Manager<ShareManager>();
        GetPurchaseManager = Manager<PurchaseManager>();
        GetScreenshotsManager = Manager<ScreenshotsManager>();
        AssetBundleManager = Manager<AssetBundleManager>();
        VideoRecordingManager = Manager<VideoRecordingManager>();
        AdsManager = Manager<AdsManager>();
        AchivmentManager = Manager<AchivmentManager>();
        Manager<SoundManager>();
        Manager<ThemeMusic>();
        InitApplication = true;
    }

    private T Manager<T>() where T : Component
    {
        return gameObject.SafeComponent<T>();
    }

    void Start()
    {
        CallLoadConfig callLoadConfig = new CallLoadConfig(DataBank.userModel.Version);
        // On failure the call has already parsed the saved config, or the shipped one.
        callLoadConfig.successful += result => Login();
        callLoadConfig.failed += result => Login();
        CommunicationManager.AddToQueue(callLoadConfig);
    }

    private void Login()
    {
        DataBank.initialData = DataBank.GetResourceDescriptionByTypeId(ResourceParser.TYPE_CONFIG).configBehavior.initDataModel;

        CallLogin callLogin = new CallLogin(DataBank.userModel.UserLocalLogin, SystemInfo.deviceUniqueIdentifier);
        callLogin.successful += result =>
        {
            UserModelConst.ParseUserJson(result);
            InitUserConfig();
        };
        callLogin.failed += result =>
        {
            UserModelConst.ParseUserJson(UserModelConst.LoadLocalConfig());
            InitUserConfig();
        };
        CommunicationManager.AddToQueue(callLogin);
    }

    /// <summary>
    /// Runs after the profile is read, so the first-run coins and pen are granted only where no
    /// profile has given the player a pen yet.
    /// </summary>
    private void InitUserConfig()
    {
        InitialData initialData = DataBank.initialData;
        UserModel userModel = DataBank.userModel;
        userModel.InitUserConfig(initialData);
        userModel.AdsActive = initialData.adsActive;
        userModel.AdsResultPopupMod = initialData.adsResultPopupMod;
        userModel.AdsLevelSelectorMod = initialData.adsLevelSelectorMod;
        userModel.AdsSettingsMod = initialData.adsSettingsMod;
        userModel.IsChartboostActive = initialData.isChartboostActive;

        CommunicationManager.AddToQueue(new CallHandshake());

        OfflineManager.LoadOfflineData();
        OfflineManager.SendOfflineProgress();

        LoadAssetBundlesTask loadAssetBundlesTask = gameObject.AddComponent<LoadAssetBundlesTask>();
        loadAssetBundlesTask.assetBundleManager = AssetBundleManager;
        GetTaskManager.AddTask(loadAssetBundlesTask, 0, "Load asset bundles");
        SceneChangeTask sceneChangeTask = gameObject.AddComponent<SceneChangeTask>();
        sceneChangeTask.sceneName = GameConst.NEXT_SCENE;
        GetTaskManager.AddTask(sceneChangeTask, 1, "Go to menu scene");

        ProgressBarController progressBar = FindObjectOfType<ProgressBarController>();
        if (progressBar != null)
        {
            progressBar.Init();
        }
        GetTaskManager.StartTasks();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Popup currentPopup = PopupManager.CurrentPopup;
            if (currentPopup != null)
            {
                currentPopup.OnEscapeButton();
            }
            else
            {
                bool playing = SceneManager.GetActiveScene().name == "Game";
                new ShowBasePopupCommand(playing ? PopupNames.QUIT_GAMEPLAY_POPUP : PopupNames.QUIT_GAME_POPUP).Execute();
            }
        }
    }
}
