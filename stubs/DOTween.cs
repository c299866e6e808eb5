// Stand-in for DOTween (DG.Tweening): the shortcut tweens the game uses. Tweens run on
// Engine.Frame (scaled time), take their start value when they start (after the delay), set the
// end value exactly at the end, then call OnComplete; a tween whose target is destroyed stops.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Unset, Linear, InQuad, OutQuad, InOutQuad, InCirc, OutCirc, InBack, OutBack }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }

    public class Tweener
    {
        static readonly List<Tweener> running = new List<Tweener>();
        static Tweener() { Engine.Frame += Tick; }

        readonly UnityEngine.Object target;
        readonly float duration;
        readonly Func<Action<float>> begin; // captures the start value, returns the setter for 0..1
        Action<float> apply;
        float delay, time;
        Ease ease = Ease.OutQuad;
        TweenCallback onComplete;

        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> begin)
        {
            this.target = target; this.duration = duration; this.begin = begin;
            running.Add(this);
        }

        public Tweener SetEase(Ease e) { ease = e; return this; }
        public Tweener SetDelay(float d) { delay = d; return this; }
        public Tweener OnComplete(TweenCallback c) { onComplete = c; return this; }

        static void Tick(float dt)
        {
            foreach (var t in running.ToArray())
                try { t.Step(dt); } catch (Exception e) { Engine.Write("exception: " + e); }
        }

        void Step(float dt)
        {
            if (target == null || target is Component c && c.gameObject == null) { running.Remove(this); return; }
            time += dt;
            if (time < delay) return;
            if (apply == null) apply = begin();
            float p = duration <= 0 ? 1 : (time - delay) / duration;
            if (p < 1) { apply(Eased(p)); return; }
            running.Remove(this);
            apply(1);
            onComplete?.Invoke();
        }

        float Eased(float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
                case Ease.InCirc: return 1 - (float)Math.Sqrt(1 - t * t);
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                default: return 1 - (1 - t) * (1 - t);
            }
        }

        internal static float Lerp(float a, float b, float t) => t == 1 ? b : a + (b - a) * t;
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) => t == 1 ? b : a + (b - a) * t;
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform t, Vector3 to, float duration) =>
            new Tweener(t, duration, () => { var from = t.position; return p => t.position = Tweener.Lerp(from, to, p); });

        public static Tweener DOLocalMoveY(this Transform t, float to, float duration) =>
            new Tweener(t, duration, () =>
            {
                float from = t.localPosition.y;
                return p => { var v = t.localPosition; v.y = Tweener.Lerp(from, to, p); t.localPosition = v; };
            });

        public static Tweener DOScale(this Transform t, float to, float duration) => t.DOScale(new Vector3(to, to, to), duration);

        public static Tweener DOScale(this Transform t, Vector3 to, float duration) =>
            new Tweener(t, duration, () => { var from = t.localScale; return p => t.localScale = Tweener.Lerp(from, to, p); });

        // Moves along straight pieces through the waypoints at an even speed (CatmullRom is drawn straight).
        public static Tweener DOPath(this Transform t, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10) =>
            new Tweener(t, duration, () =>
            {
                var pts = new List<Vector3> { t.position };
                pts.AddRange(path);
                var len = new float[pts.Count];
                for (int i = 1; i < pts.Count; i++) len[i] = len[i - 1] + Vector3.Distance(pts[i - 1], pts[i]);
                float total = len[pts.Count - 1];
                return p =>
                {
                    if (p >= 1 || total <= 0) { t.position = pts[pts.Count - 1]; return; }
                    float d = Math.Max(0, p) * total;
                    int i = 1;
                    while (i < pts.Count - 1 && len[i] < d) i++;
                    float seg = len[i] - len[i - 1];
                    t.position = Tweener.Lerp(pts[i - 1], pts[i], seg <= 0 ? 0 : (d - len[i - 1]) / seg);
                };
            });

        // Shakes with a shrinking swing (no randomness, so the game's Random is untouched); ends where it started.
        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1, int vibrato = 10,
            float randomness = 90, bool snapping = false) =>
            new Tweener(t, duration, () =>
            {
                var from = t.position;
                return p =>
                {
                    if (p >= 1) { t.position = from; return; }
                    float a = strength * (1 - p), w = p * vibrato * 2 * (float)Math.PI;
                    var o = new Vector3(a * (float)Math.Sin(w), a * (float)Math.Cos(w * 1.3f), 0);
                    if (snapping) o = new Vector3((float)Math.Round(o.x), (float)Math.Round(o.y), 0);
                    t.position = from + o;
                };
            });

        public static Tweener DOFade(this Image g, float to, float duration) =>
            new Tweener(g, duration, () => { float from = g.color.a; return p => { var c = g.color; c.a = Tweener.Lerp(from, to, p); g.color = c; }; });

        public static Tweener DOFade(this Text g, float to, float duration) =>
            new Tweener(g, duration, () => { float from = g.color.a; return p => { var c = g.color; c.a = Tweener.Lerp(from, to, p); g.color = c; }; });

        public static Tweener DOFade(this SpriteRenderer g, float to, float duration) =>
            new Tweener(g, duration, () => { float from = g.color.a; return p => { var c = g.color; c.a = Tweener.Lerp(from, to, p); g.color = c; }; });
    }
}
