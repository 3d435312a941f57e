// Stand-in for Lottie.Forms 3.x (AnimationView): nothing is drawn; Play() on a non-looping view raises OnFinish through the UI loop after a short virtual delay.
using System;
using Xamarin.Forms;

namespace Lottie.Forms
{
    public class AnimationView : View
    {
        // Virtual play time of a non-looping animation (shorter than the 700 ms InspectionsPage waits before it reacts to OnFinish).
        static readonly TimeSpan PlayTime = TimeSpan.FromMilliseconds(300);

        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(nameof(Animation), typeof(string), typeof(AnimationView));
        public static readonly BindableProperty LoopProperty = BindableProperty.Create(nameof(Loop), typeof(bool), typeof(AnimationView), false);
        public static readonly BindableProperty AutoPlayProperty = BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(AnimationView), false);
        public static readonly BindableProperty SpeedProperty = BindableProperty.Create(nameof(Speed), typeof(float), typeof(AnimationView), 1f);

        int playId; // a newer Play() cancels the pending finish

        public string Animation { get => (string)GetValue(AnimationProperty); set => SetValue(AnimationProperty, value); }
        public bool Loop { get => (bool)GetValue(LoopProperty); set => SetValue(LoopProperty, value); }
        public bool AutoPlay { get => (bool)GetValue(AutoPlayProperty); set => SetValue(AutoPlayProperty, value); }
        public float Speed { get => (float)GetValue(SpeedProperty); set => SetValue(SpeedProperty, value); } // negative plays in reverse

        public event EventHandler OnClick;
        public event EventHandler OnFinish;

        public void Play()
        {
            var id = ++playId;
            if (Loop) return;
            Device.StartTimer(PlayTime, () =>
            {
                if (id == playId) PlaybackFinished();
                return false;
            });
        }

        // Host entry point: a tap on the view (the renderer's Click()).
        public void Click() => OnClick?.Invoke(this, EventArgs.Empty);

        public void PlaybackFinished()
        {
            OnFinish?.Invoke(this, EventArgs.Empty);
        }
    }
}
