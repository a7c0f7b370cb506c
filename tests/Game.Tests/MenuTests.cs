/*
 * Checks the main menu's screen flow and its level selector, each body run in a fresh Device
 * against the fixture's server. Bodies start the game online and tap through the play, world and
 * slot buttons. They read MainMenuController's static state and the slots' labels and lock views.
 * LevelPageTests serves a config with extra levels in the first world to check which page the
 * selector opens on.
 */
using System;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class MenuTests : GameFixture
    {
        static string Slots()
        {
            // Each slot's label, followed by L when its lock view is active, for example "1 2L 3L
            // 4L" when only the first level is open.
            return string.Join(" ", UnityEngine.Object.FindObjectsOfType<LevelSlotController>()
                .Select(s => s.levelNumber.text + (s.lockView.activeSelf ? "L" : "")));
        }

        static string Screens(string url, string data)
        {
            StartGame(url, data, true);
            string shown = MainMenuController.lastScreen.ToString();
            Tap("playButton");
            // The canvas flag is appended straight after the screen name with no space, giving
            // "WORLD_SELECTORTrue".
            shown += " " + MainMenuController.lastScreen + GameObject.Find("worldSelectorCanvas").activeSelf;
            Tap("world0/playButton");
            shown += " " + MainMenuController.lastScreen;
            Tap("backButton");
            return shown + " " + MainMenuController.lastScreen;
        }

        [Fact]
        public void PlayOpensTheWorldsAndAWorldItsLevelsWhichGoBack()
        {
            Assert.Equal("PLAY_BUTTON WORLD_SELECTORTrue LEVEL_SELECTOR WORLD_SELECTOR",
                Device.Run<string>((Func<string, string, string>)Screens, server.BaseUrl, dataPath));
        }

        static string WorldLevels(string url, string data)
        {
            StartGame(url, data, true);
            Tap("playButton");
            Tap("world0/playButton");
            string shown = MainMenuController.currentWorldIndex + ": " + Slots();
            // Tapping a locked slot is expected to throw ArgumentException from the tap, and the
            // game must stay on the Menu's level selector.
            Assert.Throws<ArgumentException>(() => Tap("slot2/playButton"));
            Player.Run(1f);
            return shown + ", " + Player.ActiveScene + " " + MainMenuController.lastScreen;
        }

        [Fact]
        public void AWorldSlotOpensThatWorldsLevelsLockedButTheCurrentOneAndALockedOneStaysShut()
        {
            Assert.Equal("0: 1 2L 3L 4L, Menu LEVEL_SELECTOR", Device.Run<string>((Func<string, string, string>)WorldLevels, server.BaseUrl, dataPath));
        }

        static string PlayAndComeBack(string url, string data)
        {
            StartGame(url, data, true);
            // Opens every level before navigating, so the slots below are expected to show no
            // lock.
            CheatManager.Test();
            Tap("playButton");
            Tap("world1/playButton");
            // World 1's slots are labelled 5 6 7, so numbering continues across worlds; slot 2 of
            // that world then loads lvl006.
            string before = Slots() + " page " + GameObject.Find("levelSelectorCanvas").GetComponent<UnityEngine.UI.Extensions.HorizontalScrollSnap>().CurrentPage;
            Tap("slot2/playButton");
            string played = Player.ActiveScene + " " + MainMenuController.currentSelectedLevel;
            // Menu is loaded directly rather than through a button, and the menu must still come
            // back on LEVEL_SELECTOR with its canvas active.
            UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
            Player.Run(0.5f);
            return before + ", " + played + ", " + MainMenuController.lastScreen + " " + GameObject.Find("levelSelectorCanvas").activeSelf;
        }

        [Fact]
        public void ALevelSlotLoadsTheGameWithThatLevelAndTheMenuComesBackToTheLevels()
        {
            Assert.Equal("5 6 7 page 0, Game lvl006, LEVEL_SELECTOR True",
                Device.Run<string>((Func<string, string, string>)PlayAndComeBack, server.BaseUrl, dataPath));
        }
    
        static string TapWhilePopupOpen(string url, string data)
        {
            StartGame(url, data, true);
            Tap("playButton");
            Tap("world0/playButton");
            // A bare Popup shown through the PopupManager counts as open; the slot tap after it is
            // expected to leave the scene on Menu.
            var popup = new GameObject("popup", typeof(Popup)).GetComponent<Popup>();
            popup.Show(ApplicationManager.instance.PopupManager);
            Player.Run(0.5f);
            Tap("slot1/playButton");
            return Player.ActiveScene;
        }

        [Fact]
        public void ALevelTapIsIgnoredWhileAPopupIsOpen()
        {
            Assert.Equal("Menu", Device.Run<string>((Func<string, string, string>)TapWhilePopupOpen, server.BaseUrl, dataPath));
        }
    }

    public class LevelPageTests : GameFixture
    {
        public LevelPageTests() : base(ServedDefs()) { }

        /// <summary>The shipped config with four more levels in the first world: eight, on two pages.</summary>
        static string ServedDefs()
        {
            // Range(5, 4) yields 5..8, giving levels more5..more8 with indices 15..18 in world 0.
            string levels = string.Concat(Enumerable.Range(5, 4).Select(i =>
                "{\"levelId\": \"more" + i + "\", \"name\": \"more\", \"coins\": 5, \"world\": 0, \"next\": \"\", \"index\": " + (10 + i) + "},"));
            string path = System.IO.Path.Combine(System.IO.Directory.CreateTempSubdirectory("defs").FullName, "defs.json");
            // The new entries are inserted right after the opening of the "level" array, each
            // ending in a comma so the shipped first entry follows. This needs the file to contain
            // exactly that text, including the single space.
            System.IO.File.WriteAllText(path, System.IO.File.ReadAllText(Host.DefsPath).Replace("\"level\": [", "\"level\": [" + levels));
            return path;
        }

        static int OpenedPage(string url, string data)
        {
            StartGame(url, data, true);
            CheatManager.Test();
            Program.Tap("playButton");
            Player.Run(0.5f);
            Program.Tap("world0/playButton");
            Player.Run(0.5f);
            // Pages count from 0, so the expected 1 is the second page.
            return GameObject.Find("levelSelectorCanvas").GetComponent<UnityEngine.UI.Extensions.HorizontalScrollSnap>().CurrentPage;
        }

        [Fact]
        public void TheLevelSelectorOpensOnThePageOfTheLastFinishedLevel()
        {
            Assert.Equal(1, Device.Run<int>((Func<string, string, int>)OpenedPage, server.BaseUrl, dataPath));
        }
    }
}
