/*
 * Switches the main menu among three canvases: the play button, the world selector and the level
 * selector. The current screen and selection live in static fields, so they persist across scene
 * loads, and Start restores the screen recorded in lastScreen. Button taps open popups through
 * ShowBasePopupCommand. The pen selector first checks the network and makes sure purchasing is
 * initialized. Listeners and the "changeSceneTask" registration are removed when the Game scene is
 * requested or when the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using TouchScript.Gestures;
using UnityEngine.UI.Extensions;
using I2.Loc;
using I2.Loc.SimpleJSON;
using UnityHelpers;
using GameServices;
using Evt;

public class MainMenuController : MonoBehaviour {
	
	public static IMainManuCanvas lastCanvas;
	public GameObject screenWithPlayButtonCanvas;
	public GameObject worldSelectorCanvas;
	public GameObject levelSelectorCanvas;
	
	public static LastScreen lastScreen = LastScreen.NONE;
	
	public Button penSelectorButton;
	public Button settingsButton;
	public Button shareButton;
	public Texture2D shareImage;

	
	public static string currentSelectedLevel = "and074";
	public static string currentSelectedCategory = "Egipt";
	public static LevelObject currentLevel = null;
	public static LevelObject lastPlayLevel = null;
	public static int currentWorldIndex = LevelConst.EGYTP_WORLD_INDEX;
	public HorizontalScrollSnap worldSnap;	
	private int worldSnapIndex;
	
	private PurchaseManager _purchaseManager;
	
	public enum LastScreen
	{
		NONE,
		PLAY_BUTTON,
		WORLD_SELECTOR,
		LEVEL_SELECTOR
	}
	
	void Start()
	{
		// Only in the NONE state is the play canvas taken as lastCanvas and screen sleep disabled.
		// On later visits the statically stored lastCanvas is used instead.
		if(lastScreen == LastScreen.NONE)
		{
			lastCanvas = screenWithPlayButtonCanvas.GetComponent<IMainManuCanvas>();
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}

		// Needs a GameObject named "-GameManagers". If Find returns null, the GetComponent call
		// throws.
		_purchaseManager = GameObject.Find("-GameManagers").GetComponent<PurchaseManager>();
		
		ShowCorrectCanvas(lastScreen);
		
		penSelectorButton.onClick.AddListener(() => {OnPenSelectorTapHandler();});
		settingsButton.onClick.AddListener(() => {OnSettingsTapHandler();});
		shareButton.onClick.AddListener(() => {OnShareButtonTapHandler();});
		
		// Clean unregisters this handler, both on a change to the Game scene and in OnDestroy.
		EvtBase<EvtDelegate<string> >.Register("changeSceneTask", OnChangeScene);
	}
	
	private void OnChangeScene(string sceneName){
		// Only the "Game" scene name triggers cleanup. Any other scene name is ignored.
		if(sceneName == "Game")
			Clean();
	}
	
	private void OnSettingsTapHandler()
	{
		ShowBasePopupCommand showPopupCommand = new ShowBasePopupCommand(PopupNames.MENU_POPUP, null);
		showPopupCommand.Execute();
	}
	
	private void OnShareButtonTapHandler()
	{
		string sharedMessage = ScriptLocalization.Get("SHARE_MENU_MESSAGE_ANDROID");
		// From the world selector the share includes shareImage, and from the level selector it
		// has no image. On any other screen nothing is shared.
		if(lastScreen == LastScreen.WORLD_SELECTOR)
			MonoSingleton<ApplicationManager>.instance.GetShareManager.ShareImage2(shareImage, sharedMessage);
		else if(lastScreen == LastScreen.LEVEL_SELECTOR)
			MonoSingleton<ApplicationManager>.instance.GetShareManager.ShareImage2(null, sharedMessage);
	}
	
	private void OnPenSelectorTapHandler()
	{
		if(CommunicationManager.NetworkIsAvaliable())
		{
			// A null store controller means purchasing is not set up yet. The code shows the wait
			// canvas, subscribes, and starts initialization, and the popup opens later from
			// onPurchasesInitializedHandler.
			if(PurchaseManager.m_StoreController == null)
			{
				MonoSingleton<ApplicationManager>.instance.waitCanvas.SetActive(true);
				_purchaseManager.onInitialized += onPurchasesInitializedHandler;
				_purchaseManager.InitializePurchasing();
			}
			else
			{
				ShowBasePopupCommand showPopupCommand = new ShowBasePopupCommand(PopupNames.PEN_SELECTOR_POPUP, null);
				showPopupCommand.Execute();
			}
		}
		else
		{
			ShowBasePopupCommand showPopupCommand = new ShowBasePopupCommand(PopupNames.ERROR_POPUP, ScriptLocalization.Get("CHECK_INTERNET_CONNECTION"));
			showPopupCommand.Execute();	
		}
			
	}
	
	private void onPurchasesInitializedHandler(bool success)
	{
		// Unsubscribes at once, so a later initialization does not open the popup again.
		_purchaseManager.onInitialized -= onPurchasesInitializedHandler;
		
		if(success)
		{
			_purchaseManager.RestorePurchases();
			ShowBasePopupCommand showPopupCommand = new ShowBasePopupCommand(PopupNames.PEN_SELECTOR_POPUP, null);
			showPopupCommand.Execute();
		}
		else
		{
			ShowBasePopupCommand showPopupCommand = new ShowBasePopupCommand(PopupNames.ERROR_POPUP, ScriptLocalization.Get("PROBLEM_WITH_INIT_PAYMENTS"));
			showPopupCommand.Execute();
		}
		
		// The wait canvas is hidden on both the success and the failure path.
		MonoSingleton<ApplicationManager>.instance.waitCanvas.SetActive(false);
	}
	
	/// <summary>
	/// For WORLD_SELECTOR and LEVEL_SELECTOR, it calls Hide on lastCanvas without a null check,
	/// then enables only the target canvas and shows the share button. It then records lastScreen
	/// and makes the target canvas the new lastCanvas. Example: when the menu returns with
	/// lastScreen WORLD_SELECTOR, the stored canvas is hidden and the world scroller opens at
	/// currentWorldIndex.
	/// </summary>
	public void ShowCorrectCanvas(LastScreen currentScreen)
	{
		
		switch(currentScreen)
		{
		// Shows the lastCanvas that Start set and hides nothing. Setting PLAY_BUTTON means later
		// calls with that value go to the default branch.
		case LastScreen.NONE:
			screenWithPlayButtonCanvas.SetActive(true);
			worldSelectorCanvas.SetActive(false);
			levelSelectorCanvas.SetActive(false);
		
			shareButton.gameObject.SetActive(false);
		
			lastScreen = LastScreen.PLAY_BUTTON;
			
			lastCanvas.Show(this);
		break;
		
		case LastScreen.WORLD_SELECTOR:
		
			lastCanvas.Hide();
		
			// Set before the canvas is activated, so the scroller starts on the stored world.
			worldSnap.StartingScreen = currentWorldIndex;
		
			screenWithPlayButtonCanvas.SetActive(false);
			worldSelectorCanvas.SetActive(true);
			levelSelectorCanvas.SetActive(false);
		
			shareButton.gameObject.SetActive(true);
		
			lastScreen = LastScreen.WORLD_SELECTOR;
			
			lastCanvas = worldSelectorCanvas.GetComponent<IMainManuCanvas>();
			lastCanvas.Show(this);
			
		
		break;
		
		case LastScreen.LEVEL_SELECTOR:
		
			lastCanvas.Hide();
		
			screenWithPlayButtonCanvas.SetActive(false);
			worldSelectorCanvas.SetActive(false);
			levelSelectorCanvas.SetActive(true);
		
			shareButton.gameObject.SetActive(true);
		
			lastScreen = LastScreen.LEVEL_SELECTOR;
			
			lastCanvas = levelSelectorCanvas.GetComponent<IMainManuCanvas>();
			lastCanvas.Show(this);
		
		break;
		
		// Handles PLAY_BUTTON. This branch checks lastCanvas for null and leaves the share button
		// as it was.
		default:
			if(lastCanvas != null)
				lastCanvas.Hide();
			
			screenWithPlayButtonCanvas.SetActive(true);
			worldSelectorCanvas.SetActive(false);
			levelSelectorCanvas.SetActive(false);
			
			lastScreen = LastScreen.PLAY_BUTTON;

			lastCanvas = screenWithPlayButtonCanvas.GetComponent<IMainManuCanvas>();
						
			lastCanvas.Show(this);
		
		break;
		}
		
	}
	
	private void Clean()
	{
		settingsButton.onClick.RemoveAllListeners();		
		penSelectorButton.onClick.RemoveAllListeners();
		shareButton.onClick.RemoveAllListeners();

		EvtBase<EvtDelegate<string> >.Unregister("changeSceneTask", OnChangeScene);
	}
	
	void OnDestroy()
	{
		Clean();
	}

}
