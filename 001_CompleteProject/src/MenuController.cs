/*
 * A menu that wires six buttons to a scene change and to share-manager calls on the
 * ApplicationManager singleton, and removes the listeners on destroy. GoToGameScene adds a
 * SceneChangeTask component to this object and starts the shared task queue.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityHelpers;

public class MenuController : MonoBehaviour {
	
	public ScrollRect scrollRect;
	private TaskManager _taskManager;
	public Button goToGameSceneButton;
	public Button shareButton;
	public Button fbLoginButton;
	public Button share2Button;
	public Button twitterButton;
	public Button fbButton;

	void Start () {
	
		// The task manager is cached here, so GoToGameScene depends on Start having run.
		_taskManager = UnityHelpers. MonoSingleton<ApplicationManager>.instance.GetTaskManager;
		
		goToGameSceneButton.onClick.AddListener(() => {GoToGameScene();});
		shareButton.onClick.AddListener(() => {ShareImage();});
		fbLoginButton.onClick.AddListener(() => {FBLogin();});
		share2Button.onClick.AddListener(() => {ShareImage2();});
		twitterButton.onClick.AddListener(() => {ShareTwitter();});
		fbButton.onClick.AddListener(() => {ShareFacebook();});
		List<FinishLevel> fl = new List<FinishLevel>();
		fl.Add(new FinishLevel("level_2", 1469797151));
		fl.Add(new FinishLevel("level_3", 1469797152));
	}

	public void GoToGameScene () {
		// The task goes onto this GameObject with sceneName "Game". It is queued with 0 and a
		// label, and StartTasks then runs the queue.
		SceneChangeTask sceneChangeTask = gameObject.AddComponent<SceneChangeTask>();
		sceneChangeTask.sceneName = "Game";
		_taskManager.AddTask(sceneChangeTask, 0, "Go to game scene");
		_taskManager.StartTasks();
	}
	
	private void Clean()
	{
		goToGameSceneButton.onClick.RemoveAllListeners();
		shareButton.onClick.RemoveAllListeners();
		fbLoginButton.onClick.RemoveAllListeners();
		share2Button.onClick.RemoveAllListeners();
		twitterButton.onClick.RemoveAllListeners();
		fbButton.onClick.RemoveAllListeners();
	}
	
	void OnDestroy()
	{
		Clean();
	}
	
	void ShareImage()
	{
		MonoSingleton<ApplicationManager>.instance.GetShareManager.ShareImage();
	}
	
	void ShareImage2()
	{
		// Passes null for both the image and the message.
		MonoSingleton<ApplicationManager>.instance.GetShareManager.ShareImage2(null, null);
	}
	
	void ShareTwitter()
	{
		MonoSingleton<ApplicationManager>.instance.GetShareManager.ShareTwitter(null);
	}
	
	void ShareFacebook()
	{
		MonoSingleton<ApplicationManager>.instance.GetShareManager.ShareFacebook(null);
	}
	
	void FBLogin()
	{
		MonoSingleton<ApplicationManager>.instance.GetShareManager.FBLogin();
	}
}
