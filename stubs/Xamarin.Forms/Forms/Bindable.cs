// Stand-in for Xamarin.Forms (bindable objects): BindableProperty, BindableObject (value store, callbacks, bindings, inherited BindingContext), BindableObjectExtensions.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);

        BindableProperty(string propertyName, Type returnType, Type declaringType, object defaultValue, BindingMode defaultBindingMode,
            ValidateValueDelegate validateValue, BindingPropertyChangedDelegate propertyChanged,
            CoerceValueDelegate coerceValue, CreateDefaultValueDelegate defaultValueCreator)
        {
            if (propertyName == null) throw new ArgumentNullException(nameof(propertyName));
            if (returnType == null) throw new ArgumentNullException(nameof(returnType));
            if (defaultBindingMode == BindingMode.Default) defaultBindingMode = BindingMode.OneWay;
            if (defaultValue == null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null)
                defaultValue = Activator.CreateInstance(returnType);
            else if (defaultValue != null && !ValueConversion.TryConvert(ref defaultValue, returnType))
                throw new ArgumentException($"Default value did not match return type. Property: {returnType} {declaringType?.Name}.{propertyName} Default value type: {defaultValue.GetType().Name}", nameof(defaultValue));
            PropertyName = propertyName; ReturnType = returnType; DeclaringType = declaringType; DefaultValue = defaultValue;
            DefaultBindingMode = defaultBindingMode; ValidateValue = validateValue; PropertyChanged = propertyChanged;
            CoerceValue = coerceValue; DefaultValueCreator = defaultValueCreator;
        }

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public Type DeclaringType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        internal ValidateValueDelegate ValidateValue { get; }
        internal BindingPropertyChangedDelegate PropertyChanged { get; }
        internal CoerceValueDelegate CoerceValue { get; }
        internal CreateDefaultValueDelegate DefaultValueCreator { get; }

        /// <summary>
        /// Unlike Xamarin.Forms, this stub's Create has no propertyChanging callback. In
        /// Xamarin.Forms that argument comes before coerceValue, so positional calls that pass
        /// coerceValue or defaultValueCreator line up differently here.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, coerceValue, defaultValueCreator);

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, coerceValue, defaultValueCreator);

        public override string ToString() => (DeclaringType?.Name ?? "?") + "." + PropertyName;
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        internal sealed class Slot
        {
            public object Value;
            public bool IsSet;
            public bool Inherited;
            public BindingExpression Binding;
        }

        readonly Dictionary<BindableProperty, Slot> _slots = new Dictionary<BindableProperty, Slot>();

        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject),
            propertyChanged: (b, o, n) => b.BindingContextPropertyChanged());

        /// <summary>
        /// Only PropertyChanged is raised here. Unlike Xamarin.Forms, this stub has no
        /// PropertyChanging event and no OnPropertyChanging step before a value is stored.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public object BindingContext
        {
            get => GetValue(BindingContextProperty);
            set => SetValue(BindingContextProperty, value);
        }

        Slot GetSlot(BindableProperty property, bool create)
        {
            lock (_slots)
            {
                if (_slots.TryGetValue(property, out var slot) || !create) return slot;
                slot = new Slot();
                if (property.DefaultValueCreator != null) slot.Value = property.DefaultValueCreator(this);
                else slot.Value = property.DefaultValue;
                _slots[property] = slot;
                return slot;
            }
        }

        public object GetValue(BindableProperty property)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            var slot = GetSlot(property, property.DefaultValueCreator != null);
            return slot != null ? slot.Value : property.DefaultValue;
        }

        public void SetValue(BindableProperty property, object value) => SetValueCore(property, value, false, false);

        /// <summary>Sets a value; fromBinding = the binding engine sets it (keeps the binding, no push back).</summary>
        internal void SetValueCore(BindableProperty property, object value, bool fromBinding, bool inherited)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            if (!ValueConversion.TryConvert(ref value, property.ReturnType))
            {
                if (fromBinding) return;
                throw new ArgumentException($"Value of type {value?.GetType()} cannot be converted to type {property.ReturnType} for {property}");
            }
            if (property.ValidateValue != null && !property.ValidateValue(this, value))
            {
                if (fromBinding) return;
                throw new ArgumentException($"Value \"{value}\" is an invalid value for {property.PropertyName}", nameof(value));
            }
            if (property.CoerceValue != null) value = property.CoerceValue(this, value);

            var slot = GetSlot(property, true);
            var binding = slot.Binding;
            if (!fromBinding && !inherited && binding != null && binding.Mode == BindingMode.OneWay)
            {
                RemoveBinding(property);
                binding = null;
            }
            var old = slot.Value;
            bool same = Equals(old, value);
            slot.IsSet = true;
            slot.Inherited = inherited;
            if (!same)
            {
                slot.Value = value;
                property.PropertyChanged?.Invoke(this, old, value);
                OnPropertyChanged(property.PropertyName);
            }
            if (!same && !fromBinding && binding != null && (binding.Mode == BindingMode.TwoWay || binding.Mode == BindingMode.OneWayToSource))
                binding.PushToSource();
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (targetProperty == null) throw new ArgumentNullException(nameof(targetProperty));
            if (binding == null) throw new ArgumentNullException(nameof(binding));
            RemoveBinding(targetProperty);
            var expression = new BindingExpression(this, targetProperty, binding);
            GetSlot(targetProperty, true).Binding = expression;
            expression.Apply();
        }

        public void RemoveBinding(BindableProperty property)
        {
            var slot = GetSlot(property, false);
            if (slot?.Binding == null) return;
            var expression = slot.Binding;
            slot.Binding = null;
            expression.Unapply();
        }

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            if (bindable == null) return;
            var slot = bindable.GetSlot(BindingContextProperty, true);
            if (slot.IsSet && !slot.Inherited) return;
            bindable.SetValueCore(BindingContextProperty, value, false, true);
        }

        void BindingContextPropertyChanged()
        {
            List<BindingExpression> expressions = new List<BindingExpression>();
            lock (_slots)
                foreach (var s in _slots.Values)
                    if (s.Binding != null) expressions.Add(s.Binding);
            foreach (var e in expressions) e.OnBindingContextChanged();
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged() { }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default,
            IValueConverter converter = null, string stringFormat = null)
            => self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));
    }
}
