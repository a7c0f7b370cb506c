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
            Player.RegisterScene("Menu", BuildMenu);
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
            managers.AddComponent<TaskManager>();
            managers.AddComponent<AudioListener>();
            managers.AddComponent<SoundManager>().configs = new[] { Resources.Load<SoundConfig>("Sounds/SoundConfig") };
            var music = managers.AddComponent<ThemeMusic>();
            music.musics = new[] { Resources.Load<AudioClip>("Music/theme") };
            music.playOnAwake = "theme";
            var loader = new GameObject("loader", typeof(CleanLoader), typeof(ProgressBarController));
            loader.GetComponent<ProgressBarController>().taskManager = managers.GetComponent<TaskManager>();
        }

        /// <summary>
        /// The menu: MainMenuController with its three screens; the world screen holds the five world
        /// slots in a scroll snap, the level screen pages the level slots (view Menu/LevelSlotsPage).
        /// </summary>
        static void BuildMenu()
        {
            var root = new GameObject("MainMenu");
            var controller = root.AddComponent<MainMenuController>();
            controller.shareImage = new Texture2D(4, 4) { name = "shareImage" };   // the scene's art: a blank placeholder
            controller.screenWithPlayButtonCanvas = Child(root, "screenWithPlayButtonCanvas", typeof(ScreenWithPlayButtonCanvas));
            controller.worldSelectorCanvas = Child(root, "worldSelectorCanvas", typeof(WorldSelectorCanvas), typeof(UnityEngine.UI.Extensions.HorizontalScrollSnap));
            controller.levelSelectorCanvas = Child(root, "levelSelectorCanvas", typeof(LevelSelectorCanvas), typeof(UnityEngine.UI.Extensions.HorizontalScrollSnap));

            var worlds = controller.worldSelectorCanvas.GetComponent<WorldSelectorCanvas>();
            worlds.horizontalScrollSnap = controller.worldSelectorCanvas.GetComponent<UnityEngine.UI.Extensions.HorizontalScrollSnap>();
            controller.worldSnap = worlds.horizontalScrollSnap;
            worlds.contentPanel = worlds.transform;
            worlds.slots = new System.Collections.Generic.List<WorldSelectorSlot>();
            for (int i = 0; i < 5; i++)
                worlds.slots.Add(Child(controller.worldSelectorCanvas, "world" + i, typeof(WorldSelectorSlot)).GetComponent<WorldSelectorSlot>());

            var levels = controller.levelSelectorCanvas.GetComponent<LevelSelectorCanvas>();
            levels.horizontalScrollSnap = controller.levelSelectorCanvas.GetComponent<UnityEngine.UI.Extensions.HorizontalScrollSnap>();
            levels.contentPanel = levels.transform;
            levels.slot = Resources.Load<GameObject>("Menu/LevelSlotsPage");
        }

        static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            var child = new GameObject(name, components);
            child.transform.SetParent(parent.transform, false);
            return child;
        }
    }
}
