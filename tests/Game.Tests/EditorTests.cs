/*
 * Checks the level editor, the test tools scene and device support. Each check runs as a static
 * method in a fresh Device, so statics from earlier runs are gone. Bodies that need the game start
 * it against the fixture's server URL and data folder. They drive it through Player, Input and
 * Tap, and fold everything they observe into one string. Each Fact compares that string with one
 * expected value, so a single failure message shows every checked result together.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class EditorTests : GameFixture
    {
        /// <summary>
        /// Rounds to two decimals and prints with the invariant culture, so angles and scales
        /// compare the same under any machine locale; for example 0.5f prints as "0.5" and
        /// 1.004999f as "1".
        /// </summary>
        static string Round(float f)
        {
            return Math.Round(f, 2).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Everything a level definition holds, angles taken round the circle.</summary>
        static string Describe(LevelDefinition d)
        {
            // The rotation is folded into 0..360 with ((r % 360) + 360) % 360, so -90 and 270
            // describe the same obstacle: -90 % 360 is -90, plus 360 is 270, and 270 % 360 stays
            // 270. Only angles and scales go through Round; positions and sizes must match
            // exactly.
            return d.levelName + "|" + d.levelId + "|" + d.levelTheme + "|" + d.wallType + "|" + string.Join(" ", d.dotsPosition.Select(p => p.x + "," + p.y))
                + "|" + string.Join(" ", d.obstacles.Select(o => o.obstacleName + ":" + o.obstacleType + ":" + o.isFrontOfDots + ":" + o.posX + "," + o.posY + ":" + o.width + "x" + o.height
                    + ":" + Round((o.rotZ % 360 + 360) % 360) + ":" + Round(o.scaleX) + "," + Round(o.scaleY) + "," + Round(o.scaleZ)))
                + "|" + d.isTutorial + "|" + d.radius + "|" + d.elementCount + "|" + string.Join(" ", d.paths.Select(p => p.bezier + ":" + string.Join(";", p.path.Select(v => v.x + "," + v.y))));
        }

        /// <summary>
        /// Each shipped level goes through the editor and back. A level is reported when its
        /// original and written forms describe differently, or when reloading the written form
        /// changes it. The same editor then draws the tutorial hint, saves a thumbnail and is
        /// cleaned.
        /// </summary>
        static string RoundTrip(string url, string data)
        {
            StartGame(url, data, true);
            Player.LoadSceneNow(Host.LevelEditorScene);
            var editor = GameObject.Find("LevelEditor").GetComponent<LevelEditorManager>();
            string differences = "";
            // Names are built as "lvl00" + i, which matches the shipped names only while i has one
            // digit.
            for (int i = 1; i <= 7; i++)
            {
                string original = Resources.Load<TextAsset>("Levels/lvl00" + i).text;
                editor.LoadLevel(original);
                // One Step lets a frame pass between loading the level and reading the string the
                // editor wrote.
                Player.Step();
                string written = editor.levelString;
                editor.Reload();
                Player.Step();
                string reloaded = Describe(LevelEditorManager.ParseLevelJson(editor.levelString));
                // The comparison goes through ParseLevelJson and Describe, not the raw text, so
                // the written JSON may order or format fields differently as long as the parsed
                // values agree.
                if (Describe(LevelEditorManager.ParseLevelJson(original)) != Describe(LevelEditorManager.ParseLevelJson(written)) || reloaded != Describe(LevelEditorManager.ParseLevelJson(written)))
                    differences += "lvl00" + i + ": " + Describe(LevelEditorManager.ParseLevelJson(original)) + " became " + Describe(LevelEditorManager.ParseLevelJson(written)) + "\n";
            }
            editor.GetComponent<LevelEditorTutorialManager>().DrawLine();
            Player.Step();
            // Records whether a tutorialPen object exists and whether the hint curve got any
            // points after DrawLine; the test expects both to be True.
            string hint = (GameObject.Find("tutorialPen") != null) + " " + (GameObject.Find("hintCurve").GetComponent<DigitalRuby.FastLineRenderer.FastLineRenderer>().Points.Count > 0);
            editor.GetComponent<LevelEditorScreenshotManager>().saveScreenToDisk("new");
            byte[] png = File.ReadAllBytes(Path.Combine(data, "Level_new.png"));
            // A PNG file starts with an 8-byte signature followed by the IHDR chunk's length and
            // type, so bytes 16..19 hold the width and 20..23 the height, big-endian; the test
            // expects 216 and 160.
            int width = (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19], height = (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23];
            editor.CleanLevel();
            Player.Step();
            // LoadPNG reads the same file back and must report the header's width. "cleaned" gives
            // the children left in the editor's container and the tutorial manager's path count,
            // both expected to be 0 after CleanLevel.
            return differences + "hint " + hint + ", thumbnail " + width + "x" + height + " " + (editor.GetComponent<LevelEditorScreenshotManager>().LoadPNG("new").width)
                + ", cleaned " + editor.container.childCount + " " + editor.tutorialManger.paths.Length;
        }

        [Fact]
        public void EveryShippedLevelWrittenByTheEditorReadsBackTheSameAndTheThumbnailIs216By160()
        {
            // The delegate cast picks which static method Device.Run finds again in the new load
            // context. The server URL and data folder cross into it as plain strings.
            Assert.Equal("hint True True, thumbnail 216x160 216, cleaned 0 0", Device.Run<string>((Func<string, string, string>)RoundTrip, server.BaseUrl, dataPath));
        }

        static string Tools(string url, string data)
        {
            StartGame(url, data, true);
            // An achievement is marked first so the reset has something to clear; the platform's
            // achievement count is expected to be 0 afterwards.
            ApplicationManager.instance.AchivmentManager.UpdateAchivmentStatus(AchivmentManager.LEVEL_FINISHED, true, 1);
            Tap("resetAchievements");
            string reset = GameCenterPlatform.Achievements.Count.ToString();
            Tap("playButton");
            Tap("world0/playButton");
            Tap("slot1/playButton");
            Program.Draw(new Vector2(-200, -800), new Vector2(200, -800));
            // R is pressed after a line is drawn, and two frames run. The count that follows
            // expects no line controller with colliders to be left.
            Input.PressKey(KeyCode.R);
            Player.Step(2);
            int lines = UnityEngine.Object.FindObjectsOfType<FastLineRendererController>().Count(l => l.GetComponents<Collider2D>().Length > 0);
            Player.LoadSceneNow(Host.TestToolsScene);
            Player.Step();
            var testLine = GameObject.Find("testLine").GetComponent<DigitalRuby.FastLineRenderer.FastLineRenderer>();
            // The point count before Z is kept so the difference shows what Z adds: 8 points
            // before and 1 more are expected.
            int before = testLine.Points.Count;
            Input.PressKey(KeyCode.Z);
            Player.Step();
            // The block count and the number of distinct local y values give the pyramid's shape,
            // expected to be 15 blocks in 5 rows.
            var blocks = Enumerable.Range(0, GameObject.Find("pyramid").transform.childCount).Select(i => GameObject.Find("pyramid").transform.GetChild(i)).ToList();
            string platform = string.Join(" ", new[] { "editor", "iOS", "android" }.Where(n => GameObject.Find(n) != null));
            Tap("twitterButton");
            Tap("goToGameSceneButton");
            Player.Run(1f);
            // Single() throws unless the share tap recorded exactly one share.
            return "reset " + reset + ", lines " + lines + ", test line " + before + "+" + (testLine.Points.Count - before) + ", pyramid " + blocks.Count + " rows "
                + blocks.Select(b => b.localPosition.y).Distinct().Count() + ", " + platform + ", " + Gamemaster.Share.NativeShare.Shared.Single().app + ", " + Player.ActiveScene + " " + MainMenuController.currentSelectedLevel;
        }

        [Fact]
        public void TheTestToolsDoWhatTheySay()
        {
            Assert.Equal("reset 0, lines 0, test line 8+1, pyramid 15 rows 5, android, twitter, Game lvl001",
                Device.Run<string>((Func<string, string, string>)Tools, server.BaseUrl, dataPath));
        }

        static string Devices()
        {
            var gameObject = new GameObject("device");
            var info = gameObject.AddComponent<DeviceSupportInfo>();
            info.orientation = DeviceSupportInfo.PORTRAIT;
            info.AddResolution(720, 1280, "sd", 1024, 512);
            info.AddResolution(1080, 1920, "hd", 2048, 1024);
            info.AddResolution(1440, 2560, "xhd", 16384, 1024);
            // Layouts are keyed by aspect ratio, 4/3 ≈ 1.333 and 16/9 ≈ 1.778.
            info.AddLayout(4f / 3f, "tablet");
            info.AddLayout(16f / 9f, "phone");
            info.Check();
            string picked = DeviceSupportInfo.GraphicPrefix + " " + DeviceSupportInfo.LayoutPrefix;
            DeviceSupportInfo.GraphicPrefix = "HD-High";
            return picked + " " + DeviceSupportInfo.GraphicPrefix;
        }

        [Fact]
        public void DeviceSupportPicksTheTierForTheShortSideAndTheNearestLayout()
        {
            Assert.Equal("sd phone hdhigh", Device.Run<string>((Func<string>)Devices));
        }
    }
}
