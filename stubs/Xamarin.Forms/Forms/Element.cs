// Stand-in for Xamarin.Forms (element tree): Element (Parent, LogicalChildren, BindingContext inheritance, FindByName), child collections, name scopes.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public abstract class Element : BindableObject
    {
        Element _parent;
        readonly List<Element> _logicalChildren = new List<Element>();
        readonly List<BindableObject> _inheritors = new List<BindableObject>();

        protected Element() { }


        public Element Parent
        {
            get => _parent;
            // Unlike Xamarin.Forms, where setting Parent also calls the virtual OnParentSet and
            // passes the parent's resources down, this stub only stores the parent, hands down its
            // BindingContext (null when detached) and raises PropertyChanged.
            set
            {
                if (_parent == value) return;
                _parent = value;
                SetInheritedBindingContext(this, value?.BindingContext);
                OnPropertyChanged();
            }
        }

        /// <summary>The children in the element tree (layout children, page content, tabs, navigation stack, MainPage).</summary>
        public IReadOnlyList<Element> LogicalChildren
        {
            get { lock (_logicalChildren) return _logicalChildren.ToArray(); }
        }

        internal void InsertLogicalChild(int index, Element child)
        {
            if (child == null) return;
            lock (_logicalChildren)
            {
                if (index < 0 || index > _logicalChildren.Count) index = _logicalChildren.Count;
                _logicalChildren.Insert(index, child);
            }
            child.Parent = this;
        }
        internal void AddLogicalChild(Element child) => InsertLogicalChild(-1, child);

        internal void RemoveLogicalChild(Element child)
        {
            if (child == null) return;
            lock (_logicalChildren) _logicalChildren.Remove(child);
            if (child.Parent == this) child.Parent = null;
        }

        /// <summary>Objects that are not logical children but inherit this element's BindingContext (gesture recognizers, toolbar items, image sources).</summary>
        internal void AddInheritor(BindableObject o, bool setParent)
        {
            if (o == null) return;
            lock (_inheritors) if (!_inheritors.Contains(o)) _inheritors.Add(o);
            if (setParent && o is Element e) e.Parent = this;
            else SetInheritedBindingContext(o, BindingContext);
        }
        internal void RemoveInheritor(BindableObject o, bool clearParent)
        {
            if (o == null) return;
            lock (_inheritors) _inheritors.Remove(o);
            if (clearParent && o is Element e && e.Parent == this) e.Parent = null;
        }

        protected override void OnBindingContextChanged()
        {
            var context = BindingContext;
            foreach (var child in LogicalChildren) SetInheritedBindingContext(child, context);
            BindableObject[] extra;
            lock (_inheritors) extra = _inheritors.ToArray();
            foreach (var o in extra) SetInheritedBindingContext(o, context);
            base.OnBindingContextChanged();
        }

        /// <summary>Finds a named element in the nearest name scope up the Parent chain; null when there is none.</summary>
        public object FindByName(string name)
        {
            for (Element e = this; e != null; e = e.Parent)
            {
                var scope = NameScope.GetNameScope(e);
                if (scope != null) return scope.FindByName(name);
            }
            // With no name scope anywhere up the Parent chain, this stub returns null, while
            // Xamarin.Forms throws InvalidOperationException.
            return null;
        }
    }

    /// <summary>Child list of an element: adding sets Parent (and the inherited BindingContext), removing clears it.</summary>
    internal class ElementCollection<T> : ObservableCollection<T> where T : Element
    {
        readonly Element _owner;
        readonly Action<T> _added, _removed;
        public ElementCollection(Element owner, Action<T> added = null, Action<T> removed = null) { _owner = owner; _added = added; _removed = removed; }

        protected override void InsertItem(int index, T item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            base.InsertItem(index, item);
            _owner.InsertLogicalChild(index, item);
            _added?.Invoke(item);
        }
        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            _owner.RemoveLogicalChild(item);
            _removed?.Invoke(item);
        }
        protected override void ClearItems()
        {
            var items = new List<T>(this);
            base.ClearItems();
            foreach (var item in items) { _owner.RemoveLogicalChild(item); _removed?.Invoke(item); }
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            try { return (T)element.FindByName(name); }
            catch (InvalidCastException ice) { throw new KeyNotFoundException($"No element named {name} of type {typeof(T).Name}", ice); }
        }
    }
}

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
    }

    public class NameScope : INameScope
    {
        public static readonly BindableProperty NameScopeProperty = BindableProperty.CreateAttached("NameScope", typeof(INameScope), typeof(NameScope), default(INameScope));
        readonly Dictionary<string, object> _names = new Dictionary<string, object>();

        public object FindByName(string name)
        {
            lock (_names) return _names.TryGetValue(name, out var o) ? o : null;
        }
        public void RegisterName(string name, object scopedElement)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException(nameof(name));
            lock (_names)
            {
                if (_names.ContainsKey(name)) throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope", nameof(name));
                _names[name] = scopedElement;
            }
        }
        public static INameScope GetNameScope(BindableObject bindable) => (INameScope)bindable.GetValue(NameScopeProperty);
        public static void SetNameScope(BindableObject bindable, INameScope value)
        {
            if (bindable.GetValue(NameScopeProperty) == null) bindable.SetValue(NameScopeProperty, value);
        }
    }
}
