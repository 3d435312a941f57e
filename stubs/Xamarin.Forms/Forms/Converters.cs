// Stand-in for Xamarin.Forms (type converters): TypeConverter, TypeConverterAttribute, FontSizeConverter, GridLengthTypeConverter, and the value conversion used by SetValue and bindings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public abstract class TypeConverter
    {
        public virtual object ConvertFromInvariantString(string value) => throw new NotSupportedException(GetType().Name + " cannot convert \"" + value + "\"");
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface | AttributeTargets.Property | AttributeTargets.Parameter | AttributeTargets.Enum | AttributeTargets.Delegate, AllowMultiple = false, Inherited = true)]
    public sealed class TypeConverterAttribute : Attribute
    {
        public TypeConverterAttribute(Type type) { ConverterTypeName = type.AssemblyQualifiedName; }
        public string ConverterTypeName { get; }
    }

    public class FontSizeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            if (value != null)
            {
                value = value.Trim();
                if (double.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out double size)) return size;
                // Names are looked up in this stub's NamedSize, which lacks Default, Body, Header,
                // Subtitle and Caption, so those names throw here. Hits read the stub's fixed
                // table (Medium gives 16). In Xamarin.Forms the size depends on the platform.
                if (Enum.TryParse(value, true, out NamedSize named) && !int.TryParse(value, out _))
                    return Device.GetNamedSize(named, typeof(Label));
            }
            throw new InvalidOperationException($"Cannot convert \"{value}\" into {typeof(double)}");
        }
    }

    public class GridLengthTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            if (value == null) return null;
            value = value.Trim();
            if (string.Equals(value, "auto", StringComparison.OrdinalIgnoreCase)) return GridLength.Auto;
            if (value == "*") return GridLength.Star;
            if (value.EndsWith("*", StringComparison.Ordinal) && double.TryParse(value.Substring(0, value.Length - 1), NumberStyles.Number, CultureInfo.InvariantCulture, out double star))
                return new GridLength(star, GridUnitType.Star);
            if (double.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out double abs)) return new GridLength(abs);
            throw new FormatException($"Cannot convert \"{value}\" into {typeof(GridLength)}");
        }
    }

    /// <summary>Value conversion as Xamarin.Forms does it for SetValue and bindings (assignable, implicit operators, IConvertible, enums).</summary>
    internal static class ValueConversion
    {
        static readonly HashSet<Type> DecimalTypes = new HashSet<Type> { typeof(float), typeof(decimal), typeof(double) };

        public static bool TryConvert(ref object value, Type to)
        {
            if (to == null || to == typeof(object)) return true;
            if (value == null) return !to.IsValueType || Nullable.GetUnderlyingType(to) != null;
            var type = Nullable.GetUnderlyingType(to) ?? to;
            if (type.IsInstanceOfType(value)) return true;
            var valueType = value.GetType();
            var cast = FindImplicit(type, valueType, type) ?? FindImplicit(valueType, valueType, type);
            if (cast != null) { value = cast.Invoke(null, new[] { value }); return true; }
            try
            {
                if (type.IsEnum)
                {
                    if (value is string s) { value = Enum.Parse(type, s, true); return true; }
                    if (value is IConvertible) { value = Enum.ToObject(type, value); return true; }
                    return false;
                }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
                {
                    if (value is string str && DecimalTypes.Contains(type) && (str.EndsWith(".", StringComparison.Ordinal) || str == "-0")) return false;
                    value = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException) { }
            return false;
        }

        static MethodInfo FindImplicit(Type on, Type from, Type to) =>
            on.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m =>
                m.Name == "op_Implicit" && to.IsAssignableFrom(m.ReturnType) && m.GetParameters() is var p && p.Length == 1 && p[0].ParameterType.IsAssignableFrom(from));
    }
}
