// Stand-in for Xamarin.Forms (value types and enums): Color, Thickness, LayoutOptions, GridLength, Rectangle, Point, Size, Easing, Keyboard.
using System;
using System.Globalization;

namespace Xamarin.Forms
{
    /// <summary>
    /// Xamarin.Forms also has OneTime, which this stub lacks.
    /// </summary>
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource }
    public enum StackOrientation { Vertical, Horizontal }
    public enum TextAlignment { Start, Center, End }
    public enum LayoutAlignment { Start = 0, Center = 1, End = 2, Fill = 3 }
    public enum ReturnType { Default, Done, Go, Next }
    /// <summary>
    /// In Xamarin.Forms this enum is Default, Always, Never, so Never is 2 there but 1 in this
    /// stub, and Always is missing.
    /// </summary>
    public enum ScrollBarVisibility { Default, Never }
    public enum ListViewCachingStrategy { RetainElement = 0, RecycleElement = 1 }
    [Flags]
    public enum AbsoluteLayoutFlags
    {
        None = 0, All = ~0
    }
    /// <summary>
    /// Xamarin.Forms starts this enum with Unsupported and adds Desktop, TV and Watch. Phone is 0
    /// and Tablet 1 here, against 1 and 2 there.
    /// </summary>
    public enum TargetIdiom { Phone, Tablet }
    /// <summary>
    /// Xamarin.Forms also defines Default = 0, Body = 5, Header = 6, Subtitle = 8 and Caption = 9.
    /// This stub has none of them, so parsing those names fails here.
    /// </summary>
    public enum NamedSize { Micro = 1, Small = 2, Medium = 3, Large = 4, Title = 7 }
    public enum GridUnitType { Absolute, Star, Auto }

    public struct Color
    {
        readonly bool _isDefault;
        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }
        public bool IsDefault => _isDefault;

        Color(bool isDefault) { _isDefault = isDefault; R = G = B = A = -1; }
        public Color(double r, double g, double b, double a)
        {
            _isDefault = false;
            R = Clamp(r); G = Clamp(g); B = Clamp(b); A = Clamp(a);
        }
        static double Clamp(double v) => v < 0 ? 0 : v > 1 ? 1 : v;

        public static Color FromRgb(int r, int g, int b) => FromRgba(r, g, b, 255);
        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);
        public static Color FromHex(string hex)
        {
            if (hex == null) return Default;
            hex = hex.Trim().TrimStart('#');
            int P(int i, int n) => int.Parse(n == 1 ? new string(hex[i], 2) : hex.Substring(i, 2), NumberStyles.HexNumber);
            switch (hex.Length)
            {
                case 3: return FromRgb(P(0, 1), P(1, 1), P(2, 1));
                case 4: return FromRgba(P(1, 1), P(2, 1), P(3, 1), P(0, 1));
                case 6: return FromRgb(P(0, 2), P(2, 2), P(4, 2));
                case 8: return FromRgba(P(2, 2), P(4, 2), P(6, 2), P(0, 2));
                default: return Default;
            }
        }
        public string ToHex()
        {
            if (IsDefault) return "Default";
            int C(double v) => (int)Math.Round(v * 255);
            return $"#{C(A):X2}{C(R):X2}{C(G):X2}{C(B):X2}";
        }
        public override string ToString() => IsDefault ? "[Color: Default]"
            : string.Format(CultureInfo.InvariantCulture, "[Color: A={0}, R={1}, G={2}, B={3}]", A, R, G, B);
        public override bool Equals(object obj) => obj is Color c && c == this;
        public override int GetHashCode() => HashCode.Combine(R, G, B, A, _isDefault);
        public static bool operator ==(Color a, Color b) => a._isDefault == b._isDefault && a.R == b.R && a.G == b.G && a.B == b.B && a.A == b.A;
        public static bool operator !=(Color a, Color b) => !(a == b);

        public static readonly Color Default = new Color(true);
        public static readonly Color Transparent = FromRgba(255, 255, 255, 0);
        public static readonly Color Black = FromRgb(0, 0, 0);
        public static readonly Color White = FromRgb(255, 255, 255);
        public static readonly Color Red = FromRgb(255, 0, 0);
        public static readonly Color Blue = FromRgb(0, 0, 255);
        public static readonly Color Yellow = FromRgb(255, 255, 0);
        public static readonly Color LightGray = FromRgb(211, 211, 211);
    }

    public struct Thickness
    {
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);
        public override bool Equals(object obj) => obj is Thickness t && t == this;
        public override int GetHashCode() => HashCode.Combine(Left, Top, Right, Bottom);
        public static bool operator ==(Thickness a, Thickness b) => a.Left == b.Left && a.Top == b.Top && a.Right == b.Right && a.Bottom == b.Bottom;
        public static bool operator !=(Thickness a, Thickness b) => !(a == b);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", Left, Top, Right, Bottom);
    }

    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
        public override string ToString() => Alignment + (Expands ? "AndExpand" : "");
    }

    public struct GridLength
    {
        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);
        public GridLength(double value) : this(value, GridUnitType.Absolute) { }
        public GridLength(double value, GridUnitType type)
        {
            if (value < 0 || double.IsNaN(value)) throw new ArgumentException("value is less than 0 or is not a number", nameof(value));
            Value = value; GridUnitType = type;
        }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);
        public override bool Equals(object obj) => obj is GridLength g && g.Value == Value && g.GridUnitType == GridUnitType;
        public override int GetHashCode() => HashCode.Combine(Value, GridUnitType);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0}.{1}", Value, GridUnitType);
    }

    public struct Point
    {
        public double X { get; set; }
        public double Y { get; set; }
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{{X={0} Y={1}}}", X, Y);
    }

    public struct Rectangle
    {
        public Rectangle(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{{X={0} Y={1} Width={2} Height={3}}}", X, Y, Width, Height);
    }

    public class Easing
    {
        readonly Func<double, double> _easingFunc;
        public Easing(Func<double, double> easingFunc) { _easingFunc = easingFunc ?? throw new ArgumentNullException(nameof(easingFunc)); }

        public static readonly Easing Linear = new Easing(x => x);
        public static readonly Easing SinOut = new Easing(x => Math.Sin(x * Math.PI * 0.5));
        public static readonly Easing SinIn = new Easing(x => 1.0 - Math.Cos(x * Math.PI * 0.5));
        public static readonly Easing CubicIn = new Easing(x => x * x * x);
        public static readonly Easing CubicOut = new Easing(x => Math.Pow(x - 1.0, 3.0) + 1.0);
    }

    public class Keyboard
    {
        readonly string _name;
        internal Keyboard(string name) { _name = name; }
        public static Keyboard Default { get; } = new Keyboard("Default");
        public static Keyboard Numeric { get; } = new Keyboard("Numeric");
        public override string ToString() => _name;
    }
}
