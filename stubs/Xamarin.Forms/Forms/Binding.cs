// Stand-in for Xamarin.Forms (bindings): BindingBase, Binding, IValueConverter and the binding engine (dotted paths, INotifyPropertyChanged, modes, converters, StringFormat).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Xamarin.Forms
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class BindingBase
    {
        internal BindingBase() { }
        /// <summary>
        /// This stub accepts any value at any time. Xamarin.Forms throws for an undefined
        /// BindingMode, and also when Mode is changed after the binding has been applied.
        /// </summary>
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }

        internal virtual object GetSourceValue(object value, Type targetPropertyType)
        {
            if (StringFormat != null && (targetPropertyType == typeof(string) || targetPropertyType == typeof(object)))
                return string.Format(StringFormat, value);
            return value;
        }
        internal virtual object GetTargetValue(object value, Type sourcePropertyType) => value;
    }

    public class Binding : BindingBase
    {
        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null,
            string stringFormat = null, object source = null)
        {
            // A null or whitespace path is accepted and read as the source itself, where
            // Xamarin.Forms throws. There is no converterParameter argument, so stringFormat and
            // source sit one place earlier than in Xamarin.Forms.
            Path = path; Mode = mode; Converter = converter; StringFormat = stringFormat; Source = source;
        }
        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object Source { get; set; }

        internal override object GetSourceValue(object value, Type targetPropertyType)
        {
            // Converters always get a null parameter here because this stub has no
            // ConverterParameter. Xamarin.Forms passes Binding.ConverterParameter instead.
            if (Converter != null) value = Converter.Convert(value, targetPropertyType, null, CultureInfo.CurrentUICulture);
            return base.GetSourceValue(value, targetPropertyType);
        }
        internal override object GetTargetValue(object value, Type sourcePropertyType)
        {
            if (Converter != null) value = Converter.ConvertBack(value, sourcePropertyType, null, CultureInfo.CurrentUICulture);
            return value;
        }
    }

    /// <summary>One applied binding: target property + Binding; follows the source path and pushes back for TwoWay/OneWayToSource.</summary>
    internal sealed class BindingExpression
    {
        static readonly ConcurrentDictionary<(Type, string), PropertyInfo> Properties = new ConcurrentDictionary<(Type, string), PropertyInfo>();
        readonly BindableObject _target;
        readonly BindableProperty _property;
        readonly List<(INotifyPropertyChanged, PropertyChangedEventHandler)> _subscriptions = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        bool _pushing, _detached;

        public BindingExpression(BindableObject target, BindableProperty property, BindingBase binding)
        {
            _target = target; _property = property; Binding = binding;
        }

        public BindingBase Binding { get; }
        public BindingMode Mode => Binding.Mode == BindingMode.Default ? _property.DefaultBindingMode : Binding.Mode;
        string Path => (Binding as Binding)?.Path;
        object Source => (Binding as Binding)?.Source;

        public void OnBindingContextChanged()
        {
            if (Source == null) Apply();
        }

        public void Apply()
        {
            if (_detached) return;
            Unsubscribe();
            var mode = Mode;
            object source = Source ?? _target.BindingContext;
            if (mode == BindingMode.OneWayToSource) { PushToSource(); return; }
            bool resolved = Resolve(source, Path, mode == BindingMode.OneWay || mode == BindingMode.TwoWay ? this : null, out object value, out _, out _);
            object result;
            if (resolved) result = Binding.GetSourceValue(value, _property.ReturnType);
            else result = _property.DefaultValueCreator != null ? _property.DefaultValueCreator(_target) : _property.DefaultValue;
            _target.SetValueCore(_property, result, true, false);
        }

        public void PushToSource()
        {
            if (_detached || _pushing) return;
            object source = Source ?? _target.BindingContext;
            var parts = Split(Path);
            if (parts.Length == 0 || source == null) return;
            object owner = source;
            for (int i = 0; i < parts.Length - 1 && owner != null; i++)
            {
                var p = GetProperty(owner.GetType(), parts[i]);
                if (p == null || !p.CanRead) return;
                owner = p.GetValue(owner);
            }
            if (owner == null) return;
            var last = GetProperty(owner.GetType(), parts[parts.Length - 1]);
            if (last == null || !last.CanWrite || last.SetMethod == null || !last.SetMethod.IsPublic) return;
            object value = Binding.GetTargetValue(_target.GetValue(_property), last.PropertyType);
            if (!ValueConversion.TryConvert(ref value, last.PropertyType)) return;
            _pushing = true;
            try { last.SetValue(owner, value); }
            finally { _pushing = false; }
        }

        public void Unapply()
        {
            _detached = true;
            Unsubscribe();
        }

        void Unsubscribe()
        {
            lock (_subscriptions)
            {
                foreach (var (inpc, handler) in _subscriptions) inpc.PropertyChanged -= handler;
                _subscriptions.Clear();
            }
        }

        void Subscribe(INotifyPropertyChanged inpc, string name)
        {
            PropertyChangedEventHandler handler = (s, e) =>
            {
                if (_pushing || _detached) return;
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name) Apply();
            };
            lock (_subscriptions) _subscriptions.Add((inpc, handler));
            inpc.PropertyChanged += handler;
        }

        static string[] Split(string path)
        {
            if (string.IsNullOrWhiteSpace(path) || path.Trim() == SelfPathString) return Array.Empty<string>();
            var parts = path.Split('.');
            for (int i = 0; i < parts.Length; i++) parts[i] = parts[i].Trim();
            return parts;
        }
        const string SelfPathString = ".";

        /// <summary>Walks the path from source; null-safe. Subscribes to every object on the path when watcher is given.</summary>
        static bool Resolve(object source, string path, BindingExpression watcher, out object value, out object owner, out PropertyInfo property)
        {
            value = null; owner = null; property = null;
            var parts = Split(path);
            object current = source;
            if (parts.Length == 0) { value = source; return source != null || path != null; }
            foreach (var part in parts)
            {
                if (current == null) return false;
                if (watcher != null && current is INotifyPropertyChanged inpc) watcher.Subscribe(inpc, part);
                var p = GetProperty(current.GetType(), part);
                // Only dotted property names are read. Unlike Xamarin.Forms, steps such as [0] are
                // not parsed, and an indexed property makes the path fail.
                if (p == null || !p.CanRead || p.GetIndexParameters().Length > 0) return false;
                owner = current; property = p;
                current = p.GetValue(current);
            }
            value = current;
            return true;
        }

        static PropertyInfo GetProperty(Type type, string name) => Properties.GetOrAdd((type, name), key =>
        {
            for (var t = key.Item1; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(key.Item2, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0 && p.GetMethod != null && p.GetMethod.IsPublic) return p;
            }
            foreach (var i in key.Item1.GetInterfaces())
            {
                var p = i.GetProperty(key.Item2);
                if (p != null) return p;
            }
            return null;
        });

        /// <summary>Evaluates a binding against an object once (Picker.ItemDisplayBinding).</summary>
        internal static object Evaluate(BindingBase binding, object source, Type targetType)
        {
            var b = binding as Binding;
            if (!Resolve(b?.Source ?? source, b?.Path, null, out object value, out _, out _)) return null;
            return binding.GetSourceValue(value, targetType);
        }
    }
}
