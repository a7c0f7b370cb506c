/*
 * Checks offline play: a level won without the server is kept in the obscured prefs queue and the
 * offline currency, and sent on the next online start. Every Run is a fresh Device on the same
 * data folder and server. So the runs within one Fact are restarts of one device, and the server's
 * Coins, Wins and FinishedLevels are checked between them.
 */
using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Example;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class OfflineTests : GameFixture
    {
        static string Queue()
        {
            // Any non-empty value under offDataPrefs counts as queued progress.
            return ObscuredPrefs.GetString("offDataPrefs", "").Length > 0 ? "queued" : "empty";
        }

        static void WinFirstLevel()
        {
            Tap("playButton");
            Tap("world0/playButton");
            Tap("slot1/playButton");
            Program.Draw(new Vector2(-200, -800), new Vector2(200, -800));
            // The two dots are put in contact directly, and three seconds of play let the result
            // be handled.
            Physics.Contact(GameObject.Find("dot1"), GameObject.Find("dot2"));
            Player.Run(3f);
        }

        /// <summary>A start; online, the start-up's calls are given time to be answered.</summary>
        static string Start(string url, string data, bool online, bool win)
        {
            StartGame(url, data, online);
            Player.Run(2f);
            if (win) WinFirstLevel();
            // the finished level comes back with the profile (online) or this run's win
            return Bank.getActualCurrency() + " " + ApplicationManager.instance.OfflineManager.GetOfflineCurrency() + " "
                + (online || win ? Bank.levelObjecByName["lvl001"].finished + " " : "") + Queue();
        }

        string Run(bool online, bool win = false)
        {
            return Device.Run<string>((Func<string, string, bool, bool, string>)Start, server.BaseUrl, dataPath, online, win);
        }

        [Fact]
        public void ALevelWonOfflineIsKeptAcrossRestartsAndSentOnTheNextOnlineStart()
        {
            // Trace: online, the profile gives 100 coins. Offline, the win raises the local coins
            // to 110 with 10 held as offline currency, while the server stays at 100. The next
            // online start sends it, so the server reaches 110 with one win on lvl001 and the
            // queue is emptied.
            Assert.Equal("100 0 False empty", Run(true));
            Assert.Equal("110 10 True queued", Run(false, true));
            Assert.Equal("110 10 queued", Run(false));
            Assert.Equal("110 10 queued", Run(false));
            Assert.Equal(100, server.Coins);
            Assert.Equal("110 0 True empty", Run(true));
            Assert.Equal(110, server.Coins);
            Assert.Equal(1, server.Wins);
            Assert.Equal(new[] { "lvl001" }, server.FinishedLevels);
            // the profile cached at the last login is still there for an offline start
            Assert.Equal("100 0 empty", Run(false));
        }

        static string FailedResend(string url, string data, Action loginElsewhere)
        {
            StartGame(url, data, true);
            Player.Run(2f);
            // Going offline only around the win puts it in the queue even though the run began
            // online.
            Player.Online = false;
            WinFirstLevel();
            Player.Online = true;
            // The fixture server's LoginElsewhere comes in as a delegate. After it, the resend is
            // expected to fail and leave the 10 offline coins queued.
            loginElsewhere();
            ApplicationManager.instance.OfflineManager.SendOfflineProgress();
            Player.Run(1f);
            return Bank.getActualCurrency() + " " + ApplicationManager.instance.OfflineManager.GetOfflineCurrency() + " " + Queue();
        }

        [Fact]
        public void AFailedResendKeepsTheQueueForTheNextStart()
        {
            Assert.Equal("110 10 queued", Device.Run<string>((Func<string, string, Action, string>)FailedResend, server.BaseUrl, dataPath, (Action)server.LoginElsewhere));
            Assert.Equal(100, server.Coins);
            Assert.Equal("110 0 True empty", Run(true));
            Assert.Equal(110, server.Coins);
        }

        static string WonWhileSending(string url, string data)
        {
            StartGame(url, data, true);
            Player.Run(2f);
            Player.Online = false;
            WinFirstLevel();
            Player.Online = true;
            // the progress waits behind another call, and a second level's result could not be saved
            ApplicationManager.instance.CommunicationManager.AddToQueue(new CallChangeName("Bob"));
            ApplicationManager.instance.OfflineManager.SendOfflineProgress();
            // A second win, lvl002 worth 10, is added while the send is pending. It is expected to
            // stay queued: local 120, offline 10, server 110. The next online start then brings
            // the server to 120.
            var won = new OfflineModel { levelName = "lvl002", currency = 10, result = GameManager.RESULT_WON };
            ApplicationManager.instance.OfflineManager.AddLevel(won);
            Player.Run(1f);
            return Bank.getActualCurrency() + " " + ApplicationManager.instance.OfflineManager.GetOfflineCurrency() + " " + Queue();
        }

        [Fact]
        public void AGameWonWhileTheProgressIsSentStaysForTheNextSend()
        {
            Assert.Equal("120 10 queued", Device.Run<string>((Func<string, string, string>)WonWhileSending, server.BaseUrl, dataPath));
            Assert.Equal(110, server.Coins);
            Assert.Equal("120 0 True empty", Run(true));
            Assert.Equal(120, server.Coins);
            Assert.Equal(new[] { "lvl001", "lvl002" }, server.FinishedLevels.OrderBy(l => l));
        }
    }
}
