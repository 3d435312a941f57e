using System.Windows.Input;
using Xamarin.Forms;

namespace ShopInspection
{
	/// <summary>
	/// Only holds a bindable command and its parameter for XAML use; nothing in this class runs the
	/// command.
	/// </summary>
	public class PressedGestureRecognizer : Element, IGestureRecognizer, System.ComponentModel.INotifyPropertyChanged
	{
		// Using a BindableProperty as the backing store for Command.  This enables animation, styling, binding, etc...
		public static readonly BindableProperty CommandProperty =
			BindableProperty.Create ("Command", typeof (ICommand), typeof (PressedGestureRecognizer), default(ICommand), BindingMode.OneWay);

		// Using a BindableProperty as the backing store for CommandParameter.  This enables animation, styling, binding, etc...
		public static readonly BindableProperty CommandParameterProperty =
			BindableProperty.Create ("CommandParameter", typeof (object), typeof (PressedGestureRecognizer), default(object), BindingMode.TwoWay);

		/// <summary>
		/// Returns null until a command is set or bound, since the default is default(ICommand).
		/// </summary>
		public ICommand Command {
			get { return (ICommand)GetValue (CommandProperty); }
			set { SetValue (CommandProperty, value); }
		}

		/// <summary>
		/// Returns null when unset; the value can be any object.
		/// </summary>
		public object CommandParameter {
			get { return GetValue (CommandParameterProperty); }
			set { SetValue (CommandParameterProperty, value); }
		}
	}
}
