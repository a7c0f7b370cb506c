/*
 * Builds a horizontally snapping list of pen slots sorted by unlock level, starting at the active
 * pen, and shows the buttons that fit the selected pen's status. Soft-currency purchases report
 * back through the pen's purchaseBehavior.finished event. Store purchases report back through the
 * purchase manager's successful and failed events. A successful purchase of either kind equips the
 * bought pen through OnUseButtonTouchHandler, which also refreshes every slot. Clean, run from
 * OnDestroy, drops all these subscriptions and the slot list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityHelpers;
using I2.Loc;

public class PenSelectorPopup : InGamePopup
{
	/// <summary>
	/// Chosen per slot and turned into a set of visible buttons by UpdateButtonView.
	/// </summary>
	public enum PenStatus
	{
		CURRENT,
		UNLOCK,
		BUY,
		LOCK

	}
	public Transform contentPanel;
	public GameObject slot;

	private DataBank _dataBank;
    private List<ResourceDescription> pensList = null;
	private List<PenSlot> penSlotsList = new List<PenSlot>();
	private PenSlot _currentSlot;

	public Text userSoft;
	public Button useButton;
	public Button buyBySoft;
	public Text buyBySoftText;
	public Button buyByHard;
	public Text buyByHardText;

	public SnapListHorizontal horizontalList;
	/// <summary>
	/// Stays 0 when no pen matches the active pen, so the list then opens at the first slot.
	/// </summary>
	private int currentSlotIndex = 0;

	public Text infoLabel;
	private PurchaseButton purchaseButton;

	public override void Init(object data)
	{
		base.Init (data);

		_dataBank = MonoSingleton<ApplicationManager>.instance.DataBank;

		UpdateSoft();
		MonoSingleton<ApplicationManager>.instance.OfflineManager.SendOfflineProgress();

		purchaseButton = buyByHard.GetComponent<PurchaseButton>();
		purchaseButton.Init();

		pensList = _dataBank.GetResourceDescriptionsByBehavior(BehaviorNames.BEHAVIOUR_PEN);
		// List.Sort is not stable, so pens with the same levelUnlock may appear in any order.
		SortByLevelUnlock();
	
		for(int i = 0; i < pensList.Count; i++)
		{
			GameObject tempSlot = Instantiate(slot, Vector3.zero, Quaternion.identity);
			tempSlot.transform.SetParent(contentPanel, false);
			RectTransform rt = tempSlot.GetComponent<RectTransform>();
			// Each slot sits one slot width to the right of the previous one; with a width of 300
			// the third slot is placed at x = 600.
			rt.localPosition = new Vector3(i * rt.sizeDelta.x, 0f, 0f);

			PenSlot newPenSlot = tempSlot.GetComponent<PenSlot>();
			tempSlot.GetComponent<PenSlot>().Init(pensList[i]);
			penSlotsList.Add(newPenSlot);

			// When more than one pen matches, the last match wins.
			if(DataBank.userModel.ActivePenModel == pensList[i])
			{
				currentSlotIndex = i;
			}
		}

		// Needs at least one pen: with an empty list this indexing throws
		// ArgumentOutOfRangeException.
		_currentSlot = penSlotsList[currentSlotIndex];
		// StartingIndex is set before Init, and the selection handler is attached afterwards.
		horizontalList.StartingIndex = currentSlotIndex;
		horizontalList.Init();
		horizontalList.selected += UpdateSelectedItem;

		// The list opens on the active pen, so the view starts in the CURRENT state without asking
		// the slot.
		UpdateButtonView(PenStatus.CURRENT);

		buyBySoft.onClick.AddListener(() => 
			{
				OnBuyButtonSoftTouchHandler();
			});
		
		useButton.onClick.AddListener(() =>{
				OnUseButtonTouchHandler();
			});
		
		buyByHard.onClick.AddListener(() =>{
				OnBuyButtonTouchHandler();
			});
	}

	public override void OnPrepareToShow()
	{
		base.OnPrepareToShow();
		UpdateSoft();
	}

	public override void Show(PopupManager popupManager, Popup parentPopup = null)
	{
		base.Show(popupManager, parentPopup);
		UpdateSoft();
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// On resume the popup closes, unless an ad is still active, as when returning from a
		// video.
		if (!pauseStatus && !ApplicationManager.instance.AdsManager.isAnyAdActive())
		{
			Debug.Log ("PenSelectorPopup OnApplicationPause close");
			Close();
		}
	}
		
	void UpdateSoft()
	{
		userSoft.text = _dataBank.getActualCurrency().ToString();
	}

	void SortByLevelUnlock()
	{
		pensList.Sort(SortLevel);
	}

	int SortLevel(ResourceDescription o1, ResourceDescription o2)
	{
		// Ascending by levelUnlock; unlock levels 5, 1, 3 end up in the order 1, 3, 5.
		return  o1.purchaseBehavior.levelUnlock.CompareTo(o2.purchaseBehavior.levelUnlock);
	}

	void UpdateSelectedItem()
	{
		// MinElementsNum serves as the index of the slot the list has snapped to.
		_currentSlot = penSlotsList[horizontalList.MinElementsNum];
		UpdateButtonView(_currentSlot.penStatus);
	}
		
	void UpdateButtonView(PenStatus status)
	{
		switch(status)
		{
			case PenStatus.UNLOCK:
				useButton.gameObject.SetActive(true);
				buyByHard.gameObject.SetActive(false);
				buyBySoft.gameObject.SetActive(false);
				infoLabel.gameObject.SetActive(false);
				break;
			case PenStatus.CURRENT:
				useButton.gameObject.SetActive(false);
				buyByHard.gameObject.SetActive(false);
				buyBySoft.gameObject.SetActive(false);
				infoLabel.gameObject.SetActive(false);
				infoLabel.gameObject.SetActive(true);
				infoLabel.text = ScriptLocalization.Get("SHOP_CURRENT_PEN");
				break;
			case PenStatus.LOCK:
				useButton.gameObject.SetActive(false);
				buyByHard.gameObject.SetActive(false);
				buyBySoft.gameObject.SetActive(false);
				infoLabel.gameObject.SetActive(true);
				// The "%c" placeholder in the localized text is replaced with the pen's unlock
				// requirement.
				infoLabel.text = ScriptLocalization.Get("SHOP_UNLOCK_LEVEL").Replace("%c", _dataBank.GetUnlockRequirement(_currentSlot.penDescription).ToString());
				break;
			case PenStatus.BUY:
				useButton.gameObject.SetActive(false);
				// The store button appears only once the purchase manager reports it is
				// initialized.
				if(ApplicationManager.instance.GetPurchaseManager.IsInitialized())
				{
					buyByHard.gameObject.SetActive(true);
				}
				else 
				{
					buyByHard.gameObject.SetActive(false);	
				}
				buyBySoft.gameObject.SetActive(true);
				infoLabel.gameObject.SetActive(false);
				// The product id has to be set before UpdateView so the button shows the selected
				// pen's product.
				purchaseButton.thisProductId = _currentSlot.penDescription.purchaseBehavior.externalShopId;
				purchaseButton.UpdateView(null);
				buyBySoftText.text = GetSoftPrice().ToString();
				break;
		}
	}

	/// <summary>
	/// Returns the first soft-currency cost, or 0 if there is none; costs of 50 hard and 200 soft
	/// give 200.
	/// </summary>
	int GetSoftPrice()
	{
		foreach(PurchaseCost cost in _currentSlot.penDescription.purchaseBehavior.purchaseCost)
		{
			if(cost.typeId == ResourceParser.TYPE_SC)
			{
				return cost.value;
			}
		}

		return 0;
	}

	void OnBuyButtonSoftTouchHandler()
	{
		int result = ApplicationManager.instance.DataBank.CanPurchaseItem (_currentSlot.penDescription, 1, false);

		// Codes other than 0, 3 and 5 leave the popup as it is.
		switch(result)
		{
			case 0:
				// Subscribing before the purchase call means a purchase that finishes at once
				// still reaches the handler.
				_currentSlot.penDescription.purchaseBehavior.finished += new PurchaseBehavior.PurchaseFinished(onPurchaseFinishedHandler);
				_currentSlot.penDescription.purchaseBehavior.purchaseItem(_currentSlot.penDescription, 1, false, string.Empty, string.Empty);
				break;
			case 3:
				ShowBasePopupCommand cmd = new ShowBasePopupCommand(PopupNames.NOT_ENOUGH_POPUP, null);
				cmd.Execute(this);
				break;
			case 5:
				cmd = new ShowBasePopupCommand(PopupNames.ERROR_POPUP, ScriptLocalization.Get("CHECK_INTERNET_CONNECTION"));
				cmd.Execute(this);
				break;
		}
	}

	void onPurchaseFinishedHandler(bool success, ResourceDescription desc)
	{
		Debug.Log ("PenSlot onPurchaseFinishedHandler success: " + success);
		// The bought pen is used even if the list moved to another pen during the purchase.
		desc.purchaseBehavior.finished -= onPurchaseFinishedHandler;
		if(success)
		{
			// Find returns null when no slot holds the described pen.
			_currentSlot = penSlotsList.Find(slot => slot.penDescription == desc);
			OnUseButtonTouchHandler();
		}
	}

	void OnUseButtonTouchHandler()
	{
		// The equip call is queued before the active pen changes locally, and then every slot
		// recomputes its status. UpdateSelectedItem then points _currentSlot back at the slot the
		// list shows, not the one just equipped.
		ApplicationManager.instance.CommunicationManager.AddToQueue(new CallEquip(_currentSlot.penDescription.typeId));
		DataBank.userModel.ActivePen = _currentSlot.penDescription.typeId;
		UpdateAllPensStatus();
		UpdateSelectedItem();
		UpdateSoft();
	}

	void OnBuyButtonTouchHandler() 
	{
		// The true argument marks this check as a store purchase; codes other than 0, 5 and 6 do
		// nothing.
		int result = ApplicationManager.instance.DataBank.CanPurchaseItem(_currentSlot.penDescription, 1, true);
		switch (result) {
			case 0:
				// The handlers are attached on every tap and are removed only on a matching
				// success or on any failure.
				ApplicationManager.instance.GetPurchaseManager.successful += onPurchaseSuccessHandler;
				ApplicationManager.instance.GetPurchaseManager.failed += onPurchaseFailedHandler;
				ApplicationManager.instance.GetPurchaseManager.BuyProductID(purchaseButton.thisProductId);
				break;
			case 5:
				ShowBasePopupCommand cmd = new ShowBasePopupCommand (PopupNames.ERROR_POPUP, ScriptLocalization.Get ("CHECK_INTERNET_CONNECTION"));
				cmd.Execute (this);
				break;
			case 6:
				cmd = new ShowBasePopupCommand(PopupNames.ERROR_POPUP, ScriptLocalization.Get("PURCHASE_ERROR"));
				cmd.Execute(this);
				break;
		}
	}

	void onPurchaseSuccessHandler(string id)
	{
		Debug.Log ("PenSlot onPurchaseSuccessHandler " + id + " this " + purchaseButton.thisProductId);
		// Callbacks for products of no pen here are ignored and leave both handlers subscribed. The
		// bought pen is used even if the list moved to another pen during the purchase.
		PenSlot bought = penSlotsList.Find(slot => slot.penDescription.purchaseBehavior.externalShopId == id);
		if(bought != null)
		{
			ApplicationManager.instance.GetPurchaseManager.successful -= onPurchaseSuccessHandler;
			ApplicationManager.instance.GetPurchaseManager.failed -= onPurchaseFailedHandler;
			_currentSlot = bought;
			OnUseButtonTouchHandler();
		}
	}

	void onPurchaseFailedHandler(string id)
	{
		ApplicationManager.instance.GetPurchaseManager.successful -= onPurchaseSuccessHandler;
		ApplicationManager.instance.GetPurchaseManager.failed -= onPurchaseFailedHandler;
		// With success false, this only detaches the finished handler from the selected pen's
		// behavior.
		onPurchaseFinishedHandler(false, _currentSlot.penDescription);
	}

	void UpdateAllPensStatus()
	{
		Debug.Log ("PenSelectorPopup UpdateAllPensStatus " + penSlotsList);
		if(penSlotsList != null)
		{
			penSlotsList.ForEach(delegate(PenSlot element) 
				{
					element.SetStatus();
				});
		}
	}
		
	void OnPenSelectedHandler(PenSlot penSlot) 
	{   
		_currentSlot = penSlot;
	}

	void Clean()
	{
		Debug.Log ("PenSelectorPopup Clean");
		// A purchase still running when the popup goes calls back no more.
		penSlotsList.ForEach(slot => slot.penDescription.purchaseBehavior.finished -= onPurchaseFinishedHandler);
		ApplicationManager.instance.GetPurchaseManager.successful -= onPurchaseSuccessHandler;
		ApplicationManager.instance.GetPurchaseManager.failed -= onPurchaseFailedHandler;
		penSlotsList.Clear();
		// After this, penSlotsList is null, which is why UpdateAllPensStatus checks for null.
		penSlotsList = null;

		if (buyByHard != null)
		{
			buyByHard.onClick.RemoveAllListeners();
		}

		if (buyBySoft != null)
		{
			buyBySoft.onClick.RemoveAllListeners();
		}

		if (useButton != null)
		{
			useButton.onClick.RemoveAllListeners();
		}
	}

	public override void OnEscapeButton()
	{
		Close();
	}

	void OnDestroy()
	{
		Clean();
	}
}
