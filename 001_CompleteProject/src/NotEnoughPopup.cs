/*
 * Shows the coin balance and offers a rewarded video that adds a fixed coin bonus. Tapping the
 * button starts listening for the reward event and asks the ads manager for a video. When the
 * reward arrives, the handler adds GameConst.VIDEO_DEFAULT_REWARD and slides the small HUD back to
 * the position stored in Init. After that slide, five coins fly to the counter while it counts up,
 * and then the HUD moves away. spawnCounter is shared between the coin spawner and runCounter.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityHelpers;
using I2.Loc;
using DG.Tweening;

public class NotEnoughPopup : InGamePopup
{
	public Button doubleCoinsButton;
	public CounterUpdate coinsValueCounter;
	public GameObject coinPrefab;
	public Transform coinStartTransform;
	public Transform coinEndTransform;
	public GameObject smallHud;

	private DataBank _dataBank;
	private DG.Tweening.Tweener _hideHudTween;
	private int spawnCounter;
	private Vector3 storedSmallHudPosition;
	private Vector3 storedCoinEndPosition;

	public NotEnoughPopup()
	{
	}

	public override void Init (object data)
	{
		base.Init (data);

		_dataBank = MonoSingleton<ApplicationManager>.instance.DataBank;

		// Kept so ShowSmallHud can bring the HUD back here after HideSmallHud has moved it away.
		storedSmallHudPosition = smallHud.transform.localPosition;
		storedCoinEndPosition = coinEndTransform.position;

		coinsValueCounter.setCounterValue(_dataBank.getActualCurrency());

		doubleCoinsButton.onClick.AddListener(() =>
		{
			OnDoubleCoinsButtonTouchHandler();
		});
	}

	private void OnDoubleCoinsButtonTouchHandler()
	{
		// Removing the listener and disabling the button stop a second tap from requesting another
		// video.
		doubleCoinsButton.onClick.RemoveAllListeners();
		doubleCoinsButton.interactable = false;
		EventManager.StartListening(EventName.UI_DOUBLE_COINS_REWARD, onDoubleCoinsRewardHandler);
		MonoSingleton<ApplicationManager>.instance.AdsManager.ShowVideo(this);
	}

	private void onDoubleCoinsRewardHandler()
	{
		EventManager.StopListening(EventName.UI_DOUBLE_COINS_REWARD, onDoubleCoinsRewardHandler);
		MonoSingleton<ApplicationManager>.instance.OfflineManager.AddCurrency(GameConst.VIDEO_DEFAULT_REWARD);
		ShowSmallHud();
		MonoSingleton<ApplicationManager>.instance.OfflineManager.SendOfflineProgress();
		DataBank.userModel.AddDoubleRewardLevelNames(MainMenuController.currentSelectedLevel);
	}

	void ShowSmallHud()
	{
		// Stops any spawning, any pending hide coroutine and any running hide tween first, so a
		// repeated reward restarts the sequence instead of overlapping it.
		CancelInvoke("spawnCoinsAnimation");
		StopAllCoroutines();
		if(_hideHudTween != null)
		{
			_hideHudTween.Kill();
		}
		smallHud.transform.DOLocalMove(storedSmallHudPosition, 0.6f).OnComplete(() =>
		{
			spawnCounter = 0;
			InvokeRepeating("spawnCoinsAnimation", 0.5f, 0.1f);
			Invoke("runCounter", 0.5f);
		});
	}

	void runCounter()
	{
		if(spawnCounter <= 4)
		{
			// Resets the display to the balance before the reward, then animates towards the new
			// balance; e.g. a balance of 150 with a reward of 50 starts the display at 100.
			coinsValueCounter.setCounterValue(_dataBank.getActualCurrency() - GameConst.VIDEO_DEFAULT_REWARD);
			coinsValueCounter.counterUpdate(_dataBank.getActualCurrency(), GameConst.VIDEO_DEFAULT_REWARD);
		}
	}

	IEnumerator HideSmallHud()
	{
		yield return new WaitForSeconds(1.0f);
		// Subtracting a vector with y = -400 raises the HUD by 400 local units, e.g. from y 0 to y
		// 400.
		_hideHudTween = smallHud.transform.DOLocalMove(smallHud.transform.localPosition - new Vector3(0, -400, 0), 0.6f);
	}

	void spawnCoinsAnimation()
	{
		 // The comparison sees the old value: calls seeing 0 to 4 spawn five coins, and the sixth
		 // call, seeing 5, ends the repetition. CancelInvoke with no name also drops a runCounter
		 // that has not yet run.
		 if(spawnCounter++ > 4)
		 {
			CancelInvoke();
			StopAllCoroutines();
			spawnCounter = 0;
			StartCoroutine(HideSmallHud());
			return;
		 }

		if(coinPrefab)
		{
			GameObject coin = Instantiate(coinPrefab);
			coin.transform.parent = this.transform;
			coin.transform.position = coinStartTransform.position;

			coin.transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 0.4f);
			// Flies to the counter's world position stored in Init.
			coin.transform.DOMove(storedCoinEndPosition, 0.4f).SetEase(Ease.Linear).OnComplete(() =>
			{
				Garravel.MonoSingleton<SoundManager>.instance.PlaySound(SoundType.ui_coin_counter);
				Destroy(coin);
			});
		}
	}

	public override void OnEscapeButton()
	{
		Close();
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
