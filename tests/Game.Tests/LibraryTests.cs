/*
 * Checks the logging library, the Set type, the Angle2 and reparent helpers, and a line drawer
 * used outside a game scene. Log tests point Player.PersistentDataPath at this instance's
 * temporary folder and write through TaggedGameLog and Debug. They call GameLog.Synchronize and
 * hand back a path or text, which the Fact inspects after the Device run is unloaded.
 */
using System;
using System.IO;
using System.Linq;
using Garravel;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LibraryTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so every test gets its own empty folder,
        /// removed again in Dispose.
        /// </summary>
        readonly string dataPath = Directory.CreateTempSubdirectory("game-log").FullName;

        public void Dispose()
        {
            Directory.Delete(dataPath, true);
        }

        static string[] WriteLog(string data)
        {
            // The expected log path lies under this folder, so it is set before anything is logged
            // in the run.
            UnityEngine.StandIn.Player.PersistentDataPath = data;
            var log = new TaggedGameLog("test");
            log.Log("hello {0}", "log");
            Debug.LogWarning("careful");
            Debug.Log("chatter");
            // Synchronize runs before returning so the lines are on disk when the Fact reads the
            // file from outside the unloaded run.
            GameLog.Synchronize();
            return new[] { GameLogConstants.SharedLogPath };
        }

        [Fact]
        public void TheGameLogWritesTaggedJsonLinesWithUnityWarningsAndKeepsTheLatestThirtyOldLogs()
        {
            // The folder the log is expected in is created ahead of the run so that old logs can
            // be planted in it.
            string folder = Path.Combine(dataPath, "sdcard", "Android", "data", "com.example.linegame", "files");
            Directory.CreateDirectory(folder);
            // Plants 33 old logs, numbered 00..32, each one minute newer than the one before, so a
            // higher number means a newer file.
            for (int i = 0; i < 33; i++)
            {
                string old = Path.Combine(folder, "game_log_2020.01.01_00.00." + i.ToString("00") + ".txt");
                File.WriteAllText(old, "old " + i);
                File.SetLastWriteTimeUtc(old, new DateTime(2020, 1, 1).AddMinutes(i));
            }
            // This stands for the previous run's log. It is expected to be moved into a backup,
            // which the "last run" check below finds.
            File.WriteAllText(Path.Combine(folder, "game_log.txt"), "{\"msg\":\"last run\"}\n");

            string path = Device.Run<string[]>((Func<string, string[]>)WriteLog, dataPath)[0];

            Assert.Equal(Path.Combine(folder, "game_log.txt"), path);
            string[] lines = File.ReadAllLines(path);
            // Each line is JSON with a tags array: the tagged log's line carries "test" and
            // Debug.LogWarning arrives tagged "unity". Debug.Log is expected not to be written.
            Assert.Contains(lines, l => l.Contains("\"tags\":[\"test\"]") && l.Contains("\"msg\":\"hello log\""));
            Assert.Contains(lines, l => l.Contains("\"tags\":[\"unity\"]") && l.Contains("\"msg\":\"careful\""));
            Assert.DoesNotContain(lines, l => l.Contains("chatter"));
            string[] backups = Directory.GetFiles(folder, "game_log_*.txt");
            // Worked count: 33 planted plus 1 rotated log make 34. Keeping the newest 30 drops
            // 00..03, leaving 04..32 (29 files) plus the rotated one.
            Assert.Equal(30, backups.Length);
            Assert.Contains(backups, b => File.ReadAllText(b).Contains("last run"));
            Assert.DoesNotContain(backups, b => b.EndsWith("00.00.03.txt"));
            Assert.Contains(backups, b => b.EndsWith("00.00.04.txt"));
        }

        /// <summary>
        /// Logs one message at every LogPriority and returns three lists: the priorities found in
        /// the file, those IsLogPriorityEnabled accepts, and those IsLogPriorityDisabled does not
        /// reject.
        /// </summary>
        static string[] EnabledPriorities(string data)
        {
            UnityEngine.StandIn.Player.PersistentDataPath = data;
            var log = new TaggedGameLog("test");
            var all = Enum.GetValues<LogPriority>();
            foreach (LogPriority p in all) log.Log(p, "priority " + p);
            GameLog.Synchronize();
            string written = File.ReadAllText(GameLogConstants.SharedLogPath);
            return new[]
            {
                string.Join(" ", all.Where(p => written.Contains("priority " + p))),
                string.Join(" ", all.Where(GameLogConstants.IsLogPriorityEnabled)),
                string.Join(" ", all.Where(p => !GameLogConstants.IsLogPriorityDisabled(p))),
            };
        }

        [Fact]
        public void ThePriorityChecksNameThePrioritiesTheLogWrites()
        {
            string[] seen = Device.Run<string[]>((Func<string, string[]>)EnabledPriorities, dataPath);
            // Distinct leaves one element only when all three lists are equal, so the file and
            // both checks must name the same five priorities.
            Assert.Equal(new[] { "Assert Exception Error Warning Info" }, seen.Distinct());
        }

        static string LogAndQuit(string data)
        {
            UnityEngine.StandIn.Player.PersistentDataPath = data;
            new TaggedGameLog("test").Log("last words");
            Application.Quit();
            // FileShare.None opens only when no other handle has the file open, so this succeeds
            // only if Quit closed the log. Reading it shows the pending line was written first.
            using (var file = new FileStream(GameLogConstants.SharedLogPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                return new StreamReader(file).ReadToEnd();
        }

        [Fact]
        public void QuittingWritesWhatIsLeftAndClosesTheLog()
        {
            Assert.Contains("last words", Device.Run<string>((Func<string, string>)LogAndQuit, dataPath));
        }

        [Fact]
        public void AnglesFromUpTurnClockwiseASetIsSharedAndAPopupLeavesItsParentKeepingItsLocalPlace()
        {
            // Up, right, down and left round to 0, -90, -180 and -270, so angles are measured from
            // up and become more negative going clockwise.
            Assert.Equal(new[] { 0f, -90f, -180f, -270f }, new[] { Vector3.up, Vector3.right, Vector3.down, Vector3.left }.Select(v => Mathf.Round(v.Angle2())));
            var looped = new Set<string, float>("music", 0.5f);
            var held = looped;
            // Writing through held shows on looped, so both variables refer to the same Set.
            held.o2 = 0.8f;
            Assert.Equal(0.8f, looped.o2);
            Assert.Equal("ok", Device.Run<string>((Func<string>)Reparent));
        }

        static string DrawWithADrawer()
        {
            // The drawer gets its line renderer, polygon collider and body as components on its
            // own object, plus a separate helper line, before Init.
            var line = new GameObject("drawLine", typeof(UILineRendererExtension), typeof(PolygonCollider2D), typeof(Rigidbody2D), typeof(DrawSimpleLine)).GetComponent<DrawSimpleLine>();
            line.helperLine = new GameObject("helperLine", typeof(UnityEngine.UI.Extensions.UILineRenderer)).GetComponent<UnityEngine.UI.Extensions.UILineRenderer>();
            line.Init(new DrawLinePropertisFactory().GetFirstPropertis(), null);
            line.StartDraw();
            // Feeds four pointer positions with one frame each; five points are expected back from
            // these four positions.
            foreach (float x in new[] { 100f, 110f, 130f, 160f })
            {
                Input.SetPointer(new Vector2(x, 500), true);
                UnityEngine.StandIn.Player.Step();
            }
            bool finished = line.FinishLine();
            // A finished line is expected to have a first outline path of 10 points and a
            // non-kinematic body, so it falls.
            return finished + " " + line.GetVectorPoint().Length + " points, outline " + line.GetComponent<PolygonCollider2D>().GetPath(0).Length + ", "
                + (line.GetComponent<Rigidbody2D>().isKinematic ? "kinematic" : "falling");
        }

        [Fact]
        public void ALineDrawerHeldByASceneDrawsThePointerAndGetsItsOutline()
        {
            Assert.Equal("True 5 points, outline 10, falling", Device.Run<string>((Func<string>)DrawWithADrawer));
        }

        static string Reparent()
        {
            var parent = new GameObject("parent");
            parent.transform.localPosition = new Vector3(100, 0, 0);
            var child = new GameObject("child");
            child.transform.SetParent(parent.transform, false);
            child.transform.localPosition = new Vector3(5, 6, 0);
            // In Unity, SetParent(null) keeps the world position, which would make the local
            // position (105,6,0). This helper must keep (5,6,0) instead.
            child.transform.SetParentWithoutLoosingLocalTransforms(null);
            return child.transform.parent == null && child.transform.localPosition == new Vector3(5, 6, 0) ? "ok" : "moved to " + child.transform.localPosition;
        }
    }
}
