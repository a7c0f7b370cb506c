using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// A server stand-in and a device's data folder for one test; each start of the game is a new
    /// Device run through the example's own start-up.
    /// </summary>
    public abstract class GameFixture : IDisposable
    {
        protected readonly GameServer.Server server;
        protected readonly string dataPath = Directory.CreateTempSubdirectory("game-tests").FullName;

        protected GameFixture() : this(Host.DefsPath) { }

        protected GameFixture(string defsPath)
        {
            server = new GameServer.Server(defsPath);
            server.Start();
        }

        /// <summary>In a Device run: starts the game and runs it until the menu is loaded.</summary>
        protected static void StartGame(string serverUrl, string dataPath, bool online)
        {
            Host.Start(serverUrl, dataPath, online);
            Assert.True(Player.RunUntil(() => Player.ActiveScene == "Menu", 30f), "the game did not reach the menu");
            Player.Run(0.5f);
        }

        /// <summary>A tap as the example's command does it, then half a second of play.</summary>
        protected static void Tap(string name, string option = "")
        {
            Program.Tap(name, option);
            Player.Run(0.5f);
        }

        /// <summary>The open popups' names, in the manager's order.</summary>
        protected static string Popups()
        {
            return string.Join(" ", ApplicationManager.instance.PopupManager.GetAllOpenedPopups().Select(p => p.name.Replace("(Clone)", "")));
        }

        protected static DataBank Bank
        {
            get { return ApplicationManager.instance.DataBank; }
        }

        public virtual void Dispose()
        {
            server.Dispose();
            Directory.Delete(dataPath, true);
        }
    }
}
