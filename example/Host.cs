using System;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;

namespace Example
{
    /// <summary>
    /// What Unity and the editor's scenes hold: the scenes the game loads, each with the objects its
    /// code finds by name or reads through its fields, and the start of the game.
    /// </summary>
    public static class Host
    {
        public const string FirstScene = "Init";

        /// <summary>
        /// Starts the game as the device would: the game pointed at the server, the first scene
        /// opened. Data under dataPath stays from an earlier start.
        /// </summary>
        public static void Start(string serverUrl, string dataPath, bool online)
        {
            Player.PersistentDataPath = dataPath;
            Player.Online = online;
            CommunicationManager.API_URL = serverUrl + "/?q=Api/";
            CommunicationManager.CONFIG_URL = serverUrl + "/defs.json";
            Player.RegisterScene(FirstScene, BuildFirstScene);
            Player.RegisterScene("Menu", () => { });
            Player.LoadSceneNow(FirstScene);
        }

        /// <summary>The defs file the server stand-in serves: the game's shipped config.</summary>
        public static string DefsPath
        {
            get { return Path.Combine(Player.ResourcesPath, "Configs", "config.json"); }
        }

        static void BuildFirstScene()
        {
            var managers = new GameObject("-GameManagers");
            managers.AddComponent<ApplicationManager>().waitCanvas = new GameObject("waitCanvas");
            managers.GetComponent<ApplicationManager>().waitCanvas.SetActive(false);
            var popupManager = managers.AddComponent<PopupManager>();
            popupManager.popupContainer = new GameObject("popupContainer").transform;
            popupManager.popupContainer.SetParent(managers.transform);
            popupManager.popupShadow = new GameObject("popupShadow");
            popupManager.popupShadow.transform.SetParent(managers.transform);
            popupManager.popupTween = managers.AddComponent<EasyTween>();
            popupManager.popupTween.onAnimationFinished.AddListener(popupManager.TweenActionComplete);
            new GameObject("loader", typeof(CleanLoader));
        }
    }
}
