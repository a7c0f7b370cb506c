/*
 * Checks gameplay in a loaded level. It covers how a level file becomes obstacles, dots and walls,
 * how strokes become lines with colliders and bodies, and how physics settings and obstacles
 * behave. Bodies open a level through OpenLevel, then draw with Program.Draw or step Input's
 * pointer, and read colliders, bodies and transforms. PhysicsConfig is loaded from Resources and
 * changed mid-run to check that new values reach lines and effectors already in the scene.
 */
using System;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class PlayTests : GameFixture
    {
        /// <summary>In a Device run: the game started, every level open, and the level in that world and slot loaded.</summary>
        protected static void OpenLevel(string url, string data, int world, int slot)
        {
            StartGame(url, data, true);
            CheatManager.Test();
            Tap("playButton");
            Tap("world" + world + "/playButton");
            Tap("slot" + slot + "/playButton");
            Player.Run(0.5f);
        }

        /// <summary>
        /// Describes a spawned obstacle found by its clone name: anchored position, size, then each
        /// 2D collider as "boxWxH" or "circleR@xoffset". Any collider that is not a box is cast to
        /// CircleCollider2D, so another collider type would throw here.
        /// </summary>
        static string Obstacle(string name)
        {
            GameObject o = GameObject.Find(name + "(Clone)");
            var rect = (RectTransform)o.transform;
            return name + " " + rect.anchoredPosition.x + "," + rect.anchoredPosition.y + " " + rect.sizeDelta.x + "x" + rect.sizeDelta.y + ":" + string.Join(" ", o.GetComponents<Collider2D>().Select(c =>
                c is BoxCollider2D ? "box" + ((BoxCollider2D)c).size.x + "x" + ((BoxCollider2D)c).size.y : "circle" + ((CircleCollider2D)c).radius + "@" + c.offset.x));
        }

        static string Built(string url, string data)
        {
            OpenLevel(url, data, 1, 2);
            var dots = UnityEngine.Object.FindObjectsOfType<DotController>().Select(d => ((RectTransform)d.transform).anchoredPosition);
            // The block must also carry FreezePosition and all four walls must exist. Worked
            // number: the block's 300x40 rect has a 260x40 box and circles of radius 20 at ±130,
            // and 260/2 is 130, so the circles sit on the box's ends.
            return string.Join(", ", new[] { "block", "mover", "fader" }.Select(Obstacle)) + ", " + (GameObject.Find("block(Clone)").GetComponent<FreezePosition>() != null)
                + ", dots " + string.Join(" ", dots.Select(d => d.x + "," + d.y)) + ", walls " + new[] { "wallTop", "wallBottom", "wallLeft", "wallRight" }.Count(w => GameObject.Find(w) != null)
                + ", hint button " + GameObject.Find("hintButton").activeSelf;
        }

        [Fact]
        public void ALevelIsBuiltFromItsFileWithItsThemesObstaclesSizedByTheirDefinitions()
        {
            Assert.Equal("block -100,200 300x40:box260x40 circle20@-130 circle20@130, mover 0,-450 200x40:box200x40 box190x42, fader 150,-50 240x40:box240x40, True,"
                + " dots -300,550 300,-350, walls 4, hint button True", Device.Run<string>((Func<string, string, string>)Built, server.BaseUrl, dataPath));
        }

        static string Drawn(string url, string data)
        {
            OpenLevel(url, data, 0, 3);
            // Reports each dot and the mover as "still" while kinematic and "running" otherwise.
            Func<string> state = () => string.Join(" ", UnityEngine.Object.FindObjectsOfType<DotController>().Select(d => d.GetComponent<Rigidbody2D>().isKinematic ? "still" : "running"))
                + " mover " + (GameObject.Find("mover(Clone)").GetComponent<Rigidbody2D>().isKinematic ? "still" : "running");
            int started = 0;
            // Counts startLevel events; a second stroke must not raise it again, so 1 is expected.
            Evt.EvtBase<Evt.EvtDelegate>.Register(GameManager.startLevel, () => started++);
            string before = state();
            Program.Draw(new Vector2(-200, -600), new Vector2(0, -600), new Vector2(200, -600));
            // Single requires exactly one line with colliders after the first stroke; only that
            // line's colliders are read after the second stroke.
            FastLineRendererController line = UnityEngine.Object.FindObjectsOfType<FastLineRendererController>().Single(l => l.GetComponents<Collider2D>().Length > 0);
            var colliders = line.GetComponents<Collider2D>();
            Program.Draw(new Vector2(-200, -800), new Vector2(200, -800));
            // The expected extent -212..212 is the stroke's -200..200 widened by 12 on each side,
            // with a dynamic body of mass 200.
            return before + ", " + state() + ", line " + colliders.Min(c => c.bounds.min.x) + ".." + colliders.Max(c => c.bounds.max.x) + " " + (line.GetComponent<Rigidbody2D>().isKinematic ? "kinematic" : "dynamic")
                + " mass " + line.GetComponent<Rigidbody2D>().mass + ", started " + started;
        }

        [Fact]
        public void TheFirstLineGetsCollidersFallsAndStartsTheDotsAndMoversOnce()
        {
            Assert.Equal("still still mover still, running running mover running, line -212..212 dynamic mass 200, started 1",
                Device.Run<string>((Func<string, string, string>)Drawn, server.BaseUrl, dataPath));
        }

        static string Blocked(string url, string data)
        {
            OpenLevel(url, data, 0, 2);
            var pencil = GameObject.Find("pencilImage").GetComponent<UnityEngine.UI.Image>();
            var helper = GameObject.Find("helperLine").GetComponent<DigitalRuby.FastLineRenderer.FastLineRenderer>();
            Camera camera = GameObject.Find("GameplayCamera").GetComponent<Camera>();
            // Pointer positions are world points converted to the screen through the gameplay
            // camera, with one frame per move.
            Input.SetPointer(camera.WorldToScreenPoint(new Vector2(-200, 100)), true);
            Player.Step();
            Input.SetPointer(camera.WorldToScreenPoint(new Vector2(100, 100)), true);
            Player.Step();
            Input.SetPointer(camera.WorldToScreenPoint(new Vector2(200, 100)), true);
            Player.Step();
            // Sampled while the pointer is still down. A red pencil and 3 helper points are
            // expected, and the finished line is expected to end at -30, short of the last point
            // at 200.
            string during = (pencil.color == Color.red ? "red" : "plain") + " helper " + helper.Points.Count;
            Input.SetPointer(camera.WorldToScreenPoint(new Vector2(200, 100)), false);
            Player.Run(0.5f);
            FastLineRendererController line = UnityEngine.Object.FindObjectsOfType<FastLineRendererController>().Single(l => l.GetComponents<Collider2D>().Length > 0);
            float end = line.GetComponents<CircleCollider2D>().Max(c => c.bounds.max.x);
            // A draw whose start and end are equal acts as a tap. Exactly one trigger circle
            // tagged lineDot must exist afterwards, expected at 300,-500 with radii 12 and 14, and
            // the helper line emptied.
            Program.Draw(new Vector2(300, -500), new Vector2(300, -500));
            var dot = UnityEngine.Object.FindObjectsOfType<CircleCollider2D>().Where(c => c.isTrigger && c.CompareTag("lineDot")).Select(c => c.gameObject).Single();
            return during + ", line ends at " + end + ", helper " + helper.Points.Count + ", dot at " + dot.transform.position.x + "," + dot.transform.position.y
                + " radii " + string.Join(" ", dot.GetComponents<CircleCollider2D>().Select(c => c.radius));
        }

        [Fact]
        public void ALineStopsAtAnObstacleWithTheRedPencilAndAShortTapMakesADot()
        {
            Assert.Equal("red helper 3, line ends at -30, helper 0, dot at 300,-500 radii 12 14",
                Device.Run<string>((Func<string, string, string>)Blocked, server.BaseUrl, dataPath));
        }

        static string Crossed(string url, string data)
        {
            OpenLevel(url, data, 1, 1);
            // Returns the colliders of the latest line that has any, so each stroke is read right
            // after it is drawn.
            Func<Vector2[], Collider2D[]> reach = points =>
            {
                Program.Draw(points);
                return UnityEngine.Object.FindObjectsOfType<FastLineRendererController>().Last(l => l.GetComponents<Collider2D>().Length > 0).GetComponents<Collider2D>();
            };
            Collider2D[] down = reach(new[] { new Vector2(150, 300), new Vector2(150, 100), new Vector2(150, -100), new Vector2(150, -300) });
            Collider2D[] across = reach(new[] { new Vector2(-150, 40), new Vector2(0, 40), new Vector2(150, 40) });
            // The expected -312 is the vertical stroke's end at -300 widened by 12, so it passes
            // the screen's middle at 0. The horizontal stroke stops at -40 although it aims for
            // 150.
            return "down to " + down.Min(c => c.bounds.min.y) + ", across to " + Mathf.Round(across.Max(c => c.bounds.max.x));
        }

        [Fact]
        public void AStrokeCrossesTheScreensMiddleAndStopsAtAnUprightBar()
        {
            Assert.Equal("down to -312, across to -40", Device.Run<string>((Func<string, string, string>)Crossed, server.BaseUrl, dataPath));
        }

        static string Makers(string url, string data)
        {
            OpenLevel(url, data, 0, 1);
            var config = Resources.Load<PhysicsConfig>("Configs/PhysicsConfig");
            Func<Vector2[], string> draw = points =>
            {
                Program.Draw(points);
                FastLineRendererController line = UnityEngine.Object.FindObjectsOfType<FastLineRendererController>().Last(l => l.GetComponents<Collider2D>().Length > 0);
                var polygons = line.GetComponents<PolygonCollider2D>();
                // Reports the maker's type name, the circle count and each polygon's path lengths,
                // for example "LineMeshColliderMaker 0c 5+5+10".
                return line.GetComponent<IColliderMaker>().GetType().Name + " " + line.GetComponents<CircleCollider2D>().Length + "c "
                    + string.Join("/", polygons.Select(p => string.Join("+", Enumerable.Range(0, p.pathCount).Select(i => p.GetPath(i).Length))));
            };
            string made = draw(new[] { new Vector2(-300, -300), new Vector2(-260, -300), new Vector2(-220, -300) });
            config.lineColliderType = IColliderMaker.ColliderType.LineMesh;
            made += ", " + draw(new[] { new Vector2(-300, -400), new Vector2(-260, -400), new Vector2(-220, -400) });
            config.lineColliderType = IColliderMaker.ColliderType.Primitive;
            config.lineTriggersForContinuous = true;
            // Forty points at 0.5 radian steps cover 20 radians, about 3.2 turns of radius 100
            // around (150,-300), rising 1 per point: a hank that is expected to switch to
            // RasterizedMeshColliderMaker.
            var hank = Enumerable.Range(0, 40).Select(i => new Vector2(150 + 100 * Mathf.Cos(i * 0.5f), -300 + 100 * Mathf.Sin(i * 0.5f) + i)).ToArray();
            string loops = draw(hank);
            FastLineRendererController hankLine = UnityEngine.Object.FindObjectsOfType<FastLineRendererController>().Last(l => l.GetComponents<Collider2D>().Length > 0);
            // a setting changed while playing reaches the lines already drawn
            config.lineLinearDrag = 2.5f;
            // One frame is expected to be enough for the new drag to read back as 2.5.
            Player.Step();
            // loops splits as "name Nc paths": part 0 is the maker's name and part 2 the polygons.
            // int.Parse on the first polygon needs it to have a single path, since a '+' in it
            // would throw. The check expects over 20 points.
            return made + ", " + loops.Split(' ')[0] + " " + (loops.Split(' ')[2].Split('/').Length > 0 && int.Parse(loops.Split(' ')[2].Split('/')[0]) > 20)
                + " triggers " + (hankLine.transform.Find("t").GetComponent<PolygonCollider2D>().GetPath(0).Length > 0) + " drag " + hankLine.GetComponent<Rigidbody2D>().drag;
        }

        [Fact]
        public void EachColliderMakerBuildsTheLinesCollidersAndAHankIsRasterized()
        {
            Assert.Equal("PrimitiveColliderMaker 5c , LineMeshColliderMaker 0c 5+5+10, RasterizedMeshColliderMaker True triggers True drag 2.5",
                Device.Run<string>((Func<string, string, string>)Makers, server.BaseUrl, dataPath));
        }

        static string Obstacles(string url, string data)
        {
            OpenLevel(url, data, 1, 2);
            var config = Resources.Load<PhysicsConfig>("Configs/PhysicsConfig");
            var effector = GameObject.Find("mover(Clone)").GetComponent<AreaEffector2D>();
            // Worked number: the force reads 20; with a multiplier of 1.5 it becomes 30. A second
            // read half a second later must still be 30, so the multiplier scales the authored
            // force instead of compounding each frame.
            string force = effector.forceMagnitude.ToString();
            config.areaEffectorForceMagnitudeMultiplier = 1.5f;
            Player.Run(0.5f);
            force += " " + effector.forceMagnitude;
            Player.Run(0.5f);
            force += " " + effector.forceMagnitude;
            GameObject block = GameObject.Find("block(Clone)");
            Vector3 pinned = block.transform.localPosition;
            // The block is pushed 50 to the right and, one frame later, is expected back at its
            // pinned place.
            block.transform.localPosition += new Vector3(50, 0, 0);
            Player.Step();
            GameObject fader = GameObject.Find("fader(Clone)");
            Physics.Contact(GameObject.Find("dot1"), fader);
            Player.Run(2f);
            // Read two seconds after the dot touches the fader, while its box is expected still
            // enabled. A second and a half later, both the box and the image are expected to be
            // off.
            string fading = fader.GetComponent<BoxCollider2D>().enabled + " ";
            Player.Run(1.5f);
            // a body at the scene's root, such as the ground, touches the pinned block
            int errors = Player.Log.Count(line => line.StartsWith("Exception"));
            Physics.Contact(block, new GameObject("ground", typeof(BoxCollider2D)));
            errors = Player.Log.Count(line => line.StartsWith("Exception")) - errors;
            return force + ", pinned " + (block.transform.localPosition == pinned) + " " + errors + " errors, fader " + fading + fader.GetComponent<BoxCollider2D>().enabled + fader.GetComponent<UnityEngine.UI.Image>().enabled;
        }

        [Fact]
        public void EffectorsScaleTheirAuthoredForceAPinnedBlockStaysAndATouchedFaderGoesAfterItsShake()
        {
            Assert.Equal("20 30 30, pinned True 0 errors, fader True FalseFalse", Device.Run<string>((Func<string, string, string>)Obstacles, server.BaseUrl, dataPath));
        }
    }
}
