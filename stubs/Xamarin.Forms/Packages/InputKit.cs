// Stand-in for Plugin.InputKit (RadioButtonGroupView, RadioButton): no visuals; checking a button unchecks the others in its group and raises SelectedItemChanged once.
using System;
using System.Linq;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public class RadioButtonGroupView : StackLayout
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(RadioButtonGroupView), -1,
            BindingMode.TwoWay, propertyChanged: (b, o, n) => ((RadioButtonGroupView)b).Select((int)n));

        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }

        public event EventHandler SelectedItemChanged;

        void Select(int index)
        {
            if (index >= 0 && index < Children.Count && Children[index] is RadioButton button) button.IsChecked = true;
            else if (index == -1) foreach (var other in Children.OfType<RadioButton>()) other.IsChecked = false;
        }

        // Called by a child RadioButton when it becomes checked.
        internal void OnButtonChecked(RadioButton button)
        {
            foreach (var other in Children.OfType<RadioButton>())
                if (other != button) other.IsChecked = false;
            SelectedIndex = Children.IndexOf(button);
            SelectedItemChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    // The host taps a radio button by setting IsChecked = true.
    public class RadioButton : StackLayout
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(RadioButton), "");
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(RadioButton), false,
            BindingMode.TwoWay, propertyChanged: (b, o, n) => ((RadioButton)b).ApplyIsChecked((bool)n));

        bool shownChecked; // the visual state

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }

        // Shows the state; informs the group only when the button becomes checked.
        public virtual void ApplyIsChecked(bool isChecked)
        {
            if (shownChecked == isChecked) return;
            shownChecked = isChecked;
            IsChecked = isChecked;
            if (!isChecked) return;
            (Parent as RadioButtonGroupView)?.OnButtonChecked(this);
        }
    }
}
