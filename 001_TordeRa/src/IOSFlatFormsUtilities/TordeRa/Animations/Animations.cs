/*
 * Plays short Xamarin.Forms property animations on views, such as bounces, scale-ins, font-size
 * sweeps and a press/release pair for buttons. Each method builds a parent Animation, places child
 * animations on fractions of its 0–1 timeline, and commits it on the view with a string handle, an
 * 8 ms frame rate and a fixed length. Most methods read the view's current value and animate away
 * from it and back. The button press and release methods share one static field, so a release
 * expects an earlier press.
 */
using Xamarin.Forms;

namespace TordeRa
{
    public static class Animations
    {
        public static readonly uint BUTTON_ANIMATION_LENGTH = 50;
        /// <summary>
        /// Length in ms for the scale-in and button-hide animations; each half of their two-step
        /// timeline gets 100 ms.
        /// </summary>
        public static readonly uint FRAME_SHOW_HIDE_ANIMATION_DURATION_IN_MILLISECONDS = 200;

        /// <summary>
        /// Extension method that grows the view from 0.01 to 110% in the first half, then settles
        /// to 100%, so it overshoots once before resting. It starts from 0.01 whatever the current
        /// scale is.
        /// </summary>
        public static void AnimateViewScaleIn(this View view)
        {
            var animation = new Animation();
            var scaleZoom = new Animation(v => view.Scale = v, 0.01, 1.1, Easing.CubicIn);
            var scaleNormalize = new Animation(v => view.Scale = v, 1.1, 1, Easing.CubicOut);
            animation.Add(0, 0.5, scaleZoom);
            animation.Add(0.5, 1, scaleNormalize);
            animation.Commit(view, "ViewScaleInAnimation", 8, FRAME_SHOW_HIDE_ANIMATION_DURATION_IN_MILLISECONDS);
        }

        /// <summary>
        /// Font size captured by the last AnimateButtonPressed call; all buttons share this one
        /// value, so a second press overwrites it.
        /// </summary>
        private static double originalFontSize;
        /// <summary>
        /// Only a Label is animated; other views get nothing. The font dips 5 points and comes
        /// back, e.g. 18 → 13 → 18 over 200 ms, and the finished callback writes the captured size
        /// back.
        /// </summary>
        public static void AnimateFontSizeBounceInOut(View view)
        {
            var animation = new Animation();
            if (view is Label)
            {
                var label = (view as Label);

                var fontSize = label.FontSize;
                var fontSizeZoom = new Animation(v => label.FontSize = v, fontSize, fontSize - 5, Easing.CubicIn);
                var fontSizeNormalize = new Animation(v => label.FontSize = v, fontSize - 5, fontSize, Easing.CubicOut);
                animation.Add(0, 0.5, fontSizeZoom);
                animation.Add(0.5, 1, fontSizeNormalize);
                animation.Commit(label, "LabelAnimateFontSize", 8, 200, null, (a, b) => label.FontSize = fontSize);
            }
        }
        /// <summary>
        /// Shrinks a Label, Image or Frame to 85% of its current scale and back over 200 ms, e.g.
        /// 1.0 → 0.85 → 1.0; other view types are left alone.
        /// </summary>
        public static void AnimateScaleBounceInOut(View view)
        {
            var animation = new Animation();
            if (view is Label)
            {
                Label label = (view as Label);

                var scale = label.Scale;
                var smallScale = scale * 0.85;
                var scaleZoom = new Animation(v => label.Scale = v, scale, smallScale, Easing.CubicIn);
                var scaleNormalize = new Animation(v => label.Scale = v, smallScale, scale, Easing.CubicOut);
                animation.Add(0, 0.5, scaleZoom);
                animation.Add(0.5, 1, scaleNormalize);
                animation.Commit(label, "LabelAnimateScaleLabel", 8, 200);
            }
            else if (view is Image)
            {
                Image image = (view as Image);

                var scale = image.Scale;
                var smallScale = scale * 0.85;
                var scaleZoom = new Animation(v => image.Scale = v, scale, smallScale, Easing.CubicIn);
                var scaleNormalize = new Animation(v => image.Scale = v, smallScale, scale, Easing.CubicOut);
                animation.Add(0, 0.5, scaleZoom);
                animation.Add(0.5, 1, scaleNormalize);
                animation.Commit(image, "LabelAnimateScaleImage", 8, 200);
            }
            else if(view is Frame)
            {
                // A hidden frame is made visible first so the bounce can be seen.
                view.IsVisible = true;

                Frame frame = (view as Frame);

                var scale = frame.Scale;
                var smallScale = scale * 0.85;
                var scaleZoom = new Animation(v => frame.Scale = v, scale, smallScale, Easing.CubicIn);
                var scaleNormalize = new Animation(v => frame.Scale = v, smallScale, scale, Easing.CubicOut);
                animation.Add(0, 0.5, scaleZoom);
                animation.Add(0.5, 1, scaleNormalize);
                animation.Commit(frame, "FrameAnimateScaleFrame", 8, 200);
            }
        }
        /// <summary>
        /// Same bounce as the Frame branch above, without touching visibility, and under the same
        /// handle.
        /// </summary>
        public static void AnimateScaleBounceInOutFrame(Frame frame)
        {
            var animation = new Animation();

            var scale = frame.Scale;
            var smallScale = scale * 0.85;
            var scaleZoom = new Animation(v => frame.Scale = v, scale, smallScale, Easing.CubicIn);
            var scaleNormalize = new Animation(v => frame.Scale = v, smallScale, scale, Easing.CubicOut);
            animation.Add(0, 0.5, scaleZoom);
            animation.Add(0.5, 1, scaleNormalize);
            animation.Commit(frame, "FrameAnimateScaleFrame", 8, 200);
        }
        /// <summary>
        /// Sweeps a Label's or Picker's font size linearly over 5 seconds; other views are ignored.
        /// </summary>
        public static void AnimateFontSizeFromTo(View view, double from, double to)
        {
            var animation = new Animation();
            if (view is Label)
            {
                var label = (view as Label);
                var fontSizeHorizontal = new Animation(v => label.FontSize = v, from, to, Easing.Linear);
                animation.Add(0, 1, fontSizeHorizontal);
                animation.Commit(label, "LabelAnimateFromTo",8, 5000);
            }
            else if(view is Picker)
            {
                var picker = (view as Picker);
                var fontSizeHorizontal = new Animation(v => picker.FontSize = v, from, to, Easing.Linear);
                animation.Add(0, 1, fontSizeHorizontal);
                animation.Commit(picker, "LabelAnimateFromTo", 8, 5000);
            }
        }

