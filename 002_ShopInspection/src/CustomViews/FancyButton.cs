/*
 * Tells a short tap apart from a long press and runs ClickCommand or LongPressCommand to match.
 * Pressed starts a repeating timer that counts up toward the long-press delay. Released either
 * stops that count early or, after a long press, leaves the flag set. Clicked then runs the click
 * command only when no long press has fired, and resets the shared flags for the next press. All
 * three handlers share the counter and flags below, so they depend on the events arriving in the
 * order pressed, released, clicked.
 */
using TordeRa;
using System;
using Xamarin.Forms;

namespace ShopInspection.CustomViews
{
    public class FancyButton : Button
    {
        public static readonly int SHOW_HIDE_ANIMATION_DURATION_IN_MILLISECONDS = 300;
        public static readonly int FASTER_SHOW_HIDE_ANIMATION_DURATION_IN_MILLISECONDS = 200;
        public static readonly int BUTTON_ANIMATION_DURATION_MILLISECONDS = 50;
        public static readonly int LONG_PRESS_DELAY_IN_MILLISECONDS = 500;

        public static BindableProperty ClickCommandProperty = BindableProperty.Create("ClickCommand", typeof(Command), typeof(FancyButton), propertyChanged: HandleButtonPropertyChanged);
        public static BindableProperty LongPressCommandProperty = BindableProperty.Create("LongPressCommand", typeof(Command), typeof(FancyButton), propertyChanged: HandleButtonPropertyChanged);

        /// <summary>
        /// Milliseconds counted since the last press. Release pushes it past the delay so that the
        /// running timer stops itself.
        /// </summary>
        private int timeInMilliseconds;
        private bool longPressed;
        private bool longPressedStarted;

        public FancyButton()
        {
            Pressed += Handle_Pressed;
            Released += Handle_Released;
            Clicked += Handle_Clicked;
        }

        static void HandleButtonPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {

        }

        public Command ClickCommand
        {
            get
            {
                return (Command)GetValue(ClickCommandProperty);
            }
            set
            {
                SetValue(ClickCommandProperty, value);
            }
        }

        public Command LongPressCommand
        {
            get
            {
                return (Command)GetValue(LongPressCommandProperty);
            }
            set
            {
                SetValue(LongPressCommandProperty, value);
            }
        }

        void Handle_Clicked(object sender, EventArgs e)
        {
            if (!longPressed)
            {
                // The callback returns false, so the command runs once after the animation delay
                // and is not repeated.
                Device.StartTimer(TimeSpan.FromMilliseconds(Animations.BUTTON_ANIMATION_LENGTH), () =>
                {
                    if (ClickCommand != null && ClickCommand.CanExecute(""))
                    {
                        ClickCommand.Execute("");
                    }
                    return false;
                });
            }

            // These are reset here, after Released has left longPressed set, so that the next
            // press starts clean.
            longPressed = false;
            longPressedStarted = false;
        }

        void Handle_Released(object sender, EventArgs e)
        {
            // The flag is left true here so that the Clicked event that follows skips the click
            // command.
            if (longPressed)
            {
                Animations.AnimateButtonReleased(sender as Xamarin.Forms.Button);
                return;
            }

            // The value 501 is above the delay, so the next timer tick exits without firing the
            // long press.
            timeInMilliseconds = LONG_PRESS_DELAY_IN_MILLISECONDS + 1;

            longPressed = false;
            longPressedStarted = false;
            Animations.AnimateButtonReleased(sender as Xamarin.Forms.Button);
        }

        void Handle_Pressed(object sender, EventArgs e)
        {
            timeInMilliseconds = 0;
            longPressed = false;
            longPressedStarted = true;

            // The delay is split into 10 steps: 500 / 10 gives a tick every 50 ms.
            var countingIncrement = LONG_PRESS_DELAY_IN_MILLISECONDS / 10;

            Device.StartTimer(TimeSpan.FromMilliseconds(countingIncrement), () =>
            {
                timeInMilliseconds += countingIncrement;

                // This is reached only when Released has set the counter to 501, meaning the press
                // was too short for a long press.
                if (timeInMilliseconds > LONG_PRESS_DELAY_IN_MILLISECONDS)
                {
                    return false;
                }

                // The tenth uninterrupted tick reaches exactly 500, because 10 × 50 = 500. It
                // marks the long press, runs its command and stops the timer.
                if (timeInMilliseconds == LONG_PRESS_DELAY_IN_MILLISECONDS)
                {
                    longPressed = true;
                    if (LongPressCommand != null && LongPressCommand.CanExecute(""))
                    {
                        LongPressCommand.Execute("");
                    }

                    return false;
                }

                return true;
            });
            Animations.AnimateButtonPressed(sender as Xamarin.Forms.Button);
        }
    }
}
