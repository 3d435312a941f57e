/*
 * Inverts a boolean in both directions, so a value bound through it round-trips unchanged. The
 * value must be a boxed bool, because null or any other type throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ShopInspection.Globals
{
    //use this to help with toggling booleans
    public class NegateBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
