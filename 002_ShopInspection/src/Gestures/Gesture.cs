using Xamarin.Forms;

namespace ShopInspection.Gestures
{
    //Attached command run with the point where a view is tapped (needs a platform effect to fire).
    public static class Gesture
    {
        /// <summary>
        /// The default is null, so a view without a binding runs no command.
        /// </summary>
        public static readonly BindableProperty TappedProperty =
            BindableProperty.CreateAttached("Tapped", typeof(Command<Point>), typeof(Gesture), default(Command<Point>));
    }
}
