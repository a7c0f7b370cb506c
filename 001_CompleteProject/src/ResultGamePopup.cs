/*
 * Shows the result of a finished level and pays out its coins. Init receives the coin total before
 * the payout as its data and sets the reward to the level's coins only on a first finish. It also
 * decides whether the double-coins offer appears and sets the world-finished achievement when a
 * world ends. Once the popup is shown, coins fly from the start to the end transform while the
 * coin counter and reward label are updated. A rewarded video can pay the same reward a second
 * time through the UI_DOUBLE_COINS_REWARD event, which replays the small-HUD animation. Next
 * either loads the following level or opens the world-completed popup.
 */
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityHelpers;

public class ResultGamePopup : InGamePopup
{
	private DataBank _dataBank;
	private TaskManager _taskManager;

	public Button nextButton;
	public Button shareButton;
	public Button menuButton;

	public Button doubleCoinsButton;
	public GameObject doubleCoinsArea;
	public Text rewardValueText;
	public CounterUpdate coinsValueCounter;

	public GameObject coinPrefab;
	public Transform coinStartTransform;
	public Transform coinEndTransform;
	public GameObject smallHud;
	public string nextLevelId;
	private ObscuredInt _reward;
	private LevelObject currentLevel;
	private LevelObject nextLevel;

	private Vector3 storedSmallHudPosition;
	private Vector3 storedCoinStartPosition;
	private Vector3 storedCoinEndPosition;
	private int spawnCounter;
	/// <summary>
	/// Guards OnShowed so the payout animation plays only once, even if the popup is shown again.
	/// </summary>
	private bool _coinAnimationPlayed;
	private Tweener _hideHudTween;
	/// <summary>
	/// The coin total before this level's reward, passed in as Init's data; the counter starts from
	/// this value.
	/// </summary>
	private int coinsBeforeReward;

	public override void Init(object data)
	{
		base.Init(data);
		_dataBank = MonoSingleton<ApplicationManager>.instance.DataBank;
		// The unboxing cast throws InvalidCastException unless data is a boxed int.
		coinsBeforeReward = (int) data;
		currentLevel = _dataBank.levelObjecByName[MainMenuController.currentSelectedLevel];
		MonoSingleton<ApplicationManager>.instance.AdsManager.ShowInterstitial(AdsManager.AD_TYPE.RESULT_POPUP);

		// Init sets finished to true further down, so a later showing for the same level object
		// gets a reward of 0 and no double-coins offer.
		if (!currentLevel.finished)
		{
			_reward = currentLevel.levelDefinition.coins;
			// The offer needs a network and a level that has not already been doubled; a level
			// joins DoubleRewardLevelNames once its video reward is paid.
			if (!DataBank.userModel.DoubleRewardLevelNames.Contains(MainMenuController.currentSelectedLevel) &&
			    CommunicationManager.NetworkIsAvaliable())
					doubleCoinsButton.onClick.AddListener(() => { OnDoubleCoinsButtonTouchHandler(); });
			else
				doubleCoinsArea.gameObject.SetActive(false);
		}
		else
		{
			_reward = 0;
			doubleCoinsArea.gameObject.SetActive(false);
		}

		storedSmallHudPosition = smallHud.transform.localPosition;
		storedCoinStartPosition = coinStartTransform.position;
		storedCoinEndPosition = coinEndTransform.position;
		coinsValueCounter.setCounterValue(coinsBeforeReward);
		// The reward label starts at the full reward.
		rewardValueText.GetComponent<CounterUpdate>().setCounterValue(_reward);

		if (currentLevel.levelDefinition.nextLevel.Length > 0)
		{
			nextLevelId = currentLevel.levelDefinition.nextLevel;

			try
			{
				menuButton.gameObject.SetActive(false);
				nextButton.gameObject.SetActive(true);
			}
			catch (System.Exception)
			{
			}

			// When the last played level is unfinished and lies in another world, the
			// world-finished achievement is set for this level's world. With no next level (the
			// else branch), it is set unconditionally.
			if (!MainMenuController.lastPlayLevel.finished &&
			    MainMenuController.lastPlayLevel.levelDefinition.worldIndex !=
			    currentLevel.levelDefinition.worldIndex)
			{
				MonoSingleton<ApplicationManager>.instance.AchivmentManager.UpdateAchivmentStatus(
					AchivmentManager.WORLD_FINISHED, true, currentLevel.levelDefinition.worldIndex);
			}
		}
		else
		{
			MonoSingleton<ApplicationManager>.instance.AchivmentManager
				.UpdateAchivmentStatus(AchivmentManager.WORLD_FINISHED, true,
					currentLevel.levelDefinition.worldIndex);
			nextLevelId = MainMenuController.currentSelectedLevel;
			menuButton.gameObject.SetActive(true);
			nextButton.gameObject.SetActive(false);
		}

		_taskManager = MonoSingleton<ApplicationManager>.instance.GetTaskManager;
		shareButton.onClick.AddListener(() => { OnShareButtonTouchHandler(); });
		nextButton.onClick.AddListener(() => { OnNextButtonTouchHandler(); });
		menuButton.onClick.AddListener(() => { OnMenuButtonTouchHandler(); });
		// Set only after the reward check above has read the old value.
		currentLevel.finished = true;
		DataBank.userModel.AddUnlockedLevelName(currentLevel.levelDefinition.id);
	}

