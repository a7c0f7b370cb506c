/*
 * Shows the levels of the world chosen in MainMenuController as pages of slots in a horizontal
 * scroll snap, and scrolls to the page that holds the player's current level. The first Show
 * fetches the data bank and task manager. A later Show rebuilds only when the world index has
 * changed; otherwise it just snaps back to the last page. Pages are made from the slot prefab and
 * kept, so their number only grows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.UI;

public class LevelSelectorCanvas : MonoBehaviour,IMainManuCanvas {
	public LevelConfigData levelConfigData;
	private MainMenuController mainMenuController;
	/// <summary>
	/// Slot controllers from all pages in creation order; slot i shows level i of the sorted list.
	/// </summary>
	private List<LevelSlotController> levels = new List<LevelSlotController> ();
	public Button backButton;
	public const int SLOT_PER_PAGE = 6;
	private int lastWorldIndex = -1;
	private int currentSlotIndex = 1;
	private TaskManager _taskManager;
	private List<GameObject> levelContainer = new List<GameObject> ();
	private int pageCount;
	private int lastPageCount;

	public Text header;
	public Transform contentPanel;
	public GameObject slot;
	public UnityEngine.UI.Extensions.HorizontalScrollSnap horizontalScrollSnap;
	private bool listIsPopulated = false;
	private DataBank _dataBank;
	private List<LevelObject> currentLevels;

	/// <summary>
	/// Queues a change to the Game scene at position 0 in the task manager and starts the queue.
	/// </summary>
	public void OnPlayButtonTouchHandler ()
	{
		Hide ();
		SceneChangeTask sceneChangeTask = gameObject.AddComponent<SceneChangeTask> ();
		sceneChangeTask.sceneName = "Game";
		_taskManager.AddTask (sceneChangeTask, 0, "Go to game scene");
		_taskManager.StartTasks ();

	}

	private void OnBackButtonTouchHandler ()
	{
		mainMenuController.ShowCorrectCanvas (MainMenuController.LastScreen.WORLD_SELECTOR);
	}

	public void Show (MainMenuController mainMenuController)
	{
		header.text = I2.Loc.ScriptLocalization.Get ("WORLD_SELECTOR_NAME_" + MainMenuController.currentWorldIndex);
		if (!listIsPopulated) {
			_dataBank = ApplicationManager.instance.DataBank;
			_taskManager = ApplicationManager.instance.GetTaskManager;
			this.mainMenuController = mainMenuController;
			PrepareData ();
			PopulateList ();
		} else {
			if (lastWorldIndex == MainMenuController.currentWorldIndex) {
				StartCoroutine (initSnap (lastPageCount));
			} else {
				PrepareData ();
				PopulateList ();
			}
		}
		// Every Show adds one more listener, and Hide removes all of them.
		backButton.onClick.AddListener (() => OnBackButtonTouchHandler ());
		lastWorldIndex = MainMenuController.currentWorldIndex;
	}

	private void PrepareData ()
	{
		try {
			currentSlotIndex = 1;
			// A world with no entry in the data bank lands in the catch and gets an empty list;
			// otherwise Sort reorders the data bank's own list in place.
			currentLevels = _dataBank.levelObjectByWorldIndex [MainMenuController.currentWorldIndex];
		} catch (Exception) {
			currentLevels = new List<LevelObject> ();
		}
		currentLevels.Sort (SortLevelById);
		// The integer division already rounds up: 7 levels give (7 + 5) / 6 = 2 pages, 6 give 1,
		// and 0 gives 0, which Max raises to 1.
		pageCount = Mathf.Max (1, (int)Mathf.Ceil ((currentLevels.Count + SLOT_PER_PAGE - 1) / SLOT_PER_PAGE));
		if (pageCount > levelContainer.Count) {
			PrepareSlotContainer (pageCount - levelContainer.Count);
		}
	}

	private void PrepareSlotContainer (int count)
	{
		for (int i = 0; i < count; i++) {
			GameObject page = Instantiate (slot, Vector3.zero, Quaternion.identity);
			page.transform.SetParent (contentPanel, false);
			levelContainer.Add (page);
			levels.AddRange (page.transform.GetComponentsInChildren <LevelSlotController> ());
			page.SetActive (true);
		}
	}

	public void Hide ()
	{
		backButton.onClick.RemoveAllListeners ();
	}

	void PopulateList ()
	{
		// currentSlotIndex becomes the last finished level, but a level flagged isCurrent
		// overrides it in the loop below; slots past the level count are hidden.
		FindLastUnlockLevel ();
		for (int i = 0; i < levels.Count; i++) {
			if (i < currentLevels.Count) {
				levels [i].Init (currentLevels [i], i + 1);
				levels [i].gameObject.SetActive (true);
				if (currentLevels [i].isCurrent) {
					currentSlotIndex = i;
				}
			} else {
				levels [i].gameObject.SetActive (false);
			}
		}
		listIsPopulated = true;
		// Slot index 13 gives 13 / 6 = 2, the third page.
		lastPageCount = Mathf.Max (0, (int)Mathf.Floor (currentSlotIndex / SLOT_PER_PAGE));
		StartCoroutine (initSnap (lastPageCount));
	}

	/// <summary>
	/// Waiting for the end of the frame lets newly activated pages be laid out before the scroll
	/// snap is set up and moved.
	/// </summary>
	IEnumerator initSnap (int currentPage)
	{
		yield return new WaitForEndOfFrame ();
		horizontalScrollSnap.Init ();
		horizontalScrollSnap.GoToScreen (currentPage);
	}


	void FindLastPlayLevelIndex ()
	{
		int index = currentLevels.FindIndex (element => element == MainMenuController.lastPlayLevel);
		currentSlotIndex = Mathf.Max (1, index);
	}

	void FindLastUnlockLevel ()
	{
		for (int i = 0; i < currentLevels.Count; i++) {
			if (currentLevels [i].finished) {
				currentSlotIndex = i;
			}
		}
	}

	private int SortLevelById (LevelObject o1, LevelObject o2)
	{
		return o1.levelDefinition.index.CompareTo (o2.levelDefinition.index);
	}
	

	void InitLevelData ()
	{
	}

	/// <summary>
	/// Called from OnDestroy; destroys every page that PrepareSlotContainer made.
	/// </summary>
	private void Clean ()
	{
		levelContainer.ForEach (element => DestroyImmediate (element));
	}

	private void OnDestroy ()
	{
		Clean ();
	}
}