        /// <summary>
        /// Pops the button to 110%, shrinks it to 0.01, and hides it only in the finished callback.
        /// It starts from scale 1 regardless of the current scale.
        /// </summary>
        public static void HideButtonWithScale(Button button)
        {
            var animation = new Animation();
            var scaleZoom = new Animation(v => button.Scale = v, 1, 1.1, Easing.CubicIn);
            var scaleNormalize = new Animation(v => button.Scale = v, 1.1, 0.01, Easing.CubicOut);
            animation.Add(0, 0.5, scaleZoom);
            animation.Add(0.5, 1, scaleNormalize);
            animation.Commit(button, "HideYardChecksStartButtonAnimation", 8, FRAME_SHOW_HIDE_ANIMATION_DURATION_IN_MILLISECONDS, null, (x, y) => { button.IsVisible = false; });
        }

        static readonly int BUTTON_FONT_SWING = 2;
        /// <summary>
        /// Drops the font by BUTTON_FONT_SWING over 50 ms, e.g. 16 → 14, and records the starting
        /// size for the release.
        /// </summary>
        public static void AnimateButtonPressed(Button button)
        {
            var animation = new Animation();

            
            var fontSize = button.FontSize;
            originalFontSize = fontSize;
            var hight = button.Height;
            var fontSizeVertical = new Animation(v => button.FontSize = v, fontSize, fontSize - BUTTON_FONT_SWING, Easing.CubicIn);
            var heightZoom = new Animation(v => button.HeightRequest = v, hight, hight, Easing.Linear); // normalize
            animation.Add(0, 1, fontSizeVertical);
            animation.Add(0, 1, heightZoom);
            animation.Commit(button, "ButtonAnimatePressed", 8, BUTTON_ANIMATION_LENGTH);
        }
        /// <summary>
        /// Animates from the current font back to the size recorded by the last press. Without an
        /// earlier press, the target is the field's default of 0.
        /// </summary>
        public static void AnimateButtonReleased(Button button)
        {
            var animation = new Animation();
            
            var fontSize = button.FontSize;
            var height = button.Height;
            var fontSizeVertical = new Animation(v => button.FontSize = v, fontSize, originalFontSize, Easing.CubicOut);
            var heightZoom = new Animation(v => button.HeightRequest = v, height, height, Easing.Linear); // normalize
            animation.Add(0, 1, fontSizeVertical);
            animation.Add(0, 1, heightZoom);
            animation.Commit(button, "ButtonAnimateReleased", 8, BUTTON_ANIMATION_LENGTH);
        }
    }
}
