// Stand-in for Xfx.Controls (XfxEntry): an Entry with a bindable ErrorText (the floating hint and error line are not drawn).
using Xamarin.Forms;

namespace Xfx
{
    public class XfxEntry : Entry
    {
        public static readonly BindableProperty ErrorTextProperty = BindableProperty.Create(nameof(ErrorText), typeof(string), typeof(XfxEntry), default(string));

        public string ErrorText { get => (string)GetValue(ErrorTextProperty); set => SetValue(ErrorTextProperty, value); }
    }
}