	public override void OnShowed()
	{
		base.OnShowed();
		// _reward is 0 for an already finished level, so nothing animates in that case.
		if (_reward > 0 && !_coinAnimationPlayed)
		{
			// runCounter and the first coin spawn are both due 0.5 s after showing; runCounter
			// only updates if spawnCounter is still 4 or less when it fires.
			Invoke("runCounter", 0.5f);
			InvokeRepeating("spawnCoinsAnimation", 0.5f, 0.1f);
			_coinAnimationPlayed = true;
		}
	}

	private void ShowSmallHud()
	{
		CancelInvoke("spawnCoinsAnimation");
		StopAllCoroutines();
		if (_hideHudTween != null) _hideHudTween.Kill();
		// Slides the HUD back to its stored position, then restarts the coin spawns and counter
		// from a zeroed spawnCounter.
		smallHud.transform.DOLocalMove(storedSmallHudPosition, 0.6f).OnComplete(delegate
		{
			spawnCounter = 0;
			InvokeRepeating("spawnCoinsAnimation", 0.5f, 0.1f);
			Invoke("runCounter", 0.5f);
		});
	}

	private void runCounter()
	{
		if (spawnCounter <= 4)
		{
			// The coin counter is passed the current total and +_reward, and the reward label is
			// passed 0 and −_reward.
			coinsValueCounter.counterUpdate(_dataBank.getActualCurrency(), _reward);
			rewardValueText.GetComponent<CounterUpdate>().counterUpdate(0, -_reward);
		}
	}

	private IEnumerator HideSmallHud()
	{
		yield return new WaitForSeconds(1f);
		// Moves the HUD 400 units up on y over 0.6 s, one second after the last coin.
		_hideHudTween = smallHud.transform.DOLocalMove(smallHud.transform.localPosition - new Vector3(0f, -400f, 0f), 0.6f);
	}

