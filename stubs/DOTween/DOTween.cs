// Stand-in for DOTween (DG.Tweening): the tweens the game starts (DOLocalMove, DOMove, DOScale, DOPath,
// DOShakePosition) run on the stand-in's frame loop, stepped by game time from a hidden runner object
// kept across scenes; they ease their value and fire OnComplete at the end. Kill, DOKill and
// DOTween.Kill stop tweens without completing them; a tween whose target was destroyed just stops.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>The eases the game uses; OutQuad is DOTween's default.</summary>
    public enum Ease { Linear, OutQuad }

    public enum PathType { Linear, CatmullRom }

    public enum PathMode { Full3D }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool killed;
        internal int createdFrame = Time.frameCount;
        float elapsed;
        bool started;

        internal abstract void Startup();
        internal abstract void Apply(float easedTime);

        /// <summary>Moves the tween on; says whether it has reached its end.</summary>
        internal bool Advance(float dt)
        {
            if (!started) { started = true; Startup(); }
            elapsed += dt;
            float t = duration <= 0 ? 1 : Mathf.Clamp01(elapsed / duration);
            Apply(ease == Ease.Linear ? t : t * (2 - t));
            return t >= 1;
        }

        /// <summary>Stops the tween where it is; OnComplete does not fire.</summary>
        public void Kill() { killed = true; }
    }

    /// <summary>A tween of one value: it reads its start when it starts and sets the value each frame.</summary>
    public sealed class Tweener : Tween
    {
        readonly Action startup;
        readonly Action<float> apply;

        internal Tweener(object target, float duration, Action startup, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            this.apply = apply;
            DOTween.Add(this);
        }

        internal override void Startup() { startup(); }
        internal override void Apply(float easedTime) { apply(easedTime); }
    }

    public static class DOTween
    {
        // Made on first use, as Player.Reset clears statics without running their initializers again.
        static List<Tween> tweens;
        static TweenRunner runner;

        static List<Tween> Tweens { get { return tweens ?? (tweens = new List<Tween>()); } }

        /// <summary>Kills the tweens of a target without completing them; says how many.</summary>
        public static int Kill(object targetOrId)
        {
            int count = 0;
            foreach (Tween t in Tweens)
                if (!t.killed && Equals(t.target, targetOrId)) { t.killed = true; count++; }
            return count;
        }

        internal static void Add(Tween t)
        {
            if (runner == null)
            {
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<TweenRunner>();
            }
            Tweens.Add(t);
        }

        internal static void Step(float dt)
        {
            foreach (Tween t in Tweens.ToArray())
            {
                if (t.killed || (t.target is Object && (Object)t.target == null)) { t.killed = true; Tweens.Remove(t); continue; }
                if (t.createdFrame == Time.frameCount) continue;
                bool done;
                try { done = t.Advance(dt); }
                catch (Exception e) { Debug.LogException(e); done = true; t.onComplete = null; }
                if (!done || t.killed) continue;
                t.killed = true;
                Tweens.Remove(t);
                if (t.onComplete == null) continue;
                try { t.onComplete(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    /// <summary>The hidden object whose Update steps every live tween by the frame's game time.</summary>
    sealed class TweenRunner : MonoBehaviour
    {
        void Update() { DOTween.Step(Time.deltaTime); }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return new Tweener(target, duration, () => from = target.localPosition,
                t => target.localPosition = Vector3.LerpUnclamped(from, endValue, t));
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return new Tweener(target, duration, () => from = target.position,
                t => target.position = Vector3.LerpUnclamped(from, endValue, t));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return new Tweener(target, duration, () => from = target.localScale,
                t => target.localScale = Vector3.LerpUnclamped(from, endValue, t));
        }

        /// <summary>Moves the world position from where it is through the waypoints, by distance.</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType, PathMode pathMode, int resolution)
        {
            var points = new List<Vector3>();
            var ends = new List<float>();
            return new Tweener(target, duration, () =>
            {
                points.Add(target.position);
                points.AddRange(path);
                float total = 0;
                for (int i = 1; i < points.Count; i++) ends.Add(total += Vector3.Distance(points[i - 1], points[i]));
            }, t =>
            {
                if (points.Count < 2) return;
                float along = t * ends[ends.Count - 1];
                int seg = 0;
                while (seg < ends.Count - 1 && ends[seg] < along) seg++;
                float start = seg == 0 ? 0 : ends[seg - 1], length = ends[seg] - start;
                float u = length <= 0 ? 1 : Mathf.Clamp01((along - start) / length);
                Vector3 p1 = points[seg], p2 = points[seg + 1];
                if (pathType == PathType.Linear) { target.position = Vector3.LerpUnclamped(p1, p2, u); return; }
                Vector3 p0 = seg > 0 ? points[seg - 1] : p1, p3 = seg + 2 < points.Count ? points[seg + 2] : p2;
                target.position = 0.5f * (2 * p1 + (p2 - p0) * u + (2 * p0 - 5 * p1 + 4 * p2 - p3) * (u * u)
                    + (3 * p1 - p0 - 3 * p2 + p3) * (u * u * u));
            });
        }

        /// <summary>Shakes the local position around where it was, vibrato times a second, and puts it back at the end.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            Vector3 from = Vector3.zero;
            var shake = new Tweener(target, duration, () => from = target.localPosition, t =>
            {
                if (t >= 1) { target.localPosition = from; return; }
                float phase = t * duration * vibrato * 2 * Mathf.PI;
                Vector3 offset = new Vector3(Mathf.Sin(phase), Mathf.Cos(phase * 1.3f), 0) * strength * (fadeOut ? 1 - t : 1);
                if (snapping) offset = new Vector3(Mathf.Round(offset.x), Mathf.Round(offset.y), 0);
                target.localPosition = from + offset;
            });
            return shake.SetEase(Ease.Linear);
        }

        /// <summary>Kills the tweens of this target without completing them; says how many.</summary>
        public static int DOKill(this Component target) { return DOTween.Kill(target); }
    }
}
