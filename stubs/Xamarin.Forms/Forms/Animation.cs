// Stand-in for Xamarin.Forms (animations): IAnimatable, Animation, AnimationExtensions, ViewExtensions. Headless: after `length` virtual ms the final values are applied and `finished` runs.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public interface IAnimatable
    {
    }

    public class Animation
    {
        readonly List<Animation> _children = new List<Animation>();
        readonly Action<double> _step;
        readonly double _start, _end;
        readonly Action _finished;

        public Animation() { _step = f => { }; _start = 0; _end = 1; }
        /// <summary>
        /// Easing is accepted but never used. In Xamarin.Forms the callback gets eased values from
        /// start to end on each frame, while here it only ever gets the end value.
        /// </summary>
        public Animation(Action<double> callback, double start = 0.0f, double end = 1.0f, Easing easing = null, Action finished = null)
        {
            _step = callback ?? throw new ArgumentNullException(nameof(callback));
            _start = start; _end = end; _finished = finished;
        }

        public void Add(double beginAt, double finishAt, Animation animation)
        {
            if (beginAt < 0 || beginAt > 1) throw new ArgumentOutOfRangeException(nameof(beginAt));
            if (finishAt < 0 || finishAt > 1) throw new ArgumentOutOfRangeException(nameof(finishAt));
            if (finishAt <= beginAt) throw new ArgumentException("finishAt must be greater than beginAt");
            // beginAt and finishAt are checked but not kept. Xamarin.Forms runs each child within
            // that share of the parent's time, while here every child jumps to its end value when
            // the parent finishes.
            _children.Add(animation ?? throw new ArgumentNullException(nameof(animation)));
        }

        public void Commit(IAnimatable owner, string name, uint rate = 16, uint length = 250, Easing easing = null, Action<double, bool> finished = null, Func<bool> repeat = null)
            => owner.Animate(name, this, rate, length, easing, finished, repeat);

        /// <summary>Applies the end values: this animation's callback, then each child's in the order they were added.</summary>
        internal void ApplyFinal()
        {
            _step(_end);
            foreach (var child in _children) child.ApplyFinal();
        }

        internal void RaiseFinished()
        {
            foreach (var child in _children) child.RaiseFinished();
            _finished?.Invoke();
        }
    }

    public static class AnimationExtensions
    {
        sealed class Running { public object Timer; public Action<double, bool> Finished; }
        static readonly Dictionary<(IAnimatable, string), Running> s_running = new Dictionary<(IAnimatable, string), Running>();

        public static bool AbortAnimation(this IAnimatable self, string handle)
        {
            Running info;
            lock (s_running)
            {
                if (!s_running.TryGetValue((self, handle), out info)) return false;
                s_running.Remove((self, handle));
            }
            UiLoop.Cancel(info.Timer);
            info.Finished?.Invoke(1.0, true);
            return true;
        }

        public static bool AnimationIsRunning(this IAnimatable self, string handle)
        {
            lock (s_running) return s_running.ContainsKey((self, handle));
        }

        public static void Animate(this IAnimatable self, string name, Animation animation, uint rate = 16, uint length = 250, Easing easing = null,
            Action<double, bool> finished = null, Func<bool> repeat = null)
        {
            if (animation == null) throw new ArgumentNullException(nameof(animation));
            Start(self, name, length, () => animation.ApplyFinal(), (v, c) => { if (!c) animation.RaiseFinished(); finished?.Invoke(v, c); }, repeat);
        }

        /// <summary>
        /// Start, rate and easing are ignored. The callback runs once with end, where Xamarin.Forms
        /// calls it each frame with values moving from start to end.
        /// </summary>
        public static void Animate(this IAnimatable self, string name, Action<double> callback, double start, double end, uint rate = 16, uint length = 250,
            Easing easing = null, Action<double, bool> finished = null, Func<bool> repeat = null)
            => Start(self, name, length, () => callback(end), finished, repeat);

        static void Start(IAnimatable self, string name, uint length, Action applyFinal, Action<double, bool> finished, Func<bool> repeat)
        {
            if (self == null) throw new ArgumentNullException(nameof(self));
            if (name == null) throw new ArgumentNullException(nameof(name));
            self.AbortAnimation(name);
            var info = new Running { Finished = finished };
            lock (s_running) s_running[(self, name)] = info;
            info.Timer = UiLoop.Schedule(TimeSpan.FromMilliseconds(length), () =>
            {
                lock (s_running)
                {
                    if (!s_running.TryGetValue((self, name), out var current) || current != info) return false;
                    s_running.Remove((self, name));
                }
                applyFinal();
                finished?.Invoke(1.0, false);
                if (repeat == null || !repeat()) return false;
                lock (s_running) s_running[(self, name)] = info;
                return true;
            });
        }
    }

    public static class ViewExtensions
    {
        public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250, Easing easing = null)
            => AnimateTo(view, nameof(FadeTo), v => view.Opacity = v, view.Opacity, opacity, length, easing);

        public static Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250, Easing easing = null)
            => AnimateTo(view, nameof(ScaleTo), v => view.Scale = v, view.Scale, scale, length, easing);

        internal static Task<bool> AnimateTo(VisualElement view, string name, Action<double> set, double start, double end, uint length, Easing easing)
        {
            var tcs = new TaskCompletionSource<bool>();
            view.Animate(name, set, start, end, 16, length, easing, (v, cancelled) => tcs.TrySetResult(cancelled));
            return tcs.Task;
        }
    }
}