	private void spawnCoinsAnimation()
	{
		// A coin is spawned on each tick while the count before incrementing is at most _reward. A
		// reward of 3 therefore spawns 4 coins (counts 0 to 3), and the tick at count 4 stops
		// every Invoke and hides the HUD.
		if (spawnCounter++ > _reward)
		{
			CancelInvoke();
			StopAllCoroutines();
			spawnCounter = 0;
			StartCoroutine(HideSmallHud());
		}
		else if (coinPrefab)
		{
			var coin = Instantiate(coinPrefab);
			coin.transform.parent = transform;
			coin.transform.position = coinStartTransform.position;
			coin.transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 0.4f);
			coin.transform.DOMove(storedCoinEndPosition, 0.4f).SetEase(Ease.Linear).OnComplete(delegate
			{
				Garravel.MonoSingleton<SoundManager>.instance.PlaySound(SoundType.ui_coin_counter);
				Destroy(coin);
			});
		}
	}

	private void OnMenuButtonTouchHandler()
	{
		var sceneChangeTask = gameObject.AddComponent<SceneChangeTask>();
		sceneChangeTask.sceneName = "Menu";
		_taskManager.AddTask(sceneChangeTask, 0, "Go to menu scene");
		_taskManager.StartTasks();
		Close();
	}

	private void OnNextButtonTouchHandler()
	{
		// If the last played level is unfinished and lies in another world, the world-completed
		// popup is shown instead of loading the next level; Close runs in both cases.
		if (!MainMenuController.lastPlayLevel.finished &&
		    MainMenuController.lastPlayLevel.levelDefinition.worldIndex != currentLevel.levelDefinition.worldIndex)
		{
			var showWorldCompleteCommand = new ShowBasePopupCommand(PopupNames.WORLD_COMPLETED_POPUP);
			showWorldCompleteCommand.Execute();
		}
		else
		{
			// Set before the Game scene is requested, because currentSelectedLevel is the key used
			// to look up the level.
			MainMenuController.currentSelectedLevel = nextLevelId;
			var sceneChangeTask = gameObject.AddComponent<SceneChangeTask>();
			sceneChangeTask.sceneName = "Game";
			_taskManager.AddTask(sceneChangeTask, 0, "Go to menu scene");
			_taskManager.StartTasks();
		}
		Close();
	}

	private void OnShareButtonTouchHandler()
	{
		var showBasePopupCommand = new ShowBasePopupCommand(PopupNames.SHARE_POPUP, data);
		showBasePopupCommand.Execute(this);
	}

	private void OnDoubleCoinsButtonTouchHandler()
	{
		// The listeners are removed and the button is disabled before ShowVideo, so the video can
		// be requested only once; subscribing first catches a reward raised during playback.
		doubleCoinsButton.onClick.RemoveAllListeners();
		doubleCoinsButton.interactable = false;
		EventManager.StartListening(EventName.UI_DOUBLE_COINS_REWARD, onDoubleCoinsRewardHandler);
		MonoSingleton<ApplicationManager>.instance.AdsManager.ShowVideo(this);
	}

	private void onDoubleCoinsRewardHandler()
	{
		EventManager.StopListening(EventName.UI_DOUBLE_COINS_REWARD, onDoubleCoinsRewardHandler);
		// The level's reward is added a second time. The label goes back to the full reward and
		// the counter is set back by it, e.g. 250 − 50 = 200, so the animation replays from there.
		MonoSingleton<ApplicationManager>.instance.OfflineManager.AddCurrency(_reward);
		rewardValueText.GetComponent<CounterUpdate>().setCounterValue(_reward);
		coinsValueCounter.setCounterValue(_dataBank.getActualCurrency() - _reward);
		ShowSmallHud();
		MonoSingleton<ApplicationManager>.instance.OfflineManager.SendOfflineProgress();
		// Recorded so that Init won't offer doubling for this level again.
		DataBank.userModel.AddDoubleRewardLevelNames(MainMenuController.currentSelectedLevel);
	}

	public override void OnCloseButtonTouchHandler()
	{
		var sceneChangeTask = gameObject.AddComponent<SceneChangeTask>();
		sceneChangeTask.sceneName = "Menu";
		_taskManager.AddTask(sceneChangeTask, 0, "Go to menu scene");
		_taskManager.StartTasks();
		Close();
	}

	public override void OnEscapeButton()
	{
		var sceneChangeTask = gameObject.AddComponent<SceneChangeTask>();
		sceneChangeTask.sceneName = "Menu";
		_taskManager.AddTask(sceneChangeTask, 0, "Go to menu scene");
		_taskManager.StartTasks();
		Close();
	}

	public override void Close()
	{
		// Unsubscribing here stops a video reward that arrives after closing from reaching this
		// popup.
		EventManager.StopListening(EventName.UI_DOUBLE_COINS_REWARD, onDoubleCoinsRewardHandler);
		shareButton.onClick.RemoveAllListeners();
		nextButton.onClick.RemoveAllListeners();
		menuButton.onClick.RemoveAllListeners();
		doubleCoinsButton.onClick.RemoveAllListeners();
		base.Close();
	}
}
