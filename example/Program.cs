using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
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
        public static int Main(string[] args)
        {
            bool online = !args.Contains("--offline");
            int dataArg = Array.IndexOf(args, "--data");
            string dataPath = dataArg >= 0 && dataArg + 1 < args.Length ? args[dataArg + 1] : Path.Combine(Path.GetTempPath(), "line-game-example");
            Player.EchoLog = args.Contains("--log");

            using (server = new GameServer.Server(Host.DefsPath))
            {
                server.Start();
                Host.Start(server.BaseUrl, dataPath, online);
                if (!Player.RunUntil(() => Player.ActiveScene == "Menu", 30f))
                {
                    Console.WriteLine("The game did not reach the menu.");
                    return 1;
                }
                Player.Run(1f);
                PrintScreen();
                string line;
                while (!Player.QuitRequested && (line = Console.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("#")) continue;
                    Console.WriteLine("> " + line);
                    try { Do(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
                    catch (Exception e) { Console.WriteLine("  " + e.Message); }
                }
                if (Player.QuitRequested) Console.WriteLine("The game quit.");
            }
            return 0;
        }

        static GameServer.Server server;

        static void Do(string[] words)
        {
            switch (words[0])
            {
                case "wait":
                    Player.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "tap":
                    Tap(words[1], string.Join(" ", words.Skip(2)));
                    Player.Run(1f);
                    break;
                case "key":
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                    Player.Run(1f);
                    break;
                case "pause":
                    Player.Pause(words[1] == "on");
                    Player.Step();
                    break;
                case "offline":
                    Player.Online = words[1] != "on";
                    break;
                case "scene":
                    Player.LoadSceneNow(words[1]);
                    Player.Run(1f);
                    break;
                case "login":
                    server.LoginElsewhere();
                    break;
                case "call":
                    Call call = words[1] == "changeName" ? new CallChangeName(words[2]) : (Call)new CallRewardVideo(int.Parse(words[2]));
                    call.successful += answer => Console.WriteLine("  answered: " + answer);
                    call.failed += answer => Console.WriteLine("  failed: " + answer);
                    ApplicationManager.instance.CommunicationManager.AddToQueue(call);
                    Player.Run(1f);
                    Console.WriteLine("  server: player " + server.Name + ", coins " + server.Coins);
                    break;
                case "screen":
                    PrintScreen();
                    break;
                default:
                    throw new ArgumentException("Unknown command: " + words[0]);
            }
        }

        /// <summary>
        /// A tap on the active Button or Toggle of that name, or of that path's end such as
        /// "world1/playButton"; on a Dropdown, the choice of the option with that text.
        /// </summary>
        public static void Tap(string name, string option = "")
        {
            foreach (Selectable target in UnityEngine.Object.FindObjectsOfType<Selectable>().Where(s => PathOf(s.transform).EndsWith("/" + name)))
            {
                bool tapped = target is Button ? ((Button)target).Tap() : target is Toggle ? ((Toggle)target).Tap()
                    : target is Dropdown && ((Dropdown)target).Tap(option);
                if (tapped) return;
            }
            throw new ArgumentException("Nothing to tap named " + name);
        }

        static string PathOf(Transform t)
        {
            return t == null ? "" : PathOf(t.parent) + "/" + t.name;
        }

        /// <summary>The scene, the open popups, the visible texts and the player's coins and progress.</summary>
        public static void PrintScreen()
        {
            Console.WriteLine("scene: " + Player.ActiveScene + (Player.ActiveScene == "Game" ? " (level " + MainMenuController.currentSelectedLevel + ")" : ""));
            var app = ApplicationManager.tryInstance;
            if (app == null) return;
            var popups = app.PopupManager.GetAllOpenedPopups();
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
            DataBank bank = app.DataBank;
            Console.WriteLine("coins: " + bank.getActualCurrency());
            Console.WriteLine("pen: " + DataBank.userModel.ActivePen);
            foreach (var world in bank.levelObjectByWorldIndex.OrderBy(w => w.Key))
                Console.WriteLine("world " + world.Key + ": " + string.Join(" ", world.Value.Select(l =>
                    l.levelDefinition.id + (l.finished ? "(finished)" : l.isCurrent ? "(current)" : ""))));
        }
    }
}
