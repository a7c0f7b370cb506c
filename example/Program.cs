/*
 * Drives the game from a console. Main starts a local server and the game through Host, waits
 * until the Menu scene is active and prints the screen. It then reads one command a line from
 * standard input and hands its words to Do. Commands act on the running game, such as taps found
 * by object path, pointer strokes through the camera, keys, scene loads, level editor calls and
 * server requests, and most then run game time through Player. PrintScreen and its helpers read
 * the scene back as text. The static fields server, soundsShown and musicShown carry state from
 * one command to the next.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using DigitalRuby.FastLineRenderer;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Starts the game with the server stand-in, runs it until the menu shows, prints the screen,
    /// then plays the player's actions read from standard input, one a line.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Returns 1 when the menu is not reached. Otherwise Environment.Exit ends the process with
        /// code 0 once input runs out or the game asks to quit.
        /// </summary>
        public static int Main(string[] args)
        {
            bool online = !args.Contains("--offline");
            int dataArg = Array.IndexOf(args, "--data");
            // The path must follow "--data". If "--data" is the last argument, as in {"--data"},
            // the check 0 + 1 < 1 fails and the temp folder is used.
            string dataPath = dataArg >= 0 && dataArg + 1 < args.Length ? args[dataArg + 1] : Path.Combine(Path.GetTempPath(), "line-game-example");
            Player.EchoLog = args.Contains("--log");

            // The static field is set here so that Do's "login" and "call" commands reach the same
            // server. It is disposed when the block ends.
            using (server = new GameServer.Server(Host.DefsPath))
            {
                server.Start();
                // The server is started first because Host.Start builds the game's API and config
                // URLs from its BaseUrl.
                Host.Start(server.BaseUrl, dataPath, online);
                if (!Player.RunUntil(() => Player.ActiveScene == "Menu", 30f))
                {
                    Console.WriteLine("The game did not reach the menu.");
                    return 1;
                }
                // One more second of game time runs before the first screen is printed.
                Player.Run(1f);
                PrintScreen();
                string line;
                // Because of short-circuit evaluation, no further line is read once the game has
                // asked to quit.
                while (!Player.QuitRequested && (line = Console.ReadLine()) != null)
                {
                    line = line.Trim();
                    // Blank lines and lines starting with "#" are skipped without being echoed.
                    if (line.Length == 0 || line.StartsWith("#")) continue;
                    Console.WriteLine("> " + line);
                    // RemoveEmptyEntries makes several spaces count as one separator. Any
                    // exception from a command, such as a missing word, a bad number or an unknown
                    // name, is printed as its message, and the loop goes on.
                    try { Do(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
                    catch (Exception e) { Console.WriteLine("  " + e.Message); }
                }
                if (Player.QuitRequested) Console.WriteLine("The game quit.");
            }
            // as the device ends the app
            Environment.Exit(0);
            return 0;
        }

        /// <summary>
        /// Set only by Main. If Do runs before that, "login" and "call" throw a
        /// NullReferenceException.
        /// </summary>
        static GameServer.Server server;

        /// <summary>
        /// words is never empty here because Main skips blank lines. Commands that change the game
        /// then run some game time before the next command is read.
        /// </summary>
        public static void Do(string[] words)
        {
            switch (words[0])
            {
                case "wait":
                    // Invariant culture, so "0.5" always parses with a dot as the decimal
                    // separator.
                    Player.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "tap":
                    // Words after the name are joined back with spaces as the dropdown option
                    // text, so "tap level Very hard" chooses the option "Very hard".
                    Tap(words[1], string.Join(" ", words.Skip(2)));
                    Player.Run(1f);
                    break;
                case "key":
                    // Parsed ignoring case, so "key z" presses KeyCode.Z.
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                    Player.Run(1f);
                    break;
                case "pause":
                    // "on" pauses and any other word resumes. One frame is then stepped.
                    Player.Pause(words[1] == "on");
                    Player.Step();
                    break;
                case "offline":
                    // "offline on" sets Online to false; any other word sets it to true.
                    Player.Online = words[1] != "on";
                    break;
                case "scene":
                    Player.LoadSceneNow(words[1]);
                    Player.Run(1f);
                    break;
                case "draw":
                    // Each later word is one "x,y" point in world units, as ParsePoint reads it.
                    Draw(words.Skip(1).Select(ParsePoint).ToArray());
                    break;
                case "editor":
                    Editor(words);
                    break;
                case "swipe":
                    // Drags the first ScrollRect with exactly that name by a horizontal amount. If
                    // none has that name, First throws, and Main prints the error.
                    UnityEngine.Object.FindObjectsOfType<ScrollRect>().First(r => r.name == words[1]).Drag(new Vector2(float.Parse(words[2], CultureInfo.InvariantCulture), 0));
                    Player.Run(1f);
                    break;
                case "touch":
                    // GameObject.Find looks only at active objects, so both names must belong to
                    // objects that are active right now.
                    UnityEngine.StandIn.Physics.Contact(GameObject.Find(words[1]), GameObject.Find(words[2]));
                    Player.Run(1f);
                    break;
                case "log":
                    Log(string.Join(" ", words.Skip(1)));
                    break;
                case "login":
                    server.LoginElsewhere();
                    break;
                case "call":
                    // "changeName" takes the new name. Any other word builds a CallRewardVideo
                    // with the integer in the third word.
                    Call call = words[1] == "changeName" ? new CallChangeName(words[2]) : (Call)new CallRewardVideo(int.Parse(words[2]));
                    call.successful += answer => Console.WriteLine("  answered: " + answer);
                    call.failed += answer => Console.WriteLine("  failed: " + answer);
                    ApplicationManager.instance.CommunicationManager.AddToQueue(call);
                    Player.Run(1f);
                    // Printed after the game time has run, showing the name and coins the server
                    // now holds.
                    Console.WriteLine("  server: player " + server.Name + ", coins " + server.Coins);
                    break;
                case "screen":
                    PrintScreen();
                    break;
                default:
                    // Caught and printed by Main's loop.
                    throw new ArgumentException("Unknown command: " + words[0]);
            }
        }

        /// <summary>
        /// What the Unity inspector offers on the level editor's objects: load a shipped level,
        /// print its level JSON, reload it through JSON, clean it, preview its hints, save its
        /// thumbnail.
        /// </summary>
        static void Editor(string[] words)
        {
            GameObject editor = GameObject.Find("LevelEditor");
            // Only the scene built by Host.BuildLevelEditor holds an object named "LevelEditor".
            if (editor == null) throw new ArgumentException("Open the level editor first: scene " + Host.LevelEditorScene);
            LevelEditorManager manager = editor.GetComponent<LevelEditorManager>();
            switch (words[1])
            {
                case "load":
                    // Reads the TextAsset at "Levels/<name>" in Resources. If no asset is there,
                    // Load gives null and reading .text throws.
                    manager.LoadLevel(Resources.Load<TextAsset>("Levels/" + words[2]).text);
                    break;
                case "json":
                    Console.WriteLine(manager.levelString);
                    break;
                case "reload":
                    manager.Reload();
                    break;
                case "clean":
                    manager.CleanLevel();
                    break;
                case "hint":
                    editor.GetComponent<LevelEditorTutorialManager>().DrawLine();
                    break;
                case "thumbnail":
                    editor.GetComponent<LevelEditorScreenshotManager>().saveScreenToDisk(words[2]);
                    // The printed path is composed here from the same name; it is not a value
                    // returned by saveScreenToDisk.
                    Console.WriteLine("  saved " + Path.Combine(Application.persistentDataPath, "Level_" + words[2] + ".png"));
                    break;
                default:
                    throw new ArgumentException("Unknown editor command: " + words[1]);
            }
            // Every editor command runs half a second of game time.
            Player.Run(0.5f);
        }

        static readonly Garravel.TaggedGameLog exampleLog = new Garravel.TaggedGameLog("example");

        /// <summary>The Garravel game log in use: a tagged entry, written out at once.</summary>
        static void Log(string message)
        {
            exampleLog.Log(message);
            // A second, warning entry gives the message's length: "log hello world" writes "hello
            // world" and then "11 characters".
            exampleLog.Log(Garravel.LogPriority.Warning, "{0} characters", message.Length);
            // Synchronize is called before the path is printed, so the entries are written out at
            // once.
            Garravel.GameLog.Synchronize();
            Console.WriteLine("  logged to " + Garravel.GameLogConstants.SharedLogPath);
        }

        static Vector2 ParsePoint(string xy)
        {
            // "120,-40" gives (120, -40). Text without a comma throws on parts[1].
            string[] parts = xy.Split(',');
            return new Vector2(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The finger pressed at the first point (level units, as the level file places things),
        /// moved through the others a frame each, and lifted at the last.
        /// </summary>
        public static void Draw(params Vector2[] points)
        {
            // Uses the Game scene's camera, or the test tools' camera when the Game scene's is
            // absent. If neither is present, GetComponent is called on null and throws.
            Camera camera = (GameObject.Find("GameplayCamera") ?? GameObject.Find("TestCamera")).GetComponent<Camera>();
            foreach (Vector2 point in points)
            {
                // Every point is sent as pressed and gets one frame. The release at the last point
                // follows in its own frame, so an empty list throws at points[-1].
                Input.SetPointer(camera.WorldToScreenPoint(point), true);
                Player.Step();
            }
            Input.SetPointer(camera.WorldToScreenPoint(points[points.Length - 1]), false);
            Player.Step();
            Player.Run(0.5f);
        }

        static System.Collections.Generic.IEnumerable<Transform> Kids(Transform t)
        {
            // ToList takes the children as they are now, so objects added or destroyed later
            // cannot change the list being walked.
            return Enumerable.Range(0, t.childCount).Select(t.GetChild).ToList();
        }

        static string Xy(Vector2 v)
        {
            // Math.Round rounds halves to even, so (12.5, -3.4) prints as "(12,-3)".
            return "(" + Math.Round(v.x) + "," + Math.Round(v.y) + ")";
        }

        static string Colliders(GameObject g)
        {
            // Lists the object's enabled colliders by kind and size, and the first Collider2D of
            // each direct child, enabled or not. Identical descriptions are merged with a count,
            // so two enabled 100x20 boxes print as "2 x box (100,20)".
            return string.Join(", ", g.GetComponents<Collider2D>().Where(c => c.enabled).Select(c => (c.isTrigger ? "trigger " : "") + (c is BoxCollider2D ? "box " + Xy(((BoxCollider2D)c).size)
                : c is CircleCollider2D ? "circle " + Math.Round(((CircleCollider2D)c).radius) : c is PolygonCollider2D ? "polygon of " + ((PolygonCollider2D)c).pathCount + " paths" : c.GetType().Name))
                .Concat(Kids(g.transform).Select(t => t.GetComponent<Collider2D>()).Where(c => c != null).Select(c => "child " + c.name + " " + (c.isTrigger ? "trigger " : "") + c.GetType().Name))
                .GroupBy(d => d).Select(d => (d.Count() > 1 ? d.Count() + " x " : "") + d.Key));
        }

        /// <summary>The level: obstacles, dots, lines and tap dots, the pencil and the hint.</summary>
        static void PrintLevel()
        {
            if (Player.ActiveScene == Host.LevelEditorScene)
            {
                LevelEditorManager editor = GameObject.Find("LevelEditor").GetComponent<LevelEditorManager>();
                // An empty levelName means no level has been loaded into the editor yet.
                Console.WriteLine("editing: " + (editor.levelName == "" ? "nothing" : editor.levelName + " (id " + editor.levelId + ", theme " + editor.levelTheme + ", walls " + editor.wallType + ")"));
            }
            // Missing containers are dropped. In the level editor a single object named
            // "obstacles" serves both containers, so "obstaclesFrontOfDots" is not found.
            // Colliders are listed only when at least one is enabled, "dynamic" means a
            // non-kinematic Rigidbody2D, and "faded" means a disabled Graphic.
            foreach (Transform t in new[] { "obstacles", "obstaclesFrontOfDots" }.Select(GameObject.Find).Where(g => g != null).SelectMany(g => Kids(g.transform)))
                Console.WriteLine("obstacle " + t.name.Replace("(Clone)", "") + ": at " + Xy(((RectTransform)t).anchoredPosition) + " size " + Xy(((RectTransform)t).sizeDelta)
                    + (t.GetComponents<Collider2D>().Any(c => c.enabled) ? ", " + Colliders(t.gameObject) : "") + (t.GetComponent<Rigidbody2D>() != null && !t.GetComponent<Rigidbody2D>().isKinematic ? ", dynamic" : "")
                    + (t.GetComponent<Graphic>() != null && !t.GetComponent<Graphic>().enabled ? ", faded" : ""));
            // A dot is shown as running once its Rigidbody2D is no longer kinematic.
            foreach (DotController dot in UnityEngine.Object.FindObjectsOfType<DotController>())
                Console.WriteLine("dot " + dot.name + ": at " + Xy(((RectTransform)dot.transform).anchoredPosition) + (dot.GetComponent<Rigidbody2D>().isKinematic ? "" : ", running"));
            // Point counts of the hint lines are printed only in the level editor, where the
            // preview is drawn.
            if (GameObject.Find("tutorialPen") != null && Player.ActiveScene == Host.LevelEditorScene)
                Console.WriteLine("hint: shown, " + string.Join(", ", new[] { "hintLine", "hintCurve" }.Select(n => n + " " + GameObject.Find(n).GetComponent<FastLineRenderer>().Points.Count + " points")));
            // Lines, tap dots, the pencil and the hint below exist only in the Game scene.
            if (Player.ActiveScene != "Game") return;
            // A line is shown only while it is active and holds at least one point.
            var lines = Kids(GameObject.Find("lines").transform).Where(t => t.gameObject.activeSelf && t.GetComponent<FastLineRenderer>().Points.Count > 0).ToList();
            foreach (Transform line in lines)
            {
                // The span covers only the solid, non-trigger colliders, from the smallest bounds
                // minimum to the largest bounds maximum on each axis.
                Collider2D[] colliders = line.GetComponentsInChildren<Collider2D>().Where(c => !c.isTrigger).ToArray();
                Console.WriteLine("line: " + line.GetComponent<FastLineRenderer>().Points.Count + " points" + (colliders.Length == 0 ? "" : ", colliders span x "
                    + Math.Round(colliders.Min(c => c.bounds.min.x)) + ".." + Math.Round(colliders.Max(c => c.bounds.max.x)) + " y " + Math.Round(colliders.Min(c => c.bounds.min.y)) + ".." + Math.Round(colliders.Max(c => c.bounds.max.y)))
                    + ": " + Colliders(line.gameObject) + (line.GetComponent<Rigidbody2D>().isKinematic ? "" : ", falling"));
            }
            // A tap dot counts when its first collider is a trigger or when it has more than one
            // collider.
            int tapDots = Kids(GameObject.Find("tapDots").transform).Count(t => t.GetComponent<Collider2D>().isTrigger || t.GetComponents<Collider2D>().Length > 1);
            if (tapDots > 0) Console.WriteLine("tap dots: " + tapDots);
            if (GameObject.Find("pencilImage") != null && GameObject.Find("pencilImage").GetComponent<Image>().color == Color.red) Console.WriteLine("pencil: red (blocked)");
            if (GameObject.Find("tutorialPen") != null) Console.WriteLine("hint: shown");
        }

        /// <summary>
        /// A tap on the active Button or Toggle of that name, or of that name under a parent's such
        /// as "world1/playButton"; on a Dropdown, the choice of the option with that text. The finger
        /// reaches the popup shown on top first.
        /// </summary>
        public static void Tap(string name, string option = "")
        {
            // The popup on top, or null when there is no ApplicationManager or no popup is
            // showing.
            Popup shown = ApplicationManager.tryInstance != null ? ApplicationManager.tryInstance.PopupManager.CurrentPopup : null;
            // The sort puts Selectables under the shown popup first. OrderBy is stable, so the
            // rest keep FindObjectsOfType's order. Candidates are tried until one reports a tap;
            // if none does, the method throws.
            foreach (Selectable target in UnityEngine.Object.FindObjectsOfType<Selectable>().Where(s => Named(s.transform, name))
                .OrderBy(s => shown != null && s.transform.IsChildOf(shown.transform) ? 0 : 1))
            {
                // Buttons and Toggles ignore option. Selectables of any other type are never
                // tapped.
                bool tapped = target is Button ? ((Button)target).Tap() : target is Toggle ? ((Toggle)target).Tap()
                    : target is Dropdown && ((Dropdown)target).Tap(option);
                if (tapped) return;
            }
            throw new ArgumentException("Nothing to tap named " + name);
        }

        static string PathOf(Transform t)
        {
            // Builds the path from the root: playButton under world1 under MainMenu gives
            // "/MainMenu/world1/playButton".
            return t == null ? "" : PathOf(t.parent) + "/" + t.name;
        }

        /// <summary>The object's name, with the names of parents above it before it, such as "slot2/playButton".</summary>
        static bool Named(Transform t, string name)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(PathOf(t), "/" + string.Join("/(.*/)?", name.Split('/').Select(System.Text.RegularExpressions.Regex.Escape)) + "$");
        }

        /// <summary>
        /// How many entries of Audio.Played were already printed, so that each screen shows only
        /// new sounds.
        /// </summary>
        static int soundsShown;
        /// <summary>
        /// The music description printed last. It starts as "none", so silence at the start prints
        /// nothing.
        /// </summary>
        static string musicShown = "none";

        /// <summary>
        /// What the service stand-ins did: the ads shown, the recorder's state, the achievements,
        /// and since the last screen the theme music's change and the sounds played.
        /// </summary>
        static void PrintServices()
        {
            if (UnityEngine.Advertisements.StandInAds.Shown.Count > 0)
                Console.WriteLine("ads shown: " + string.Join(", ", UnityEngine.Advertisements.StandInAds.Shown));
            if (Everyplay.Recordings > 0 || Everyplay.SharingModalShown > 0)
                Console.WriteLine("recording: " + (!Everyplay.IsRecording() ? "stopped" : Everyplay.IsPaused() ? "paused" : "recording") + ", "
                    + Everyplay.Recordings + " started, sharing screen opened " + Everyplay.SharingModalShown + " times");
            if (UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform.Achievements.Count > 0)
                Console.WriteLine("achievements: " + string.Join(", ", UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform.Achievements.Select(a => a.Key + " " + a.Value + "%")));
            AudioSource music = ThemeMusic.instance.GetComponent<AudioSource>();
            // The volume is rounded to two decimals, so 0.7512 shows as "theme at volume 0.75",
            // and smaller changes print no new music line.
            string playing = music.isPlaying ? music.clip.name + " at volume " + Math.Round(music.volume, 2) : "none";
            if (playing != musicShown)
                Console.WriteLine("music: " + playing);
            musicShown = playing;
            // Entries named like the music clip are left out. Identical name and volume pairs are
            // merged, so three clicks at volume 1 print as "click at 1 x 3".
            var sounds = UnityEngine.StandIn.Audio.Played.Skip(soundsShown).Where(p => p.Key != music.clip?.name).ToList();
            // The count advances even when nothing is printed, so no sound is reported twice.
            soundsShown = UnityEngine.StandIn.Audio.Played.Count;
            if (sounds.Count > 0)
                Console.WriteLine("sounds played: " + string.Join(", ", sounds.GroupBy(p => p.Key + " at " + Math.Round(p.Value, 2)).Select(g => g.Key + (g.Count() > 1 ? " x " + g.Count() : ""))));
        }

        /// <summary>The scene, the open popups, the visible texts and the player's coins and progress.</summary>
        public static void PrintScreen()
        {
            // The level number is added only in the Game scene.
            Console.WriteLine("scene: " + Player.ActiveScene + (Player.ActiveScene == "Game" ? " (level " + MainMenuController.currentSelectedLevel + ")" : ""));
            var app = ApplicationManager.tryInstance;
            // Before the ApplicationManager exists, only the scene name is printed.
            if (app == null) return;
            var popups = app.PopupManager.GetAllOpenedPopups();
            // "(Clone)" is removed from the names that Unity gives instantiated copies.
            Console.WriteLine("popups: " + (popups.Count == 0 ? "none" : string.Join(", ", popups.Select(p => p.name.Replace("(Clone)", "")))));
            foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.text.Length > 0))
                Console.WriteLine("text " + text.name + ": " + text.text);
            foreach (Toggle toggle in UnityEngine.Object.FindObjectsOfType<Toggle>())
                Console.WriteLine("toggle " + toggle.name + ": " + (toggle.isOn ? "on" : "off"));
            foreach (Dropdown dropdown in UnityEngine.Object.FindObjectsOfType<Dropdown>())
                Console.WriteLine("dropdown " + dropdown.name + ": " + string.Join(" | ", dropdown.options.Select((o, i) => i == dropdown.value ? "[" + o.text + "]" : o.text)));
            foreach (LevelSlotController slot in UnityEngine.Object.FindObjectsOfType<LevelSlotController>())
                Console.WriteLine("level slot " + slot.name + ": " + slot.levelNumber.text + (slot.lockView.activeSelf ? " locked" : " open")
                    + (slot.LevelThumbal.texture != null ? " thumbnail " + slot.LevelThumbal.texture.name : ""));
            foreach (PenSlot slot in UnityEngine.Object.FindObjectsOfType<PenSlot>())
                Console.WriteLine("pen slot " + slot.penDescription.typeId + ": " + slot.penStatus + (slot.transform.localScale.x > 1.1f ? " (selected)" : ""));
            if (Player.ActiveScene == "Game" || Player.ActiveScene == Host.LevelEditorScene) PrintLevel();
            if (Player.ActiveScene == Host.TestToolsScene)
                Console.WriteLine("test line: " + GameObject.Find("testLine").GetComponent<FastLineRenderer>().Points.Count + " points, pyramid: "
                    + GameObject.Find("pyramid").transform.childCount + " blocks, platform objects: " + string.Join(" ", Kids(GameObject.Find("TestTools").transform).Where(t => t.gameObject.activeSelf).Select(t => t.name)));
            foreach (Gamemaster.Share.SharedItem shared in Gamemaster.Share.NativeShare.Shared)
                Console.WriteLine("shared: " + (shared.app ?? "share sheet") + " " + shared.text + " " + shared.url + (shared.imagePath != null ? " with an image" : ""));
            foreach (string url in Application.OpenedUrls)
                Console.WriteLine("opened: " + url);
            PrintServices();
            DataBank bank = app.DataBank;
            Console.WriteLine("coins: " + bank.getActualCurrency());
            Console.WriteLine("pen: " + DataBank.userModel.ActivePen);
            // Worlds are printed in index order. A finished level is marked "finished" even if it
            // is also current.
            foreach (var world in bank.levelObjectByWorldIndex.OrderBy(w => w.Key))
                Console.WriteLine("world " + world.Key + ": " + string.Join(" ", world.Value.Select(l =>
                    l.levelDefinition.id + (l.finished ? "(finished)" : l.isCurrent ? "(current)" : ""))));
        }
    }
}
