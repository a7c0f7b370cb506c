using System;
using System.IO;
using UnityEngine;
using System.Linq;
using DigitalRuby.FastLineRenderer;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// What Unity and the editor's scenes hold: the scenes the game loads, each with the objects its
    /// code finds by name or reads through its fields, and the start of the game.
    /// </summary>
    public static class Host
    {
        public const string FirstScene = "Init";
        public const string LevelEditorScene = "LevelEditor";
        public const string TestToolsScene = "TestTools";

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
            Player.RegisterScene("Game", BuildGame);
            Player.RegisterScene(LevelEditorScene, BuildLevelEditor);
            Player.RegisterScene(TestToolsScene, BuildTestTools);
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

        /// <summary>
        /// A level: "-GameplayManagers" with the managers GameManager finds on itself, the canvas
        /// (1080x1920 units, seen whole by "GameplayCamera") with the level's containers, the two
        /// dots, the walls, the buttons, the pencil and the hint's pen and lines, and the four
        /// borders outside the screen.
        /// </summary>
        static void BuildGame()
        {
            var camera = new GameObject("GameplayCamera", typeof(Camera)).GetComponent<Camera>();
            camera.orthographicSize = 960;
            var canvas = new GameObject("GameCanvas");
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(1080, 1920);
            var config = Resources.Load<PhysicsConfig>("Configs/PhysicsConfig");

            var managers = new GameObject("-GameplayManagers");
            var game = managers.AddComponent<GameManager>();
            var builder = managers.AddComponent<LevelBuilder>();
            var walls = managers.AddComponent<WallController>();
            var draw = managers.AddComponent<DrawLineManager>();
            var tutorial = managers.AddComponent<TutorialManager>();
            var pool = managers.AddComponent<GamePoolManager>();
            var physics = managers.AddComponent<PhysicsManager>();
            var borders = managers.AddComponent<OutsideBordersController>();

            builder.background = Child(canvas, "background", typeof(Image)).GetComponent<Image>();
            builder.obstacleTransform = Child(canvas, "obstacles").transform;
            var lines = Child(canvas, "lines");
            var tapDots = Child(canvas, "tapDots");
            builder.obstacleFrontOfDotsTransform = Child(canvas, "obstaclesFrontOfDots").transform;
            game.dots = new DotController[2];
            for (int i = 0; i < 2; i++)
            {
                var dot = Child(canvas, "dot" + (i + 1), typeof(Image), typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(DotController));
                dot.tag = DotController.TAG_DOT;
                game.dots[i] = dot.GetComponent<DotController>();
                game.dots[i].checkCollision = true;
            }
            game.dots[0].isMainDot = true;
            game.dots[0].gameObject.AddComponent<DotEatAnimation>().eatClip = new AnimationClip { name = "eat" };   // art: a blank placeholder
            builder.firstDot = game.dots[0].transform;
            builder.secondDot = game.dots[1].transform;
            game.exitButton = Child(canvas, "exitButton", typeof(Button)).GetComponent<Button>();
            game.replayButton = Child(canvas, "replayButton", typeof(Button)).GetComponent<Button>();
            game.hintButton = tutorial.hintButton = Child(canvas, "hintButton", typeof(Button)).GetComponent<Button>();

            builder.wallController = walls;
            builder.physicsConfig = draw.physicsConfig = physics.physicsConfig = config;
            Walls(walls, canvas);

            draw.lineContainer = pool.lineContainer = lines.transform;
            draw.dotLineContainer = tapDots;
            pool.dotContainer = tapDots.transform;
            draw.mainCamera = pool.mainCamera = camera;
            draw.linePhysicsMaterial = Resources.Load<PhysicsMaterial2D>("Physics/Line");
            var pencil = Child(canvas, "pencil", typeof(PencilController)).GetComponent<PencilController>();
            pencil.pencil = pencil.gameObject;
            pencil._image = Child(pencil.gameObject, "pencilImage", typeof(Image)).GetComponent<Image>();
            draw.pencilController = pencil;
            draw.helperLineController = Child(canvas, "helperLine", typeof(FastLineRenderer), typeof(HelperLineController)).GetComponent<HelperLineController>();

            tutorial.tutorialPen = Child(canvas, "tutorialPen", typeof(Image)).GetComponent<Image>();
            tutorial.tutorialPen.gameObject.SetActive(false);
            tutorial.lineRenderer = Child(canvas, "hintLine", typeof(FastLineRenderer)).GetComponent<FastLineRenderer>();
            tutorial.bezierLineRenderer = Child(canvas, "hintCurve", typeof(FastLineRenderer)).GetComponent<FastLineRenderer>();

            physics.defaultMaterial = Resources.Load<PhysicsMaterial2D>("Physics/Default");
            physics.dotColliders = game.dots.Select(d => (Collider2D)d.GetComponent<CircleCollider2D>()).ToArray();
            borders.gameManager = game;
            var anchors = new[] { Vector2.down, Vector2.left, Vector2.right, Vector2.up };
            var names = new[] { "outsideBottom", "outsideLeft", "outsideRight", "outsideTop" };
            // the boxes are sized for a 768 units high screen: scaled up, they lie outside the view
            var outside = Child(managers, "outsideBorders");
            outside.transform.localScale = new Vector3(5, 5, 1);
            borders.elements = anchors.Select((a, i) =>
            {
                var element = Child(outside, names[i], typeof(OutsideBorderElement)).GetComponent<OutsideBorderElement>();
                element.posAnchor = a;
                return element;
            }).ToArray();
        }

        /// <summary>
        /// The level editor's scene, as the Unity editor opens it: LevelEditorManager with the level's
        /// container, dots, walls and theme, the LevelBuilder it builds with, the hint preview and
        /// the thumbnail camera over a 1080x1920 canvas.
        /// </summary>
        static void BuildLevelEditor()
        {
            var camera = new GameObject("EditorCamera", typeof(Camera)).GetComponent<Camera>();
            camera.orthographicSize = 960;
            var canvas = new GameObject("EditorCanvas", typeof(Canvas));
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(1080, 1920);

            var editor = new GameObject("LevelEditor");
            var manager = editor.AddComponent<LevelEditorManager>();
            var builder = manager.levelBuilder = editor.AddComponent<LevelBuilder>();
            var walls = manager.wallController = builder.wallController = editor.AddComponent<WallController>();
            var tutorial = manager.tutorialManger = editor.AddComponent<LevelEditorTutorialManager>();
            var shots = editor.AddComponent<LevelEditorScreenshotManager>();
            shots.cam = camera;
            shots.canvas = canvas.GetComponent<Canvas>();

            builder.physicsConfig = Resources.Load<PhysicsConfig>("Configs/PhysicsConfig");
            builder.background = Child(canvas, "background", typeof(Image)).GetComponent<Image>();
            // one container: the editor saves what it holds, those in front of the dots too
            manager.container = builder.obstacleTransform = builder.obstacleFrontOfDotsTransform = Child(canvas, "obstacles").transform;
            manager.dots = new[] { "dot1", "dot2" }.Select(n => (RectTransform)Child(canvas, n, typeof(Image)).transform).ToArray();
            builder.firstDot = manager.dots[0];
            builder.secondDot = manager.dots[1];
            Walls(walls, canvas);

            tutorial.testLine = false;   // the preview is drawn once a level with hints is loaded
            tutorial.paths = new HintHelperModel[0];
            tutorial.tutorialPen = Child(canvas, "tutorialPen", typeof(Image)).GetComponent<Image>();
            tutorial.tutorialPen.gameObject.SetActive(false);
            tutorial.lineRenderer = Child(canvas, "hintLine", typeof(FastLineRenderer)).GetComponent<FastLineRenderer>();
            tutorial.bezierLineRenderer = Child(canvas, "hintCurve", typeof(FastLineRenderer)).GetComponent<FastLineRenderer>();
        }

        /// <summary>
        /// A developer's scene holding the test tools: the test menu (MenuController), a line drawn
        /// with key Z or the pointer (TestLineScript), a pyramid of blocks (PyramidMaker), the
        /// platform objects (SystemSpecificManager) and the device support check.
        /// </summary>
        static void BuildTestTools()
        {
            var camera = new GameObject("TestCamera", typeof(Camera)).GetComponent<Camera>();
            camera.orthographicSize = 960;
            var tools = new GameObject("TestTools", typeof(MenuController), typeof(SystemSpecificManager), typeof(DeviceSupportInfo));
            var line = Child(tools, "testLine", typeof(FastLineRenderer), typeof(TestLineScript)).GetComponent<TestLineScript>();
            line.LineRenderer = line.GetComponent<FastLineRenderer>();
            line.mainCamera = camera;
            var pyramid = Child(tools, "pyramidMaker", typeof(PyramidMaker)).GetComponent<PyramidMaker>();
            pyramid.physicsConfig = Resources.Load<PhysicsConfig>("Configs/PhysicsConfig");
            pyramid.prefab = Resources.Load<GameObject>("GameplayPrefabs/Egypt/Solid/block");
            pyramid.parent = Child(tools, "pyramid").transform;
        }

        /// <summary>The four walls round the 1080x1920 canvas, the side ones turned upright, each with its helper collider.</summary>
        static void Walls(WallController walls, GameObject canvas)
        {
            walls.canvasRect = (RectTransform)canvas.transform;
            walls.wallTop = Wall(canvas, "wallTop", 0, 980, 0);
            walls.wallBottom = Wall(canvas, "wallBottom", 0, -980, 0);
            walls.wallLeft = Wall(canvas, "wallLeft", -560, 0, 90);
            walls.wallRight = Wall(canvas, "wallRight", 560, 0, 90);
            walls.helperWallTopCollider = HelperCollider(walls.wallTop);
            walls.helperWallBottomCollider = HelperCollider(walls.wallBottom);
            walls.helperWallLeftCollider = HelperCollider(walls.wallLeft);
            walls.helperWallRightCollider = HelperCollider(walls.wallRight);
        }

        /// <summary>
        /// A wall's helper collider lies with its wall, outside the play area; WallController.Init sizes it.
        /// </summary>
        static BoxCollider2D HelperCollider(GameObject wall)
        {
            return Child(wall, "helperCollider", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
        }

        static GameObject Wall(GameObject canvas, string name, float x, float y, float angle)
        {
            var wall = Child(canvas, name, typeof(Image), typeof(BoxCollider2D));
            wall.transform.localPosition = new Vector3(x, y, 0);
            wall.transform.localEulerAngles = new Vector3(0, 0, angle);
            wall.GetComponent<BoxCollider2D>().size = new Vector2(1, 40);
            return wall;
        }

        static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            var child = new GameObject(name, components);
            child.transform.SetParent(parent.transform, false);
            return child;
        }
    }
}
