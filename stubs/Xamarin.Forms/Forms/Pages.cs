// Stand-in for Xamarin.Forms (pages): Page (lifecycle, toolbar items, alerts), ContentPage, MultiPage/TabbedPage, NavigationPage, MenuItem/ToolbarItem, and the host-answered AlertRequest.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public interface IPageContainer<out T> where T : Page
    {
        T CurrentPage { get; }
    }

    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page), null);
        [Obsolete("Use BackgroundImageSource")]
        public static readonly BindableProperty BackgroundImageProperty = BindableProperty.Create(nameof(BackgroundImage), typeof(string), typeof(Page), null);

        readonly ObservableCollection<ToolbarItem> _toolbarItems = new ObservableCollection<ToolbarItem>();
        volatile bool _hasAppeared;

        public Page()
        {
            _toolbarItems.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null) foreach (ToolbarItem t in e.OldItems) RemoveInheritor(t, true);
                if (e.NewItems != null) foreach (ToolbarItem t in e.NewItems) AddInheritor(t, true);
            };
        }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        [Obsolete("Use BackgroundImageSource")]
        public string BackgroundImage { get => (string)GetValue(BackgroundImageProperty); set => SetValue(BackgroundImageProperty, value); }
        public IList<ToolbarItem> ToolbarItems => _toolbarItems;

        /// <summary>True between SendAppearing and SendDisappearing (the page is on screen).</summary>
        internal bool HasAppeared => _hasAppeared;

        /// <summary>
        /// Only the virtual hooks are here. Xamarin.Forms also raises Appearing and Disappearing
        /// events from SendAppearing and SendDisappearing, which this stub lacks.
        /// </summary>
        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }

        /// <summary>
        /// Always false here. In Xamarin.Forms, a page that isn't the application's MainPage tries
        /// to pop itself off the modal stack.
        /// </summary>
        protected virtual bool OnBackButtonPressed()
        {
            return false;
        }

        /// <summary>Host/lifecycle entry point; a page container forwards to its current page after itself.</summary>
        public void SendAppearing()
        {
            if (_hasAppeared) return;
            _hasAppeared = true;
            OnAppearing();
            (this as IPageContainer<Page>)?.CurrentPage?.SendAppearing();
        }

        /// <summary>Host/lifecycle entry point; a page container forwards to its current page first.</summary>
        public void SendDisappearing()
        {
            if (!_hasAppeared) return;
            _hasAppeared = false;
            (this as IPageContainer<Page>)?.CurrentPage?.SendDisappearing();
            OnDisappearing();
        }

        /// <summary>Host entry point: the hardware back button. True when the page handled it.</summary>
        public bool SendBackButtonPressed() => OnBackButtonPressed();

        /// <summary>
        /// Queues an AlertRequest and returns its task, which finishes only when the host calls
        /// Answer. In Xamarin.Forms the platform shows a dialog instead.
        /// </summary>
        public Task DisplayAlert(string title, string message, string cancel) => new AlertRequest(this, title, message, null, cancel).Task;

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) => new AlertRequest(this, title, message, accept, cancel).Task;
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null,
            propertyChanged: (b, o, n) => { var c = (Element)b; c.RemoveLogicalChild((Element)o); c.AddLogicalChild((Element)n); });
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    }

    [ContentProperty("Children")]
    public abstract class MultiPage<T> : Page, IPageContainer<T> where T : Page
    {
        readonly ElementCollection<T> _children;
        T _current;

        protected MultiPage()
        {
            _children = new ElementCollection<T>(this,
                added => { if (CurrentPage == null) CurrentPage = added; },
                removed => { if (CurrentPage == removed) CurrentPage = _children.FirstOrDefault(); });
        }

        public IList<T> Children => _children;

        public T CurrentPage
        {
            get => _current;
            // Unlike Xamarin.Forms, this setter raises no CurrentPageChanged event.
            set
            {
                if (_current == value) return;
                if (value != null && !_children.Contains(value)) throw new ArgumentException("CurrentPage must be one of the Children", nameof(value));
                var old = _current;
                _current = value;
                OnPropertyChanged();
                if (HasAppeared)
                {
                    old?.SendDisappearing();
                    value?.SendAppearing();
                }
            }
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed()) return true;
            return base.OnBackButtonPressed();
        }
    }

    public class TabbedPage : MultiPage<Page> { }

    public class NavigationPage : Page, IPageContainer<Page>
    {
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(NavigationPage), Color.Default);
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(Page), true);

        readonly List<Page> _stack = new List<Page>();

        public NavigationPage(Page root) { PushPage(root); }

        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Page CurrentPage { get { lock (_stack) return _stack.LastOrDefault(); } }
        public Page RootPage { get { lock (_stack) return _stack.FirstOrDefault(); } }
        internal IReadOnlyList<Page> Stack { get { lock (_stack) return _stack.ToArray(); } }

        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);

        void PushPage(Page page)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            lock (_stack) _stack.Add(page);
            AddLogicalChild(page);
            OnPropertyChanged(nameof(CurrentPage));
        }

        /// <summary>
        /// The animated flag is ignored and the task is already complete on return. Xamarin.Forms
        /// also has a one-argument PushAsync and raises Pushed and Popped events; this stub has
        /// none of these.
        /// </summary>
        public Task PushAsync(Page page, bool animated)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            lock (_stack) if (_stack.Contains(page)) return Task.CompletedTask;
            var covered = CurrentPage;
            PushPage(page);
            if (HasAppeared)
            {
                covered?.SendDisappearing();
                page.SendAppearing();
            }
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() => PopAsync(true);
        public Task<Page> PopAsync(bool animated)
        {
            Page page;
            lock (_stack)
            {
                if (_stack.Count <= 1) return Task.FromResult<Page>(null);
                page = _stack[_stack.Count - 1];
                _stack.RemoveAt(_stack.Count - 1);
            }
            if (HasAppeared) page.SendDisappearing();
            RemoveLogicalChild(page);
            OnPropertyChanged(nameof(CurrentPage));
            if (HasAppeared) CurrentPage?.SendAppearing();
            return Task.FromResult(page);
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed()) return true;
            lock (_stack)
                if (_stack.Count <= 1) return base.OnBackButtonPressed();
            PopAsync();
            return true;
        }
    }

    public class MenuItem : Element
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(MenuItem), null);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(MenuItem), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(MenuItem), null);
        public static readonly BindableProperty IsDestructiveProperty = BindableProperty.Create(nameof(IsDestructive), typeof(bool), typeof(MenuItem), false);
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(MenuItem), null);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(MenuItem), true);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public bool IsDestructive { get => (bool)GetValue(IsDestructiveProperty); set => SetValue(IsDestructiveProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        [Obsolete("Use IconImageSource")]
        public FileImageSource Icon { get => IconImageSource as FileImageSource; set => IconImageSource = value; }

        public event EventHandler Clicked;

        /// <summary>Host entry point: the user chose this item. Executes Command, then raises Clicked.</summary>
        public void Activate()
        {
            if (!IsEnabled) return;
            var cmd = Command;
            if (cmd != null && cmd.CanExecute(CommandParameter)) cmd.Execute(CommandParameter);
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ToolbarItem : MenuItem
    {
    }
}

namespace Xamarin.Forms.Internals
{
    /// <summary>A DisplayAlert waiting for the user. The host reads <see cref="Pending"/> (first = current) and calls <see cref="Answer"/>.</summary>
    public sealed class AlertRequest
    {
        static readonly List<AlertRequest> s_pending = new List<AlertRequest>();
        readonly TaskCompletionSource<bool> _tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        internal AlertRequest(Page page, string title, string message, string accept, string cancel)
        {
            Page = page; Title = title; Message = message; Accept = accept; Cancel = cancel;
            lock (s_pending) s_pending.Add(this);
            UiLoop.Wake();
        }

        public Page Page { get; }
        public string Title { get; }
        public string Message { get; }
        /// <summary>Null for the one-button alert.</summary>
        public string Accept { get; }
        public string Cancel { get; }
        internal Task<bool> Task => _tcs.Task;

        /// <summary>Pending alerts, oldest first (thread-safe snapshot).</summary>
        public static IReadOnlyList<AlertRequest> Pending { get { lock (s_pending) return s_pending.ToArray(); } }

        /// <summary>Answers the alert: true = the Accept button, false = Cancel. The DisplayAlert task completes with it.</summary>
        public void Answer(bool accept)
        {
            lock (s_pending) s_pending.Remove(this);
            _tcs.TrySetResult(accept);
            UiLoop.Wake();
        }

        internal static void Clear() { lock (s_pending) s_pending.Clear(); }
        internal static bool AnyPending { get { lock (s_pending) return s_pending.Count > 0; } }
    }
}
