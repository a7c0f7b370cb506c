/*
 * Covers the game's startup on fresh, repeated, offline and failed-login runs. Each Start sets the
 * device id, starts online or offline against the fixture's server, and requires that no
 * exceptions were recorded. It then reports coins, pen, level count and the first level's state,
 * which the tests check alongside server state. SavedConfigTests serves a config with an extra
 * level, so an offline start can show it used the copy saved by an earlier online start.
 */
using System;
using System.IO;
using Example;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class StartupTests : GameFixture
    {
        /// <summary>Starts the game; says its coins, pen, level count and first level's state.</summary>
        static string Start(string url, string data, bool online, string deviceId)
        {
            Player.DeviceId = deviceId;
            StartGame(url, data, online);
            Assert.Empty(Player.Exceptions);
            return Bank.getActualCurrency() + " " + DataBank.userModel.ActivePen + " " + Bank.levelObjectList.Count
                + " " + (Bank.GetLevelObjectByIndex(0).isCurrent ? "current" : "-");
        }

        string Start(bool online = true, string deviceId = "device-1")
        {
            return Device.Run<string>((Func<string, string, bool, string, string>)Start, server.BaseUrl, dataPath, online, deviceId);
        }

        [Fact]
        public void FreshStartReachesTheMenuWithTheServersProfile()
        {
            // A fresh online start gives 100 coins, pen01 and 7 levels with the first current. The
            // server creates a matching player.
            Assert.Equal("100 pen01 7 current", Start());
            Assert.True(server.HasPlayer);
            Assert.Equal(100, server.Coins);
            Assert.Equal("pen01", server.ActivePen);
        }

        [Fact]
        public void SecondStartKeepsTheFirstRunCoins()
        {
            // A second start on the same data path still shows 100, so the first-run coins are
            // neither lost nor granted twice.
            Start();
            Assert.Equal("100 pen01 7 current", Start());
        }

        [Fact]
        public void OfflineFirstStartUsesTheShippedConfigAndGrantsTheFirstRunCoins()
        {
            Assert.Equal("100 pen01 7 current", Start(online: false));
            Assert.False(server.HasPlayer);
        }

        [Fact]
        public void LoginAnsweredWithAnExceptionFallsBackToTheLocalProfile()
        {
            // An empty device id makes login fail. Start's empty-exceptions check shows the
            // failure is handled and the local profile is used.
            Assert.Equal("100 pen01 7 current", Start(deviceId: ""));
            Assert.False(server.HasPlayer);
        }
    }

    public class SavedConfigTests : GameFixture
    {
        public SavedConfigTests() : base(ServedDefs()) { }

        /// <summary>The shipped config with one more level, so that the saved copy can be told from it.</summary>
        static string ServedDefs()
        {
            // Adds the extra level at the head of the level array by matching the exact text
            // "level": [. If that text is missing, nothing changes and the check reports False.
            string text = File.ReadAllText(Host.DefsPath).Replace("\"level\": [",
                "\"level\": [{\"levelId\": \"extra\", \"name\": \"extra\", \"coins\": 5, \"world\": 1, \"next\": \"\", \"index\": 99},");
            // Each fixture writes to its own temporary directory.
            string path = Path.Combine(Directory.CreateTempSubdirectory("defs").FullName, "defs.json");
            File.WriteAllText(path, text);
            return path;
        }

        static string Start(string url, string data, bool online)
        {
            StartGame(url, data, online);
            return Bank.getActualCurrency() + " " + DataBank.userModel.ActivePen + " " + Bank.levelObjecByName.ContainsKey("extra");
        }

        [Fact]
        public void OfflineStartUsesTheSavedConfigAndTheCachedProfile()
        {
            var start = (Func<string, string, bool, string>)Start;
            // The first run is online and saves the served config. The offline second run still
            // finds "extra", so it reads the saved copy, with coins and pen taken from the cached
            // profile.
            Assert.Equal("100 pen01 True", Device.Run<string>(start, server.BaseUrl, dataPath, true));
            Assert.Equal("100 pen01 True", Device.Run<string>(start, server.BaseUrl, dataPath, false));
        }
    }
}
