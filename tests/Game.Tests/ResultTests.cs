/*
 * Plays levels to their end and checks what a win, a replay, a loss or leaving does to the popups,
 * the bank, the server and the scene. Each scenario starts the game, taps through the menu to a
 * level slot, draws a line with Program.Draw, and simulates dot contacts through Physics.Contact.
 * Win and Current are shared by the scenarios, and Win depends on a level already being open.
 * Facts also check the server's coins, games, wins and finished levels after each run.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class ResultTests : GameFixture
    {
        /// <summary>
        /// Draws a horizontal line through three points at y = -800.
        /// </summary>
        static void Line()
        {
            Program.Draw(new Vector2(-200, -800), new Vector2(0, -800), new Vector2(200, -800));
        }

        /// <summary>A line, then the dots meet; the result popup is given time to open.</summary>
        internal static void Win()
        {
            Line();
            Physics.Contact(GameObject.Find("dot1"), GameObject.Find("dot2"));
            Player.Run(3f);
        }

        static string Current()
        {
            // Popup names lose "(Clone)", so an instantiated prefab reads as its plain name, and
            // "none" stands for no popup.
            return ApplicationManager.instance.PopupManager.CurrentPopup == null ? "none" : ApplicationManager.instance.PopupManager.CurrentPopup.name.Replace("(Clone)", "");
        }

        /// <summary>
        /// Wins slot 1 of world 0, which the screenshot name shows is lvl001. It returns the popup,
        /// the bank's currency and coin counter, whether lvl002 became current, the dot's eat
        /// animation, the largest particle count, the saved screenshot and the level_finished_1
        /// achievement.
        /// </summary>
        static string FirstWin(string url, string data)
        {
            StartGame(url, data, true);
            Tap("playButton");
            Tap("world0/playButton");
            Tap("slot1/playButton");
            Win();
            var eat = GameObject.Find("dot1").GetComponent<DotEatAnimation>();
            return Current() + " " + Bank.getActualCurrency() + " " + GameObject.Find("coinsValueCounter").GetComponent<UnityEngine.UI.Text>().text
                + ", next " + Bank.levelObjecByName["lvl002"].isCurrent + ", eaten " + eat.anim.IsPlaying("eat") + " particles " + UnityEngine.Object.FindObjectsOfType<ParticleSystem>().Max(p => p.particleCount)
                + ", screenshot " + File.Exists(Path.Combine(data, "Level_lvl001.png")) + ", achievement " + GameCenterPlatform.Achievements["level_finished_1"];
        }

        [Fact]
        public void AFirstWinSavesTheResultAddsTheLevelsCoinsAndShowsTheResultPopup()
        {
            // The expected string shows 110 coins both in the bank and on the counter, 40
            // particles at most and the achievement at 100.
            Assert.Equal("ResultGamePopup 110 110, next True, eaten True particles 40, screenshot True, achievement 100",
                Device.Run<string>((Func<string, string, string>)FirstWin, server.BaseUrl, dataPath));
            Assert.Equal(110, server.Coins);
            Assert.Equal(1, server.Wins);
            // After the first win the server holds exactly one win and the finished list
            // ["lvl001"].
            Assert.Equal(new[] { "lvl001" }, server.FinishedLevels);
        }

        /// <summary>
        /// Wins lvl001, moves on to lvl002, then returns to replay lvl001. Coins stay at 110 and
        /// the free-coins video adds 5, giving 115. It then goes to lvl002 again, logs in elsewhere
        /// and wins, so that win can't be saved.
        /// </summary>
        static string WinAgain(string url, string data, Action loginElsewhere)
        {
            StartGame(url, data, true);
            Tap("playButton");
            Tap("world0/playButton");
            Tap("slot1/playButton");
            Win();
            Tap("nextButton");
            Player.Run(1f);
            string next = MainMenuController.currentSelectedLevel;
            Tap("exitButton");
            Tap("slot1/playButton");
            Win();
            // No level coins come from a replay, and lvl002 stays the current level.
            string replayed = Current() + " " + Bank.getActualCurrency() + " " + Bank.levelObjecByName["lvl002"].isCurrent;
            Tap("freeCoinsButton");
            Player.Run(3f);
            replayed += " video " + Bank.getActualCurrency();
            Tap("nextButton");
            Player.Run(1f);
            loginElsewhere();
            Win();
            // After the refused save, the selected level and the soft-currency count must be
            // unchanged (lvl002 and 115).
            return next + ", " + replayed + ", refused " + MainMenuController.currentSelectedLevel + " " + Bank.getResourceCountByTypeId(ResourceParser.TYPE_SC);
        }

        [Fact]
        public void WinningAFinishedLevelShowsTheReplayPopupWithoutLevelCoinsAndNoCoinsWithoutASavedResult()
        {
            Assert.Equal("lvl002, ReplayLevelPopup 110 True video 115, refused lvl002 115",
                Device.Run<string>((Func<string, string, Action, string>)WinAgain, server.BaseUrl, dataPath, (Action)server.LoginElsewhere));
            Assert.Equal(115, server.Coins);
        }

        /// <summary>
        /// Opens slot 2, drops dot2 out at the bottom, and only afterwards lets the dots meet. The
        /// expected LoseGamePopup shows that the later meeting doesn't turn the loss into a win.
        /// </summary>
        static string Lose(string url, string data)
        {
            StartGame(url, data, true);
            CheatManager.Test();
            Tap("playButton");
            Tap("world0/playButton");
            Tap("slot2/playButton");
            string hintAtStart = GameObject.Find("tutorialPen") == null ? "no hint" : "hint";
            Line();
            // Cleared here so that only the sounds of losing are recorded.
            Audio.Played.Clear();
            Physics.Contact(GameObject.Find("dot2"), GameObject.Find("outsideBottom"));
            Physics.Contact(GameObject.Find("dot1"), GameObject.Find("dot2"));
            Player.Run(2f);
            // Only sound keys starting with "game" are kept; the expected single key is
            // game_dot_fall_out, played once.
            string lost = Current() + " ads " + StandInAds.Shown.Count + " " + string.Join(" ", Audio.Played.Select(p => p.Key).Where(k => k.StartsWith("game")))
                + " particles " + UnityEngine.Object.FindObjectsOfType<ParticleSystem>().Max(p => p.particleCount);
            Tap("hintButton");
            Player.Run(1f);
            // The lose popup's hint must bring up the tutorial pen and a hint curve with points in
            // it.
            string hinted = (GameObject.Find("tutorialPen") != null) + " " + (GameObject.Find("hintCurve").GetComponent<DigitalRuby.FastLineRenderer.FastLineRenderer>().Points.Count > 0);
            Line();
            // Drawing a line removes the pen, and after the replay the expected False shows the
            // hint isn't shown again.
            hinted += " " + (GameObject.Find("tutorialPen") != null);
            Tap("replayButton");
            Player.Run(1f);
            return hintAtStart + ", " + lost + ", " + hinted + ", again " + (GameObject.Find("tutorialPen") != null) + " " + Player.ActiveScene;
        }

        [Fact]
        public void ADotOutOfTheScreenLosesOnceAndTheLosePopupsHintOpensTheLevelWithItsHintOnce()
        {
            Assert.Equal("no hint, LoseGamePopup ads 1 game_dot_fall_out particles 40, True True False, again False Game",
                Device.Run<string>((Func<string, string, string>)Lose, server.BaseUrl, dataPath));
            // Two games are stored on the server, and neither counts as a win.
            Assert.Equal(2, server.Games);
            Assert.Equal(0, server.Wins);
        }

        /// <summary>
        /// In the lvl001 tutorial it checks the pen and the missing hint button, then drags a
        /// pointer across y = -300 over three frames and pauses during the drag. It then opens and
        /// dismisses the quit popup and leaves through replay and exit.
        /// </summary>
        static string Leave(string url, string data)
        {
            StartGame(url, data, true);
            Tap("playButton");
            Tap("world0/playButton");
            Tap("slot1/playButton");
            string tutorial = (GameObject.Find("tutorialPen") != null) + " " + (GameObject.Find("hintButton") != null);
            Line();
            tutorial += " " + (GameObject.Find("tutorialPen") != null);
            Camera camera = GameObject.Find("GameplayCamera").GetComponent<Camera>();
            Input.SetPointer(camera.WorldToScreenPoint(new Vector2(-200, -300)), true);
            Player.Step();
            Input.SetPointer(camera.WorldToScreenPoint(new Vector2(0, -300)), true);
            Player.Step();
            Input.SetPointer(camera.WorldToScreenPoint(new Vector2(100, -300)), true);
            Player.Step();
            Player.Pause(true);
            Player.Step();
            string paused = Time.timeScale + " lines " + UnityEngine.Object.FindObjectsOfType<FastLineRendererController>().Count(l => l.fastLineRenderer.Points.Count > 0);
            Player.Pause(false);
            Input.SetPointer(camera.WorldToScreenPoint(new Vector2(100, -300)), false);
            Player.Run(0.5f);
            paused += " " + Time.timeScale;
            Input.PressKey(KeyCode.Escape);
            Player.Run(0.5f);
            // The quit popup holds timeScale at 0, and "no" sets it back to 1.
            string quit = Current() + " " + Time.timeScale;
            Tap("noButton");
            quit += " " + Time.timeScale;
            Tap("replayButton");
            Player.Run(1f);
            string replay = Player.ActiveScene + " " + MainMenuController.currentSelectedLevel;
            Tap("exitButton");
            return tutorial + ", " + paused + ", " + quit + ", " + replay + ", " + Player.ActiveScene;
        }

        [Fact]
        public void ATutorialShowsItsHintPauseDropsTheLineBeingDrawnAndReplayAndExitLeaveWithALoss()
        {
            Assert.Equal("True False False, 0 lines 1 1, QuitGameplayPopup 0 1, Game lvl001, Menu",
                Device.Run<string>((Func<string, string, string>)Leave, server.BaseUrl, dataPath));
            // Two games are counted on the server after the replay and the exit.
            Assert.Equal(2, server.Games);
        }

        /// <summary>
        /// Clears the finished flags of lvl004, lvl005 and lvl007 before winning them, so each win
        /// counts as a first win and not a replay. After the world's last win, "next" leads to the
        /// world-completed popup, and closing it opens the world selector with world index 1.
        /// </summary>
        static string Worlds(string url, string data)
        {
            StartGame(url, data, true);
            CheatManager.Test();
            Tap("playButton");
            Tap("world0/playButton");
            Tap("slot4/playButton");
            Bank.levelObjecByName["lvl004"].finished = false;
            Bank.levelObjecByName["lvl005"].finished = false;
            Win();
            Tap("nextButton");
            string completed = Current();
            Tap("closeButton");
            Player.Run(1f);
            completed += " " + Player.ActiveScene + " " + MainMenuController.lastScreen + " " + MainMenuController.currentWorldIndex;
            Tap("world1/playButton");
            Tap("slot3/playButton");
            Bank.levelObjecByName["lvl007"].finished = false;
            Win();
            // For the last win in world 1 the menu button must be active and no next button
            // present, and the world_finished_1 achievement must exist.
            return completed + ", last " + GameObject.Find("menuButton").activeSelf + (GameObject.Find("nextButton") == null) + " " + GameCenterPlatform.Achievements.ContainsKey("world_finished_1");
        }

        [Fact]
        public void TheWorldsLastLevelLeadsToTheWorldCompletedPopupAndTheWorldSelector()
        {
            Assert.Equal("WorldCompletedPopup Menu WORLD_SELECTOR 1, last TrueTrue True",
                Device.Run<string>((Func<string, string, string>)Worlds, server.BaseUrl, dataPath));
        }
    }
}
