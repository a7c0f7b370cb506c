/*
 * One button in the level list. It shows a level's number or name, a locked or unlocked view and a
 * thumbnail, and when pressed queues a switch to the Game scene. One of two Init overloads fills
 * the slot, from a full level object or from a bare id. Start wires the button to the handler,
 * which uses whichever id Init stored. Thumbnails prefer a saved screenshot and otherwise use the
 * texture Level_<id> from the loaded asset bundle.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LevelSlotController : MonoBehaviour
{
	public Button playButton;

	private TaskManager _taskManager;

	public GameObject unlockView;

	public GameObject lockView;

	public RawImage LevelThumbal;

	public Text levelName;

	public Text levelNumber;

	private string levelId;

	private LevelObject levelObject;

	private void Start()
	{
		this._taskManager = UnityHelpers.MonoSingleton<ApplicationManager>.instance.GetTaskManager;
		this.playButton.onClick.AddListener(delegate
		{
			this.OnPlayButtonTouchHandler();
		});
	}

	public void Init(LevelObject levelObject, int levelNo)
	{
		this.levelObject = levelObject;
		this.levelId = levelObject.levelDefinition.id;
		this.levelNumber.text = levelObject.levelDefinition.index.ToString();
		this.levelName.text = string.Empty;
		// Locked only when the level is neither finished nor current; the else-branch covers every
		// other case.
		if (!levelObject.finished && !levelObject.isCurrent)
		{
			this.lockView.SetActive(true);
			this.unlockView.SetActive(false);
		}
		else if (levelObject.finished || levelObject.isCurrent)
		{
			this.lockView.SetActive(false);
			this.unlockView.SetActive(true);
		}
		// Any exception while loading the screenshot or the bundle texture is logged with the
		// level id, and the slot keeps its previous texture.
		try
		{
			Texture2D screenshot = UnityHelpers.MonoSingleton<ApplicationManager>.instance.GetScreenshotsManager.LoadPNG(levelObject.levelDefinition.id);
			// A screenshot is shown only for finished levels; an unfinished level gets the bundle
			// image even when a screenshot exists.
			if (screenshot != null && levelObject.finished)
			{
				this.LevelThumbal.texture = screenshot;
				this.LevelThumbal.name = "tx:" + screenshot.name;
			}
			else if (UnityHelpers.MonoSingleton<ApplicationManager>.instance.AssetBundleManager.AssetBundle != null)
			{
				this.LevelThumbal.texture = UnityHelpers.MonoSingleton<ApplicationManager>.instance.AssetBundleManager.AssetBundle.LoadAsset<Texture2D>("Level_" + levelObject.levelDefinition.id);
			}
		}
		catch (Exception)
		{
			UnityEngine.Debug.Log("ERROR during image load from level: " + levelObject.levelDefinition.id);
		}
	}

	public void Init(string levelId)
	{
		this.levelId = levelId;
		this.levelName.text = levelId;
		// A non-empty id hides the lock view; an empty id hides the unlocked view. The other view
		// keeps whatever state it already had.
		if (levelId.Length > 0)
		{
			this.lockView.SetActive(false);
		}
		else
		{
			this.unlockView.SetActive(false);
		}
		Texture2D screenshot = UnityHelpers.MonoSingleton<ApplicationManager>.instance.GetScreenshotsManager.LoadPNG(levelId);
		if (screenshot != null)
		{
			this.LevelThumbal.texture = screenshot;
			this.LevelThumbal.name = "tx:" + screenshot.name;
		}
		else if (UnityHelpers.MonoSingleton<ApplicationManager>.instance.AssetBundleManager.AssetBundle != null)
		{
			this.LevelThumbal.texture = UnityHelpers.MonoSingleton<ApplicationManager>.instance.AssetBundleManager.AssetBundle.LoadAsset<Texture2D>("Level_" + levelId);
		}
	}

	private void OnPlayButtonTouchHandler()
	{
		// Presses are ignored while any popup is open; this needs a scene object named
		// -GameManagers carrying a PopupManager.
		if (GameObject.Find("-GameManagers").GetComponent<PopupManager>().GetAllOpenedPopups().Count > 0)
		{
			return;
		}
		MainMenuController.currentSelectedLevel = this.levelId;
		// An id missing from the dictionary throws; the empty catch leaves lastPlayLevel at its
		// previous value, and the scene change still proceeds.
		try
		{
			MainMenuController.lastPlayLevel = UnityHelpers.MonoSingleton<ApplicationManager>.instance.DataBank.levelObjecByName[this.levelId];
		}
		catch (Exception)
		{
		}
		// The scene-change task lives as a component on this slot and is queued before the task
		// manager starts running.
		SceneChangeTask sceneChangeTask = base.gameObject.AddComponent<SceneChangeTask>();
		sceneChangeTask.sceneName = "Game";
		this._taskManager.AddTask(sceneChangeTask, 0, "Go to game scene");
		this._taskManager.StartTasks();
	}
}
