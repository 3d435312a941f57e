// Stand-in for Xamarin.Forms (lists): ListView (one templated cell per item, following INotifyCollectionChanged), Cell, ViewCell, TextCell, DataTemplate, tap/selection event args.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Xamarin.Forms
{
    /// <summary>
    /// Only the Func&lt;object&gt; constructor exists here. Xamarin.Forms also builds templates
    /// from a Type and supports SetBinding and SetValue on them.
    /// </summary>
    public class DataTemplate
    {
        public DataTemplate(Func<object> loadTemplate) { LoadTemplate = loadTemplate ?? throw new ArgumentNullException(nameof(loadTemplate)); }
        public Func<object> LoadTemplate { get; set; }
        public object CreateContent()
        {
            if (LoadTemplate == null) throw new InvalidOperationException("LoadTemplate should not be null");
            return LoadTemplate();
        }
    }

    public abstract class Cell : Element
    {
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(Cell), true);
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        View _view;
        public View View
        {
            get => _view;
            set
            {
                if (_view == value) return;
                RemoveLogicalChild(_view);
                _view = value;
                AddLogicalChild(value);
                OnPropertyChanged();
            }
        }
    }

    public class TextCell : Cell
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TextCell), default(string));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex) { Group = group; Item = item; ItemIndex = itemIndex; }
        public object Group { get; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    public class ListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).RebuildCells());
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ListView), null, BindingMode.OneWayToSource);
        public static readonly BindableProperty HasUnevenRowsProperty = BindableProperty.Create(nameof(HasUnevenRows), typeof(bool), typeof(ListView), false);
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BindableProperty.Create(nameof(VerticalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ListView), ScrollBarVisibility.Default);

        readonly List<Cell> _cells = new List<Cell>();
        readonly List<object> _items = new List<object>();

        public ListView() : this(ListViewCachingStrategy.RetainElement) { }
        /// <summary>
        /// The caching strategy is ignored, so each item keeps its own cell; Xamarin.Forms recycles
        /// cells under RecycleElement.
        /// </summary>
        public ListView(ListViewCachingStrategy cachingStrategy) { }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }

        /// <summary>One cell per item of ItemsSource, in order, created from ItemTemplate with BindingContext = the item (a TextCell showing ToString() without a template).</summary>
        public IReadOnlyList<Cell> Cells { get { lock (_cells) return _cells.ToArray(); } }

        /// <summary>
        /// Only ItemTapped is here. Xamarin.Forms also raises ItemSelected when a row becomes
        /// selected, which this stub lacks.
        /// </summary>
        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        /// <summary>Host entry point: the row at <paramref name="index"/> was tapped. SelectedItem = the item, then ItemTapped.</summary>
        public void NotifyRowTapped(int index)
        {
            Cell cell; object item;
            lock (_cells)
            {
                if (index < 0 || index >= _cells.Count) throw new ArgumentOutOfRangeException(nameof(index));
                cell = _cells[index]; item = _items[index];
            }
            if (!IsEnabled || !cell.IsEnabled) return;
            SelectedItem = item;
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item, index));
        }

        void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue is INotifyCollectionChanged o) o.CollectionChanged -= OnCollectionChanged;
            if (newValue is INotifyCollectionChanged n) n.CollectionChanged += OnCollectionChanged;
            RebuildCells();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add when e.NewStartingIndex >= 0:
                    for (int i = 0; i < e.NewItems.Count; i++) InsertCell(e.NewStartingIndex + i, e.NewItems[i]);
                    break;
                case NotifyCollectionChangedAction.Remove when e.OldStartingIndex >= 0:
                    for (int i = 0; i < e.OldItems.Count; i++) RemoveCellAt(e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Replace when e.NewStartingIndex >= 0:
                    for (int i = 0; i < e.NewItems.Count; i++) { RemoveCellAt(e.NewStartingIndex + i); InsertCell(e.NewStartingIndex + i, e.NewItems[i]); }
                    break;
                default:
                    RebuildCells();
                    break;
            }
        }

        void RebuildCells()
        {
            Cell[] old;
            lock (_cells) { old = _cells.ToArray(); _cells.Clear(); _items.Clear(); }
            foreach (var c in old) if (c.Parent == this) c.Parent = null;
            var source = ItemsSource;
            if (source == null) return;
            var items = source.Cast<object>().ToList();
            for (int i = 0; i < items.Count; i++) InsertCell(i, items[i]);
        }

        void InsertCell(int index, object item)
        {
            var cell = CreateCell(item);
            lock (_cells)
            {
                if (index > _cells.Count) index = _cells.Count;
                _cells.Insert(index, cell);
                _items.Insert(index, item);
            }
        }

        void RemoveCellAt(int index)
        {
            Cell cell;
            lock (_cells)
            {
                if (index < 0 || index >= _cells.Count) return;
                cell = _cells[index];
                _cells.RemoveAt(index);
                _items.RemoveAt(index);
            }
            if (cell.Parent == this) cell.Parent = null;
        }

        Cell CreateCell(object item)
        {
            var template = ItemTemplate;
            Cell cell;
            if (template == null) cell = new TextCell { Text = item?.ToString() };
            else
            {
                var content = template.CreateContent();
                // A bare View from the template is wrapped in a ViewCell here. Xamarin.Forms casts
                // the content to Cell, so such a template fails there.
                cell = content as Cell ?? (content is View v ? new ViewCell { View = v } : throw new InvalidOperationException("DataTemplate returned non-view content: " + content));
            }
            cell.BindingContext = item;
            cell.Parent = this;
            return cell;
        }
    }
}
