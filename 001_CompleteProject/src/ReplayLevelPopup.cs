/*
 * Shows the end-of-level screen for a level being replayed. Init marks the level finished and
 * records it as unlocked. It picks the next level, or falls back to a menu button when there is
 * none, and wires the buttons. The free-coins button plays a rewarded video, and when the
 * UI_DOUBLE_COINS_REWARD event arrives the fixed video reward is added. The small HUD then slides
 * in, five coins fly across and the HUD slides away again. Menu, close and escape each queue a
 * scene change to Menu through the shared task manager and then close the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityHelpers;

public class ReplayLevelPopup : InGamePopup
{
	private DataBank _dataBank;
	private TaskManager _taskManager;
	public Button nextButton;
	public Button shareButton;
	public Button menuButton;
	public Button freeCoinsButton;
	public string nextLevelId;
	private ObscuredInt _reward;
	private CallOffline callOffline;
	private LevelObject currentLevel;
	private LevelObject nextLevel;
	public CounterUpdate coinsValueCounter;
	public GameObject coinPrefab;
	public Transform coinStartTransform;
	public Transform coinEndTransform;
	public GameObject smallHud;
	/// <summary>
	/// Captured in Init: ShowSmallHud slides the HUD back to storedSmallHudPosition after
	/// HideSmallHud has moved it away, and storedCoinEndPosition is the target of every flying
	/// coin.
	/// </summary>
	private Vector3 storedSmallHudPosition;
	private Vector3 storedCoinStartPosition;
	private Vector3 storedCoinEndPosition;
	/// <summary>
	/// Counts coin-spawn ticks; spawnCoinsAnimation stops after five coins, and runCounter only
	/// acts while it is 4 or less.
	/// </summary>
	private int spawnCounter;
	/// <summary>
	/// Kept so that ShowSmallHud can kill a slide-out that is still running when another reward
	/// arrives.
	/// </summary>
	private Tweener _hideHudTween;

	public override void Init(object data)
	{
		base.Init(data);
		_dataBank = MonoSingleton<ApplicationManager>.instance.DataBank;
		// currentSelectedLevel is the static key of the level just played; the indexer throws
		// KeyNotFoundException if levelObjecByName has no entry for it.
		currentLevel = _dataBank.levelObjecByName[MainMenuController.currentSelectedLevel];
		MonoSingleton<ApplicationManager>.instance.AdsManager.ShowInterstitial(AdsManager.AD_TYPE.RESULT_POPUP);

		// An empty nextLevel means there is no following level, so nextLevelId stays on the
		// current level and only the menu button is shown.
		if (currentLevel.levelDefinition.nextLevel.Length > 0)
		{
			nextLevelId = currentLevel.levelDefinition.nextLevel;

			try
			{
				menuButton.gameObject.SetActive(false);
				nextButton.gameObject.SetActive(true);
			}
			catch (Exception)
			{
			}
		}
		else
		{
			nextLevelId = MainMenuController.currentSelectedLevel;
			menuButton.gameObject.SetActive(true);
			nextButton.gameObject.SetActive(false);
		}

		// The current total is shown straight away; it only animates after a video reward.
		coinsValueCounter.setCounterValue(_dataBank.getActualCurrency());
		storedSmallHudPosition = smallHud.transform.localPosition;
		storedCoinStartPosition = coinStartTransform.position;
		storedCoinEndPosition = coinEndTransform.position;
		_taskManager = MonoSingleton<ApplicationManager>.instance.GetTaskManager;
		shareButton.onClick.AddListener(() => { OnShareButtonTouchHandler(); });
		nextButton.onClick.AddListener(() => { OnNextButtonTouchHandler(); });
		menuButton.onClick.AddListener(() => { OnMenuButtonTouchHandler(); });
		// The level is marked finished and unlocked on every showing, whether or not it already
		// was.
		currentLevel.finished = true;
		DataBank.userModel.AddUnlockedLevelName(currentLevel.levelDefinition.id);

		// Without a network the free-coins button stays disabled and gets no listener, so no video
		// can be requested.
		if (CommunicationManager.NetworkIsAvaliable())
			freeCoinsButton.onClick.AddListener(() => { OnFreeCoinsButtonTouchHandler(); });
		else
			freeCoinsButton.interactable = false;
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
		// Set before the Game scene is requested, because currentSelectedLevel is the key these
		// popups use to look up the level.
		MainMenuController.currentSelectedLevel = nextLevelId;
		var sceneChangeTask = gameObject.AddComponent<SceneChangeTask>();
		sceneChangeTask.sceneName = "Game";
		_taskManager.AddTask(sceneChangeTask, 0, "Go to menu scene");
		_taskManager.StartTasks();
		Close();
	}

	private void OnShareButtonTouchHandler()
	{
		var showBasePopupCommand = new ShowBasePopupCommand(PopupNames.SHARE_POPUP, data);
		showBasePopupCommand.Execute(this);
	}

	private void OnFreeCoinsButtonTouchHandler()
	{
		// The listeners are removed and the button is disabled first, so only one video can be
		// requested per popup. Subscribing before ShowVideo means a reward raised during playback
		// is still caught.
		freeCoinsButton.onClick.RemoveAllListeners();
		freeCoinsButton.interactable = false;
		EventManager.StartListening(EventName.UI_DOUBLE_COINS_REWARD, onDoubleCoinsRewardHandler);
		MonoSingleton<ApplicationManager>.instance.AdsManager.ShowVideo(this);
	}

	private void onDoubleCoinsRewardHandler()
	{
		// Unsubscribing first means each subscription pays out once, even if the event fires
		// again.
		EventManager.StopListening(EventName.UI_DOUBLE_COINS_REWARD, onDoubleCoinsRewardHandler);
		MonoSingleton<ApplicationManager>.instance.OfflineManager.AddCurrency(GameConst.VIDEO_DEFAULT_REWARD);
		// The counter is set back by the reward so runCounter can animate it up; e.g. with
		// getActualCurrency() at 150 and a reward of 50, it shows 100.
		coinsValueCounter.setCounterValue(_dataBank.getActualCurrency() - GameConst.VIDEO_DEFAULT_REWARD);
		ShowSmallHud();
		MonoSingleton<ApplicationManager>.instance.OfflineManager.SendOfflineProgress();
		DataBank.userModel.AddDoubleRewardLevelNames(MainMenuController.currentSelectedLevel);
	}

	private void ShowSmallHud()
	{
		// Stops pending coin spawns and a waiting HideSmallHud, and kills an unfinished slide-out,
		// so the HUD isn't pulled away while it comes back.
		CancelInvoke("spawnCoinsAnimation");
		StopAllCoroutines();
		if (_hideHudTween != null) _hideHudTween.Kill();
		smallHud.transform.DOLocalMove(storedSmallHudPosition, 0.6f).OnComplete(delegate
		{
			spawnCounter = 0;
			// Coins start 0.5 s after the HUD arrives, one every 0.1 s, and the counter update is
			// due at the same moment.
			InvokeRepeating("spawnCoinsAnimation", 0.5f, 0.1f);
			Invoke("runCounter", 0.5f);
		});
	}

	private void runCounter()
	{
		if (spawnCounter <= 4)
		{
			coinsValueCounter.counterUpdate(_dataBank.getActualCurrency(), GameConst.VIDEO_DEFAULT_REWARD);
		}
	}

	private IEnumerator HideSmallHud()
	{
		yield return new WaitForSeconds(1f);
		// Subtracting (0, −400, 0) adds 400 on y, so the HUD moves 400 units up from wherever it
		// is, over 0.6 s.
		_hideHudTween = smallHud.transform.DOLocalMove(smallHud.transform.localPosition - new Vector3(0f, -400f, 0f), 0.6f);
	}

	private void spawnCoinsAnimation()
	{
		// Post-increment: ticks at counts 0 to 4 each spawn a coin. The sixth tick, at count 5,
		// cancels every Invoke on this component, including a pending runCounter, and hides the
		// HUD one second later.
		if (spawnCounter++ > 4)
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
			// Each coin shrinks to half scale and flies linearly to the stored end position in 0.4
			// s, then plays the coin sound and destroys itself.
			coin.transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 0.4f);
			coin.transform.DOMove(storedCoinEndPosition, 0.4f).SetEase(Ease.Linear).OnComplete(delegate
			{
				Garravel.MonoSingleton<SoundManager>.instance.PlaySound(SoundType.ui_coin_counter);
				Destroy(coin);
			});
		}
	}

	public override void OnCloseButtonTouchHandler()
	{
		// The scene task is added to this popup's GameObject and started before Close runs.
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
		// Init adds a new lambda to each button every time it runs, so listeners are cleared on
		// close.
		shareButton.onClick.RemoveAllListeners();
		nextButton.onClick.RemoveAllListeners();
		freeCoinsButton.onClick.RemoveAllListeners();
		base.Close();
	}

	/// <summary>
	/// A reward that comes after the popup is gone no longer reaches it.
	/// </summary>
	protected override void OnDestroy()
	{
		EventManager.StopListening(EventName.UI_DOUBLE_COINS_REWARD, onDoubleCoinsRewardHandler);
		base.OnDestroy();
	}
}
