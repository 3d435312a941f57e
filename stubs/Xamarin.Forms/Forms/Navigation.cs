// Stand-in for Xamarin.Forms (navigation): INavigation and the proxy behind Element.Navigation, routed to the enclosing NavigationPage (modal pages: the Application).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public interface INavigation
    {
        IReadOnlyList<Page> ModalStack { get; }
        IReadOnlyList<Page> NavigationStack { get; }
        void InsertPageBefore(Page page, Page before);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        void RemovePage(Page page);
    }

    /// <summary>Element.Navigation: looks up the nearest NavigationPage (the element itself or a Parent) at call time.</summary>
    internal sealed class NavigationProxy : INavigation
    {
        readonly Element _owner;
        public NavigationProxy(Element owner) { _owner = owner; }

        NavigationPage FindNavigationPage()
        {
            for (var e = _owner; e != null; e = e.Parent)
                if (e is NavigationPage np) return np;
            return null;
        }

        NavigationPage RequireNavigationPage(string method) => FindNavigationPage()
            ?? throw new InvalidOperationException(method + " is not supported globally on Android, please use a NavigationPage.");

        Application FindApplication()
        {
            for (var e = _owner; e != null; e = e.Parent)
                if (e is Application app) return app;
            return Application.Current ?? throw new InvalidOperationException("No Application");
        }

        public IReadOnlyList<Page> NavigationStack => FindNavigationPage()?.Stack ?? (IReadOnlyList<Page>)Array.Empty<Page>();
        public IReadOnlyList<Page> ModalStack => FindApplication().ModalPages.ToArray();

        public void InsertPageBefore(Page page, Page before) => RequireNavigationPage("InsertPageBefore").InsertPageBefore(page, before);
        public void RemovePage(Page page) => RequireNavigationPage("RemovePage").RemovePage(page);
        public Task<Page> PopAsync() => PopAsync(true);
        public Task<Page> PopAsync(bool animated) => RequireNavigationPage("PopAsync").PopAsync(animated);
        public Task PopToRootAsync() => PopToRootAsync(true);
        public Task PopToRootAsync(bool animated) => RequireNavigationPage("PopToRootAsync").PopToRootAsync(animated);
        public Task PushAsync(Page page) => PushAsync(page, true);
        public Task PushAsync(Page page, bool animated) => RequireNavigationPage("PushAsync").PushAsync(page, animated);
        public Task<Page> PopModalAsync() => PopModalAsync(true);
        public Task<Page> PopModalAsync(bool animated) => Task.FromResult(FindApplication().PopModal());
        public Task PushModalAsync(Page page) => PushModalAsync(page, true);
        public Task PushModalAsync(Page page, bool animated) { FindApplication().PushModal(page); return Task.CompletedTask; }
    }
}
