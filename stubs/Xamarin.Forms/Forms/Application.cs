// Stand-in for Xamarin.Forms (application): Application.Current, MainPage (parenting + appearing), modal pages, Resources, and the host's start/sleep/resume entry points.

namespace Xamarin.Forms
{
    public class Application : Element
    {
        static Application s_current;
        Page _mainPage;
        ResourceDictionary _resources;

        public Application() { Current = this; }

        public static Application Current { get => s_current; set => s_current = value; }

        /// <summary>Setting it makes the old root disappear and the new root appear.</summary>
        public Page MainPage
        {
            get => _mainPage;
            set
            {
                if (_mainPage == value) return;
                var old = _mainPage;
                if (old != null)
                {
                    old.SendDisappearing();
                    RemoveLogicalChild(old);
                }
                _mainPage = value;
                if (value != null)
                {
                    AddLogicalChild(value);
                    value.SendAppearing();
                }
                OnPropertyChanged();
            }
        }

        public ResourceDictionary Resources
        {
            get => _resources ?? (_resources = new ResourceDictionary());
            set { _resources = value; OnPropertyChanged(); }
        }

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }

        /// <summary>Host entry point: the app started (OnStart; the main page appears if it has not).</summary>
        public void SendStart()
        {
            OnStart();
            _mainPage?.SendAppearing();
        }
        /// <summary>Host entry point: the app goes to the background.</summary>
        public void SendSleep() => OnSleep();
        /// <summary>Host entry point: the app comes back.</summary>
        public void SendResume() => OnResume();
    }
}
